/*
 * Serves the Word ribbon and backstage callbacks for browsing a document server. The class keeps a
 * source URL for opening, a destination URL for saving, an editing flag and a save format; ribbon
 * callbacks change them and the getters read them back. OpenFromDS and SaveNewDS show a
 * WebBrowserFormEx on the server's file picker and remember the server in the user settings once
 * navigation succeeds. They then build a webdav URL from the picked handle and a filename cleaned
 * by URLValidFilename, and hand it to WebDAV. Ribbon_Load must run before ServerURLChanged, since
 * that callback invalidates the stored ribbon.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Office.Core;
using System.Drawing;
using Word = Microsoft.Office.Interop.Word;

namespace DSBackstageAddIn
{
    [ComVisible(true)]
    public class DSRibbon : Microsoft.Office.Core.IRibbonExtensibility
    {
        /// <summary>
        /// Set by Ribbon_Load; ServerURLChanged invalidates it so Word reads the getters again.
        /// </summary>
        private IRibbonUI ribbon;

        /// <summary>
        /// Toggled by the openAsEditable checkbox. It chooses permission=edit or read-only in the
        /// picker URL and the read-only flag passed to WebDAV.Open.
        /// </summary>
        private bool _allowEditing = false;

        /// <summary>
        /// Prompt text that also marks "no server chosen": while a URL equals it, IsButtonEnabled
        /// disables the matching button and Open and Save refuse to run.
        /// </summary>
        private string serverPrompt = Properties.Resources.enterOrSelectURL;

        private string destServerURL;

        private string sourceServerURL;

        /// <summary>
        /// Format used for saving and for the dropdown selection; Ribbon_Load sets its starting
        /// value and SaveFormatAction replaces it.
        /// </summary>
        private Word.WdSaveFormat saveFormat;

        /// <summary>
        /// Initializes the ribbon member values.
        ///
        /// </summary>
        public DSRibbon()
        {
            // Both URLs start as the prompt. A single remembered server is preselected, while zero
            // or several servers leave the user to pick one from the list.
            destServerURL = serverPrompt;
            sourceServerURL = serverPrompt;

            if (Properties.Settings.Default.Servers != null && Properties.Settings.Default.Servers.Count == 1)
            {
                destServerURL = sourceServerURL = Properties.Settings.Default.Servers[0];
            }
        }

        #region IRibbonExtensibility Members

        public string GetCustomUI(string ribbonID)
        {
            // GetResourceText matches this name case-insensitively against the manifest resources
            // and returns null if none matches.
            return GetResourceText("DSBackstageAddIn.DSRibbon.xml");
        }

        #endregion

        #region Ribbon Callbacks
        //Create callback methods here. For more information about adding callback methods, visit http://go.microsoft.com/fwlink/?LinkID=271226

        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            this.ribbon = ribbonUI;

            // WordSaveFormatMap.Lookup(string) returns the XML document format for any argument,
            // so saving starts in that format.
            saveFormat = WordSaveFormatMap.Lookup(Globals.ThisAddIn.Application.DefaultSaveFormat);
        }

        #endregion

        public void OpenFromDS(IRibbonControl control)
        {
            if (sourceServerURL.Equals(serverPrompt) || (!sourceServerURL.StartsWith("http://") && !sourceServerURL.StartsWith("https://")))
            {
                MessageBox.Show(Properties.Resources.invalidServerURL + Environment.NewLine + Environment.NewLine
                    + "https://server1.example/docushare" + Environment.NewLine + "http://server2.example:8080/docushare");
                return;
            }

            WebBrowserFormEx form = new WebBrowserFormEx();

            String loc = sourceServerURL;
            // A slash is added only if missing, so a server given as ".../docushare" or
            // ".../docushare/" both yield ".../docushare/dsweb/filepickerHome?...".
            if (!loc.EndsWith("/"))
            {
                loc += '/';
            }
            loc += "dsweb/filepickerHome?mode=open&open-with=word&permission=";
            // With editing allowed the query ends in "permission=edit", otherwise in
            // "permission=read-only".
            loc += (_allowEditing) ? "edit" : "read-only";

            // Inform the user we are trying to connect to the server
            form.BrowseTo(loc);
            form.Text = Properties.Resources.contactingServer;

            // The caption switches from the contacting text to this once the Navigated event
            // fires.
            form.TextAfterNavigated = Properties.Resources.browserCaptionOpen;

            // Blocks until the page calls ObjectSelected or Cancel, the form closes itself on a
            // 403, 404 or offline error, or the user closes the window.
            form.ShowDialog();
            // A modal form is not disposed by closing it; its results stay readable in fields.
            form.Dispose();
            
            // The user aborted the navigation in progress
            if (form.WasNavigationAborted())
            {
                // Abort is checked first because WasNavigationSuccessful only reports that no
                // NavigateError fired; a dialog closed before any page loaded would otherwise pass
                // as a success.
                return;  
            }

            // An error other than "user aborted navigation" occurred
            if (!form.WasNavigationSuccessful())
            {
                // ShowError maps the recorded status code to a message; after a failed navigation
                // the server is not remembered.
                ShowError(form.GetStatusCode());
                return;
            }

            // The setting stays null until a server is saved for the first time.
            if (Properties.Settings.Default.Servers == null)
            {
                Properties.Settings.Default.Servers = new System.Collections.Specialized.StringCollection();
            }
            // Contains prevents duplicates, and Save persists the list for GetServerCount and
            // GetServerLabel. The comparison is exact, so ".../docushare" and ".../docushare/" are
            // stored as two entries.
            if (!Properties.Settings.Default.Servers.Contains(sourceServerURL))
            {
                Properties.Settings.Default.Servers.Add(sourceServerURL);
                Properties.Settings.Default.Save();
            }

            string handle = form.GetSelectedObject();

            // Empty means the picker closed without calling ObjectSelected, since the form starts
            // with an empty handle.
            if (handle.Length == 0)
            {
                return;
            }

            string documentURL = sourceServerURL;
            if (!documentURL.EndsWith("/"))
            {
                documentURL += '/';
            }
            // The picker's filename is unescaped, stripped of characters that are illegal in file
            // names and escaped again so it can sit in the URL path.
            URLValidFilename fileNameClean = new URLValidFilename(form.GetFilename());

            // The result is the server, "webdav/", the handle, "/" and the cleaned name.
            documentURL += "webdav/" + handle + "/" + fileNameClean.getFilename();

            WebDAV DAV = new WebDAV();
            // Passing a null cookie means no cookie is set before Word opens the URL.
            DAV.Open(documentURL, _allowEditing, null);
        }

        public void SaveNewDS(IRibbonControl control)
        {
            // The same validation as OpenFromDS, applied to the destination URL.
            if (destServerURL.Equals(serverPrompt) || (!destServerURL.StartsWith("http://") && !destServerURL.StartsWith("https://")))
            {
                MessageBox.Show(Properties.Resources.invalidServerURL + Environment.NewLine + Environment.NewLine
                    + "https://server1.example/docushare" + Environment.NewLine + "http://server2.example:8080/docushare");
                return;
            }

            WebBrowserFormEx form = new WebBrowserFormEx();

            String loc = destServerURL;
            if (!loc.EndsWith("/"))
            {
                loc += '/';
            }

            // Inform the user we are trying to connect to the server
            loc += "dsweb/filepickerHome?mode=save-as";
            // The save picker runs in mode=save-as and carries no permission parameter.
            form.BrowseTo(loc);
            form.Text = Properties.Resources.contactingServer;

            form.TextAfterNavigated = Properties.Resources.browserCaptionSave;

            form.ShowDialog();
            // A modal form is not disposed by closing it; its results stay readable in fields.
            form.Dispose();
            
            // The user aborted the navigation in progress
            if (form.WasNavigationAborted())
            {
                // The abort check comes before the success check here too, for the same reason as
                // in OpenFromDS.
                return;
            }

            // An error other than "user aborted navigation" occurred
            if (!form.WasNavigationSuccessful())
            {
                ShowError(form.GetStatusCode());
                return;
            }

            if (Properties.Settings.Default.Servers == null)
            {
                Properties.Settings.Default.Servers = new System.Collections.Specialized.StringCollection();
            }
            // A server reached through either button joins the shared list, so it is also offered
            // for the other one.
            if (!Properties.Settings.Default.Servers.Contains(destServerURL))
            {
                Properties.Settings.Default.Servers.Add(destServerURL);
                Properties.Settings.Default.Save();
            }

            string handle = form.GetSelectedObject();

            if (handle.Length == 0)
            {
                return;
            }

            string documentURL = destServerURL;
            if (!documentURL.EndsWith("/"))
            {
                documentURL += '/';
            }
            // This constructor also appends the chosen format's extension unless the name already
            // ends with it; for example, "report" with ".docx" gives "report.docx".
            URLValidFilename fileNameClean = new URLValidFilename(form.GetFilename(), saveFormat);

            documentURL += "webdav/" + handle + "/" + fileNameClean.getFilename();

            WebDAV DAV = new WebDAV();
            // SaveAs writes the active Word document to the URL in the selected format and does
            // nothing when no document is open.
            DAV.SaveAs(documentURL, saveFormat);

        }

        public void Checkbox_onAction(Microsoft.Office.Core.IRibbonControl control, bool value)
        {
            // Only openAsEditable is handled; other checkbox ids are ignored.
            switch (control.Id)
            {
                case "openAsEditable":
                    // Takes effect at the next OpenFromDS; documents that are already open keep
                    // the mode they were opened in.
                    this._allowEditing = value;
                    break;
            }
        }

        #region Callback Getters

        public Bitmap GetImage(IRibbonControl control)
        {
            // All four ids share one image, built as a new Bitmap on every call; other ids get
            // null.
            switch (control.Id)
            {
                case "openButton": 
                case "saveButton":
                case "myTaskFirst":
                case "myCustomTask": return new Bitmap(Properties.Resources.ds_four_squares);
            }
            return null;
        }

        public string GetLabel(IRibbonControl control)
        {
            // Unknown ids return null.
            switch (control.Id)
            {
                case "myTaskFirst":
                case "myCustomTask":
                    return Properties.Resources.docuShare;
                case "myGroup":
                    return Properties.Resources.openFromDocuShare;
                case "myGroupInTabSave":
                    return Properties.Resources.saveToDocuShare;
                case "openButton":
                    return Properties.Resources.browse;
                case "saveButton":
                    return Properties.Resources.browse;
                case "openAsEditable":
                    return Properties.Resources.allowEditing;
                case "saveFormat":
                    return Properties.Resources.saveFormat;
            }
            return null;
        }

        public int GetSaveFormatCount(IRibbonControl control)
        {
            // Count, IDs and labels all come from the same index-keyed map, so dropdown item i is
            // map entry i.
            return WordSaveFormatMap.GetCount();
        }

        public string GetSaveFormatID(IRibbonControl control, int index)
        {
            // The item ID is the numeric enum value as text, which SaveFormatAction parses back.
            return ((int)WordSaveFormatMap.GetSaveFormat(index)).ToString();
        }

        public string GetSaveFormatLabel(IRibbonControl control, int index)
        {
            return WordSaveFormatMap.GetFriendlyName(index);
        }

        public int GetSelectedSaveFormatIndex(IRibbonControl control)
        {
            // GetIndex answers 0 for a format that is not in the map, which selects the first
            // entry.
            return WordSaveFormatMap.GetIndex(saveFormat);
        }
        
        public void SaveFormatAction(IRibbonControl control, String selectedId, int selectedIndex)
        {
            int format;
            // A non-numeric ID leaves the current format unchanged.
            if (Int32.TryParse(selectedId, out format))
            {
                saveFormat = (Word.WdSaveFormat)format;
            }
        }

        public int GetServerCount(IRibbonControl control)
        {
            // A null setting means no server was ever saved, so the list is empty.
            if (Properties.Settings.Default.Servers != null)
            {
                return Properties.Settings.Default.Servers.Count;
            }
            else
            {
                return 0;
            }
        }

        public string GetServerLabel(IRibbonControl control, int index)
        {
            // The ribbon asks only for indexes below GetServerCount, which is zero while the
            // collection is null.
            return Properties.Settings.Default.Servers[index];
        }

        public void ServerURLChanged(IRibbonControl control, string text)
        {
            switch (control.Id)
            {
                case "destServerURL":
                    // StripDSWeb cuts a pasted picker URL back to the server base before it is
                    // stored.
                    destServerURL = StripDSWeb(text);                   
                    break;
                case "sourceServerURL":
                    sourceServerURL = StripDSWeb(text);
                    break;
            }
            // Word keeps the getters' answers (e.g. IsButtonEnabled) until the ribbon is invalidated.
            ribbon.Invalidate();
        }

        public string GetServerText(IRibbonControl control)
        {
            // Shows the prompt text until a URL is entered or a single saved server has been
            // preselected.
            switch (control.Id)
            {
                case "destServerURL": 
                    return destServerURL;
                case "sourceServerURL":
                    return sourceServerURL;
            }
            return null;
        }

        public bool IsButtonEnabled(IRibbonControl control)
        {
            // A button is enabled as soon as its URL differs from the prompt, even if it is not an
            // http(s) URL; OpenFromDS and SaveNewDS check the scheme again.
            switch (control.Id)
            {
                case "openButton":
                    return sourceServerURL.Equals(serverPrompt) ? false : true;
                case "saveButton":
                    return destServerURL.Equals(serverPrompt) ? false : true;
            }
            return false;
        }

        #endregion

        #region Utility

        private void ShowError(int statusCode) {
            string message;

            // 403, 404 and the offline code are the cases in which WebBrowserFormEx closes itself.
            // Any other code shows a generic message with the number appended.
            switch (statusCode)
            {
                case -2146697211: // offline error
                    message = Properties.Resources.serverNotFound;
                    break;
                case 403:
                    message = Properties.Resources.featureDisabled;
                    break;
                case 404:
                    message = Properties.Resources.featureNotSupported;
                    break;
                default:
                    message = Properties.Resources.unexpectedServerError + statusCode;
                    break;
            }

            // Captioned with the browse label and shown with a stop icon.
            System.Windows.Forms.MessageBox.Show(message,
                                                       Properties.Resources.browse,
                                                       MessageBoxButtons.OK,
                                                       MessageBoxIcon.Hand);
        }

        private string StripDSWeb(string input)
        {
            // A case-sensitive search for the first "/dsweb/": ".../docushare/dsweb/View/x"
            // becomes ".../docushare". Input without it is returned unchanged.
            int result = input.IndexOf("/dsweb/");
            if (result != -1)
            {
                return input.Substring(0, result);
            }
            return input;
        }

        private static string GetResourceText(string resourceName)
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            // A linear scan lets the match ignore case; the first matching name wins.
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            // Returns null when no resource name matches.
            return null;
        }

        #endregion

    }
}
