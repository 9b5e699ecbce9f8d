using DSBackstageAddIn.Properties;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

namespace DSBackstageAddIn.Tests
{
    public class RulesTests
    {
        [Theory]
        [InlineData("Q1%20report.docx", "Q1%20report.docx")]
        [InlineData("R&amp;D.docx", "R%26D.docx")]
        [InlineData("a+b.docx", "a_b.docx")]
        [InlineData("a%2Fb.docx", "a_b.docx")]
        public void URLValidFilename_UnescapesThenEscapesOnce_AndReplacesWhatNoFileNameHolds(string fromServer, string expected)
        {
            Assert.Equal(expected, new URLValidFilename(fromServer).getFilename());
        }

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
            Assert.Equal(0, WordSaveFormatMap.GetIndex((Word.WdSaveFormat)99));
        }
    }
}
