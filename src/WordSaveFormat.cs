/*
 * Pairs each offered Word save format with its file extension and a localized display name. It
 * keeps them in an index-keyed table that backs the ribbon's format dropdown. The table has two
 * entries, keyed 0 and 1, and every index lookup loops over the consecutive keys 0 to Count-1.
 * Lookups by format return null or 0 when the format is not in the table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Resources;
using Word = Microsoft.Office.Interop.Word;

namespace DSBackstageAddIn
{
    public class WordSaveFormat
    {
        private Word.WdSaveFormat _wsf;
        private string _extension;
        private string _friendlyName;

        public WordSaveFormat(Word.WdSaveFormat wsf, string extension, string friendlyName)
        {
            _wsf = wsf;
            _extension = extension;
            _friendlyName = friendlyName;
        }

        public Word.WdSaveFormat GetSaveFormat()
        {
            return _wsf;
        }

        public string GetExtension()
        {
            return _extension;
        }

        public string GetFriendlyName()
        {
            return _friendlyName;
        }
    }

    //https://msdn.microsoft.com/EN-US/library/office/aa195995(v=office.11).aspx#format
    public static class WordSaveFormatMap
    {
        /// <summary>
        /// Declared before extensions because static field initializers run in textual order, and
        /// the table needs the resource manager.
        /// </summary>
        private static ResourceManager rm = Properties.Resources.ResourceManager;

        /// <summary>
        /// Display names are read from resources keyed by the enum member name, for example
        /// "wdFormatXMLDocument".
        /// </summary>
        private static Dictionary<int, WordSaveFormat> extensions = new Dictionary<int, WordSaveFormat>()
        {
            { 0, new WordSaveFormat(Word.WdSaveFormat.wdFormatXMLDocument, ".docx", rm.GetString(Word.WdSaveFormat.wdFormatXMLDocument.ToString())) },
            { 1, new WordSaveFormat(Word.WdSaveFormat.wdFormatDocument, ".doc", rm.GetString(Word.WdSaveFormat.wdFormatDocument.ToString())) }
        };
     
        public static Word.WdSaveFormat Lookup(string defaultSaveFormat)
        {
            // Returns the XML document format for any argument.
            return Word.WdSaveFormat.wdFormatXMLDocument;
        }

        public static WordSaveFormat Lookup(Word.WdSaveFormat wsf)
        {
            for(int i = 0; i < extensions.Count; i++)
            {
                WordSaveFormat wsfTemp = extensions[i];
                if (wsfTemp.GetSaveFormat() == wsf)
                {
                    return wsfTemp;
                }
            }
            // Returns null for a format not in the table.
            return null;
        }

        public static int GetCount()
        {
            return extensions.Count;
        }

        public static string GetFriendlyName(int index)
        {
            // index must be an existing key from 0 to Count-1; otherwise the dictionary throws
            // KeyNotFoundException.
            return extensions[index].GetFriendlyName();
        }

        public static int GetIndex(Word.WdSaveFormat wsf)
        {
            for (int i = 0; i < extensions.Count; i++)
            {
                WordSaveFormat wsfTemp = extensions[i];
                if (wsfTemp.GetSaveFormat() == wsf)
                {
                    return i;
                }
            }
            // Returns 0 when the format is absent, so the first entry is selected.
            return 0;
        }

        public static Word.WdSaveFormat GetSaveFormat(int index)
        {
            return extensions[index].GetSaveFormat();
        }
    }
}
