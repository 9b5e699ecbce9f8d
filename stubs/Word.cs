// A plain stand-in for Word's object model (Microsoft.Office.Interop.Word), with only the members
// that the add-in and the example call. Word is a host program and is not rebuilt here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    public enum WdSaveFormat
    {
        wdFormatDocument = 0,
        wdFormatXMLDocument = 12
    }

    public class Application
    {
        private readonly Documents documents;

        public Application()
        {
            documents = new Documents(this);
            DefaultSaveFormat = "";
        }

        public bool Visible { get; set; }

        public string DefaultSaveFormat { get; set; }

        public Documents Documents { get { return documents; } }

        public Document ActiveDocument { get; internal set; }
    }

    public class Documents : IEnumerable<Document>
    {
        private readonly Application application;
        private readonly List<Document> list = new List<Document>();

        internal Documents(Application application)
        {
            this.application = application;
        }

        public int Count { get { return list.Count; } }

        public Document Add()
        {
            return Add("Document" + (list.Count + 1), false);
        }

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly,
            ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate,
            ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate,
            ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            string name = (string)FileName;
            string extension = Path.GetExtension(name).ToLowerInvariant();
            // This stub checks only the extension, reads only FileName and ReadOnly, ignores the
            // other arguments and opens nothing, whereas Word reads the file and also opens other
            // formats that it can convert, such as plain text.
            if (extension != ".doc" && extension != ".docx")
            {
                // Word's error for a file that it cannot read.
                throw new COMException("Word cannot read " + name, unchecked((int)0x800A16A0));
            }
            return Add(name, ReadOnly is bool && (bool)ReadOnly);
        }

        private Document Add(string name, bool readOnly)
        {
            Document document = new Document(application, name, readOnly);
            list.Add(document);
            document.Activate();
            return document;
        }

        public IEnumerator<Document> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Document
    {
        private readonly Application application;

        internal Document(Application application, string fullName, bool readOnly)
        {
            this.application = application;
            FullName = fullName;
            ReadOnly = readOnly;
            SaveFormat = WdSaveFormat.wdFormatXMLDocument;
        }

        public string FullName { get; private set; }

        public bool ReadOnly { get; private set; }

        public WdSaveFormat SaveFormat { get; private set; }

        public void Activate()
        {
            application.ActiveDocument = this;
        }

        public void SaveAs2(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
            ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended,
            ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData,
            ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
            ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks,
            ref object CompatibilityMode)
        {
            // This stub only records the name and format; unlike Word, it writes no file.
            FullName = (string)FileName;
            SaveFormat = (WdSaveFormat)FileFormat;
        }
    }
}
