/*
 * Drives the add-in through the calls Word makes: each test builds a ThisAddIn over a new Word
 * application, gets the ribbon, runs Ribbon_Load with a RibbonUI that counts invalidations, and
 * then calls the XML's callbacks directly. Pick runs a blocking callback while a WinForms Timer
 * acts on the forms that open. The Timer only ticks while the call pumps messages, as a modal
 * picker or message box does. The first picker receives the test's page actions, which are raised
 * through the browser control's non-public handlers, and message boxes are closed with their
 * captions collected. Settings.Default.Servers is static state that Start resets, so the tests
 * must not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using DSBackstageAddIn;
using DSBackstageAddIn.Properties;
using Microsoft.Office.Core;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DSBackstageAddIn.Tests
{
    /// <summary>
    /// Goes through the add-in as Word joins it: ThisAddIn, its ribbon, Ribbon_Load and the XML's
    /// callbacks. Where the picker opens, a Timer does what the browser engine and the server's page
    /// would, and closes message boxes, keeping their captions.
    /// </summary>
    public class AddInTests
    {
        /// <summary>
        /// Tests expect a pasted picker URL to be cut back to this value, and expect opened or
        /// saved paths of the form Server + "/webdav/&lt;id&gt;/&lt;name&gt;".
        /// </summary>
        const string Server = "http://127.0.0.1:8080/ds";

        /// <summary>
        /// xUnit creates a new class instance for each test, so word, messages and pickers start
        /// fresh each time, while Settings.Default does not.
        /// </summary>
        readonly Word.Application word = new Word.Application();
        readonly RibbonUI ui = new RibbonUI();
        readonly List<string> messages = new List<string>();
        /// <summary>
        /// Counts the pickers that received the page actions; the pickers Pick closes later are not
        /// counted.
        /// </summary>
        int pickers;

        [Fact]
        public void Start_XmlNamesDSRibbonCallbacksWithOfficeSignatures_AndEveryLabelAndImageAnswers()
        {
            DSRibbon ribbon = Start();
            XElement xml = XDocument.Parse(ribbon.GetCustomUI("Microsoft.Word.Document")).Root;

            foreach (XElement element in xml.DescendantsAndSelf())
            {
                // Every attribute whose name starts with get or on must name a public DSRibbon
                // method whose parameter types match Signature's list for that element and
                // callback.
                foreach (XAttribute callback in element.Attributes().Where(a => a.Name.LocalName.StartsWith("get") || a.Name.LocalName.StartsWith("on")))
                {
                    MethodInfo method = typeof(DSRibbon).GetMethod(callback.Value);
                    Assert.NotNull(method);
                    Assert.Equal(Signature(element.Name.LocalName, callback.Name.LocalName), method.GetParameters().Select(p => p.ParameterType));
                }
                string id = (string)element.Attribute("id");
                if (element.Attribute("getLabel") != null)
                {
                    Assert.False(string.IsNullOrEmpty(ribbon.GetLabel(C(id))), id);
                }
                if (element.Attribute("getImage") != null)
                {
                    Assert.NotNull(ribbon.GetImage(C(id)));
                }
            }
            // Ribbon_Load chose .docx.
            Assert.Equal("12", ribbon.GetSaveFormatID(C("saveFormat"), ribbon.GetSelectedSaveFormatIndex(C("saveFormat"))));
        }

        [Fact]
        public void ServerBoxes_CutBackEnableAndRefresh_AndOnlyASingleRememberedServerIsPreselected()
        {
            DSRibbon ribbon = Start();
            Assert.Equal(Resources.enterOrSelectURL, ribbon.GetServerText(C("sourceServerURL")));
            Assert.False(ribbon.IsButtonEnabled(C("openButton")));

            // The pasted picker URL is cut back to Server. Only the source box is set, so Open
            // turns on, Save stays off and the UI is invalidated exactly once.
            ribbon.ServerURLChanged(C("sourceServerURL"), Server + "/dsweb/filepickerHome?mode=open");
            Assert.Equal(Server, ribbon.GetServerText(C("sourceServerURL")));
            Assert.True(ribbon.IsButtonEnabled(C("openButton")));
            Assert.False(ribbon.IsButtonEnabled(C("saveButton")));
            Assert.Equal(1, ui.Invalidated);

            // With one remembered server, both boxes are prefilled. With two servers, neither box
            // is prefilled and the list holds both servers in order, so index 1 is the second one.
            DSRibbon one = Start(Server);
            Assert.Equal(Server, one.GetServerText(C("sourceServerURL")));
            Assert.Equal(Server, one.GetServerText(C("destServerURL")));
            Assert.True(one.IsButtonEnabled(C("saveButton")));

            DSRibbon two = Start(Server, "https://other.example/ds");
            Assert.Equal(2, two.GetServerCount(C("destServerURL")));
            Assert.Equal("https://other.example/ds", two.GetServerLabel(C("sourceServerURL"), 1));
            Assert.Equal(Resources.enterOrSelectURL, two.GetServerText(C("destServerURL")));
        }

        [Fact]
        public void Open_OpensThePickedDocumentReadOnlyOrEditable_AndRemembersTheServerOnce()
        {
            DSRibbon ribbon = Start();
            ribbon.ServerURLChanged(C("sourceServerURL"), Server);
            string caption = null;

            Pick(() => ribbon.OpenFromDS(C("openButton")), picker =>
            {
                Loaded(picker);
                caption = picker.Text;
                // The server's name "Q1 report+draft.docx" comes back with the space escaped and
                // the plus sign replaced by an underscore. The document opens read-only because
                // openAsEditable is unchecked.
                picker.ObjectSelected("File-12", "Q1 report+draft.docx");
            });
            Assert.Equal(Resources.browserCaptionOpen, caption);
            Assert.Equal(Server + "/webdav/File-12/Q1%20report_draft.docx", word.ActiveDocument.FullName);
            Assert.True(word.ActiveDocument.ReadOnly);

            ribbon.Checkbox_onAction(C("openAsEditable"), true);
            Pick(() => ribbon.OpenFromDS(C("openButton")), picker => { Loaded(picker); picker.ObjectSelected("File-13", "plan.doc"); });
            Assert.Equal(Server + "/webdav/File-13/plan.doc", word.ActiveDocument.FullName);
            Assert.False(word.ActiveDocument.ReadOnly);
            // Two successful opens from the same server leave it in Servers only once.
            Assert.Equal(new[] { Server }, Settings.Default.Servers.Cast<string>());
            Assert.Empty(messages);
        }

        [Fact]
        public void Save_SavesTheActiveDocumentInTheChosenFormatUnderItsExtension()
        {
            DSRibbon ribbon = Start();
            word.Documents.Add();
            ribbon.ServerURLChanged(C("destServerURL"), Server + "/");
            // Index 1 is picked by its own id; it is the .doc format, so "minutes" is saved as
            // "minutes.doc" in wdFormatDocument.
            ribbon.SaveFormatAction(C("saveFormat"), ribbon.GetSaveFormatID(C("saveFormat"), 1), 1);
            Assert.Equal(1, ribbon.GetSelectedSaveFormatIndex(C("saveFormat")));

            Pick(() => ribbon.SaveNewDS(C("saveButton")), picker => { Loaded(picker); picker.ObjectSelected("Collection-5", "minutes"); });
            Assert.Equal(Server + "/webdav/Collection-5/minutes.doc", word.ActiveDocument.FullName);
            Assert.Equal(Word.WdSaveFormat.wdFormatDocument, word.ActiveDocument.SaveFormat);

            // Going back to "12" at index 0, "report.doc" doesn't end in ".docx", so ".docx" is
            // appended, which gives "report.doc.docx".
            ribbon.SaveFormatAction(C("saveFormat"), "12", 0);
            Pick(() => ribbon.SaveNewDS(C("saveButton")), picker => { Loaded(picker); picker.ObjectSelected("Collection-5", "report.doc"); });
            Assert.Equal(Server + "/webdav/Collection-5/report.doc.docx", word.ActiveDocument.FullName);
            Assert.Equal(Word.WdSaveFormat.wdFormatXMLDocument, word.ActiveDocument.SaveFormat);
        }

        [Fact]
        public void BadUrl_ShowsAMessageAndOpensNoPicker()
        {
            DSRibbon ribbon = Start();
            ribbon.ServerURLChanged(C("sourceServerURL"), "ftp://x");
            ribbon.ServerURLChanged(C("destServerURL"), "ftp://x");
            // The page action only closes a picker in case one opens; the test expects none, just
            // one message per button.
            Pick(() => ribbon.OpenFromDS(C("openButton")), picker => picker.Close());
            Pick(() => ribbon.SaveNewDS(C("saveButton")), picker => picker.Close());
            Assert.Equal(2, messages.Count);
            Assert.Equal(0, pickers);
        }

        [Fact]
        public void PickerClosedBeforeAnyPage_OrCancelledByThePage_OpensNothing()
        {
            DSRibbon ribbon = Start();
            ribbon.ServerURLChanged(C("sourceServerURL"), Server);
            Pick(() => ribbon.OpenFromDS(C("openButton")), picker => picker.Close());
            // A picker closed before any page loads leaves Servers unset. After a page has loaded,
            // cancelling still stores the server, as the next asserts show.
            Assert.Null(Settings.Default.Servers);

            Pick(() => ribbon.OpenFromDS(C("openButton")), picker => { Loaded(picker); picker.Cancel(); });
            Assert.Equal(0, word.Documents.Count);
            Assert.Empty(messages);
            Assert.Equal(new[] { Server }, Settings.Default.Servers.Cast<string>());
        }

        [Theory]
        [InlineData(404, true)]
        [InlineData(500, false)]
        public void NavigateError_ShowsTheServerErrorAndOpensNothing(int statusCode, bool pickerClosesItself)
        {
            DSRibbon ribbon = Start();
            ribbon.ServerURLChanged(C("sourceServerURL"), Server);
            bool closed = false;
            Pick(() => ribbon.OpenFromDS(C("openButton")), picker =>
            {
                Raise(picker, "OnNavigateError", new WebBrowserNavigateErrorEventArgs(Server, "", statusCode, false));
                // IsDisposed is read before Close, so it shows whether the navigate error closed
                // the picker by itself: true for 404 and false for 500.
                closed = picker.IsDisposed;
                picker.Close();
            });
            Assert.Equal(pickerClosesItself, closed);
            Assert.Equal(new[] { Resources.browse }, messages);
            Assert.Equal(0, word.Documents.Count);
            Assert.Null(Settings.Default.Servers);
        }

        [Fact]
        public void AFileWordCannotRead_ShowsAMessageAndOpensNothing()
        {
            DSRibbon ribbon = Start();
            ribbon.ServerURLChanged(C("sourceServerURL"), Server);
            // Word throws for a .pdf, which gives exactly one message and no document.
            Pick(() => ribbon.OpenFromDS(C("openButton")), picker => { Loaded(picker); picker.ObjectSelected("File-14", "scan.pdf"); });
            Assert.Single(messages);
            Assert.Equal(0, word.Documents.Count);
        }

        [Fact]
        public void SaveWithNoOpenDocument_DoesNothing()
        {
            DSRibbon ribbon = Start();
            ribbon.ServerURLChanged(C("destServerURL"), Server);
            // Start opens no document, so there is nothing to save: no document appears and no
            // message is shown.
            Pick(() => ribbon.SaveNewDS(C("saveButton")), picker => { Loaded(picker); picker.ObjectSelected("Collection-5", "minutes"); });
            Assert.Equal(0, word.Documents.Count);
            Assert.Empty(messages);
        }

        DSRibbon Start(params string[] servers)
        {
            // Servers is reset on every Start, because Settings.Default is shared by all the tests
            // in the process.
            Settings.Default.Servers = null;
            if (servers.Length > 0)
            {
                Settings.Default.Servers = new StringCollection();
                Settings.Default.Servers.AddRange(servers);
            }
            // A new ThisAddIn also points Globals.ThisAddIn at this test's Word application.
            DSRibbon ribbon = (DSRibbon)new ThisAddIn(word).CreateRibbonExtensibilityObject();
            ribbon.Ribbon_Load(ui);
            return ribbon;
        }

        // Runs the call; the first picker that opens gets the page's actions, any later one is
        // closed, and message boxes are closed with their captions kept.
        void Pick(Action call, Action<WebBrowserFormEx> page)
        {
            bool acted = false;
            // This is the System.Windows.Forms Timer, so it ticks on this thread only while call
            // runs a message loop.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                // OpenForms is copied first, because closing forms inside the loop changes the
                // collection.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form is WebBrowserFormEx picker)
                    {
                        if (!acted)
                        {
                            acted = true;
                            pickers++;
                            page(picker);
                        }
                        else
                        {
                            picker.Close();
                        }
                    }
                    else if (form.GetType().Name == "MessageBoxForm")
                    {
                        // Forms are told apart by runtime type name: any form whose class is
                        // MessageBoxForm counts as a message box and has its caption recorded.
                        messages.Add(form.Text);
                        form.Close();
                    }
                }
            };
            timer.Start();
            try
            {
                call();
            }
            finally
            {
                // Disposing stops the timer even when call throws, so it cannot act during the
                // next test.
                timer.Dispose();
            }
        }

        static void Loaded(WebBrowserFormEx picker)
        {
            // Raises Navigated with the picker home URL, as if the server's page had loaded.
            Raise(picker, "OnNavigated", new WebBrowserNavigatedEventArgs(new Uri(Server + "/dsweb/filepickerHome")));
        }

        static void Raise(WebBrowserFormEx picker, string method, EventArgs e)
        {
            // The picker must hold exactly one WebBrowser2 among its direct controls, or Single
            // throws.
            WebBrowser2 browser = picker.Controls.OfType<WebBrowser2>().Single();
            typeof(WebBrowser2).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(browser, new object[] { e });
        }

        /// <summary>
        /// Gives Office's parameter types for a callback: a checkBox onAction takes
        /// (IRibbonControl, bool), a dropDown onAction takes (IRibbonControl, string, int), any
        /// other onAction or getter takes only (IRibbonControl).
        /// </summary>
        static Type[] Signature(string element, string callback)
        {
            switch (callback)
            {
                case "onLoad":
                    return new[] { typeof(IRibbonUI) };
                case "getItemLabel":
                case "getItemID":
                    return new[] { typeof(IRibbonControl), typeof(int) };
                case "onChange":
                    return new[] { typeof(IRibbonControl), typeof(string) };
                case "onAction":
                    if (element == "checkBox")
                    {
                        return new[] { typeof(IRibbonControl), typeof(bool) };
                    }
                    if (element == "dropDown")
                    {
                        return new[] { typeof(IRibbonControl), typeof(string), typeof(int) };
                    }
                    break;
            }
            return new[] { typeof(IRibbonControl) };
        }

        static IRibbonControl C(string id)
        {
            return new Control { Id = id };
        }

        class Control : IRibbonControl
        {
            public string Id { get; set; }
        }

        class RibbonUI : IRibbonUI
        {
            /// <summary>
            /// Counts Invalidate calls, so a test can check how many refreshes a callback asked
            /// for.
            /// </summary>
            public int Invalidated;

            public void Invalidate()
            {
                Invalidated++;
            }
        }
    }
}
