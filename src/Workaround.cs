/*
 * Sends one HTTP OPTIONS request to a URL with the current Windows credentials on a kept-alive
 * connection. It logs the status line and shows any failure in a message box.
 */
using System;
using System.Net;
using System.Security.Principal;

namespace DSBackstageAddIn
{
    class Workaround
    {
        // send the OPTIONS request (anything would do)
        public static void sendOptionsRequest(string fileName)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(fileName);
            request.Method = "OPTIONS";
            // Lets the server impersonate the calling Windows user when it authenticates the
            // request.
            request.ImpersonationLevel = TokenImpersonationLevel.Impersonation;
            request.UseDefaultCredentials = true;
            request.KeepAlive = true;
            try
            {
                // GetResponse throws a WebException for error status codes, so those also end up
                // in the message box.
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                System.Diagnostics.Debug.WriteLine("Workaround response: " + response.StatusDescription);
                // Closing hands the kept-alive connection back for the following requests.
                response.Close();
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("Workaround got exception: " + e.ToString());
            }
        }
    }
}
