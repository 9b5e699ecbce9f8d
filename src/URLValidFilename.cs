/*
 * Turns a file name delivered by the server's picker into a percent-escaped name that is legal on
 * the file system and fits in a webdav URL path. The second constructor also forces the extension
 * of a Word save format.
 */
using System;
using System.IO;
using System.Linq;
using Word = Microsoft.Office.Interop.Word;

namespace DSBackstageAddIn
{
    class URLValidFilename
    {
        private string _filename;

        public URLValidFilename(string filename)
        {
            _filename = ClientEncodingFromServerEncoding(filename);
        }

        public URLValidFilename(string filename, Word.WdSaveFormat saveFormat)
        {
            _filename = ClientEncodingFromServerEncoding(filename);

            // The extension is everything from the last '.', compared case-sensitively with the
            // format's own. So "a.DOCX" saved as .docx becomes "a.DOCX.docx", and a name without a
            // dot simply gets the extension appended.
            int i = _filename.LastIndexOf('.');
            string extension = "";
            if (i != -1)
            {
                extension = _filename.Substring(i);
            }
            string custExtension = WordSaveFormatMap.Lookup(saveFormat).GetExtension();

            if (!custExtension.Equals(extension))
            {
                _filename += custExtension;
            }

        }

        public string getFilename() { return _filename; }

        private string ClientEncodingFromServerEncoding(string serverEncoding)
        {
            // Unescaping does not turn '+' into a space, so a literal '+' is replaced by '_'
            // below; for example, "a+b.doc" becomes "a_b.doc".
            string clientEncoding = Uri.UnescapeDataString(serverEncoding);
            clientEncoding = clientEncoding.Replace("&amp;", "&");
            clientEncoding = clientEncoding.Replace('+', '_');

            clientEncoding = ConvertToLegalCharacters(clientEncoding);
            
            return Uri.EscapeDataString(clientEncoding);
        }
        
        private string ConvertToLegalCharacters(string s)
        {
            // Each character that Path.GetInvalidFileNameChars reports, such as '/', becomes '_'.
            char[] chars = Path.GetInvalidFileNameChars();
            foreach (char c in chars)
            {
                s = s.Replace(c, '_');
            }
            return s;
        }

    }
}
