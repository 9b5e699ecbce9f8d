/*
 * Opens and saves Word documents directly at server URLs through Word's object model. Open can set
 * a session cookie for the URL in WinINet, makes Word visible, and opens the URL read-only or
 * editable. It reports failures in message boxes instead of throwing. SaveAs writes the active
 * document to a URL in a given format. Both use the Word application captured when the object is
 * built.
 */
using System;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Word = Microsoft.Office.Interop.Word;

namespace DSBackstageAddIn
{
    class WebDAV
    {
        /// <summary>
        /// Mirrors the state values that InternetSetCookieEx returns; the result is not inspected.
        /// COOKIE_STATE_MAX shares its value with REJECT.
        /// </summary>
        enum InternetCookieState
        {
            COOKIE_STATE_UNKNOWN = 0x0,
            COOKIE_STATE_ACCEPT = 0x1,
            COOKIE_STATE_PROMPT = 0x2,
            COOKIE_STATE_LEASH = 0x3,
            COOKIE_STATE_DOWNGRADE = 0x4,
            COOKIE_STATE_REJECT = 0x5,
            COOKIE_STATE_MAX = 0x5
        }
        /// <summary>
        /// Flag that allows an HttpOnly cookie to be set through InternetSetCookieEx.
        /// </summary>
        private const int INTERNET_COOKIE_HTTPONLY = 0x00002000;

        /// <summary>
        /// Stores a cookie for the given URL in the WinINet cookie store; lpszCookieData is the
        /// value after the '='.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetSetCookieEx", SetLastError = true)]
        static extern InternetCookieState InternetSetCookieEx(string lpszUrl, string lpszCookieName, string lpszCookieData, int dwFlags, int dwReserved);

        private Word.Application application;

        public WebDAV()
        {
            // Captured once; the ribbon builds a new WebDAV object for each operation.
            application = Globals.ThisAddIn.Application;
        }

        /// <summary>
        /// this function is the top level entry to build a documents and then open it.
        /// </summary>
        /// <param name="url"></param>
        [PermissionSetAttribute(SecurityAction.Demand, Name = "FullTrust")]
        public void Open(string url, bool allowEditing, string cookie)
        {
            // An empty URL is ignored: no cookie is set and no window is shown.
            if (url.Length == 0)
            {
                return;
            }

            // The caller's session cookie is set for the document's URL so Word opens it within
            // that session.
            if (cookie != null)
            {
                // CookieParser leaves both name and data null when the cookie has no '='.
                CookieParser parsedCookie = new CookieParser(cookie);
                InternetSetCookieEx(url, parsedCookie.GetCookieName(), parsedCookie.GetCookieData(), INTERNET_COOKIE_HTTPONLY, 0);
            }

            // give ourself a window so the user can see where they are in the meantime
            application.Visible = true;

            object fileName = url;

            // Type.Missing lets Word use its default for this optional COM argument.
            object confirmConversions = Type.Missing;

            // The inverse of allowEditing: the document is read-only unless editing was chosen on
            // the ribbon.
            object readOnly = allowEditing ? false : true;
            // Keeps server URLs out of Word's recent files list.
            object addToRecentFiles = false;

            // just use the defaults from here....

            object passwordDocument = Type.Missing;
            object passwordTemplate = Type.Missing;
            object revert = Type.Missing;
            object writePasswordDocument = Type.Missing;
            object writePasswordTemplate = Type.Missing;
            object format = Type.Missing;
            object encoding = Type.Missing;

            // The document is opened visible; all other unset arguments take Word's defaults.
            object visible = true;

            object openAndRepair = Type.Missing;
            object documentDirection = Type.Missing;
            object noEncodingDialog = Type.Missing;
            object xmlTransform = Type.Missing;
          
            try
            {
                Word.Document doc;
                // values passed by reference
                doc = application.Documents.Open(ref fileName, ref confirmConversions,
                                            ref readOnly, ref addToRecentFiles,
                                            ref passwordDocument, ref passwordTemplate,
                                            ref revert, ref writePasswordDocument,
                                            ref writePasswordTemplate, ref format, ref encoding,
                                            ref visible, ref openAndRepair, ref documentDirection,
                                            ref noEncodingDialog, ref xmlTransform); 
                

                if (doc != null)
                {
                    // Activating brings the newly opened document to the front.
                    doc.Activate();
                }
            }

            catch (COMException ex)
            {

                // 2148144800 bad file format
                uint errorCode = unchecked((uint)ex.ErrorCode);
                // ErrorCode is a signed HRESULT, so it is cast to uint unchecked to compare with
                // the hex constant, which lies outside the int range.
                if (errorCode == 0x800A16A0)
                {
                    // The URL's extension, for example ".docx" for ".../report.docx", is inserted
                    // into the bad-format message.
                    string ext = System.IO.Path.GetExtension(url);
                    String message = String.Format(Properties.Resources.badFileFormat, ext);
                    System.Windows.Forms.MessageBox.Show(message);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("Open exception: " + ex.ToString());
                }
            }
            catch (Exception e)
            {
                // Any other exception is shown instead of propagating into the ribbon callback.
                System.Windows.Forms.MessageBox.Show("Open exception: " + e.ToString());
            }
        }
  
        public void SaveAs(string documentURL, Word.WdSaveFormat saveFormat)
        {

            // ActiveDocument is read only when at least one document is open; otherwise nothing is
            // saved and no message appears.
            if (application.Documents.Count >= 1)
            {
                Word.Document currentDocument = application.ActiveDocument;

                object fileName = documentURL;
                // The enum is boxed so it can be passed as a by-reference COM argument.
                object fileFormat = saveFormat;
                object lockComments = Type.Missing;
                object password = Type.Missing;
                // As in Open, the server URL is kept out of the recent files list.
                object addToRecentFiles = false;
                object writePassword = Type.Missing;
                object readOnlyRecommended = Type.Missing;
                object embedTrueTypeFonts = Type.Missing;
                object saveNativePictureFormat = Type.Missing;
                object saveFormsData = Type.Missing;
                object saveAsAOCELetter = Type.Missing;
                object encoding = Type.Missing;
                object insertLineBreaks = Type.Missing;
                object allowSubstitutions = Type.Missing;
                object lineEnding = Type.Missing;
                object addBiDiMarks = Type.Missing;
                object compatibilityMode = Type.Missing;
                

                // All arguments are passed by reference, as the interop signature requires; unset
                // ones are Type.Missing.
                currentDocument.SaveAs2(ref fileName,
                    ref fileFormat, ref lockComments, ref password,
                    ref addToRecentFiles, ref writePassword, ref readOnlyRecommended,
                    ref embedTrueTypeFonts, ref saveNativePictureFormat, ref saveFormsData,
                    ref saveAsAOCELetter, ref encoding, ref insertLineBreaks,
                    ref allowSubstitutions, ref lineEnding, ref addBiDiMarks,
                    ref compatibilityMode);
            }
        }
    }
}
