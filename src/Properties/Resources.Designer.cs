namespace DSBackstageAddIn.Properties
{
    /// <summary>Reads the strings and the image of Resources.resx.</summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("DSBackstageAddIn.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap ds_four_squares
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("ds_four_squares"); }
        }

        internal static string enterOrSelectURL
        {
            get { return ResourceManager.GetString("enterOrSelectURL"); }
        }

        internal static string invalidServerURL
        {
            get { return ResourceManager.GetString("invalidServerURL"); }
        }

        internal static string contactingServer
        {
            get { return ResourceManager.GetString("contactingServer"); }
        }

        internal static string browserCaptionOpen
        {
            get { return ResourceManager.GetString("browserCaptionOpen"); }
        }

        internal static string browserCaptionSave
        {
            get { return ResourceManager.GetString("browserCaptionSave"); }
        }

        internal static string badFileFormat
        {
            get { return ResourceManager.GetString("badFileFormat"); }
        }

        internal static string docuShare
        {
            get { return ResourceManager.GetString("docuShare"); }
        }

        internal static string openFromDocuShare
        {
            get { return ResourceManager.GetString("openFromDocuShare"); }
        }

        internal static string saveToDocuShare
        {
            get { return ResourceManager.GetString("saveToDocuShare"); }
        }

        internal static string browse
        {
            get { return ResourceManager.GetString("browse"); }
        }

        internal static string allowEditing
        {
            get { return ResourceManager.GetString("allowEditing"); }
        }

        internal static string saveFormat
        {
            get { return ResourceManager.GetString("saveFormat"); }
        }

        internal static string serverNotFound
        {
            get { return ResourceManager.GetString("serverNotFound"); }
        }

        internal static string featureDisabled
        {
            get { return ResourceManager.GetString("featureDisabled"); }
        }

        internal static string featureNotSupported
        {
            get { return ResourceManager.GetString("featureNotSupported"); }
        }

        internal static string unexpectedServerError
        {
            get { return ResourceManager.GetString("unexpectedServerError"); }
        }
    }
}
