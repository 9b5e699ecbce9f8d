namespace DSBackstageAddIn.Properties
{
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection Servers
        {
            get { return ((global::System.Collections.Specialized.StringCollection)(this["Servers"])); }
            set { this["Servers"] = value; }
        }
    }
}
