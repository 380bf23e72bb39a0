/*
 * Runs Form1 as the program starts it, using the sample dictionary next to the executable. Each
 * test builds and shows a new form, then reaches its private fields and handlers by reflection to
 * type searches, pick tree nodes, double-click list items and follow browser links. Shown entries
 * are checked through the XML files the form writes to the WDSch folder under TEMP. Dispose closes
 * the form and requires debug.txt to be the same length as at the baseline, so any logged error
 * fails the test. A test may move that baseline when it expects a logged error.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.WindowsAPICodePack.Taskbar;
using PrivaDor;
using WordDic;
using Xunit;

namespace Tests
{
    // The program as Main starts it, on the sample dictionary beside the executable, driven through
    // its private handlers as a user's clicks and keys reach them.
    public class WordDicTests : IDisposable
    {
        /// <summary>
        /// These flags reach the form's private fields and handlers, and the Click event field of
        /// ThumbnailToolBarButton.
        /// </summary>
        private const BindingFlags Priv = BindingFlags.NonPublic | BindingFlags.Instance;
        private static readonly string DebugLog = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "debug.txt");
        private static readonly string XmlFolder = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "WDSch");
        /// <summary>
        /// This field is not readonly because the link test moves the baseline after an expected
        /// logged error.
        /// </summary>
        private long LogLength;
        private readonly Form1 Form;

        public WordDicTests()
        {
            // The baseline is measured before the form is built, so errors logged while the form
            // starts count as well.
            LogLength = LogSize();
            Form = new Form1();
            Form.Show();
            // Lets the messages queued by Show be handled before the test begins to drive the
            // form.
            Application.DoEvents();
        }

        private static long LogSize()
        {
            // A missing log counts as length 0.
            return File.Exists(DebugLog) ? new FileInfo(DebugLog).Length : 0;
        }

        public void Dispose()
        {
            // The quit test has already disposed the form, so it is not disposed twice.
            if (!Form.IsDisposed) Form.Dispose();
            // Nothing a test did may have been logged as an error.
            Assert.Equal(LogLength, LogSize());
        }

        private T Field<T>(string name)
        {
            // A renamed field makes GetField return null and the call then throws, so the test
            // fails at once.
            return (T)typeof(Form1).GetField(name, Priv).GetValue(Form);
        }

        private object Call(string name, params object[] args)
        {
            // Invoke wraps any exception thrown by the handler in a TargetInvocationException.
            return typeof(Form1).GetMethod(name, Priv).Invoke(Form, args);
        }

        private ListBox List { get { return Field<ListBox>("listBoxWordList"); } }

        private string Status { get { return Field<ToolStripStatusLabel>("toolStripStatusLabelSchWordCnt").Text; } }

        /// <summary>
        /// A snapshot of the list's display texts, taken through ToString.
        /// </summary>
        private string[] Items { get { return List.Items.Cast<object>().Select(o => o.ToString()).ToArray(); } }

        private void Search(string word, bool japanese)
        {
            Field<TextBox>("textBoxSchWord").Text = word;
            // A true japanese value picks the A radio button and a false one picks the B button,
            // then the search button is clicked.
            Field<RadioButton>(japanese ? "radioButtonWordA" : "radioButtonWordB").Checked = true;
            Field<Button>("buttonSchWord").PerformClick();
        }

        private void CategorySearch(string name, bool japanese)
        {
            TreeView tree = Field<TreeView>("treeViewGroupTree");
            Field<RadioButton>(japanese ? "radioButtonGroupA" : "radioButtonGroupB").Checked = true;
            // Looks through the root's children and their children, and takes the first node whose
            // text contains the name: "自然" is a child of the root, while "天気" is a child of "自然".
            tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).First(n => n.Text.Contains(name));
            Call("treeViewGroupTree_DoubleClick", tree, EventArgs.Empty);
        }

        // Double-clicks the list item that starts with the word and returns the entry's XML.
        private XmlDocument ShowEntry(string word)
        {
            // FindIndex returns -1 when no item matches, which leaves nothing selected.
            List.SelectedIndex = Array.FindIndex(Items, s => s.StartsWith(word));
            Call("listBoxWordList_DoubleClick", List, EventArgs.Empty);
            return LastEntry();
        }

        private XmlDocument LastEntry()
        {
            // The last group in ReadedWordList is the entry read most recently, and its XML file
            // is loaded.
            var groups = Field<System.Collections.Generic.List<WDWordGrp>>("ReadedWordList");
            XmlDocument doc = new XmlDocument();
            doc.Load(groups[groups.Count - 1].getXMLFname());
            return doc;
        }

        private void Link(string target)
        {
            // The target is joined to XmlFolder, so "B.1" reaches the handler as a link inside the
            // XML folder.
            Call("webBrowserBook_Navigating", null, new WebBrowserNavigatingEventArgs(new Uri(Path.Combine(XmlFolder, target)), ""));
        }

        [Fact]
        public void StartFillsTreeLoadsSegmentsAndOpensFiles()
        {
            TreeNode root = Field<TreeView>("treeViewGroupTree").Nodes.Cast<TreeNode>().Single();
            Assert.Equal(new[] { "自然", "人の暮らし" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
            Assert.Equal(new[] { "動物", "天気" }, root.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
            Assert.NotEmpty(Field<System.Collections.IList>("SegmentListA"));
            Assert.NotEmpty(Field<System.Collections.IList>("SegmentListB"));
            foreach (string file in new[] { "WordFileA", "MeanFileA", "TransFileA", "RelationFileA", "WordFileB", "MeanFileB", "TransFileB", "RelationFileB" })
            {
                Assert.True(Field<FIsam>(file).isOpen(), file);
            }
            Assert.True(Directory.Exists(XmlFolder));
            // Starting with the folder left over from an earlier run empties it and keeps it.
            File.WriteAllText(Path.Combine(XmlFolder, "old.xml"), "");
            // Runs the start-up data step a second time, while the folder already exists.
            Call("CreateDatas");
            Assert.Empty(Directory.GetFiles(XmlFolder));
        }

        [Fact]
        public void WordSearchJapaneseByWordAndBothReadings()
        {
            Search("猫", true);
            Assert.Single(Items);
            Assert.StartsWith("猫", Items[0]);
            // The status line reports the number of hits.
            Assert.Equal("1 件ありました", Status);
            // Four written forms of one word share its ID: one list item.
            Search("たべ", true);
            Assert.Single(Items);
            Assert.StartsWith("食べる", Items[0]);
            // "nip" matches on the second reading rather than on the written word.
            Search("nip", true);
            Assert.Single(Items);
            Assert.StartsWith("日本", Items[0]);
            // Enter in the box searches too.
            Field<TextBox>("textBoxSchWord").Text = "あめ";
            // '\r' is the character that the Enter key delivers to KeyPress.
            Call("textBoxSchWord_KeyPress", null, new KeyPressEventArgs('\r'));
            Assert.StartsWith("雨", Items.Single());
        }

        [Fact]
        public void WordSearchPortugueseNoHitAndEmptyBox()
        {
            Search("ガト", false);
            Assert.StartsWith("gato", Items.Single());
            Search("c", false);
            Assert.Equal(4, Items.Length);
            Assert.Equal("4 件ありました", Status);
            Search("zzz", false);
            Assert.Empty(Items);
            Assert.Equal("単語が見つかりません", Status);
            // Searching with an empty box after a search leaves the previous four items in place.
            Search("c", false);
            Search("", false);
            Assert.Equal(4, Items.Length);
        }

        [Fact]
        public void CategorySearchFillsSortedList()
        {
            // Sorted by reading 1: あめ, いぬ, ねこ.
            CategorySearch("自然", true);
            // Only the first character of each item is compared, because the items carry more text
            // after the word.
            Assert.Equal(new[] { "雨", "犬", "猫" }, Items.Select(s => s.Substring(0, 1)).ToArray());
            Assert.Equal("3 件ありました", Status);
            CategorySearch("天気", false);
            Assert.StartsWith("chuva", Items.Single());
        }

        [Fact]
        public void ShowEntryWritesXmlAndReusesIt()
        {
            Search("猫", true);
            XmlDocument doc = ShowEntry("猫");
            Assert.Contains("Japonese1.xslt", doc.SelectSingleNode("processing-instruction('xml-stylesheet')").Value);
            Assert.Equal("猫", doc.SelectSingleNode("/WORDS/BASE/WORD").InnerText);
            Assert.Equal("ねこ", doc.SelectSingleNode("/WORDS/BASE/READ1").InnerText);
            Assert.Contains("B.1", doc.SelectSingleNode("//TITEM/TRANSID").InnerText);
            Assert.Contains("gato", doc.SelectSingleNode("//TITEM/TRANS").InnerText);
            Assert.Contains("AG.0101", doc.SelectSingleNode("//GROUP/@GROUPID").Value);
            // Showing the same entry again must write no new XML file.
            int files = Directory.GetFiles(XmlFolder).Length;
            Search("ねこ", true);
            ShowEntry("猫");
            Assert.Equal(files, Directory.GetFiles(XmlFolder).Length);
            // Several reading patterns of one word: each opens a reading-pattern group.
            Search("日本", true);
            // The entry for 日本 has two reading-pattern groups in its XML.
            Assert.Equal(2, ShowEntry("日本").SelectNodes("//PRGROUP").Count);
        }

        [Fact]
        public void LinksShowEntriesAndRunCategorySearches()
        {
            Search("猫", true);
            ShowEntry("猫");
            // "B.1" opens an entry, "A.6" opens another, and the "AG."/"BG." targets run category
            // searches instead.
            Link("B.1");
            Assert.Equal("gato", LastEntry().SelectSingleNode("/WORDS/BASE/WORD").InnerText);
            Link("A.6");
            Assert.Equal("雨", LastEntry().SelectSingleNode("/WORDS/BASE/WORD").InnerText);
            Link("AG.0102");
            Assert.StartsWith("雨", Items.Single());
            Link("BG.0201");
            Assert.Equal(2, Items.Length);
            // After a category search the form reloads the browser's own Url, which Mono's engineless
            // WebBrowser leaves null and then refuses (NullReferenceException, logged): a host limit.
            LogLength = LogSize();
        }

        [Fact]
        public void ClearEmptiesListAndKeepsShownEntries()
        {
            Search("猫", true);
            ShowEntry("猫");
            // A second shown entry, not the first in the cache, is kept whole too.
            Search("cão", false);
            ShowEntry("cão");
            // Clearing the list must leave the entries already shown, and their XML, intact.
            Call("buttonWordListClear_Click", null, EventArgs.Empty);
            Assert.Empty(Items);
            // The entry shown before is still whole: its links still resolve.
            Search("neko", true);
            Assert.Equal("猫", ShowEntry("猫").SelectSingleNode("/WORDS/BASE/WORD").InnerText);
            // 犬's translation cão is read from cão's cached group.
            Search("inu", true);
            Assert.Contains("cão", ShowEntry("犬").SelectSingleNode("//TRANSES").InnerText);
        }

        [Fact]
        public void HelpMenuAndDialogsOpen()
        {
            // The help button opens the help context menu, which is closed again at once.
            Call("ヘルプLToolStripButton_Click", null, EventArgs.Empty);
            ContextMenuStrip menu = Field<ContextMenuStrip>("contextMenuHelp");
            Assert.True(menu.Visible);
            menu.Close();
            Assert.True(File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\ことばの辞典 マニュアル.pdf"));
            // The version dialog shows the program's informational version: a plain number, not a revision hash.
            Assert.Equal("1.0.0", typeof(Form1).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion);
            // Each pair names a handler and the dialog field it is expected to show.
            foreach (var pair in new[] { Tuple.Create("ToolStripMenuItemHelpVer_Click", "dlgWDVerDialog"), Tuple.Create("toolStripButtonConfig_Click", "dlgWDConfig") })
            {
                Form dialog = Field<Form>(pair.Item2);
                bool shown = false;
                // The test relies on the handler not returning before the tick: the timer fires on
                // the UI thread, records whether the dialog is visible and closes it so that Call
                // can return; if the dialog never appears, shown stays false.
                Timer timer = new Timer { Interval = 200 };
                timer.Tick += (s, e) => { timer.Stop(); shown = dialog.Visible; dialog.Close(); };
                timer.Start();
                Call(pair.Item1, null, EventArgs.Empty);
                Assert.True(shown, pair.Item2);
            }
        }

        [Fact]
        public void QuitClosesAndRemovesXmlFolder()
        {
            Search("猫", true);
            ShowEntry("猫");
            // Quitting must dispose the form and delete the XML folder along with the files
            // written for the shown entry.
            Call("終了toolStripButton_Click", null, EventArgs.Empty);
            Assert.True(Form.IsDisposed);
            Assert.False(Directory.Exists(XmlFolder));
        }

        [Fact]
        public void ThumbnailButtonSearchesClipboardFromCategoryTab()
        {
            // Starts from tab 1, so the test can check that the button switches back to tab 0.
            Field<TabControl>("tabCtrlSearch").SelectTab(1);
            // The clipboard holds two lines, but only "comer" is searched, as the single list item
            // shows.
            Clipboard.SetText("comer\r\nbeber");
            ThumbnailToolBarButton button = Field<ThumbnailToolBarButton>("ThumbButtonSchLangB");
            // Reads the delegate held by the button's private Click event field and calls it
            // directly, as a press on the thumbnail button would.
            var click = (EventHandler<ThumbnailButtonClickedEventArgs>)typeof(ThumbnailToolBarButton).GetField("Click", Priv).GetValue(button);
            click(button, new ThumbnailButtonClickedEventArgs());
            Assert.Equal(0, Field<TabControl>("tabCtrlSearch").SelectedIndex);
            Assert.StartsWith("comer", Items.Single());
        }

        [Fact]
        public void SearchStringIsUtf8PercentEncoded()
        {
            // Surrounding spaces are trimmed and every UTF-8 byte is encoded, ASCII included: " 猫
            // " gives its three bytes and "ab" gives %61%62.
            Assert.Equal("%E7%8C%AB", Call("createSearchStrBytes", " 猫 "));
            Assert.Equal("%61%62", Call("createSearchStrBytes", "ab"));
        }
    }
}
