// Does Word's part, and no more, so that the add-in can be tried by hand: it loads the add-in into
// the stand-in Word, shows its Backstage page in a window and calls the XML's callbacks by name.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using DSBackstageAddIn;
using Word = Microsoft.Office.Interop.Word;

/// <summary>
/// Static fields are shared by Main, Build, Call and the nested RibbonUI, so one add-in instance
/// and one refresher list serve the whole window.
/// </summary>
static class Program
{
    static readonly XNamespace ns = "http://schemas.microsoft.com/office/2009/07/customui";
    static readonly Word.Application word = new Word.Application();
    /// <summary>
    /// Every refresher registered through Refresh, kept in registration order; any RibbonUI's
    /// Invalidate runs all of them, so the add-in's Invalidate re-reads every label, image, item
    /// list and enabled state at once.
    /// </summary>
    static readonly List<Action> refreshers = new List<Action>();
    static readonly ListBox documents = new ListBox { Dock = DockStyle.Bottom, Height = 90 };
    static object ribbon;

    [STAThread]
    static void Main()
    {
        // A blank document is open before the add-in loads, so the list at the bottom starts with
        // one entry and Word's ActiveDocument is set.
        word.Documents.Add();
        ribbon = new ThisAddIn(word).CreateRibbonExtensibilityObject();
        XElement ui = XDocument.Parse(((IRibbonExtensibility)ribbon).GetCustomUI("Microsoft.Word.Document")).Root;

        TabControl pages = new TabControl { Dock = DockStyle.Fill, ImageList = new ImageList() };
        foreach (XElement task in ui.Descendants(ns + "task"))
        {
            TabPage page = new TabPage();
            Refresh(() =>
            {
                pages.ImageList.Images.RemoveByKey((string)task.Attribute("id"));
                pages.ImageList.Images.Add((string)task.Attribute("id"), (Image)Call(task, "getImage"));
                page.ImageKey = (string)task.Attribute("id");
                page.Text = (string)Call(task, "getLabel");
            });
            foreach (XElement group in task.Elements(ns + "group"))
            {
                FlowLayoutPanel items = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
                GroupBox box = new GroupBox { Dock = DockStyle.Top, Height = 200 };
                Refresh(() => box.Text = (string)Call(group, "getLabel"));
                // Every descendant carrying an id becomes one control, whatever its depth; Build
                // turns any element other than comboBox, checkBox and dropDown into a button.
                foreach (XElement item in group.Descendants().Where(e => e.Attribute("id") != null))
                {
                    items.Controls.Add(Build(item));
                }
                box.Controls.Add(items);
                page.Controls.Add(box);
            }
            pages.TabPages.Add(page);
        }

        Form window = new Form { Text = "Word (stand-in)", Width = 700, Height = 420 };
        window.Controls.Add(pages);
        window.Controls.Add(documents);
        // onLoad runs before any refresher, so the add-in gets its IRibbonUI first; the new
        // RibbonUI on the next line runs the same static refresher list, which fills every control
        // for the first time.
        ribbon.GetType().GetMethod((string)ui.Attribute("onLoad")).Invoke(ribbon, new object[] { new RibbonUI() });
        new RibbonUI().Invalidate();
        ShowDocuments();
        Application.Run(window);
    }

    static Control Build(XElement item)
    {
        switch (item.Name.LocalName)
        {
            case "comboBox":
                ComboBox combo = new ComboBox { Width = 400 };
                // Typed text reaches onChange when the box loses focus and on Enter, and a picked
                // item's text reaches it on SelectionChangeCommitted; pressing Enter and then
                // leaving the box sends the same text twice.
                Action<string> change = text => Call(item, "onChange", text);
                combo.Leave += (s, e) => change(combo.Text);
                combo.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) change(combo.Text); };
                combo.SelectionChangeCommitted += (s, e) => change((string)combo.SelectedItem);
                Refresh(() =>
                {
                    combo.Items.Clear();
                    // The loop condition calls getItemCount on every pass, so a count of 2 asks
                    // the add-in three times per refresh.
                    for (int i = 0; i < (int)Call(item, "getItemCount"); i++)
                    {
                        combo.Items.Add(Call(item, "getItemLabel", i));
                    }
                    combo.Text = (string)Call(item, "getText");
                });
                return combo;
            case "checkBox":
                CheckBox check = new CheckBox { AutoSize = true };
                // Click is raised after the box toggles itself, so Checked is already the new
                // state; getPressed is never read, so the box starts unchecked.
                check.Click += (s, e) => Call(item, "onAction", check.Checked);
                Refresh(() => check.Text = (string)Call(item, "getLabel"));
                return check;
            case "dropDown":
                ComboBox list = new ComboBox { Width = 400, DropDownStyle = ComboBoxStyle.DropDownList };
                // ids runs parallel to the list's items, and both are refilled in one refresh, so
                // picking index 1 sends ids[1] and 1 to onAction.
                List<string> ids = new List<string>();
                list.SelectionChangeCommitted += (s, e) => Call(item, "onAction", ids[list.SelectedIndex], list.SelectedIndex);
                Label label = new Label { AutoSize = true };
                FlowLayoutPanel pair = new FlowLayoutPanel { AutoSize = true, Controls = { label, list } };
                Refresh(() =>
                {
                    label.Text = (string)Call(item, "getLabel");
                    list.Items.Clear();
                    ids.Clear();
                    for (int i = 0; i < (int)Call(item, "getItemCount"); i++)
                    {
                        list.Items.Add(Call(item, "getItemLabel", i));
                        ids.Add((string)Call(item, "getItemID", i));
                    }
                    // Setting SelectedIndex from code does not raise SelectionChangeCommitted, so
                    // a refresh never calls onAction back.
                    list.SelectedIndex = (int)Call(item, "getSelectedItemIndex");
                });
                return pair;
            default:
                Button button = new Button { AutoSize = true, TextImageRelation = TextImageRelation.ImageBeforeText };
                button.Click += (s, e) => Call(item, "onAction");
                Refresh(() =>
                {
                    button.Text = (string)Call(item, "getLabel");
                    button.Image = (Image)Call(item, "getImage");
                    button.Enabled = (bool)Call(item, "getEnabled");
                });
                return button;
        }
    }

    static void Refresh(Action refresh)
    {
        refreshers.Add(refresh);
    }

    // Calls the callback that the element's attribute names, with the element's control first.
    static object Call(XElement item, string attribute, params object[] args)
    {
        // A new RibbonControl with the element's id goes first, so Call(item, "getItemLabel", 2)
        // invokes the named method with (control, 2).
        object[] all = new object[] { new RibbonControl((string)item.Attribute("id")) }.Concat(args).ToArray();
        object result = ribbon.GetType().GetMethod((string)item.Attribute(attribute)).Invoke(ribbon, all);
        // The document list is redrawn only after callbacks whose attribute name starts with "on",
        // such as onAction and onChange; get callbacks leave it as it is.
        if (attribute.StartsWith("on"))
        {
            ShowDocuments();
        }
        return result;
    }

    // Lists Word's open documents: name, read-only, format.
    static void ShowDocuments()
    {
        documents.Items.Clear();
        foreach (Word.Document document in word.Documents)
        {
            // A new document added by Documents.Add reads as "Document1  wdFormatXMLDocument"; a
            // read-only one shows its name, "  (read-only)  ", then the format's enum name.
            documents.Items.Add(document.FullName + (document.ReadOnly ? "  (read-only)  " : "  ") + document.SaveFormat);
        }
    }

    class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }

    class RibbonUI : IRibbonUI
    {
        public void Invalidate()
        {
            foreach (Action refresh in refreshers)
            {
                refresh();
            }
        }
    }
}
