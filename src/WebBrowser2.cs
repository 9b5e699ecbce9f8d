using System;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Runtime.InteropServices;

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

    /// <summary>A WebBrowser that also raises Internet Explorer's NavigateError.</summary>
    public class WebBrowser2 : WebBrowser
    {
        private AxHost.ConnectionPointCookie cookie;
        private WebBrowser2EventHelper helper;

        public event WebBrowserNavigateErrorEventHandler NavigateError;

        [PermissionSetAttribute(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void CreateSink()
        {
            base.CreateSink();
            helper = new WebBrowser2EventHelper(this);
            cookie = new AxHost.ConnectionPointCookie(this.ActiveXInstance, helper, typeof(DWebBrowserEvents2));
        }

        [PermissionSetAttribute(SecurityAction.LinkDemand, Name = "FullTrust")]
        protected override void DetachSink()
        {
            if (cookie != null)
            {
                cookie.Disconnect();
                cookie = null;
            }
            base.DetachSink();
        }

        protected virtual void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            if (NavigateError != null)
            {
                NavigateError(this, e);
            }
        }

        private class WebBrowser2EventHelper : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private WebBrowser2 parent;

            public WebBrowser2EventHelper(WebBrowser2 parent)
            {
                this.parent = parent;
            }

            public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel)
            {
                WebBrowserNavigateErrorEventArgs e = new WebBrowserNavigateErrorEventArgs((string)url, (string)frame, (int)statusCode, cancel);
                parent.OnNavigateError(e);
                cancel = e.Cancel;
            }
        }
    }

    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DWebBrowserEvents2
    {
        [DispId(271)]
        void NavigateError([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object URL, [In] ref object frame, [In] ref object statusCode, [In, Out] ref bool cancel);
    }
}
