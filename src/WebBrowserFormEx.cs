/*
 * Shows the server's file picker in a modal browser dialog and reports what happened. BrowseTo
 * resets the result fields and navigates. The page answers through ObjectForScripting by calling
 * ObjectSelected with a handle and file name, or Cancel; both close the dialog. The Navigated and
 * NavigateError events of WebBrowser2 set flags and a status code that the caller reads after
 * ShowDialog returns, so BrowseTo and TextAfterNavigated must be set before the dialog is shown.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace DSBackstageAddIn
{
    [ComVisible(true)]
    [PermissionSetAttribute(SecurityAction.Demand, Name = "FullTrust")]
    public partial class WebBrowserFormEx : Form
    {
        public WebBrowserFormEx()
        {
           // Empty strings mean nothing was picked; callers test the handle's length.
           _selectedObject = "";
            _objFilename = "";

            webBrowserEx.Dock = DockStyle.Fill;
            webBrowserEx.Location = new System.Drawing.Point(0, 0);
            webBrowserEx.MinimumSize = new System.Drawing.Size(20, 20);
            webBrowserEx.Name = "webBrowserEx";
            webBrowserEx.Size = new System.Drawing.Size(840, 442);
            webBrowserEx.TabIndex = 0;            
            // NavigateError comes from WebBrowser2, which forwards Internet Explorer's error
            // event.
            webBrowserEx.NavigateError += new WebBrowserNavigateErrorEventHandler(wb_NavigateError);
            webBrowserEx.Navigated +=new WebBrowserNavigatedEventHandler(wb_Navigated);

            this.Controls.Add(webBrowserEx);

            InitializeComponent();
        }

        public void BrowseTo(string url)
        {
            _errorNavigating = false;
            _navigated = false;

            // 200 remains the reported code when no NavigateError fires.
            _statusCode = 200;

            try
            {
                webBrowserEx.AllowWebBrowserDrop = false;
                webBrowserEx.IsWebBrowserContextMenuEnabled = true;
                webBrowserEx.WebBrowserShortcutsEnabled = true;
                webBrowserEx.ScriptErrorsSuppressed = true;
                // Exposing the form lets page script call ObjectSelected and Cancel; the class is
                // ComVisible for this purpose.
                webBrowserEx.ObjectForScripting = this;

                webBrowserEx.Navigate(url);
            }
            catch (Exception ex)
            {
                // The exception is only shown. With both flags still false, the caller later
                // treats the dialog as aborted.
                MessageBox.Show(ex.ToString());
            }
        }

        public string GetFilename()
        {
            return _objFilename;
        }

        public string GetSelectedObject()
        {
            return _selectedObject;
        }

        public int GetStatusCode()
        {
            return _statusCode;
        }

        public string TextAfterNavigated
        {
            set { _textAfterNavigated = value; }
        }

        public bool WasNavigationAborted()
        {
            // True only when neither Navigated nor NavigateError fired before the dialog closed.
            return !_navigated && !_errorNavigating;
        }

        public bool WasNavigationSuccessful()
        {
            return !_errorNavigating;
        }

        public void ObjectSelected(string objHandle, string objFilename)
        {
            _selectedObject = objHandle;
            _objFilename = objFilename;
            Dispose();
            Close();
        }

        public void Cancel()
        {
            Dispose();
            Close();
        }

        private void wb_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            _navigated = true;
            this.Text = _textAfterNavigated;
        }

        private void wb_NavigateError(object sender, WebBrowserNavigateErrorEventArgs e)
        {
            _errorNavigating = true;
            // Only 403, 404 and the offline code close the dialog at once. Other codes leave it
            // open on the error page, but the error flag still makes the caller report the code
            // after the user closes it.
            _statusCode = e.StatusCode;

            // -2146697211 is offline server
            if (_statusCode == 403 || _statusCode == 404 || _statusCode == -2146697211)
            {
                Dispose();
                Close();  
            }
        }

        private bool _errorNavigating;
        private bool _navigated; 

        private string _selectedObject; // the only thing we really need to keep from this
        private string _objFilename;

        private string _textAfterNavigated;

        private int _statusCode;

        private WebBrowser2 webBrowserEx = new WebBrowser2();

    }
}
