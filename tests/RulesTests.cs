/*
 * Tests the add-in's rules without a ribbon: how URLValidFilename turns a name from the server
 * into a URL-ready file name, how WordSaveFormatMap maps indexes to labels and formats, and that
 * Workaround.sendOptionsRequest can be called three times in a row against one local HTTP server.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DSBackstageAddIn.Properties;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace DSBackstageAddIn.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// "R&amp;amp;D.docx" has its entity decoded to "&amp;" and is then escaped to "%26".
        /// "Q1%20report.docx" is escaped once, not twice. "%2F" decodes to "/" and becomes "_".
        /// </summary>
        [Theory]
        [InlineData("Q1%20report.docx", "Q1%20report.docx")]
        [InlineData("R&amp;D.docx", "R%26D.docx")]
        [InlineData("a+b.docx", "a_b.docx")]
        [InlineData("a%2Fb.docx", "a_b.docx")]
        public void URLValidFilename_UnescapesThenEscapesOnce_AndReplacesWhatNoFileNameHolds(string fromServer, string expected)
        {
            Assert.Equal(expected, new URLValidFilename(fromServer).getFilename());
        }

        /// <summary>
        /// The extension is compared case-sensitively, so "minutes.DOCX" gets ".docx" appended.
        /// </summary>
        [Theory]
        [InlineData("minutes.docx", Word.WdSaveFormat.wdFormatXMLDocument, "minutes.docx")]
        [InlineData("minutes.DOCX", Word.WdSaveFormat.wdFormatXMLDocument, "minutes.DOCX.docx")]
        [InlineData("minutes", Word.WdSaveFormat.wdFormatDocument, "minutes.doc")]
        public void URLValidFilename_EndsInTheFormatsExtension_ComparedCaseSensitively(string fromServer, Word.WdSaveFormat format, string expected)
        {
            Assert.Equal(expected, new URLValidFilename(fromServer, format).getFilename());
        }

        [Fact]
        public void WordSaveFormatMap_LabelsComeFromTheResources_AndAnUnknownFormatFallsBackToTheFirst()
        {
            Assert.Equal(Resources.ResourceManager.GetString("wdFormatXMLDocument"), WordSaveFormatMap.GetFriendlyName(0));
            Assert.Equal(Resources.ResourceManager.GetString("wdFormatDocument"), WordSaveFormatMap.GetFriendlyName(1));
            Assert.NotNull(WordSaveFormatMap.GetFriendlyName(0));
            Assert.NotNull(WordSaveFormatMap.GetFriendlyName(1));
            // A format missing from the map, such as 99, falls back to index 0.
            Assert.Equal(0, WordSaveFormatMap.GetIndex((Word.WdSaveFormat)99));
        }

        [Fact]
        public async Task Workaround_LetsFurtherOptionsRequestsToTheSameServerThrough()
        {
            // Port 0 lets the system pick a free port; the TcpListener is stopped so that
            // HttpListener can take that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string server = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(server);
            listener.Start();
            int answered = 0;
            _ = Task.Run(() =>
            {
                while (answered < 3)
                {
                    HttpListenerResponse response = listener.GetContext().Response;
                    answered++;
                    byte[] body = Encoding.ASCII.GetBytes("DAV: 1,2");
                    response.OutputStream.Write(body, 0, body.Length);
                    response.Close();
                }
            });
            Task calls = Task.Run(() =>
            {
                for (int i = 0; i < 3; i++)
                {
                    Workaround.sendOptionsRequest(server);
                }
            });
            // If the three calls don't finish within 15 seconds, the delay wins and Assert.Same
            // fails.
            Task first = await Task.WhenAny(calls, Task.Delay(15000));
            // Closing the listener ends the background loop's pending GetContext.
            listener.Close();
            Assert.Same(calls, first);
            Assert.Equal(3, answered);
        }
    }
}
