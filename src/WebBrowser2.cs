using System;
using System.Windows.Forms;
using System.Security.Permissions;

namespace DSBackstageAddIn
{
    /// <summary>
    ///   Raises the WebBrowserNavigateErrorEventArgs event.
    /// </summary>
    /// <param name="e">An
    ///   <see cref="NavigateErrorEventArgs" /> that contains the event data.</param>
    /// <remarks>
    ///   For more information about handling events, see the <c>Events and Delegates</c>.
    /// </remarks>
    public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);

    /// <summary>Provides data for the <see cref="WebBrowserNavigateErrorEventArgs" /> event.
    /// </summary>
    /// <remarks>See the <see cref="WebBrowser.Navigate" />
    ///   method topic for an example of using this event.
    /// </remarks>
    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {
        /// <summary>Initializes a new instance of the <see cref="WebBrowserNavigateErrorEventArgs" />  class.
        /// </summary>
        /// <remarks>
        ///   For example of using this event.
        /// </remarks>
        /// <param name="url">The URL for the Web site</param>
        /// <param name="frame">The Web site whose document failed to be navigated</param>
        /// <param name="statusCode">The value of the HTTP protocol return code</param>
        /// <param name="cancel">Should we cancel the navigate</param>
        public WebBrowserNavigateErrorEventArgs(string url, string frame, int statusCode, bool cancel)
        {
            // Plain data holder; handlers may change Cancel to stop the pending navigation.
            urlValue = url;
            frameValue = frame;
            statusCodeValue = statusCode;
            cancelValue = cancel;
        }
        /// <summary>Gets the URL of the resource that was specified in the
        ///   <see cref="Navigate" />
        ///   method.
        /// </summary>
        public string Url
        {
            get
            {
                return urlValue;
            }
            set
            {
                urlValue = value;
            }
        }

        /// <summary>Gets the name of the Web site whose document failed to
        ///   be downloaded.
        /// </summary>
        public string Frame
        {
            get
            {
                return frameValue;
            }
            set
            {
                frameValue = value;
            }
        }

        /// <summary>Gets the value of the HTTP protocol status
        ///   return code associated with the error.
        /// </summary>
        public int StatusCode
        {
            get
            {
                return statusCodeValue;
            }
            set
            {
                statusCodeValue = value;
            }
        }

        /// <summary>Set this property to <see langword="true" /> to cancel
        ///   the error operation and any event that was pending when the
        ///   NavigateError event was raised.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return cancelValue;
            }
            set
            {
                cancelValue = value;
            }
        }

        private string urlValue;
        private string frameValue;
        private int statusCodeValue;
        private bool cancelValue;
    }
}
