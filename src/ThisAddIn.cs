using Word = Microsoft.Office.Interop.Word;

namespace DSBackstageAddIn
{
    /// <summary>
    /// The add-in's start: Word creates it with the Application it is loaded into, then asks it
    /// for its ribbon.
    /// </summary>
    public class ThisAddIn
    {
        public ThisAddIn(Word.Application application)
        {
            Application = application;
            Globals.ThisAddIn = this;
        }

        public Word.Application Application { get; private set; }

        public Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return new DSRibbon();
        }
    }

    internal static class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }
    }
}
