/*
 * Runs a two-sided dictionary window. Startup builds a category tree, loads two segment tables and
 * opens eight read-only FIsam files, four per side, which stay open until disposal. Word or
 * category searches fill the list box with WDWordGrp results. Opening one reads all its records,
 * writes them as an XML file with an XSLT instruction into a temp folder and shows it in the
 * WebBrowser. Links in that page are parsed in the Navigating handler into word IDs or category
 * codes that re-enter these same paths. ReadedWordList caches shown groups with their files, and
 * the Sch* fields carry the last search to the worker methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using System.Deployment.Application;
using WDDatas;
using PrivaDor;
using Microsoft.WindowsAPICodePack.Taskbar;


namespace WordDic
{
    public partial class Form1 : Form
    {
        private ToolStrip toolStripMain;
        private ToolStripButton QuittoolStripButton;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton CopyCToolStripButton;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton toolStripButtonConfig;
        private ToolStripButton HelpLToolStripButton;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainerSch;
        private TabControl tabCtrlSearch;
        private TabPage tabPageSchWord;
        private FlowLayoutPanel flowLayoutPanelSchWordSel;
        private Panel panelSchWord;
        private TextBox textBoxSchWord;
        private Button buttonSchWord;
        private TabPage tabPageSchGroup;
        private RadioButton radioButtonWordA;
        private RadioButton radioButtonWordB;
        private Label labelSchWord;
        /// <summary>
        /// Its items are the search results as WDWordGrp objects. chkWordList, the relation
        /// lookups, the double-click handler and schWordLstClear all cast items back to that type,
        /// so only groups may be added to it.
        /// </summary>
        private ListBox listBoxWordList;
        private FlowLayoutPanel flowLayoutPanelWordListBtns2;
        private Button buttonWordListClear;
        private FlowLayoutPanel flowLayoutPanelGroupLang;
        private RadioButton radioButtonGroupA;
        private RadioButton radioButtonGroupB;
        /// <summary>
        /// LoadGroupFile adds only WDGroupTreeNode objects here. The double-click handler, getGroup
        /// and getGroupChld cast nodes back to that type without checking.
        /// </summary>
        private TreeView treeViewGroupTree;
        /// <summary>
        /// Shows the generated XML pages. Its Navigating event is where clicks on links inside a
        /// word page become new lookups.
        /// </summary>
        private WebBrowser webBrowserBook;
        private StatusStrip statusStripMain;
        /// <summary>
        /// Set after a word search or a tree double-click from the list box count, using the two
        /// message strings assigned in ReadConfig.
        /// </summary>
        private ToolStripStatusLabel toolStripStatusLabelSchWordCnt;
        /// <summary>
        /// Created at the end of OpenDicFile rather than with the other controls, so it stays null
        /// when a dictionary file fails to open in the constructor.
        /// </summary>
        private WDConfig dlgWDConfig;
        /// <summary>
        /// Created in OpenDicFile next to the config dialog, under the same condition.
        /// </summary>
        private WDVerDialog dlgWDVerDialog;
        /// <summary>
        /// Shown by the help toolbar button just below that button, not attached to any control.
        /// </summary>
        private ContextMenuStrip contextMenuHelp;
        private ToolStripMenuItem ToolStripMenuItemHelpMan;
        private ToolStripMenuItem ToolStripMenuItemHelpVer;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Assigned as the browser's menu in InitializeComponent while the browser's own menu is
        /// disabled, so right-clicking the page offers copy and web lookups of the selected text or
        /// the page title.
        /// </summary>
        private ContextMenuStrip contextMenuStripBook;
        private ToolStripMenuItem toolStripMenuItemBookCopy;
        private ToolStripMenuItem toolStripMenuItemWebSearch;
        private ToolStripMenuItem ToolStripMenuItemWebSchSite1;
        private ToolStripMenuItem ToolStripMenuItemWebSchSite2;
        private ToolStripMenuItem ToolStripMenuItemWebEncyclopedia;
        private ToolStripMenuItem ToolStripMenuItemWebEncycro2;
        /// <summary>
        /// Assigned only by InitializeForms on Windows versions above 6.0; on older systems it
        /// stays null.
        /// </summary>
        private ThumbnailToolBarManager ThumbnailToolBarManagerWD;
        /// <summary>
        /// Taskbar thumbnail buttons that search the first clipboard line on side A or B. Like the
        /// manager, they exist only when InitializeForms adds them.
        /// </summary>
        private ThumbnailToolBarButton ThumbButtonSchLangA;
        private ThumbnailToolBarButton ThumbButtonSchLangB;
        /// <summary>
        /// Filled by ReadConfig with fixed values and absolute file paths. The read indexes, sort
        /// keys, display modes, file names and result messages used throughout the class all come
        /// from here.
        /// </summary>
        private WordDicCfg WDConfigParm;    // WordDic設定
        /// <summary>
        /// Temp folder for generated XML pages, set by CreateDatas to TEMP plus WDSch with a
        /// trailing backslash. getXMLFname appends a file name straight onto it, so the separator
        /// must stay.
        /// </summary>
        private string DispXMLForder;
        /// <summary>
        /// Side A segment rows as loaded by LoadSegmentFile. getSegment finds a row by segment ID
        /// and number while pages are written.
        /// </summary>
        private List<WDDatas.WDSegment> SegmentListA = null;    // 区分情報
        /// <summary>
        /// Side B rows, used by WordGrpDispB in the same way as the side A list.
        /// </summary>
        private List<WDDatas.WDSegment> SegmentListB = null;    // 区分情報
        /// <summary>
        /// The eight FIsam fields are opened read-only in OpenDicFile, read by the search and load
        /// methods, and disposed together in DeleteDatas. Any that failed to open stay null and are
        /// skipped there.
        /// </summary>
        private FIsam WordFileA = null;             // 単語情報(ｅ)
        private FIsam MeanFileA = null;             // 意味情報(ｅ)
        private FIsam TransFileA = null;            // 翻訳情報(ｅ)
        private FIsam RelationFileA = null;         // 関連語情報(ｅ)
        private FIsam WordFileB = null;             // 単語情報(ｐ)
        private FIsam MeanFileB = null;             // 意味情報(ｐ)
        private FIsam TransFileB = null;            // 翻訳情報(ｐ)
        private FIsam RelationFileB = null;         // 関連語情報(ｐ)
        /// <summary>
        /// Groups that already have an XML page. WordGrpDisp adds a group after writing its file,
        /// and reuse moves an entry to the end, so the most recently used group is last. Groups
        /// here are disposed in DeleteDatas and are spared by schWordLstClear.
        /// </summary>
        private List<WDWordGrp> ReadedWordList = null; // 表示した単語データ一覧

        // 以下は前回の検索情報の保持用
        private int SchMethod;                      // 検索方法
        /// <summary>
        /// 1 for side A, 2 for side B. It is passed into each new result group and read by the list
        /// double-click, so a result opens with the language of the search that produced it, not
        /// the radio button checked now.
        /// </summary>
        private int SchLanguage;                    // 検索言語
        /// <summary>
        /// Phase of the last search: 0 after a tree double-click, and 1, 2 or 3 for the three
        /// lookup passes of a word search.
        /// </summary>
        private int SchState;                       // 検索状態(単語検索時)
        /// <summary>
        /// Exact text of the search box at the last word search, untrimmed. WordSchA and WordSchB
        /// read it in every pass.
        /// </summary>
        private string SchWord;                     // 検索単語の保管
        /// <summary>
        /// Four-byte category key: two Gt bytes followed by two Lt bytes. The tree double-click
        /// builds it, or it comes from the four ASCII characters of an AG/BG link. GroupSchA/B use
        /// it as key 2 of the meaning file.
        /// </summary>
        private byte[] SchGroup;                    // 検索分類の保管

        /// <summary>
        /// Created once in CreateDatas. setSortOrder reconfigures it before each sort with the
        /// search mode and the two sort keys of the side searched.
        /// </summary>
        private WDWordSchListComparer WordSchListComparer;  // ソート

      /// <summary>
      /// Startup runs in a fixed order. CreateDatas prepares lists and the temp folder,
      /// InitializeForms adds taskbar buttons and ReadConfig fills WDConfigParm. Only after that
      /// can the group, segment and dictionary files be opened, because their paths come from
      /// WDConfigParm.
      /// </summary>
      public Form1()
      {
          // Windows フォーム デザイナで必要です。
          InitializeComponent();
          // A throw from any step skips all later steps and is only logged. The window still opens
          // with whatever was loaded up to that point, for example without the category tree or
          // with some dictionary files null.
          try
          {
              // 変数の初期化
              CreateDatas();
              // メニュー等初期化
              InitializeForms();
              // この処理は Load だと遅い。Initialize ならおK
              ReadConfig();
              // 分類ファイルの読込み
              LoadGroupFile();
              // 区分データの読込み
              LoadSegmentFile();
              // 辞書ファイルのオープン
              OpenDicFile();
          }
          catch (Exception exp)
          {
              // Writes the exception chain to debug.txt; nothing is shown to the user.
              ExceptionWrite(exp);
          }
      }

      /// <summary> 
      /// 使用中のリソースをすべてクリーンアップします。
      /// </summary>
      protected override void Dispose(bool disposing)
      {
          // disposing is true on a call from Dispose or Close. Only on that path are the temp XML
          // pages and the open dictionary files released.
          if (disposing)
          {
              // DeleteXmlFiles runs first and both calls share this try, so an exception while
              // deleting the temp folder skips DeleteDatas.
              try
              {
                  // 表示用テンポラリファイルの削除
                  DeleteXmlFiles();
                  // 単語表示データベクトルの削除
                  DeleteDatas();
              }
              catch(Exception exp)
              {
                  // Errors here are logged and not rethrown, so shutdown carries on into the
                  // finally block.
                  ExceptionWrite(exp);
              }
              finally
              {
                  // The finally block disposes the designer components and the base form even when
                  // the cleanup above failed.
                  if (components != null)
                  {
                      components.Dispose();
                  }
                  base.Dispose(disposing);
              }
          }
          else
          {
              // On the finalizer path only the base class is disposed; temp files and dictionary
              // files are left as they are.
              base.Dispose(disposing);
          }
      }

      #region Windows フォーム デザイナで生成されたコード

      /// <summary>
      /// デザイナ サポートに必要なメソッドです。コード エディタでこのメソッドの内容を
      /// 変更しないでください。
      /// </summary>
      private void InitializeComponent()
      {
          this.components = new System.ComponentModel.Container();
          // ResourceManager : ローカライズ呼出し
          System.ComponentModel.ComponentResourceManager resources
              = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
          this.toolStripMain = new System.Windows.Forms.ToolStrip();
          this.QuittoolStripButton = new System.Windows.Forms.ToolStripButton();
          this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
          this.CopyCToolStripButton = new System.Windows.Forms.ToolStripButton();
          this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
          this.toolStripButtonConfig = new System.Windows.Forms.ToolStripButton();
          this.HelpLToolStripButton = new System.Windows.Forms.ToolStripButton();
          this.splitContainer1 = new System.Windows.Forms.SplitContainer();
          this.splitContainerSch = new System.Windows.Forms.SplitContainer();
          this.tabCtrlSearch = new System.Windows.Forms.TabControl();
          this.tabPageSchWord = new System.Windows.Forms.TabPage();
          this.flowLayoutPanelSchWordSel = new System.Windows.Forms.FlowLayoutPanel();
          this.radioButtonWordA = new System.Windows.Forms.RadioButton();
          this.radioButtonWordB = new System.Windows.Forms.RadioButton();
          this.panelSchWord = new System.Windows.Forms.Panel();
          this.textBoxSchWord = new System.Windows.Forms.TextBox();
          this.buttonSchWord = new System.Windows.Forms.Button();
          this.labelSchWord = new System.Windows.Forms.Label();
          this.tabPageSchGroup = new System.Windows.Forms.TabPage();
          this.treeViewGroupTree = new System.Windows.Forms.TreeView();
          this.flowLayoutPanelGroupLang = new System.Windows.Forms.FlowLayoutPanel();
          this.radioButtonGroupA = new System.Windows.Forms.RadioButton();
          this.radioButtonGroupB = new System.Windows.Forms.RadioButton();
          this.listBoxWordList = new System.Windows.Forms.ListBox();
          this.flowLayoutPanelWordListBtns2 = new System.Windows.Forms.FlowLayoutPanel();
          this.buttonWordListClear = new System.Windows.Forms.Button();
          this.webBrowserBook = new System.Windows.Forms.WebBrowser();
          this.contextMenuStripBook = new System.Windows.Forms.ContextMenuStrip(this.components);
          this.toolStripMenuItemBookCopy = new System.Windows.Forms.ToolStripMenuItem();
          this.toolStripMenuItemWebSearch = new System.Windows.Forms.ToolStripMenuItem();
          this.ToolStripMenuItemWebSchSite1 = new System.Windows.Forms.ToolStripMenuItem();
          this.ToolStripMenuItemWebSchSite2 = new System.Windows.Forms.ToolStripMenuItem();
          this.ToolStripMenuItemWebEncyclopedia = new System.Windows.Forms.ToolStripMenuItem();
          this.ToolStripMenuItemWebEncycro2 = new System.Windows.Forms.ToolStripMenuItem();
          this.statusStripMain = new System.Windows.Forms.StatusStrip();
          this.toolStripStatusLabelSchWordCnt = new System.Windows.Forms.ToolStripStatusLabel();
          this.contextMenuHelp = new System.Windows.Forms.ContextMenuStrip(this.components);
          this.ToolStripMenuItemHelpMan = new System.Windows.Forms.ToolStripMenuItem();
          this.ToolStripMenuItemHelpVer = new System.Windows.Forms.ToolStripMenuItem();
          this.toolStripMain.SuspendLayout();
          this.splitContainer1.Panel1.SuspendLayout();
          this.splitContainer1.Panel2.SuspendLayout();
          this.splitContainer1.SuspendLayout();
          this.splitContainerSch.Panel1.SuspendLayout();
          this.splitContainerSch.Panel2.SuspendLayout();
          this.splitContainerSch.SuspendLayout();
          this.tabCtrlSearch.SuspendLayout();
          this.tabPageSchWord.SuspendLayout();
          this.flowLayoutPanelSchWordSel.SuspendLayout();
          this.panelSchWord.SuspendLayout();
          this.tabPageSchGroup.SuspendLayout();
          this.flowLayoutPanelGroupLang.SuspendLayout();
          this.flowLayoutPanelWordListBtns2.SuspendLayout();
          this.contextMenuStripBook.SuspendLayout();
          this.statusStripMain.SuspendLayout();
          this.contextMenuHelp.SuspendLayout();
          this.SuspendLayout();
          // 
          // toolStripMain
          // 
          this.toolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.QuittoolStripButton,
            this.toolStripSeparator1,
            this.CopyCToolStripButton,
            this.toolStripSeparator2,
            this.toolStripButtonConfig,
            this.HelpLToolStripButton});
          resources.ApplyResources(this.toolStripMain, "toolStripMain");
          this.toolStripMain.Name = "toolStripMain";
          // 
          // 終了ToolStripButton
          // 
          resources.ApplyResources(this.QuittoolStripButton, "QuittoolStripButton");
          this.QuittoolStripButton.Name = "QuittoolStripButton";
          this.QuittoolStripButton.Click += new System.EventHandler(this.終了toolStripButton_Click);
          // 
          // toolStripSeparator1
          // 
          this.toolStripSeparator1.Name = "toolStripSeparator1";
          resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
          // 
          // コピーCToolStripButton
          // 
          this.CopyCToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
          resources.ApplyResources(this.CopyCToolStripButton, "CopyCToolStripButton");
          this.CopyCToolStripButton.Name = "CopyCToolStripButton";
          this.CopyCToolStripButton.Click += new System.EventHandler(this.コピーCToolStripButton_Click);
          // 
          // toolStripSeparator2
          // 
          this.toolStripSeparator2.Name = "toolStripSeparator2";
          resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
          // 
          // toolStripButtonConfig
          // 
          this.toolStripButtonConfig.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
          resources.ApplyResources(this.toolStripButtonConfig, "toolStripButtonConfig");
          this.toolStripButtonConfig.Name = "toolStripButtonConfig";
          this.toolStripButtonConfig.Click += new System.EventHandler(this.toolStripButtonConfig_Click);
          // 
          // ヘルプLToolStripButton
          // 
          this.HelpLToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
          resources.ApplyResources(this.HelpLToolStripButton, "HelpLToolStripButton");
          this.HelpLToolStripButton.Name = "HelpLToolStripButton";
          this.HelpLToolStripButton.Click += new System.EventHandler(this.ヘルプLToolStripButton_Click);
          // 
          // splitContainer1
          // 
          resources.ApplyResources(this.splitContainer1, "splitContainer1");
          this.splitContainer1.Name = "splitContainer1";
          // 
          // splitContainer1.Panel1
          // 
          this.splitContainer1.Panel1.Controls.Add(this.splitContainerSch);
          // 
          // splitContainer1.Panel2
          // 
          this.splitContainer1.Panel2.Controls.Add(this.webBrowserBook);
          // 
          // splitContainerSch
          // 
          resources.ApplyResources(this.splitContainerSch, "splitContainerSch");
          this.splitContainerSch.Name = "splitContainerSch";
          // 
          // splitContainerSch.Panel1
          // 
          this.splitContainerSch.Panel1.Controls.Add(this.tabCtrlSearch);
          // 
          // splitContainerSch.Panel2
          // 
          this.splitContainerSch.Panel2.Controls.Add(this.listBoxWordList);
          this.splitContainerSch.Panel2.Controls.Add(this.flowLayoutPanelWordListBtns2);
          // 
          // tabCtrlSearch
          // 
          this.tabCtrlSearch.Controls.Add(this.tabPageSchWord);
          this.tabCtrlSearch.Controls.Add(this.tabPageSchGroup);
          resources.ApplyResources(this.tabCtrlSearch, "tabCtrlSearch");
          this.tabCtrlSearch.Name = "tabCtrlSearch";
          this.tabCtrlSearch.SelectedIndex = 0;
          // 
          // tabPageSchWord
          // 
          this.tabPageSchWord.Controls.Add(this.flowLayoutPanelSchWordSel);
          this.tabPageSchWord.Controls.Add(this.panelSchWord);
          this.tabPageSchWord.Controls.Add(this.labelSchWord);
          resources.ApplyResources(this.tabPageSchWord, "tabPageSchWord");
          this.tabPageSchWord.Name = "tabPageSchWord";
          this.tabPageSchWord.UseVisualStyleBackColor = true;
          // 
          // flowLayoutPanelSchWordSel
          // 
          this.flowLayoutPanelSchWordSel.Controls.Add(this.radioButtonWordA);
          this.flowLayoutPanelSchWordSel.Controls.Add(this.radioButtonWordB);
          resources.ApplyResources(this.flowLayoutPanelSchWordSel, "flowLayoutPanelSchWordSel");
          this.flowLayoutPanelSchWordSel.Name = "flowLayoutPanelSchWordSel";
          // 
          // radioButtonWordA
          // 
          resources.ApplyResources(this.radioButtonWordA, "radioButtonWordA");
          this.radioButtonWordA.Checked = true;
          this.radioButtonWordA.Name = "radioButtonWordA";
          this.radioButtonWordA.TabStop = true;
          this.radioButtonWordA.UseVisualStyleBackColor = true;
          // 
          // radioButtonWordB
          // 
          resources.ApplyResources(this.radioButtonWordB, "radioButtonWordB");
          this.radioButtonWordB.Name = "radioButtonWordB";
          this.radioButtonWordB.UseVisualStyleBackColor = true;
          // 
          // panelSchWord
          // 
          this.panelSchWord.Controls.Add(this.textBoxSchWord);
          this.panelSchWord.Controls.Add(this.buttonSchWord);
          resources.ApplyResources(this.panelSchWord, "panelSchWord");
          this.panelSchWord.Name = "panelSchWord";
          // 
          // textBoxSchWord
          // 
          resources.ApplyResources(this.textBoxSchWord, "textBoxSchWord");
          this.textBoxSchWord.Name = "textBoxSchWord";
          this.textBoxSchWord.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxSchWord_KeyPress);
          // 
          // buttonSchWord
          // 
          resources.ApplyResources(this.buttonSchWord, "buttonSchWord");
          this.buttonSchWord.Name = "buttonSchWord";
          this.buttonSchWord.UseVisualStyleBackColor = true;
          this.buttonSchWord.Click += new System.EventHandler(this.buttonSchWord_Click);
          // 
          // labelSchWord
          // 
          resources.ApplyResources(this.labelSchWord, "labelSchWord");
          this.labelSchWord.Name = "labelSchWord";
          // 
          // tabPageSchGroup
          // 
          this.tabPageSchGroup.Controls.Add(this.treeViewGroupTree);
          this.tabPageSchGroup.Controls.Add(this.flowLayoutPanelGroupLang);
          resources.ApplyResources(this.tabPageSchGroup, "tabPageSchGroup");
          this.tabPageSchGroup.Name = "tabPageSchGroup";
          this.tabPageSchGroup.UseVisualStyleBackColor = true;
          // 
          // treeViewGroupTree
          // 
          resources.ApplyResources(this.treeViewGroupTree, "treeViewGroupTree");
          this.treeViewGroupTree.Name = "treeViewGroupTree";
          this.treeViewGroupTree.DoubleClick += new System.EventHandler(this.treeViewGroupTree_DoubleClick);
          // 
          // flowLayoutPanelGroupLang
          // 
          this.flowLayoutPanelGroupLang.Controls.Add(this.radioButtonGroupA);
          this.flowLayoutPanelGroupLang.Controls.Add(this.radioButtonGroupB);
          resources.ApplyResources(this.flowLayoutPanelGroupLang, "flowLayoutPanelGroupLang");
          this.flowLayoutPanelGroupLang.Name = "flowLayoutPanelGroupLang";
          // 
          // radioButtonGroupA
          // 
          resources.ApplyResources(this.radioButtonGroupA, "radioButtonGroupA");
          this.radioButtonGroupA.Checked = true;
          this.radioButtonGroupA.Name = "radioButtonGroupA";
          this.radioButtonGroupA.TabStop = true;
          this.radioButtonGroupA.UseVisualStyleBackColor = true;
          // 
          // radioButtonGroupB
          // 
          resources.ApplyResources(this.radioButtonGroupB, "radioButtonGroupB");
          this.radioButtonGroupB.Name = "radioButtonGroupB";
          this.radioButtonGroupB.UseVisualStyleBackColor = true;
          // 
          // listBoxWordList
          // 
          this.listBoxWordList.BorderStyle = System.Windows.Forms.BorderStyle.None;
          resources.ApplyResources(this.listBoxWordList, "listBoxWordList");
          this.listBoxWordList.FormattingEnabled = true;
          this.listBoxWordList.Name = "listBoxWordList";
          this.listBoxWordList.DoubleClick += new System.EventHandler(this.listBoxWordList_DoubleClick);
          // 
          // flowLayoutPanelWordListBtns2
          // 
          this.flowLayoutPanelWordListBtns2.Controls.Add(this.buttonWordListClear);
          resources.ApplyResources(this.flowLayoutPanelWordListBtns2, "flowLayoutPanelWordListBtns2");
          this.flowLayoutPanelWordListBtns2.Name = "flowLayoutPanelWordListBtns2";
          // 
          // buttonWordListClear
          // 
          resources.ApplyResources(this.buttonWordListClear, "buttonWordListClear");
          this.buttonWordListClear.Name = "buttonWordListClear";
          this.buttonWordListClear.UseVisualStyleBackColor = true;
          this.buttonWordListClear.Click += new System.EventHandler(this.buttonWordListClear_Click);
          // 
          // webBrowserBook
          // 
          this.webBrowserBook.ContextMenuStrip = this.contextMenuStripBook;
          resources.ApplyResources(this.webBrowserBook, "webBrowserBook");
          this.webBrowserBook.IsWebBrowserContextMenuEnabled = false;
          this.webBrowserBook.MinimumSize = new System.Drawing.Size(20, 18);
          this.webBrowserBook.Name = "webBrowserBook";
          this.webBrowserBook.Url = new System.Uri("", System.UriKind.Relative);
          this.webBrowserBook.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowserBook_Navigating);
          // 
          // contextMenuStripBook
          // 
          this.contextMenuStripBook.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemBookCopy,
            this.toolStripMenuItemWebSearch,
            this.ToolStripMenuItemWebEncyclopedia});
          this.contextMenuStripBook.Name = "contextMenuStripNote";
          resources.ApplyResources(this.contextMenuStripBook, "contextMenuStripBook");
          // 
          // toolStripMenuItemBookCopy
          // 
          this.toolStripMenuItemBookCopy.Name = "toolStripMenuItemBookCopy";
          resources.ApplyResources(this.toolStripMenuItemBookCopy, "toolStripMenuItemBookCopy");
          this.toolStripMenuItemBookCopy.Click += new System.EventHandler(this.toolStripMenuItemBookCopy_Click);
          // 
          // toolStripMenuItemWebSearch
          // 
          this.toolStripMenuItemWebSearch.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemWebSchSite1,
            this.ToolStripMenuItemWebSchSite2});
          this.toolStripMenuItemWebSearch.Name = "toolStripMenuItemWebSearch";
          resources.ApplyResources(this.toolStripMenuItemWebSearch, "toolStripMenuItemWebSearch");
          // 
          // ToolStripMenuItemWebSchSite1
          // 
          this.ToolStripMenuItemWebSchSite1.Name = "ToolStripMenuItemWebSchSite1";
          resources.ApplyResources(this.ToolStripMenuItemWebSchSite1, "ToolStripMenuItemWebSchSite1");
          this.ToolStripMenuItemWebSchSite1.Click += new System.EventHandler(this.ToolStripMenuItemWebSchSite1_Click);
          // 
          // ToolStripMenuItemWebSchSite2
          // 
          this.ToolStripMenuItemWebSchSite2.Name = "ToolStripMenuItemWebSchSite2";
          resources.ApplyResources(this.ToolStripMenuItemWebSchSite2, "ToolStripMenuItemWebSchSite2");
          this.ToolStripMenuItemWebSchSite2.Click += new System.EventHandler(this.ToolStripMenuItemWebSchSite2_Click);
          // 
          // ToolStripMenuItemWebEncyclopedia
          // 
          this.ToolStripMenuItemWebEncyclopedia.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemWebEncycro2});
          this.ToolStripMenuItemWebEncyclopedia.Name = "ToolStripMenuItemWebEncyclopedia";
            resources.ApplyResources(this.ToolStripMenuItemWebEncyclopedia, "ToolStripMenuItemWebEncyclopedia");

            // 
            // ToolStripMenuItemWebEncycro2
            // 
            this.ToolStripMenuItemWebEncycro2.Name = "ToolStripMenuItemWebEncycro2";
            resources.ApplyResources(this.ToolStripMenuItemWebEncycro2, "ToolStripMenuItemWebEncycro2");
            this.ToolStripMenuItemWebEncycro2.Click += new System.EventHandler(this.ToolStripMenuItemWebEncycro2_Click);
          // 
          // statusStripMain
          // 
            this.statusStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelSchWordCnt});
          resources.ApplyResources(this.statusStripMain, "statusStripMain");
          this.statusStripMain.Name = "statusStripMain";
          // 
          // toolStripStatusLabelSchWordCnt
          // 
          this.toolStripStatusLabelSchWordCnt.Name = "toolStripStatusLabelSchWordCnt";
          resources.ApplyResources(this.toolStripStatusLabelSchWordCnt, "toolStripStatusLabelSchWordCnt");
          // 
          // contextMenuHelp
          // 
          this.contextMenuHelp.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemHelpMan,
            this.ToolStripMenuItemHelpVer});
          this.contextMenuHelp.Name = "contextMenuHelp";
          resources.ApplyResources(this.contextMenuHelp, "contextMenuHelp");
          // 
          // ToolStripMenuItemHelpMan
          // 
          this.ToolStripMenuItemHelpMan.Name = "ToolStripMenuItemHelpMan";
          resources.ApplyResources(this.ToolStripMenuItemHelpMan, "ToolStripMenuItemHelpMan");
          this.ToolStripMenuItemHelpMan.Click += new System.EventHandler(this.ToolStripMenuItemHelpMan_Click);
          // 
          // ToolStripMenuItemHelpVer
          // 
          this.ToolStripMenuItemHelpVer.Name = "ToolStripMenuItemHelpVer";
          resources.ApplyResources(this.ToolStripMenuItemHelpVer, "ToolStripMenuItemHelpVer");
          this.ToolStripMenuItemHelpVer.Click += new System.EventHandler(this.ToolStripMenuItemHelpVer_Click);
            // 
            // Form1
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStripMain);
            this.Controls.Add(this.statusStripMain);
            this.Name = "Form1";
          this.toolStripMain.ResumeLayout(false);
          this.toolStripMain.PerformLayout();
          this.splitContainer1.Panel1.ResumeLayout(false);
          this.splitContainer1.Panel2.ResumeLayout(false);
          this.splitContainer1.ResumeLayout(false);
          this.splitContainerSch.Panel1.ResumeLayout(false);
          this.splitContainerSch.Panel2.ResumeLayout(false);
          this.splitContainerSch.ResumeLayout(false);
          this.tabCtrlSearch.ResumeLayout(false);
          this.tabPageSchWord.ResumeLayout(false);
          this.tabPageSchWord.PerformLayout();
          this.flowLayoutPanelSchWordSel.ResumeLayout(false);
          this.flowLayoutPanelSchWordSel.PerformLayout();
          this.panelSchWord.ResumeLayout(false);
          this.panelSchWord.PerformLayout();
          this.tabPageSchGroup.ResumeLayout(false);
          this.flowLayoutPanelGroupLang.ResumeLayout(false);
          this.flowLayoutPanelGroupLang.PerformLayout();
          this.flowLayoutPanelWordListBtns2.ResumeLayout(false);
          this.contextMenuStripBook.ResumeLayout(false);
          this.statusStripMain.ResumeLayout(false);
          this.statusStripMain.PerformLayout();
          this.contextMenuHelp.ResumeLayout(false);
          this.ResumeLayout(false);
          this.PerformLayout();
      } // End of InitializeComponent
      #endregion

      #region ToolStrip関連項目
      // -----終了-----
      private void 終了toolStripButton_Click(object sender, EventArgs e)
      {
          // Closing the form leads to Dispose(true), which deletes the generated pages and closes
          // the dictionary files.
          Close();
      }
	
      // -----コピー-----
      private void コピーCToolStripButton_Click(object sender, EventArgs e)
      {
          // Copies the page selection, or the page title when nothing is selected, through the
          // same path as the context-menu copy item.
          BookWordCopy();
      }
    
      // -----設定-----
      private void toolStripButtonConfig_Click(object sender, EventArgs e)
      {
          // The dialog result is not used here. The dialog object is created at the end of
          // OpenDicFile and is null when that method stopped early.
          dlgWDConfig.ShowDialog();
      }

      // -----ヘルプ-----
      private void ヘルプLToolStripButton_Click(object sender, EventArgs e)
      {
          // マニュアル・バージョン情報のメニューをボタンの下に表示
          contextMenuHelp.Show(toolStripMain, HelpLToolStripButton.Bounds.Left, HelpLToolStripButton.Bounds.Bottom);
      }

      // -----取説-----
      private void ToolStripMenuItemHelpMan_Click(object sender, EventArgs e)
      {
          string filename;
          // The manual's path is the executable's folder plus a fixed PDF file name; it does not
          // go through getFilePathName.
          filename = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\ことばの辞典 マニュアル.pdf";
          // Process.Start on a document path opens it with the program associated with its
          // extension. A missing file throws out of this handler without being logged.
          System.Diagnostics.Process.Start(filename);
      }

      // -----バージョン情報-----
      private void ToolStripMenuItemHelpVer_Click(object sender, EventArgs e)
      {
          // Modal version dialog, also created only when OpenDicFile finished.
          dlgWDVerDialog.ShowDialog();
      }
      #endregion

      #region 検索タブの単語テキストボックス関係
      /// <summary>
      /// Only Enter starts a search from the text box; every other key is left to normal editing.
      /// </summary>
      private void textBoxSchWord_KeyPress(object sender, KeyPressEventArgs e)
      {
          // エンターキーが押されたとき
          if(e.KeyChar == '\r')
          {
              // Enter arrives as '\r' in KeyPress. WordSearch does nothing when the box is empty.
              WordSearch();     // 単語検索
              e.Handled = true;  // BEEP音が鳴るのを防ぐ
          }
      }

      private void buttonSchWord_Click(object sender, EventArgs e)
      {
          // The button and the Enter key both call WordSearch, and the taskbar buttons reach it
          // through PerformClick on this button.
          WordSearch();     // 単語検索
      }
      #endregion

      #region 単語検索グループ
      /// <summary>
      /// Opens a result by loading its records and then displaying them. Each side has its own pair
      /// of methods because each has its own files, stylesheet and segment table.
      /// </summary>
      private void listBoxWordList_DoubleClick(object sender, EventArgs e)
      {
          try
          {
              // A double-click on empty space leaves SelectedItem null, and then nothing happens.
              if (listBoxWordList.SelectedItem != null)
              {
                  WDWordGrp TmpGrp = (WDWordGrp)listBoxWordList.SelectedItem;
                  // SchLanguage decides the side rather than the radio buttons, because the listed
                  // items were built by the last search and belong to its side.
                  if (SchLanguage == 1)
                  {
                      // ワ_和
                      WordGrpLoadA(TmpGrp);
                      // Load must come before display. WordGrpDispA needs the word, meaning,
                      // translation and relation records that WordGrpLoadA adds, or the XML file
                      // name it copies from an earlier display.
                      WordGrpDispA(TmpGrp);
                  }
                  else
                  {
                      // ポ_和
                      WordGrpLoadB(TmpGrp);
                      // Same load-then-display pairing for side B.
                      WordGrpDispB(TmpGrp);
                  }
              }
          }
          catch (Exception exp)
          {
              // Any failure while reading or writing the page is logged, and the browser keeps
              // showing its previous page.
              ExceptionWrite(exp);
          }
      }

      // -----リストクリア-----
      private void buttonWordListClear_Click(object sender, EventArgs e)
      {
          try
          {
              // リストクリア
              schWordLstClear();
          }
          catch(Exception exp)
          {
              // If disposing an old group throws, Clear is never reached and the list keeps its
              // items.
              ExceptionWrite(exp);
          }
      }
      #endregion

      #region 本文BS(WebBrowser)
      /// <summary>
      /// Every navigation passes through here, including those this class starts by setting Url.
      /// The navigation is never cancelled here. Targets ending in .xml load normally, and every
      /// other target is treated as a command link.
      /// </summary>
      private void webBrowserBook_Navigating(object sender, WebBrowserNavigatingEventArgs e)
      {
          String FileName = null;
          WordDicException ErrExp;

          try
          {
              // URLの最後のスラッシュ後を取得してリンクの対象を特定する
              // 移動先URLからファイル名を取得できないとき、イベントを抜ける
              try
              {
                  // GetFileName keeps the text after the last slash. A link to .../A.1234 gives
                  // "A.1234", and a generated page gives a name such as "WD2033560.xml".
                  FileName = System.IO.Path.GetFileName(e.Url.ToString());
              }
              catch (Exception tmpExp)
              {
                  // ErrorCode names the method and ErrorCode2 the failing step. ExceptionWrite
                  // prints the pair as, for example, "31501-1".
                  ErrExp = new WordDicException("移動先URL取得時にエラーが発生しました。", tmpExp);
                  ErrExp.ErrorCode = 31501;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
                  // Rethrown to the outer catch, which logs it while the browser navigation goes
                  // on.
                  throw ErrExp;
              }

              // 移動先のファイルがXMLのとき(おそらく最初のとき)は普通に表示する。
              if (String.Compare(System.IO.Path.GetExtension(FileName), ".xml", true) != 0)
              {
                  // The comparison ignores case, so ".XML" also counts as a page. A link like
                  // "AG.0102" has the extension ".0102" and goes to BrowserLinkChk.
                  BrowserLinkChk(FileName);
              }
          }
          catch (Exception exp)
          {
              // Bad links end here: BrowserLinkChk throws a WordDicException, which is logged and
              // otherwise ignored.
              ExceptionWrite(exp);
          }
      }
      #endregion

      #region 分類検索タブのTreeView関係
      /// <summary>
      /// Runs a category search for the double-clicked tree node on the side chosen by the group
      /// tab's radio buttons, then sorts the results and shows their count.
      /// </summary>
      private void treeViewGroupTree_DoubleClick(object sender, EventArgs e)
      {
          bool BlnFlg = true;
          WordDicException ErrExp;

          // A double-click can come without a selected node, and then nothing happens.
          if (this.treeViewGroupTree.SelectedNode != null)
          {
              // Every node in the tree is a WDGroupTreeNode, including the root built from the
              // first group record.
              WDGroupTreeNode TmpGrp = (WDGroupTreeNode)treeViewGroupTree.SelectedNode;
              if (this.SchGroup != null)
              {
                  this.SchGroup = null;
              }
              // The key is rebuilt for each search. getGroupGt is handed the 4-byte array, then
              // the Lt bytes are copied to positions 2 and 3. This gives the Gt+Lt layout that
              // WordGrpDisp writes into AG/BG links and that WordGroupSch rebuilds from them.
              this.SchGroup = new byte[4];
              TmpGrp.getGroupGt(this.SchGroup);
              Buffer.BlockCopy(TmpGrp.getGroupLt(null),0,this.SchGroup,2,2);
              this.SchMethod = 2;          // 分類検索
              // The group tab has its own pair of radio buttons. They decide the side here, while
              // the word tab's pair is used by WordSearch.
              if (this.radioButtonGroupA.Checked == BlnFlg)
              {
                  this.SchLanguage = 1; // ワ_和
              }
              else
              {
                  this.SchLanguage = 2; // ポ_和
              }
              this.SchState = 0;
              try
              {
                  // Sorted is switched off before clearing because the comparer orders the list
                  // below. With Sorted on, the list box would place items by their text instead.
                  try
                  {
                      // ソート解除
                      this.listBoxWordList.Sorted = false;
                      // リストクリア
                      schWordLstClear();
                  }
                  catch (Exception exp)
                  {
                      // リストクリアでエラーが出った場合
                      ErrExp = new WordDicException("分類検索の前処理でエラーが発生しました。", exp);
                      ErrExp.ErrorCode = 31601;    // 呼出し元のエラーコードを設定
                      ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
                      throw ErrExp;
                  }
                  // Repainting stops while items are added and sorted; the finally block below
                  // calls EndUpdate even after an error.
                  this.listBoxWordList.BeginUpdate();

                  // The A and B branches differ only in the worker method and in the sort keys
                  // taken from WDConfigParm.
                  if (this.SchLanguage == 1)
                  {
                      // ワ_和
                      GroupSchA();
                      // 単語リストのソート
                      WordSchListComparer.setSortOrder(WDWordSchListComparer.schGrp, WDConfigParm.WordListSortA1, WDConfigParm.WordListSortA2);
                      // ArrayList.Adapter wraps the list box's item collection so that
                      // ArrayList.Sort can reorder it in place with the IComparer. With
                      // ReadConfig's values, side A is sorted by key 2, then key 1.
                      System.Collections.ArrayList.Adapter(
                          this.listBoxWordList.Items).Sort(
                          WordSchListComparer);
                  }
                  else
                  {
                      // ポ_和
                      GroupSchB();
                      // 単語リストのソート
                      WordSchListComparer.setSortOrder(WDWordSchListComparer.schGrp, WDConfigParm.WordListSortB1, WDConfigParm.WordListSortB2);
                      System.Collections.ArrayList.Adapter(
                          this.listBoxWordList.Items).Sort(
                          WordSchListComparer);
                  }

                  // 検索結果件数の表示
                  if (this.listBoxWordList.Items.Count == 0)
                  {
                      // WordSchZero is the no-result message. Otherwise WordSchAny is formatted
                      // with the count, so 12 results put 12 into its {0}.
                      this.toolStripStatusLabelSchWordCnt.Text = WDConfigParm.WordSchZero;
                  }
                  else
                  {
                      this.toolStripStatusLabelSchWordCnt.Text = String.Format(WDConfigParm.WordSchAny, this.listBoxWordList.Items.Count);
                  }
              }
              catch (Exception exp)
              {
                  // Errors from either worker or the sort are logged. Items added before the error
                  // stay in the list unsorted, and the status text keeps the previous count.
                  ExceptionWrite(exp);
              }
              finally
              {
                  this.listBoxWordList.EndUpdate();
              }
          }
      }
      #endregion

      #region 辞書本文関係のイベント
      private void toolStripMenuItemBookCopy_Click(object sender, EventArgs e)
      {

          // An empty title is taken to mean no word page is loaded. Clipboard.SetText refuses
          // empty text, so the title fallback of GetProcWord would fail without this check.
          if (this.webBrowserBook.Document.Title != "")
          {
              BookWordCopy();
          }
      }

      /// <summary>
      /// Opens a web search for the selected text or the page title in the user's default browser.
      /// </summary>
      private void ToolStripMenuItemWebSchSite1_Click(object sender, EventArgs e)
      {
          string encodeWord;

          if (this.webBrowserBook.Document.Title != "")
          {
             // GetProcWord returns the selected text, or the page title when nothing is selected.
             // The word is percent-encoded as UTF-8 bytes so it can be appended directly to a
             // query URL.
             encodeWord = createSearchStrBytes(GetProcWord());
             // Process.Start with an http address hands it to the shell, which opens the default
             // browser; no result comes back to this form.
             System.Diagnostics.Process.Start(@"http://www.bing.com/search?q=" + encodeWord);
          }
      }

      /// <summary>
      /// Second search site, with the same steps and title check as the first.
      /// </summary>
      private void ToolStripMenuItemWebSchSite2_Click(object sender, EventArgs e)
      {
          string encodeWord;

          if (this.webBrowserBook.Document.Title != "")
          {
              encodeWord = createSearchStrBytes(GetProcWord());
              System.Diagnostics.Process.Start(@"http://www.google.co.jp/search?hl=ja&q=" + encodeWord);
          }
      }

      private void ToolStripMenuItemWebEncycro1_Click(object sender, EventArgs e)
      {
          string encodeWord;

          if (this.webBrowserBook.Document.Title != "")
          {
              encodeWord = createSearchStrBytes(GetProcWord());
              System.Diagnostics.Process.Start(@"http://jp.encarta.msn.com/encnet/refpages/search.aspx?q=" + encodeWord);
          }
     }

      /// <summary>
      /// Encyclopedia lookup. The encoded word becomes the last path segment of the page address,
      /// and since spaces become %20, a multi-word selection stays one segment.
      /// </summary>
      private void ToolStripMenuItemWebEncycro2_Click(object sender, EventArgs e)
      {
          string encodeWord;

          if (this.webBrowserBook.Document.Title != "")
          {
              encodeWord = createSearchStrBytes(GetProcWord());
              System.Diagnostics.Process.Start(@"http://ja.wikipedia.org/wiki/" + encodeWord);
          }
      }

      #endregion

      /// <summary>
      /// Taskbar button for a side A search of the clipboard text. It puts the first line into the
      /// search box, selects side A and clicks the search button, so the whole word-search path
      /// runs as if the word had been typed.
      /// </summary>
      private void ThumbButtonSchLangA_Click(object sender, ThumbnailButtonClickedEventArgs e)
      {
          bool BlnFlg = true;
          string sTmpRcv;
          string[] TmpAry;
         string[] TmpSep = { "\n" };

          // GetText returns an empty string when the clipboard holds no text, and the check below
          // turns that into a no-op.
          sTmpRcv = System.Windows.Forms.Clipboard.GetText();
          if (String.IsNullOrEmpty(sTmpRcv) != BlnFlg)
          {
              // Example: "casa\r\nmesa" splits into "casa\r" and "mesa", and only the first is
              // kept.
              TmpAry = sTmpRcv.Split(TmpSep, System.StringSplitOptions.RemoveEmptyEntries);
              // Only the first line is used. Trim also removes a trailing '\r' left by splitting
              // CRLF text on '\n'. Newlines alone leave the box empty, and nothing is searched.
              textBoxSchWord.Text = TmpAry.Length > 0 ? TmpAry[0].Trim() : String.Empty;
              // Checking this radio button is what makes WordSearch set SchLanguage to 1.
              radioButtonWordA.Checked = true;
              // The word tab is selected and the window activated, because the click comes from
              // the taskbar while the form may be in the background. The tab comes first: a hidden
              // button ignores PerformClick.
              this.tabCtrlSearch.SelectTab(0);
              // PerformClick raises Click synchronously, so the search has finished before
              // Activate runs.
              buttonSchWord.PerformClick();
              this.Activate();
          }
      }

      /// <summary>
      /// Side B twin of the handler above. The only difference is radioButtonWordB, so WordSearch
      /// sets SchLanguage to 2.
      /// </summary>
      private void ThumbButtonSchLangB_Click(object sender, ThumbnailButtonClickedEventArgs e)
      {
          bool BlnFlg = true;
          string sTmpRcv;
          string[] TmpAry;
          string[] TmpSep = { "\n" };

          sTmpRcv = System.Windows.Forms.Clipboard.GetText();
          if (String.IsNullOrEmpty(sTmpRcv) != BlnFlg)
          {
              TmpAry = sTmpRcv.Split(TmpSep, System.StringSplitOptions.RemoveEmptyEntries);
              textBoxSchWord.Text = TmpAry.Length > 0 ? TmpAry[0].Trim() : String.Empty;
              radioButtonWordB.Checked = true;
              this.tabCtrlSearch.SelectTab(0);
              buttonSchWord.PerformClick();
              this.Activate();
          }
      }
      #region private function

      // *** 配列の初期化用の処理 ***
      private void CreateDatas()
      {
          // 検索単語リスト一覧
          this.ReadedWordList = new List<WDWordGrp>();
          // ListBox用ソート一覧
          this.WordSchListComparer = new WDWordSchListComparer();

          // 表示用テンポラリファイルのフォルダ名
          string strTemp = string.Format("{0}\\{1}",Environment.GetEnvironmentVariable("TEMP"), "WDSch\\");
          // With TEMP set to C:\Temp this gives C:\Temp\WDSch\. Every run uses the same path, so
          // pages left by an earlier run are removed below.
          DispXMLForder = strTemp;
          // 表示用テンポラリファイルのフォルダが存在しない場合は作成
          // フォルダが存在する場合は、ファイルを削除
          if (!System.IO.Directory.Exists(strTemp))
          {
              // On first use only the folder is needed; there is nothing to delete.
              System.IO.Directory.CreateDirectory(DispXMLForder);
          }
          else
          {

              // DeleteXmlFiles also deletes the folder, and XmlTextWriter writes into this path,
              // so the folder is created again.
              DeleteXmlFiles();
              System.IO.Directory.CreateDirectory(DispXMLForder);
          }
      }
      // *** メニューの初期化用の処理 ***
      private void InitializeForms()
      {
          // Windows7でのタスクバーのボタン部分に読み方別検索ボタンを追加
          Version osVer = System.Environment.OSVersion.Version;
          // Version 6.0 and anything below major 6 get no thumbnail buttons; any later version
          // number gets them.
          if ((osVer.Major == 6 && osVer.Minor == 0) || osVer.Major < 6)
          {
          }
          else
          {
              // Windows-7の場合はボタン追加
              // Icons are loaded from the img folder beside the executable at 16×16. A missing
              // file throws, and the constructor's catch logs it.
              Icon tmpIconA = new Icon(getFilePathName(@"img\ja_jp.ico"), new Size(16,16));
              // The tooltip text is passed with the icon. The click handlers are attached before
              // the buttons are handed to the taskbar.
              this.ThumbButtonSchLangA = new ThumbnailToolBarButton(tmpIconA, "クリップボードの単語で日本語検索"); // Japonese
              this.ThumbButtonSchLangA.Click += new EventHandler<ThumbnailButtonClickedEventArgs>(this.ThumbButtonSchLangA_Click);
              Icon tmpIconB = new Icon(getFilePathName(@"img\pt_br.ico"), new Size(16, 16));
              this.ThumbButtonSchLangB = new ThumbnailToolBarButton(tmpIconB, "クリップボードの単語でポルトガル語検索"); // Português
              this.ThumbButtonSchLangB.Click += new EventHandler<ThumbnailButtonClickedEventArgs>(this.ThumbButtonSchLangB_Click);
              // TaskbarManager.Instance is one object shared by the whole process; its thumbnail
              // toolbar collection is taken from there.
              this.ThumbnailToolBarManagerWD = TaskbarManager.Instance.ThumbnailToolBars;
              // Reading this.Handle here forces the window handle to be created inside the
              // constructor, because AddButtons needs an existing window.
              this.ThumbnailToolBarManagerWD.AddButtons(this.Handle, ThumbButtonSchLangA, ThumbButtonSchLangB);
          }
      }


      // *** 定義ファイルから設定項目の読み込み ***
        private void ReadConfig()
        {

            // Every setting is assigned in code; no file is read. Paths are made absolute with
            // getFilePathName against the executable's folder.
            this.WDConfigParm = new WordDicCfg();
            // Read1Idx and Read2Idx are the key numbers for the second and third lookup passes of
            // a word search, and 0 turns a pass off. With these values a side A search uses keys
            // 1, 3 and 4.
            WDConfigParm.Read1IdxA = 3;
            WDConfigParm.Read2IdxA = 4;
            // The first extra pass of side B is 0, so a side B word search runs only key 1 and key
            // 3.
            WDConfigParm.Read1IdxB = 0;
            WDConfigParm.Read2IdxB = 3;
            // 単語リスト表示設定
            WDConfigParm.WordListSortA1 = 2;
            WDConfigParm.WordListSortA2 = 1;
            WDConfigParm.WordListDispA = 1;
            WDConfigParm.WordListSubDispA = 2;
            WDConfigParm.WordListSortB1 = 1;
            WDConfigParm.WordListSortB2 = 3;
            WDConfigParm.WordListDispB = 1;
            WDConfigParm.WordListSubDispB = 0;
            // 辞書ファイル名
            WDConfigParm.GroupFName = getFilePathName(@"Dic\GroupJa-jp.fis");
            WDConfigParm.SegmentFNameA = getFilePathName(@"Dic\SegmentJa-jp_Ja-jp.fis"); WDConfigParm.SegmentFNameB = getFilePathName(@"Dic\SegmentPt-br_Ja-jp.fis");
            WDConfigParm.WordFNameA = getFilePathName(@"Dic\WordJa-jp.fis");
            WDConfigParm.MeanFNameA = getFilePathName(@"Dic\MeanJa-jp_Ja-jp.fis");
            WDConfigParm.TransFNameA = getFilePathName(@"Dic\TransJa-jp_Pt-br.fis");
            WDConfigParm.RelationFNameA = getFilePathName(@"Dic\RelationJa-jp.fis");
            WDConfigParm.WordFNameB = getFilePathName(@"Dic\WordPt-br.fis");
            WDConfigParm.MeanFNameB = getFilePathName(@"Dic\MeanPt-br_Ja-jp.fis");
            WDConfigParm.TransFNameB = getFilePathName(@"Dic\TransPt-br_Ja-jp.fis");
            WDConfigParm.RelationFNameB = getFilePathName(@"Dic\RelationPt-br.fis");
            // The stylesheet paths go into each page's xml-stylesheet instruction as absolute
            // paths, so a page in the temp folder can still find them.
            WDConfigParm.XSLTFNameA = getFilePathName(@"Japonese1.xslt");
            WDConfigParm.XSLTFNameB = getFilePathName(@"Portugues1.xslt");
            // 検索結果メッセージ
            WDConfigParm.WordSchZero = "単語が見つかりません";
            WDConfigParm.WordSchAny = "{0} 件ありました";
        }

      // *** 分類ファイルの読み込み ***
      private void LoadGroupFile()
      {
          int iCnt = 0;
          // 分類
          DataRecord tmpRec;
          WDGroup tmpGroup = null;
          FIsam wkGroupFile = null;
          WDGroupTreeNode tmpNode;
          WDGroupTreeNode ParentNode;
          TreeNode RootNode;
          WordDicException ErrExp;

          try
          {
              // Every FIsam here is opened read-only (READ_ONLY) with 4096 passed as the second
              // argument.
              wkGroupFile = new FIsam(WDConfigParm.GroupFName, 4096, IsamOpenMode.READ_ONLY);
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("分類ファイルのオープンに失敗しました。", tmpExp);
              ErrExp.ErrorCode = 31001;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          try
          {
              // ファイルから読込み
              // "前"の分類データの読込み 最初のレコード(大分類)を指定
              tmpRec = wkGroupFile.FirstRecord(1);
              if (tmpRec == null)
              {
                  ErrExp = new WordDicException("分類データがありません。");
                  ErrExp.ErrorCode = 31001;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
              tmpGroup = new WDGroup(tmpRec);

              // TreeViewのルートノード
              RootNode = new WDGroupTreeNode(tmpGroup);
              // The root is the only node added directly to the TreeView, so getGroup starts its
              // search from it.
              treeViewGroupTree.Nodes.Add(RootNode);
              // "後"の分類データの読込み 2件目のレコード(最初の大分類)を指定
              tmpRec = wkGroupFile.NextRecord(tmpRec);
              if (tmpRec == null)
              {
                  ErrExp = new WordDicException("分類データの1つ目の情報がありません。");
                  ErrExp.ErrorCode = 31001;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
              tmpGroup = new WDGroup(tmpRec);
              tmpNode = new WDGroupTreeNode(tmpGroup);
              RootNode.Nodes.Add(tmpNode);
              ParentNode = tmpNode;
              
              // Each later record becomes a node whose Lt code decides whether it starts a new
              // top-level category or joins the last one. The loop ends only at end of file or on
              // an exception.
              while (true)
              {
                  iCnt = iCnt + 1;
                  tmpRec = wkGroupFile.NextRecord(tmpRec);
                  // The WDGroup from the previous pass is disposed once its node exists, so the
                  // tree keeps only WDGroupTreeNode objects.
                  if (tmpGroup != null)
                  {
                      tmpGroup.Dispose();
                  }
                  if (tmpRec == null)
                  {
                      // At end of file the root is expanded so that the top-level categories show.
                      // The file is closed because the tree now holds everything needed.
                      RootNode.Expand();
                      wkGroupFile.Close();
                      wkGroupFile.Dispose();
                      break;
                  }
                  tmpGroup = new WDGroup(tmpRec);
                  tmpNode = new WDGroupTreeNode(tmpGroup);
                  
                  // 大分類以外の処理 レコードのIDからNodesを構築
                  byte[] cGrp = tmpNode.getGroupLt(null);
                  // 0x30 is ASCII '0', so an Lt code of "00" marks a top-level category. In Gt+Lt
                  // form, 0100, 0101, 0102, 0200 puts 0100 and 0200 under the root and 0101 and
                  // 0102 under 0100. Records must come in order, with lower categories after their
                  // parent.
                  if(cGrp[0] == 0x30 && cGrp[1] == 0x30)
                  {
                      // 大分類の場合は、ルートノードの直下に追加
                      RootNode.Nodes.Add(tmpNode);
                      ParentNode = tmpNode;
                  }
                  else
                  {
                      // それ以外の場合は、最後に追加した大分類に対して、下位ツリーとして追加
                      ParentNode.Nodes.Add(tmpNode);
                  }
              }
          }
          catch (Exception tmpExp)
          {
              // Any failure while building the tree, including the two empty-file errors, releases
              // the file and is rethrown as 31001-4 wrapping the original.
              wkGroupFile.Dispose();
              ErrExp = new WordDicException("分類TreeView作成に失敗しました。", tmpExp);
              ErrExp.ErrorCode = 31001;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 4;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
      }      
      // *** 区分リストの読込み ***
      private void LoadSegmentFile()
      {
          // "区分ファイル"
          //    区分ID   N 2
          //    区分番号 N 2
          //    区分名   X 20

          FIsam wkSegmentFileA = null;
          // Both lists are created before any file is opened, so they exist even when a segment
          // file fails to open.
          this.SegmentListA = new List<WDSegment>();
          this.SegmentListB = new List<WDSegment>();

          WordDicException ErrExp;
          try
          {
              wkSegmentFileA = new FIsam(WDConfigParm.SegmentFNameA, 4096, IsamOpenMode.READ_ONLY);
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException(String.Format("区分ファイルA({0})のオープンに失敗しました。", WDConfigParm.SegmentFNameA), tmpExp);
              ErrExp.ErrorCode = 31002;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          try
          {
              DataRecord tmpRec;
              WDDatas.WDSegment tmpSegment;

              // Side A rows: the first record by key 1 is required, and every following record is
              // appended until NextRecord returns null.
              tmpRec = wkSegmentFileA.FirstRecord(1);
              // "区分データ(ワ_和)"の読込み
              if (tmpRec == null)
              {
                  ErrExp = new WordDicException(String.Format("区分データA({0})がありません。",WDConfigParm.SegmentFNameA));
                  ErrExp.ErrorCode = 31002;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
              tmpSegment = new WDSegment(tmpRec);
              this.SegmentListA.Add(tmpSegment);
              while (true)
              {
                  tmpRec = wkSegmentFileA.NextRecord(tmpRec);
                  if (tmpRec == null)
                  {
                      // The file is closed on reaching the end; if a record fails, the catch
                      // below closes it.
                      wkSegmentFileA.Close();
                      wkSegmentFileA.Dispose();
                      break;
                  }
                  tmpSegment = new WDSegment(tmpRec);
                  this.SegmentListA.Add(tmpSegment);
              }
          }
          catch (Exception tmpExp)
          {
              // リストの追加に失敗した場合
              wkSegmentFileA.Dispose();
              ErrExp = new WordDicException("区分リストAの作成に失敗しました。", tmpExp);
              ErrExp.ErrorCode = 31002;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          // Side B is loaded only after side A finished, so an error in A leaves SegmentListB
          // empty.
          FIsam wkSegmentFileB = null;

          try
          {
              wkSegmentFileB = new FIsam(WDConfigParm.SegmentFNameB, 4096, IsamOpenMode.READ_ONLY);
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException(String.Format("区分ファイルB({0})のオープンに失敗しました。",WDConfigParm.SegmentFNameB), tmpExp);
              ErrExp.ErrorCode = 31002;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 4;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          try
          {
              // "区分データ(ポ_和)"の読込み
              DataRecord tmpRec;
              WDDatas.WDSegment tmpSegment;

              tmpRec = wkSegmentFileB.FirstRecord(1);
              if(tmpRec == null)
              {
                  ErrExp = new WordDicException(String.Format("区分データB({0})がありません。",WDConfigParm.SegmentFNameB));
                  ErrExp.ErrorCode = 31002;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
              tmpSegment = new WDSegment(tmpRec);
              this.SegmentListB.Add(tmpSegment);
              while (true)
              {
                  tmpRec = wkSegmentFileB.NextRecord(tmpRec);
                  if (tmpRec == null)
                  {
                      wkSegmentFileB.Close();
                      wkSegmentFileB.Dispose();
                      break;
                  }
                  tmpSegment = new WDSegment(tmpRec);
                  this.SegmentListB.Add(tmpSegment);
              }
          }
          catch (Exception tmpExp)
          {
              // リストの追加に失敗した場合
              wkSegmentFileB.Dispose();
              ErrExp = new WordDicException("区分リストBの作成に失敗しました。", tmpExp);
              ErrExp.ErrorCode = 31002;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 6;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
      }

      // *** 辞書ファイルのオープン ***
      private void OpenDicFile()
      {
          WordDicException ErrExp;

          try
          {
              // Files are opened in a fixed order, each with its own ErrorCode2 from 1 to 8. A
              // failure stops the method and leaves the files opened so far in their fields, where
              // DeleteDatas closes them. The later fields and both dialogs stay null.
              WordFileA = new FIsam(WDConfigParm.WordFNameA, 4096, IsamOpenMode.READ_ONLY);
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException(String.Format("単語ファイルA({0})のオープンに失敗しました。",WDConfigParm.WordFNameA), tmpExp);
              ErrExp.ErrorCode = 31003;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          try
          {
              MeanFileA = new FIsam(WDConfigParm.MeanFNameA, 4096, IsamOpenMode.READ_ONLY);
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException(String.Format("意味ファイルA({0})のオープンに失敗しました。",WDConfigParm.MeanFNameA), tmpExp);
              ErrExp.ErrorCode = 31003;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          try
          {
              TransFileA = new FIsam(WDConfigParm.TransFNameA, 4096, IsamOpenMode.READ_ONLY);
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException(String.Format("翻訳ファイルA({0})のオープンに失敗しました。",WDConfigParm.TransFNameA), tmpExp);
              ErrExp.ErrorCode = 31003;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          try
          {
              RelationFileA = new FIsam(WDConfigParm.RelationFNameA, 4096, IsamOpenMode.READ_ONLY);
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException(String.Format("関連語ファイルA({0})のオープンに失敗しました。",WDConfigParm.RelationFNameA), tmpExp);
              ErrExp.ErrorCode = 31003;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 4;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          try
          {
              WordFileB = new FIsam(WDConfigParm.WordFNameB, 4096, IsamOpenMode.READ_ONLY);
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException(String.Format("単語ファイルB({0})のオープンに失敗しました。",WDConfigParm.WordFNameB), tmpExp);
              ErrExp.ErrorCode = 31003;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 5;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          try
          {
              MeanFileB = new FIsam(WDConfigParm.MeanFNameB, 4096, IsamOpenMode.READ_ONLY);
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException(String.Format("意味ファイルB({0})のオープンに失敗しました。",WDConfigParm.MeanFNameB), tmpExp);
              ErrExp.ErrorCode = 31003;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 6;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          try
          {
              TransFileB = new FIsam(WDConfigParm.TransFNameB, 4096, IsamOpenMode.READ_ONLY);
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException(String.Format("翻訳ファイルB({0})のオープンに失敗しました。",WDConfigParm.TransFNameB), tmpExp);
              ErrExp.ErrorCode = 31003;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 7;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          try
          {
              RelationFileB = new FIsam(WDConfigParm.RelationFNameB, 4096, IsamOpenMode.READ_ONLY);
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException(String.Format("関連語ファイルB({0})のオープンに失敗しました。",WDConfigParm.RelationFNameB), tmpExp);
              ErrExp.ErrorCode = 31003;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 8;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          // ダイアログボックスの生成
          this.dlgWDConfig = new WDConfig();
          this.dlgWDVerDialog = new WDVerDialog();
      }

      // *** 単語検索 ***
      private void WordSearch()
      {
          bool BlnFlg = true;
          WordDicException ErrExp;

          // 単語検索ＢＯＸで単語検索したとき
          if (this.textBoxSchWord.Text.Length != 0)
          {
              // 検索単語の保管を初期化
              if (this.SchWord != null)
              {
                  this.SchWord = null;
              }
            // The text is stored as typed, without trimming, and every lookup pass uses this copy
            // rather than the box.
            this.SchWord = this.textBoxSchWord.Text;
              this.SchMethod = 1;          // 単語検索
              // The word tab's radio buttons choose the side for this search.
              if (this.radioButtonWordA.Checked == BlnFlg)
              {
                  this.SchLanguage = 1; // ワ_和
              }
              else
              {
                  this.SchLanguage = 2; // ポ_和
              }
              this.SchState = 1;

              try
              {
                  // Clearing first disposes old results that were never displayed, so the
                  // duplicate check in the workers sees only this search's results.
                  try
                  {
                      // リストクリア
                      schWordLstClear();
                  }
                  catch (Exception exp)
                  {
                      // リストクリアでエラーが出った場合
                      ErrExp = new WordDicException("単語検索の前処理でエラーが発生しました。", exp);
                      ErrExp.ErrorCode = 31101;    // 呼出し元のエラーコードを設定
                      ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
                      throw ErrExp;
                  }

                  // Painting is suspended until the finally block, covering both the add loops and
                  // the sort.
                  this.listBoxWordList.BeginUpdate();

                  if (this.SchLanguage == 1)
                  {
                      // ワ_和
                      WordSchA();
                      // 単語リストのソート
                      // schWord selects the comparer's word-search mode. Category searches pass
                      // schGrp instead.
                      WordSchListComparer.setSortOrder(WDWordSchListComparer.schWord, WDConfigParm.WordListSortA1, WDConfigParm.WordListSortA2);
                      System.Collections.ArrayList.Adapter(
                          this.listBoxWordList.Items).Sort(
                          WordSchListComparer);
                  }
                  else
                  {
                      // ポ_和
                      WordSchB();
                      // 単語リストのソート
                      WordSchListComparer.setSortOrder(WDWordSchListComparer.schWord, WDConfigParm.WordListSortB1, WDConfigParm.WordListSortB2);
                      System.Collections.ArrayList.Adapter(
                          this.listBoxWordList.Items).Sort(
                          WordSchListComparer);
                  }

                  // 検索結果件数の表示
                  if (this.listBoxWordList.Items.Count == 0)
                  {
                      this.toolStripStatusLabelSchWordCnt.Text = WDConfigParm.WordSchZero;
                  }
                  else
                  {
                      this.toolStripStatusLabelSchWordCnt.Text = String.Format(WDConfigParm.WordSchAny, this.listBoxWordList.Items.Count);
                  }
              }
              catch (Exception exp)
              {
                  // Items added before an error stay visible and unsorted, and the status text
                  // keeps the previous search's count.
                  ExceptionWrite(exp);
              }
              finally
              {
                  this.listBoxWordList.EndUpdate();
              }
          }
      }
      /// <summary>
      /// Runs three lookup passes for SchWord on the side A word file: key 1, then the key numbers
      /// Read1IdxA and Read2IdxA, each skipped when 0. Every record whose word ID is not yet listed
      /// becomes a new WDWordGrp holding the matched word, completed with its base form by
      /// ReadBaseWordA. One word ID therefore appears once, however many keys match it. Each pass
      /// wraps its own errors with ErrorCode2 1, 2 or 3.
      /// </summary>
      private void WordSchA()
      {
          List<DataRecord> recordList = null;
          WDWordGrp tmpGrp;
          WDDatas.WDWord tmpWord;
          WordDicException ErrExp;
          int iCnt;
          IDisposable HelpIDisp;

          // 単語の検索処理
          // "前"の検索
          try
          {
              // SchState tracks the current pass, so after an error it shows which pass was
              // running.
              this.SchState = 1;
              // ReadRecordWords returns all records matching SchWord under key 1, or null when
              // there are none.
              recordList = WordFileA.ReadRecordWords(SchWord, 1);
              if ((recordList != null))
              {
                  for (iCnt = 0; iCnt < recordList.Count; iCnt++)
                  {
                      tmpWord = new WDDatas.WDWord(recordList[iCnt]);
                      // chkWordList returns 0 when the ID is already listed. A word matching
                      // several keys or spellings thus shows once, built from the first record
                      // found.
                      if (this.chkWordList(tmpWord.getWordID()) == 0)
                      {
                          // 同じIDが存在する場合は表示しない
                          continue;
                      }
                      // Each new group uses the side's display modes from WDConfigParm and the
                      // current SchLanguage.
                      tmpGrp = new WDWordGrp(this.SchLanguage, WDConfigParm.WordListDispA, WDConfigParm.WordListSubDispA);
                      // 基本語であるかどうかはフラグで確認する
                      tmpGrp.addWord(tmpWord, true);
                      // Adds records of the same word ID until a base form is present, so the list
                      // entry can show it.
                      ReadBaseWordA(tmpGrp);
                      // Adding the group to the list box is what makes later chkWordList calls
                      // skip the same ID, in this pass and the next ones.
                      this.listBoxWordList.Items.Add(tmpGrp);
                  }
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("単語検索時にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31102;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          finally
          {
              if (recordList != null)
              {
                  HelpIDisp = recordList as IDisposable;
                  if (HelpIDisp != null)
                  {
                      HelpIDisp.Dispose();
                  }
              }
          }
         
          // 本体の検索
          try
          {
              this.SchState = 2;
              // The key number for the second pass comes from the config; 0 skips the pass by
              // setting recordList to null.
              iCnt = WDConfigParm.Read1IdxA;
              if(iCnt != 0)
              {
                recordList = WordFileA.ReadRecordWords(SchWord, iCnt);
              }
              else
              {
                  recordList = null;
              }
              if ((recordList != null))
              {
                  for (iCnt = 0; iCnt < recordList.Count; iCnt++)
                  {
                      tmpWord = new WDDatas.WDWord(recordList[iCnt]);
                      if (this.chkWordList(tmpWord.getWordID()) == 0)
                      {
                          // 同じIDが存在する場合は表示しない
                          DataRecord dupRec = recordList[iCnt];
                          if (dupRec != null)
                          {
                              dupRec.Dispose();
                          }
                          recordList[iCnt] = null;
                          continue;
                      }
                      tmpGrp = new WDWordGrp(this.SchLanguage, WDConfigParm.WordListDispA, WDConfigParm.WordListSubDispA);
                      // 基本語であるかどうかはフラグで確認する
                      tmpGrp.addWord(tmpWord, true);
                      ReadBaseWordA(tmpGrp);
                      this.listBoxWordList.Items.Add(tmpGrp);
                  }
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("読み方１検索時にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31102;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          finally
          {
              if (recordList != null)
              {
                  HelpIDisp = recordList as IDisposable;
                  if (HelpIDisp != null)
                  {
                      HelpIDisp.Dispose();
                  }
              }
          }

          // "後"の検索
          try
          {
              // Third pass, with the same rules and Read2IdxA as the key number.
              this.SchState = 3;
              iCnt = WDConfigParm.Read2IdxA;
              if(iCnt!=0)
              {
                recordList = WordFileA.ReadRecordWords(SchWord, iCnt);
              }
              else
              {
                  recordList = null;
              }
              if ((recordList != null))
              {
                  for (iCnt = 0; iCnt < recordList.Count; iCnt++)
                  {
                      tmpWord = new WDDatas.WDWord(recordList[iCnt]);
                      if (this.chkWordList(tmpWord.getWordID()) == 0)
                      {
                          // 同じIDが存在する場合は表示しない
                          DataRecord dupRec = recordList[iCnt];
                          if (dupRec != null)
                          {
                              dupRec.Dispose();
                          }
                          recordList[iCnt] = null;
                          continue;
                      }
                      tmpGrp = new WDWordGrp(this.SchLanguage, WDConfigParm.WordListDispA, WDConfigParm.WordListSubDispA);
                      // 基本語であるかどうかはフラグで確認する
                      tmpGrp.addWord(tmpWord, true);
                      ReadBaseWordA(tmpGrp);
                      this.listBoxWordList.Items.Add(tmpGrp);
                  }
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("読み方２検索時にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31102;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          finally
          {
              if (recordList != null)
              {
                  HelpIDisp = recordList as IDisposable;
                  if (HelpIDisp != null)
                  {
                      HelpIDisp.Dispose();
                  }
              }
          }

      }
      /// <summary>
      /// Side B version of WordSchA over WordFileB with Read1IdxB and Read2IdxB. With the values
      /// from ReadConfig, the second-pass key is 0, so only key 1 and key 3 are searched.
      /// </summary>
      private void WordSchB()
      {
          List<DataRecord> recordList = null; WDWordGrp tmpGrp;
          WDDatas.WDWord tmpWord;
          WordDicException ErrExp;
          int iCnt;
          IDisposable HelpIDisp;

          // 単語の検索処理
          // "前"の検索
          try
          {
              this.SchState = 1;
              recordList = WordFileB.ReadRecordWords(SchWord, 1);
              if ((recordList != null))
              {
                  for (iCnt = 0; iCnt < recordList.Count; iCnt++)
                  {
                      tmpWord = new WDDatas.WDWord(recordList[iCnt]);
                      if (this.chkWordList(tmpWord.getWordID()) == 0)
                      {
                          // 同じIDが存在する場合は表示しない
                          continue;
                      }
                      tmpGrp = new WDWordGrp(this.SchLanguage, WDConfigParm.WordListDispB, WDConfigParm.WordListSubDispB);
                      // 基本語であるかどうかはフラグで確認する
                      tmpGrp.addWord(tmpWord, true);
                      // Side B groups are completed with ReadBaseWordB from the side B word file.
                      ReadBaseWordB(tmpGrp);
                      this.listBoxWordList.Items.Add(tmpGrp);
                  }
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("単語検索時にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31103;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          finally
          {
              if (recordList != null)
              {
                  HelpIDisp = recordList as IDisposable;
                  if (HelpIDisp != null)
                  {
                      HelpIDisp.Dispose();
                  }
              }
          }

          try
          {
              this.SchState = 2;
              // Read1IdxB is 0 with the values set in ReadConfig, so this branch sets recordList
              // to null and the pass adds nothing.
              iCnt = WDConfigParm.Read1IdxB;
              if(iCnt != 0)
              {
                recordList = WordFileB.ReadRecordWords(SchWord, iCnt);
              }
              else
              {
                  recordList = null;
              }
              if ((recordList != null))
              {
                  for (iCnt = 0; iCnt < recordList.Count; iCnt++)
                  {
                      tmpWord = new WDDatas.WDWord(recordList[iCnt]);
                      if (this.chkWordList(tmpWord.getWordID()) == 0)
                      {
                          // 同じIDが存在する場合は表示しない
                          continue;
                      }
                      tmpGrp = new WDWordGrp(this.SchLanguage, WDConfigParm.WordListDispB, WDConfigParm.WordListSubDispB);
                      // 基本語であるかどうかはフラグで確認する
                      tmpGrp.addWord(tmpWord, true);
                      ReadBaseWordB(tmpGrp);
                      this.listBoxWordList.Items.Add(tmpGrp);
                  }
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("読み方１検索時にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31103;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          finally
          {
              if (recordList != null)
              {
                  HelpIDisp = recordList as IDisposable;
                  if (HelpIDisp != null)
                  {
                      HelpIDisp.Dispose();
                  }
              }
          }

          try
          {
              this.SchState = 3;
              iCnt = WDConfigParm.Read2IdxB;
              if(iCnt != 0)
              {
                recordList = WordFileB.ReadRecordWords(SchWord, iCnt);
              }
              else
              {
                  recordList = null;
              }
              if ((recordList != null))
              {
                  for (iCnt = 0; iCnt < recordList.Count; iCnt++)
                  {
                      tmpWord = new WDDatas.WDWord(recordList[iCnt]);
                      if (this.chkWordList(tmpWord.getWordID()) == 0)
                      {
                          // 同じIDが存在する場合は表示しない
                          continue;
                      }
                      tmpGrp = new WDWordGrp(this.SchLanguage, WDConfigParm.WordListDispB, WDConfigParm.WordListSubDispB);
                      // 基本語であるかどうかはフラグで確認する
                      tmpGrp.addWord(tmpWord, true);
                      ReadBaseWordB(tmpGrp);
                      this.listBoxWordList.Items.Add(tmpGrp);
                  }
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("読み方２検索時にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31103;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          finally
          {
              if (recordList != null)
              {
                  HelpIDisp = recordList as IDisposable;
                  if (HelpIDisp != null)
                  {
                      HelpIDisp.Dispose();
                  }
              }
          }
      }

      // *** 単語基本形の読み込み ***
      private void ReadBaseWordA(WDWordGrp inWordGrp)
      {
          // 単語グループに基本語が登録されているかどうかをチェック
          // 登録済みならvoid
          if (inWordGrp.getBaseWord() == null)
          {
              // Reads the run of side A word records that share the group's word ID through key 2,
              // adding each to the group until getBaseWord finds a base form. Throughout this
              // class, a record whose EachKeyFlg is 0 or 3 ends its key's run, so reaching one
              // without a base form is an error, as is running off the end of the file. A group
              // that already has a base form is left unchanged.
              try
              {
                  // リードした情報からWDWordで情報を取得
                  DataRecord tmpRec;
                  WDDatas.WDWord tmpWord;
                  WordDicException ErrExp;

                  // 該当する単語を含んだ群(単語情報の意味フラグ初め～意味フラグ終わり)をリードする
                  try
                  {
                      // 該当している親の基本形を取得する
                      tmpRec = WordFileA.ReadRecord(SyriVan.Int32ToArray(inWordGrp.getWordID(), null, 0), 2);
                      if (tmpRec == null)
                      {
                          // No record under key 2 means the ID has no word record at all.
                          ErrExp = new WordDicException(String.Format("単語ID:{0} のデータが見つかりません。", inWordGrp.getWordID()));
                          ErrExp.ErrorCode = 31104;    // 呼出し元のエラーコードを設定
                          ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
                          throw ErrExp;
                      }
                      tmpWord = new WDDatas.WDWord(tmpRec);
                      // false: records added while completing a group are not marked as search
                      // hits.
                      inWordGrp.addWord(tmpWord, false);

                      // The check comes first, so a run whose first record is already the base
                      // form adds nothing more. Example: in a run of three records with the base
                      // form second, the loop stops after two. If the base form were third and the
                      // second had flag 0 or 3, error 2 would be thrown.
                      while (true)
                      {
                          //単語グループにフラグが基本語の単語が登録されている場合はbreak
                          if (inWordGrp.getBaseWord() != null)
                          {
                              break;
                          }
                          if (tmpWord.getRecord().getEachKeyFlg() == 0 || tmpWord.getRecord().getEachKeyFlg() == 3)
                          {
                              ErrExp = new WordDicException(String.Format("単語ID:{0} の単語基本形が見つかりません。", inWordGrp.getWordID()));
                              ErrExp.ErrorCode = 31104;    // 呼出し元のエラーコードを設定
                              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
                              throw ErrExp;
                          }
                          tmpRec = WordFileA.NextRecord(tmpRec);
                          if (tmpRec == null)
                          {
                              ErrExp = new WordDicException(String.Format("単語ID:{0} の単語基本形が見つかりません。", inWordGrp.getWordID()));
                              ErrExp.ErrorCode = 31103;    // 呼出し元のエラーコードを設定
                              ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
                              throw ErrExp;
                          }
                          // 取得したレコードを構造体に書き込み

                          tmpWord = new WDDatas.WDWord(tmpRec);
                          // 単語のグループに単語を追加
                          inWordGrp.addWord(tmpWord, false);
                      }
                  }
                  catch (Exception tmpExp)
                  {
                      // 単語情報にエラーが出った場合
                      ErrExp = new WordDicException("単語基本形の検索中にエラーが発生しました。", tmpExp);
                      // Inner errors are wrapped again here, so a missing base form is logged as
                      // 31104-4 followed by the inner code of the failing step.
                      ErrExp.ErrorCode = 31104;    // 呼出し元のエラーコードを設定
                      ErrExp.ErrorCode2 = 4;        // Catch部のエラーコードを設定
                      throw ErrExp;
                  }
              }
              finally
              {
              }
          }
      }
      /// <summary>
      /// Side B copy of ReadBaseWordA. It reads WordFileB and reports errors under 31105.
      /// </summary>
      private void ReadBaseWordB(WDWordGrp inWordGrp)
      {
          // 単語グループに基本語が登録されているかどうかをチェック
          // 登録済みならvoid
          if (inWordGrp.getBaseWord() == null)
          {
              try
              {
                  // リードした情報からWDWordで情報を取得
                  DataRecord tmpRec;
                  WDDatas.WDWord tmpWord;
                  WordDicException ErrExp;

                  // 該当する単語を含んだ群(単語情報の意味フラグ初め～意味フラグ終わり)をリードする
                  try
                  {
                      // 該当している親の基本形を取得する
                      tmpRec = WordFileB.ReadRecord(SyriVan.Int32ToArray(inWordGrp.getWordID(), null, 0), 2);
                      if (tmpRec == null)
                      {
                          ErrExp = new WordDicException(String.Format("単語ID:{0} のデータが見つかりません。", inWordGrp.getWordID()));
                          ErrExp.ErrorCode = 31105;    // 呼出し元のエラーコードを設定
                          ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
                          throw ErrExp;
                      }
                      tmpWord = new WDDatas.WDWord(tmpRec);
                      inWordGrp.addWord(tmpWord, false);

                      while (true)
                      {
                          //単語グループにフラグが基本語の単語が登録されている場合はbreak
                          if (inWordGrp.getBaseWord() != null)
                          {
                              break;
                          }
                          if (tmpWord.getRecord().getEachKeyFlg() == 0 || tmpWord.getRecord().getEachKeyFlg() == 3)
                          {
                              ErrExp = new WordDicException(String.Format("単語ID:{0} の単語基本形が見つかりません。", inWordGrp.getWordID()));
                              ErrExp.ErrorCode = 31105;    // 呼出し元のエラーコードを設定
                              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
                              throw ErrExp;
                          }
                          tmpRec = WordFileB.NextRecord(tmpRec);
                          if (tmpRec == null)
                          {
                              ErrExp = new WordDicException(String.Format("単語ID:{0} の単語基本形が見つかりません。", inWordGrp.getWordID()));
                              ErrExp.ErrorCode = 31105;    // 呼出し元のエラーコードを設定
                              ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
                              throw ErrExp;
                          }
                          // 取得したレコードを構造体に書き込み

                          tmpWord = new WDDatas.WDWord(tmpRec);
                          // 単語のグループに単語を追加
                          inWordGrp.addWord(tmpWord, false);
                      }
                  }
                  catch (Exception tmpExp)
                  {
                      // 単語情報にエラーが出った場合
                      ErrExp = new WordDicException("単語基本形の検索中にエラーが発生しました。", tmpExp);
                      ErrExp.ErrorCode = 31105;    // 呼出し元のエラーコードを設定
                      ErrExp.ErrorCode2 = 4;        // Catch部のエラーコードを設定
                      throw ErrExp;
                  }
              }
              finally
              {
              }
          }
      }
      /// <summary>
      /// Linear scan of the list box that returns 0 when a group with the word ID is present and -1
      /// otherwise. The language is not compared; a search fills the list from one side only. Each
      /// call walks every item, so adding n results costs about n²/2 comparisons.
      /// </summary>
      private int chkWordList(int inWordID)
      {
          int iCnt;
          for (iCnt = 0; iCnt < this.listBoxWordList.Items.Count; iCnt++)
          {
              if (((WDWordGrp)this.listBoxWordList.Items[iCnt]).getWordID() == inWordID)
              {
                  return 0;
              }
          }
          return -1;
      }

      // *** 分類検索(ワ_和) ***
      private void GroupSchA()
      {
          WDDatas.WDMean tmpMean;
          WDWordGrp tmpGrp;
          DataRecord TmpRec;
          WordDicException ErrExp;

          try
          {
              // Key 2 of the meaning file is the category key. This returns the first meaning
              // filed under SchGroup, or null when the category has no entries, which leaves the
              // list empty.
              TmpRec = MeanFileA.ReadRecord(this.SchGroup, 2);
              if (TmpRec != null)
              {
                  tmpMean = new WDDatas.WDMean(TmpRec);
                  //単語検索結果リストに登録
                  tmpGrp = new WDWordGrp(this.SchLanguage, WDConfigParm.WordListDispA, WDConfigParm.WordListSubDispA);
                  // The meaning is added as a search hit together with its first meaning flag, and
                  // ReadBaseWordA then fills in the word records.
                  tmpGrp.addMean(tmpMean, true, tmpMean.getMeanFlg(0));
                  // 単語基本形をロードする
                  ReadBaseWordA(tmpGrp);
                  // 単語検索結果リストのクラスメンバ
                  this.listBoxWordList.Items.Add(tmpGrp);
                  // Walks the run of meanings in this category until a record with flag 0 or 3
                  // ends it. End of file also ends it, without an error.
                  while (tmpMean.getRecord().getEachKeyFlg() != 0 && tmpMean.getRecord().getEachKeyFlg() != 3)
                  {
                      TmpRec = MeanFileA.NextRecord(TmpRec);
                      if (TmpRec == null)
                      {
                          break;
                      }
                      tmpMean = new WDDatas.WDMean(TmpRec);
                      // Several meanings of one word can share a category, so only the first per
                      // word ID is listed. The first record above needs no check because the list
                      // was just cleared.
                      if (chkWordList(tmpMean.getWordID()) != 0)
                      {
                          //単語検索結果リストに登録
                          tmpGrp = new WDWordGrp(this.SchLanguage, WDConfigParm.WordListDispA, WDConfigParm.WordListSubDispA);
                          tmpGrp.addMean(tmpMean, true, tmpMean.getMeanFlg(0));
                          // 単語基本形をロードする
                          ReadBaseWordA(tmpGrp);
                          // 単語検索結果リストのクラスメンバ
                          this.listBoxWordList.Items.Add(tmpGrp);
                      }
                  }
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("分類検索時にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31602;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
      }

      // *** 分類検索(ポ_和) ***
      private void GroupSchB()
      {
          // Side B copy of GroupSchA over MeanFileB, with ReadBaseWordB and the side B display
          // modes.
          WDDatas.WDMean tmpMean;
          WDWordGrp tmpGrp;
          DataRecord TmpRec;
          WordDicException ErrExp;

          try
          {
              TmpRec = MeanFileB.ReadRecord(this.SchGroup, 2);
              if (TmpRec != null)
              {
                  tmpMean = new WDDatas.WDMean(TmpRec);
                  //単語検索結果リストに登録
                  tmpGrp = new WDWordGrp(this.SchLanguage, WDConfigParm.WordListDispB, WDConfigParm.WordListSubDispB);
                  tmpGrp.addMean(tmpMean, true, tmpMean.getMeanFlg(0));
                  // 単語基本形をロードする
                  ReadBaseWordB(tmpGrp);
                  // 単語検索結果リストのクラスメンバ
                  this.listBoxWordList.Items.Add(tmpGrp);
                  while (tmpMean.getRecord().getEachKeyFlg() != 0 && tmpMean.getRecord().getEachKeyFlg() != 3)
                  {
                      TmpRec = MeanFileB.NextRecord(TmpRec);
                      if (TmpRec == null)
                      {
                          break;
                      }
                      tmpMean = new WDDatas.WDMean(TmpRec);
                      if (chkWordList(tmpMean.getWordID()) != 0)
                      {
                          //単語検索結果リストに登録
                          tmpGrp = new WDWordGrp(this.SchLanguage, WDConfigParm.WordListDispB, WDConfigParm.WordListSubDispB);
                          tmpGrp.addMean(tmpMean, true, tmpMean.getMeanFlg(0));
                          // 単語基本形をロードする
                          ReadBaseWordB(tmpGrp);
                          // 単語検索結果リストのクラスメンバ
                          this.listBoxWordList.Items.Add(tmpGrp);
                      }
                  }
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("分類検索時にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31603;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
      }
      // 情報１個を選択したときの検索・表示処理 -----------------------------------
      // *** 意味情報から目的のリードデータをリード ***
      private void WordGrpLoadA(WDWordGrp inWordGrp)
      {
          DataRecord tmpRec;

          WDDatas.WDRelation RelCls;
          WDDatas.WDTrans transCls;
          WDDatas.WDMean meanCls;
          WDDatas.WDWord wordCls;
          WordDicException ErrExp;
          byte[] work;

          // This first try decides whether anything must be read at all. A group that already has
          // an XML file, or an earlier displayed group with the same word ID and language, skips
          // every disk read.
          try
          {
              // 既に表示データが作成されている場合はリード不要
              if (inWordGrp.getXMLFname() != null)
              {
                  return;
              }
              // 既に同じ単語リードがなされているかを確認する
              foreach (WDWordGrp wkWordGrp in this.ReadedWordList)
              {
                  // Both ID and language must match, so a side A and a side B group with the same
                  // number are kept apart.
                  if (wkWordGrp.getWordID() == inWordGrp.getWordID()
                       && wkWordGrp.getSchLang() == inWordGrp.getSchLang())
                  {
                      if (wkWordGrp.getXMLFname() != null && wkWordGrp.getXMLFname() != "")
                      {
                          // 最新メニューの最上位に移動する
                          this.ReadedWordList.Remove(wkWordGrp);
                          this.ReadedWordList.Add(wkWordGrp);
                          inWordGrp.setXMLFname(wkWordGrp.getXMLFname());
                          // Returning here also ends the foreach right after the list was changed.
                          return;
                      }
                      else
                      {
                          // 取得できないってことは未表示データなので捨てる
                          this.ReadedWordList.Remove(wkWordGrp);
                          wkWordGrp.Dispose();
                      }
                  }
              }
          }
          catch (Exception tmpExp)
          {
              // 事前キャンセル確認処理中にエラーが発生した場合の処理
              ErrExp = new WordDicException("既存の単語表示データ検索中にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31303;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          // 未検索データについて情報をリードする
          try
          {
              // 単語情報をリード -------------------------------------------------
              work = SyriVan.Int32ToArray(inWordGrp.getWordID(), null, 0);
              // Word records: the whole run under this ID is added as non-hit words, ending at the
              // record whose flag is 0 or 3. Reaching end of file first is an error.
              tmpRec = WordFileA.ReadRecord(work, 2);
              if (tmpRec == null)
              {
                  // データレコードが無い場合
                  ErrExp = new WordDicException(String.Format("単語ID:{0} の単語が見つかりません。", inWordGrp.getWordID()));
                  ErrExp.ErrorCode = 31303;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
              wordCls = new WDDatas.WDWord(tmpRec);
              inWordGrp.addWord(wordCls,false);
              while (wordCls.getRecord().getEachKeyFlg() != 0
                    && wordCls.getRecord().getEachKeyFlg() != 3)
              {
                  tmpRec = WordFileA.NextRecord(tmpRec);
                  if (tmpRec == null)
                  {
                      // 単語完了処理でデータレコードが無くなることは無い
                      ErrExp = new WordDicException(String.Format("単語ID:{0} の全ての単語が読み込めません。", inWordGrp.getWordID()));
                      ErrExp.ErrorCode = 31303;    // 呼出し元のエラーコードを設定
                      ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
                      throw ErrExp;
                  }
                  wordCls = new WDDatas.WDWord(tmpRec);
                  inWordGrp.addWord(wordCls,false);
              }

              // 意味情報をリード ------------------------------------------------
              tmpRec = MeanFileA.ReadRecord(work, 1);
              if (tmpRec == null)
              {
                  ErrExp = new WordDicException(String.Format("単語ID:{0} の意味が見つかりません。", inWordGrp.getWordID()));
                  ErrExp.ErrorCode = 31303;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 4;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
              meanCls = new WDDatas.WDMean(tmpRec);
              inWordGrp.addMean(meanCls, false, 0);
              while (meanCls.getRecord().getEachKeyFlg() != 0
                      && meanCls.getRecord().getEachKeyFlg() != 3)
              {
                  tmpRec = MeanFileA.NextRecord(tmpRec);
                  if(tmpRec == null)
                  {
                        ErrExp = new WordDicException(String.Format("単語ID:{0} の全ての意味が読み込めません。",inWordGrp.getWordID()));
                        ErrExp.ErrorCode = 31303;    // 呼出し元のエラーコードを設定
                        ErrExp.ErrorCode2 = 5;        // Catch部のエラーコードを設定
                        throw ErrExp;
                  }
                  meanCls = new WDDatas.WDMean(tmpRec);
                  inWordGrp.addMean(meanCls, false, 0);
              }

              // 翻訳情報をリード ------------------------------------------
              tmpRec = TransFileA.ReadRecord(work, 1);
              if (tmpRec != null)
              {
                  transCls = new WDDatas.WDTrans(tmpRec);
                  // Each translation set is stored on the group, and the page writer later picks
                  // the set belonging to a meaning through getTransNo.
                  inWordGrp.addTrans(transCls);
                  while (transCls.getRecord().getEachKeyFlg() != 0
                      && transCls.getRecord().getEachKeyFlg() != 3)
                  {
                      tmpRec = TransFileA.NextRecord(tmpRec);
                      if(tmpRec == null)
                      {
                            ErrExp = new WordDicException(String.Format("単語ID:{0} の全ての翻訳が読み込めません。",inWordGrp.getWordID()));
                            ErrExp.ErrorCode = 31303;    // 呼出し元のエラーコードを設定
                            ErrExp.ErrorCode2 = 6;        // Catch部のエラーコードを設定
                            throw ErrExp;
                      }
                      transCls = new WDDatas.WDTrans(tmpRec);
                      inWordGrp.addTrans(transCls);
                  }
              }

              // 関連語情報をリード ---------------------------------------
              tmpRec = RelationFileA.ReadRecord(work, 1);
              if (tmpRec != null)
              {
                  RelCls = new WDDatas.WDRelation(tmpRec);
                  // Relation sets are stored the same way and found per meaning through
                  // getRelationNo.
                  inWordGrp.addRelation(RelCls);
                  while (RelCls.getRecord().getEachKeyFlg() != 0
                      && RelCls.getRecord().getEachKeyFlg() != 3)
                  {
                      tmpRec = RelationFileA.NextRecord(tmpRec);
                      if(tmpRec == null)
                      {
                            ErrExp = new WordDicException(String.Format("単語ID:{0} の全ての関連語が読み込めません。",inWordGrp.getWordID()));
                            ErrExp.ErrorCode = 31303;    // 呼出し元のエラーコードを設定
                            ErrExp.ErrorCode2 = 7;        // Catch部のエラーコードを設定
                            throw ErrExp;
                      }
                      RelCls = new WDDatas.WDRelation(tmpRec);
                      inWordGrp.addRelation(RelCls);
                  }
              }
          }
          catch (Exception tmpExp)
          {
              // Any step's error, including those thrown above, is wrapped as 31303-8 with the
              // original inside.
              ErrExp = new WordDicException("単語グループの検索中にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31303;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 8;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
      }

      // *** 意味情報から目的のリードデータをリード ***
      private void WordGrpLoadB(WDWordGrp inWordGrp)
      {
          // Side B copy of WordGrpLoadA: the same reuse check and the same four reads over the B
          // files, with error codes 31304.
          DataRecord tmpRec;

          WDDatas.WDRelation RelCls;
          WDDatas.WDTrans transCls;
          WDDatas.WDMean meanCls;
          WDDatas.WDWord wordCls;
          WordDicException ErrExp;
          byte[] work;

          try
          {
              // 既に表示データが作成されている場合はリード不要
              if (inWordGrp.getXMLFname() != null)
              {
                  return;
              }
              // 既に同じ単語リードがなされているかを確認する
              foreach (WDWordGrp wkWordGrp in this.ReadedWordList)
              {
                  if (wkWordGrp.getWordID() == inWordGrp.getWordID()
                       && wkWordGrp.getSchLang() == inWordGrp.getSchLang())
                  {
                      if (wkWordGrp.getXMLFname() != null && wkWordGrp.getXMLFname() != "")
                      {
                          // 最新メニューの最上位に移動する
                          this.ReadedWordList.Remove(wkWordGrp);
                          this.ReadedWordList.Add(wkWordGrp);
                          inWordGrp.setXMLFname(wkWordGrp.getXMLFname());
                          return;
                      }
                      else
                      {
                          // 取得できないってことは未表示データなので捨てる
                          this.ReadedWordList.Remove(wkWordGrp);
                          wkWordGrp.Dispose();
                      }
                  }
              }
          }
          catch (Exception tmpExp)
          {
              // 事前キャンセル確認処理中にエラーが発生した場合の処理
              ErrExp = new WordDicException("既存の単語表示データ検索中にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31304;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }


          // 未検索データについて情報をリードする
          try
          {
              // 単語情報をリード -------------------------------------------------
              work = SyriVan.Int32ToArray(inWordGrp.getWordID(), null, 0);
              tmpRec = WordFileB.ReadRecord(work, 2);
              if (tmpRec == null)
              {
                  // データレコードが無い場合
                  ErrExp = new WordDicException(String.Format("単語ID:{0} の単語が見つかりません。", inWordGrp.getWordID()));
                  ErrExp.ErrorCode = 31304;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
              wordCls = new WDDatas.WDWord(tmpRec);
              inWordGrp.addWord(wordCls,false);
              while (wordCls.getRecord().getEachKeyFlg() != 0
                  && wordCls.getRecord().getEachKeyFlg() != 3)
              {
                  tmpRec = WordFileB.NextRecord(tmpRec);
                  if (tmpRec == null)
                  {
                      // 単語完了処理でデータレコードが無くなることは無い
                      ErrExp = new WordDicException(String.Format("単語ID:{0} の全ての単語が読み込めません。", inWordGrp.getWordID()));
                      ErrExp.ErrorCode = 31304;    // 呼出し元のエラーコードを設定
                      ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
                      throw ErrExp;
                  }
                  wordCls = new WDDatas.WDWord(tmpRec);
                  inWordGrp.addWord(wordCls,false);
              }

              // 意味情報をリード ------------------------------------------------
              tmpRec = MeanFileB.ReadRecord(work, 1);
              if (tmpRec == null)
              {
                  ErrExp = new WordDicException(String.Format("単語ID:{0} の意味が見つかりません。", inWordGrp.getWordID()));
                  ErrExp.ErrorCode = 31304;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 4;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
              meanCls = new WDDatas.WDMean(tmpRec);
              inWordGrp.addMean(meanCls, false, 0);
              while (meanCls.getRecord().getEachKeyFlg() != 0
                      && meanCls.getRecord().getEachKeyFlg() != 3)
              {
                  tmpRec = MeanFileB.NextRecord(tmpRec);
                  if(tmpRec == null)
                  {
                        ErrExp = new WordDicException(String.Format("単語ID:{0} の全ての意味が読み込めません。",inWordGrp.getWordID()));
                        ErrExp.ErrorCode = 31304;    // 呼出し元のエラーコードを設定
                        ErrExp.ErrorCode2 = 5;        // Catch部のエラーコードを設定
                        throw ErrExp;
                  }
                  meanCls = new WDDatas.WDMean(tmpRec);
                  inWordGrp.addMean(meanCls, false, 0);
              }

              // 翻訳情報をリード ------------------------------------------
              tmpRec = TransFileB.ReadRecord(work, 1);
              if (tmpRec != null)
              {
                  transCls = new WDDatas.WDTrans(tmpRec);
                  inWordGrp.addTrans(transCls);
                  while (transCls.getRecord().getEachKeyFlg() != 0
                      && transCls.getRecord().getEachKeyFlg() != 3)
                  {
                      tmpRec = TransFileB.NextRecord(tmpRec);
                      if(tmpRec == null)
                      {
                            ErrExp = new WordDicException(String.Format("単語ID:{0} の全ての単語が読み込めません。",inWordGrp.getWordID()));
                            ErrExp.ErrorCode = 31304;    // 呼出し元のエラーコードを設定
                            ErrExp.ErrorCode2 = 6;        // Catch部のエラーコードを設定
                            throw ErrExp;
                      }
                      transCls = new WDDatas.WDTrans(tmpRec);
                      inWordGrp.addTrans(transCls);
                  }
              }

              // 関連語情報をリード ---------------------------------------
              tmpRec = RelationFileB.ReadRecord(work, 1);
              if (tmpRec != null)
              {
                  RelCls = new WDDatas.WDRelation(tmpRec);
                  inWordGrp.addRelation(RelCls);
                  while (RelCls.getRecord().getEachKeyFlg() != 0
                      && RelCls.getRecord().getEachKeyFlg() != 3)
                  {
                      tmpRec = RelationFileB.NextRecord(tmpRec);
                      if(tmpRec == null)
                      {
                            ErrExp = new WordDicException(String.Format("単語ID:{0} の全ての単語が読み込めません。",inWordGrp.getWordID()));
                            ErrExp.ErrorCode = 31304;    // 呼出し元のエラーコードを設定
                            ErrExp.ErrorCode2 = 7;        // Catch部のエラーコードを設定
                            throw ErrExp;
                      }
                      RelCls = new WDDatas.WDRelation(tmpRec);
                      inWordGrp.addRelation(RelCls);
                  }
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("単語グループの検索中にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31304;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 8;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
      }

      // *** 読込んだ情報からHTMLファイル(XML)の作成 ***
      private void WordGrpDispA(WDWordGrp inWordGrp)
      {
          // Writes one XML page for the group in three parts. First come the base form and the
          // other spellings, then every meaning with its translations, categories, labels and
          // related words. Last is a list of all word forms grouped by read pattern, with short
          // headings. The file is registered in ReadedWordList and shown only after it was written
          // and closed without error.
          System.Xml.XmlTextWriter writeXml = null;

          string wkStr = null;          // ファイル名を作成する時の中間処理用文字列

          string outStr = null;         // 受け皿 記述項目でGetします
          string outStr1 = null;        // 受け皿 記述項目でGetします

          WDDatas.WDWord wkWordCls = null;
          WDDatas.WDMean wkMeanCls = null;

          WordDicException ErrExp;

          // Last values seen for the four grammatical attributes. -1 means none yet, so the first
          // word prints all four.
          int tmpPra = -1;
          int tmpPlu = -1;
          int tmpGra = -1;
          int tmpSex = -1;

          int chkPattern;

          int iCnt;
          int jCnt;

          IDisposable HelpIDis;

          Encoding encodeProc = null;
          char[] encodedStr;

          try
          {
              // 別のXMLファイルで開くとき
              if (inWordGrp.getXMLFname() != null)
              {
                  // A group that got a file name from WordGrpLoadA is shown from that file, and
                  // nothing is rewritten.
                  webBrowserBook.Url = new Uri(inWordGrp.getXMLFname());
                  return;
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("単語データ表示にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31305;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          try
          {
              // WriteXMLの初期化
              wkStr = getXMLFname();
              // Encoding.Unicode writes UTF-16, and WriteStartDocument below declares that
              // encoding in the XML header.
              writeXml = new System.Xml.XmlTextWriter(wkStr, System.Text.Encoding.Unicode);
              writeXml.Formatting = System.Xml.Formatting.Indented;
              writeXml.QuoteChar = '"';

              // XML情報作成開始
              writeXml.WriteStartDocument();
              // XSLTの読み込み
              writeXml.WriteProcessingInstruction("xml-stylesheet", String.Format("type=\"text/xsl\" href=\"{0}\"", WDConfigParm.XSLTFNameA));
              // 基底項目
              writeXml.WriteStartElement("WORDS");

              // 単語情報
              wkWordCls = inWordGrp.getBaseWord(0);
              if(wkWordCls == null)
              {
                    ErrExp = new WordDicException("単語データがありません。");
                    ErrExp.ErrorCode = 31305;    // 呼出し元のエラーコードを設定
                    ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
                    throw ErrExp;
              }
              // BASE holds the first base form with its spelling and two readings.
              writeXml.WriteStartElement("BASE");
              writeXml.WriteElementString("WORD", wkWordCls.getWord(null));
              writeXml.WriteElementString("READ1", wkWordCls.getRead1(null));
              writeXml.WriteElementString("READ2", wkWordCls.getRead2(null));
              writeXml.WriteEndElement();

              writeXml.WriteStartElement("SUBBASEGRP");
              // Base words for the other read patterns, from pattern 1 up. Patterns without one are
              // skipped.
              for(iCnt=1;iCnt<inWordGrp.getReadPatternCnt();iCnt++)
              {
                    wkWordCls = inWordGrp.getBaseWord(iCnt);
                    if(wkWordCls == null)
                    {
                        continue;
                    }
                    writeXml.WriteStartElement("SUBBASE");
                    writeXml.WriteElementString("SUBWORD", wkWordCls.getWord(null));
                    writeXml.WriteElementString("SUBREAD1", wkWordCls.getRead1(null));
                    writeXml.WriteElementString("SUBREAD2", wkWordCls.getRead2(null));
                    writeXml.WriteEndElement();
              }
              writeXml.WriteEndElement();

              // 意味と翻訳・関連語情報
              writeXml.WriteStartElement("MEANS");
              // One MEAN element per meaning, in the group's order. Its MEANNO links it to the
              // translation and relation sets below.
              for (iCnt = 0; iCnt < inWordGrp.getMeanCnt(); iCnt++)
              {
                  writeXml.WriteStartElement("MEAN");
                  // 意味
                  wkMeanCls = inWordGrp.getMean(iCnt);
                  if (wkMeanCls == null)
                  {
                      continue;
                  }

                  writeXml.WriteAttributeString("MEANNO", wkMeanCls.getMeanNo().ToString());
                  // 翻訳
                  WDDatas.WDTrans TransCls = null;
                  // Translations are looked up by meaning number, so each meaning lists only its
                  // own.
                  TransCls = inWordGrp.getTransNo(wkMeanCls.getMeanNo());
                  if (TransCls != null)
                  {
                      writeXml.WriteStartElement("TRANSES");
                      for (jCnt = 0; jCnt < TransCls.CountTransID(); jCnt++)
                      {
                          writeXml.WriteStartElement("TITEM");
                          // Translation links point to the other side: ID 1234 becomes "B.1234",
                          // which BrowserLinkChk later reads as word 1234 of side B.
                          writeXml.WriteElementString("TRANSID", String.Format("B.{0}", TransCls.getTransID(jCnt).ToString()));
                          // getTransWordA looks for the side B spelling in memory first and reads
                          // WordFileB only when needed.
                          writeXml.WriteElementString("TRANS", getTransWordA(TransCls.getTransID(jCnt)));
                          writeXml.WriteEndElement();
                      }
                      writeXml.WriteEndElement();
                  }

                  // 分類
                  byte[] grpGt = new byte[2];
                  byte[] grpLt = new byte[2];
                  byte[] grpWork = new byte[4];
                  encodeProc = Encoding.ASCII;
                  encodedStr = new char[4];
                  writeXml.WriteStartElement("GITEM");
                  // One GROUP element per category of the meaning. The two code halves are joined
                  // into 4 bytes and read as ASCII, so the bytes 0x30 0x31 0x30 0x32 become the
                  // text "0102".
                  for (jCnt = 0; jCnt < wkMeanCls.MeanGroupCount(); jCnt++)
                  {
                      grpGt = wkMeanCls.getGroupGt(jCnt, grpGt);
                      grpLt = wkMeanCls.getGroupLt(jCnt, grpLt);
                      Array.Copy(grpGt, grpWork, 2);
                      Array.Copy(grpLt, 0, grpWork, 2, 2);
                      // Encoding.ASCIIで文字に変換
                      encodedStr = encodeProc.GetChars(grpWork);

                      // The name comes from the category tree loaded at startup; a code not in the
                      // tree gets a fixed placeholder text.
                      WDGroupTreeNode wkNode = getGroup(grpGt, grpLt);
                      if (wkNode != null)
                      {
                          outStr1 = wkNode.getName(null);
                      }
                      else
                      {
                          outStr1 = "(分類名が不明です)";
                      }
                      writeXml.WriteStartElement("GROUP");
                      // The format adds a space after the code. The stylesheet trims it off the
                      // link (normalize-space).
                      writeXml.WriteAttributeString("GROUPID", String.Format("AG.{0} ", new string(encodedStr)));
                      // WriteString escapes the name as element text.
                      writeXml.WriteString(outStr1);
                      writeXml.WriteEndElement();

                      encodedStr = null;
                  }
                  writeXml.WriteEndElement();

                  // Segment IDs 1 and 8 give these two labels. getSegment returns null for an
                  // unknown number, and calling getName on null throws, which aborts the whole
                  // page as 31305-3.
                  writeXml.WriteElementString("MSPEECH", getSegment(this.SegmentListA, 1, wkMeanCls.getSpeech()).getName(null));
                  writeXml.WriteElementString("MRANK", getSegment(this.SegmentListA, 8, wkMeanCls.getRank()).getName(null));
                  
                  // The meaning text and example go out as element text; XmlTextWriter escapes any
                  // markup characters in them.
                  writeXml.WriteElementString("MITEM", wkMeanCls.getMean(null));
                  writeXml.WriteElementString("EXAMPLE", wkMeanCls.getExample(null));

                  WDDatas.WDRelation RelCls = null;
                  RelCls = inWordGrp.getRelationNo(wkMeanCls.getMeanNo());
                  if (RelCls != null)
                  {
                      writeXml.WriteStartElement("RELS");
                      for (jCnt = 0; jCnt < RelCls.CountRelation(); jCnt++)
                      {
                          writeXml.WriteStartElement("RITEM");
                          // Relation type names come from segment ID 7. Relation links stay on the
                          // same side: ID 55 becomes "A.55".
                          writeXml.WriteElementString("RELTYPE", getSegment(this.SegmentListA, 7, RelCls.getRelationType(jCnt)).getName(null));
                          writeXml.WriteElementString("RELID", String.Format("A.{0}", RelCls.getRelationID(jCnt).ToString()));
                          // getRelationWordA checks shown groups, then the result list, then
                          // WordFileA.
                          writeXml.WriteElementString("REL", getRelationWordA(RelCls.getRelationID(jCnt)));
                          writeXml.WriteEndElement();
                      }
                      writeXml.WriteEndElement();
                  }
                  writeXml.WriteEndElement();
              }
              writeXml.WriteEndElement();
              // 簡易見出し表示用情報
              writeXml.WriteStartElement("PRGROUPSEC");
              // The second half lists every word record of the group. A new PRGROUP starts
              // whenever the read pattern changes, each with a PRTYPE label from segment ID 6.
              writeXml.WriteStartElement("PRGROUP");
              // 簡易見出しの先頭の品詞を取得
              wkWordCls = inWordGrp.getWord(0);

              // chkPattern starts at the first word's read pattern, so the first group opens
              // without a switch.
              chkPattern = wkWordCls.getReadPattern();
              writeXml.WriteElementString("PRTYPE", getSegment(this.SegmentListA, 6, wkWordCls.getType()).getName(null));
              writeXml.WriteStartElement("PRATICALS");

              for (iCnt = 0; iCnt < inWordGrp.getWordCnt(); iCnt++)
              {
                  wkWordCls = inWordGrp.getWord(iCnt);
                  if (wkWordCls == null)
                  {
                      continue;
                  }

                  // 読み方パターンに差異があった場合は、グループを切り替え
                  if (chkPattern != wkWordCls.getReadPattern())
                  {
                      chkPattern = wkWordCls.getReadPattern();
                      // 新しいグループの見出しは全項目から作り直す
                      tmpPra = -1;
                      writeXml.WriteEndElement();     // WriteStartElement("PRATICALS");
                      writeXml.WriteEndElement();     // WriteStartElement("PRGROUP");
                      writeXml.WriteStartElement("PRGROUP");
                      writeXml.WriteElementString("PRTYPE", getSegment(this.SegmentListA, 6, wkWordCls.getType()).getName(null));
                      writeXml.WriteStartElement("PRATICALS");
                  }

                  // Heading rule: an attribute is printed when it changed since the previous word,
                  // and a change also reprints every finer attribute, joined by "・". The order is
                  // practical, plurality, grammatical, sex. Example: w1 prints all four, and w2
                  // differing only in plurality prints plurality, grammatical and sex. A w3 equal
                  // to w2 gets an empty PRTITLE.
                  writeXml.WriteStartElement("PRITEM");
                  
                  // 品詞に差異があった場合、検索し直す
                  if (tmpPra != wkWordCls.getPractical())
                  {
                      // A new practical value starts a new heading from its label and resets the
                      // finer attributes to -1, so they are printed again.
                      tmpPra = wkWordCls.getPractical();
                      // 変化フラグを倒す
                      tmpPlu = -1;
                      tmpGra = -1;
                      tmpSex = -1;
                      // 見出しグループの初期化
                      outStr = getSegment(this.SegmentListA, 2, tmpPra).getName(null);
                  }
                  // 数に差異があった場合、検索し直す
                  if (tmpPlu != wkWordCls.getPlurality())
                  {
                      tmpPlu = wkWordCls.getPlurality();
                      // 変化フラグを倒す
                      tmpGra = -1;
                      tmpSex = -1;
                      if (outStr != null && outStr.Length != 0)
                      {
                          // A label with an empty name is not appended, so no doubled separator
                          // appears.
                          outStr1 = getSegment(this.SegmentListA, 4, tmpPlu).getName(null);
                          if (outStr1.Length > 0)
                          {
                                outStr += String.Format("・{0}", outStr1);
                          }
                      }
                      else
                      {
                          // When the heading is still empty, the label is taken as it is, even if
                          // its name is empty.
                          outStr = getSegment(this.SegmentListA, 4, tmpPlu).getName(null);
                      }
                  }
                  // 文法に差異があった場合、検索し直す
                  if (tmpGra != wkWordCls.getGramatical())
                  {
                      tmpGra = wkWordCls.getGramatical();
                      tmpSex = -1;
                      if (outStr != null && outStr.Length != 0)
                      {
                          outStr1 = getSegment(this.SegmentListA, 3, tmpGra).getName(null);
                          if (outStr1.Length > 0)
                          {
                                outStr += String.Format("・{0}", outStr1);
                          }
                      }
                      else
                      {
                          outStr = getSegment(this.SegmentListA, 3, tmpGra).getName(null);
                      }
                  }
                  // 性別に差異があった場合、検索し直す
                  if (tmpSex != wkWordCls.getSex())
                  {
                      tmpSex = wkWordCls.getSex();
                      if (outStr != null && outStr.Length != 0)
                      {
                          outStr1 = getSegment(this.SegmentListA, 5, tmpSex).getName(null);
                          if (outStr1.Length > 0)
                          {
                                outStr += String.Format("・{0}", outStr1);
                          }
                      }
                      else
                      {
                          outStr = getSegment(this.SegmentListA, 5, tmpSex).getName(null);
                      }
                  }

                  // 見出し部分を書込み
                  writeXml.WriteStartElement("PRTITLE");
                  // The raw type and practical numbers go out as attributes next to the heading
                  // text.
                  writeXml.WriteAttributeString("PRTYPEID", wkWordCls.getType().ToString());
                  writeXml.WriteAttributeString("PRTICALID", wkWordCls.getPractical().ToString());

                  // A null or empty heading gives an empty element body.
                  writeXml.WriteString(outStr);

                  writeXml.WriteEndElement();
                  
                  // Cleared so that the next word's heading starts empty and holds only what
                  // changed.
                  outStr = null;
                  // 単語を吐き出し
                  writeXml.WriteElementString("PRWORD", wkWordCls.getWord(null));
                  writeXml.WriteElementString("PRREAD1", wkWordCls.getRead1(null));
                  writeXml.WriteElementString("PRREAD2", wkWordCls.getRead2(null));
                  writeXml.WriteEndElement();

              }
              // Closes the elements still open from the last group, so the open tags balance.
              writeXml.WriteEndElement();   // WriteStartElement("PRATICALS");
              writeXml.WriteEndElement();   // WriteStartElement("PRGROUP");
              writeXml.WriteEndElement();   // WriteStartElement("PRGROUPSEC");
              writeXml.WriteEndElement();   // WriteStartElement("WORDS");
              // XMLファイルはこれで完成

              writeXml.Flush();
              // WriteXMLを閉じる。ファイルも閉じたことになる
              writeXml.Close();

              // ここで取得したファイル名を単語情報にセットする
              inWordGrp.setXMLFname(wkStr);
              // リードした単語のXMLファイル一覧に登録
              this.ReadedWordList.Add(inWordGrp);

              // 検索画面の本文ブラウザーに表示
              webBrowserBook.Url = new Uri(inWordGrp.getXMLFname());
          }
          catch (Exception tmpExp)
          {
              // 本表示データ作成にエラーが出った場合
              ErrExp = new WordDicException("表示データ作成時にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31305;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          finally
          {
              if (writeXml != null)
              {
                  // Dispose in the finally block also releases the file when writing failed; after
                  // a successful Close it has nothing left to do.
                  writeXml.Dispose();
              }
              if (encodeProc != null)
              {
                        HelpIDis = encodeProc as IDisposable;
                        if (HelpIDis != null)
                        {
                            HelpIDis.Dispose();
                        }
              }
          }
      }
      // *** 読込んだ情報からHTMLファイル(XML)の作成 ***
      private void WordGrpDispB(WDWordGrp inWordGrp)
      {
          // Side B page writer with the same layout as WordGrpDispA. It differs in the stylesheet
          // (XSLTFNameB), in SegmentListB and in link prefixes: translations point to "A.", while
          // relations and categories use "B." and "BG.".
          System.Xml.XmlTextWriter writeXml = null;
          WDDatas.WDWord wkWordCls = null;
          WDDatas.WDMean wkMeanCls;
          WDDatas.WDRelation RelCls;

          string wkStr = null;          // ファイル名を作成する時の中間処理用文字列

          string outStr = null;                 // 受け皿 記述項目でGetします
          string outStr1 = null;                // 受け皿 記述項目でGetします

          WordDicException ErrExp;

          Encoding encodeProc = null;
          char[] encodedStr;
          IDisposable HelpIDis;

          int tmpPra = -1;
          int tmpPlu = -1;
          int tmpGra = -1;
          int tmpSex = -1;

          int chkPattern;

          int iCnt;
          int jCnt;

          try
          {
              // 別のXMLファイルで開くとき
              if (inWordGrp.getXMLFname() != null)
              {
                  webBrowserBook.Url = new Uri(inWordGrp.getXMLFname());
                  return;
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("単語データ表示にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31306;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          try
          {
              // WriteXMLの初期化
              wkStr = getXMLFname();
              writeXml = new System.Xml.XmlTextWriter(wkStr, System.Text.Encoding.Unicode);
              writeXml.Formatting = System.Xml.Formatting.Indented;
              writeXml.QuoteChar = '"';

              // XML情報作成開始
              writeXml.WriteStartDocument();
              // XSLTの読み込み
              writeXml.WriteProcessingInstruction("xml-stylesheet", String.Format("type=\"text/xsl\" href=\"{0}\"", WDConfigParm.XSLTFNameB));
              // 基底項目
              writeXml.WriteStartElement("WORDS");
              // 単語情報
              wkWordCls = inWordGrp.getBaseWord(0);
              if(wkWordCls == null)
              {
                    ErrExp = new WordDicException("単語データがありません。");
                    ErrExp.ErrorCode = 31306;    // 呼出し元のエラーコードを設定
                    ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
                    throw ErrExp;
              }

              writeXml.WriteStartElement("BASE");
              outStr = wkWordCls.getWord(null);
              writeXml.WriteElementString("WORD", outStr);
              outStr = wkWordCls.getRead1(null);
              writeXml.WriteElementString("READ1", outStr);
              outStr = wkWordCls.getRead2(null);
              writeXml.WriteElementString("READ2", outStr);
              writeXml.WriteEndElement();
              writeXml.WriteStartElement("SUBBASEGRP");
              for(iCnt = 1;iCnt<inWordGrp.getReadPatternCnt();iCnt++)
              {
                  wkWordCls = inWordGrp.getBaseWord(iCnt);
                  if(wkWordCls == null)
                  {
                        continue;
                  }
                  writeXml.WriteStartElement("SUBBASE");
                  outStr = wkWordCls.getWord(null);
                  writeXml.WriteElementString("SUBWORD", outStr);
                  outStr = wkWordCls.getRead1(null);
                  writeXml.WriteElementString("SUBREAD1", outStr);
                  outStr = wkWordCls.getRead2(null);
                  writeXml.WriteElementString("SUBREAD2", outStr);
                  writeXml.WriteEndElement();
              }
              writeXml.WriteEndElement();

              // 意味と翻訳・関連語情報
              writeXml.WriteStartElement("MEANS");
              for (iCnt = 0; iCnt < inWordGrp.getMeanCnt(); iCnt++)
              {
                  writeXml.WriteStartElement("MEAN");
                  // 意味
                  wkMeanCls = inWordGrp.getMean(iCnt);
                  if (wkMeanCls == null)
                  {
                      continue;
                  }

                  outStr = wkMeanCls.getMeanNo().ToString();
                  writeXml.WriteAttributeString("MEANNO", outStr);
                  // 翻訳
                  WDDatas.WDTrans TransCls = null;
                  TransCls = inWordGrp.getTransNo(wkMeanCls.getMeanNo());
                  if (TransCls != null)
                  {
                      writeXml.WriteStartElement("TRANSES");
                      for (jCnt = 0; jCnt < TransCls.CountTransID(); jCnt++)
                      {
                          writeXml.WriteStartElement("TITEM");
                          // Translations on a side B page point to side A words, for example
                          // "A.1234".
                          outStr = String.Format("A.{0}", TransCls.getTransID(jCnt).ToString());
                          writeXml.WriteElementString("TRANSID", outStr);
                          outStr = getTransWordB(TransCls.getTransID(jCnt));
                          writeXml.WriteElementString("TRANS", outStr);
                          writeXml.WriteEndElement();
                      }
                      writeXml.WriteEndElement();
                  }

                  // 分類
                  byte[] grpGt = new byte[2];
                  byte[] grpLt = new byte[2];
                  byte[] grpWork = new byte[4];
                  encodeProc = Encoding.ASCII;
                  encodedStr = new char[4];
                  writeXml.WriteStartElement("GITEM");
                  for (jCnt = 0; jCnt < wkMeanCls.MeanGroupCount(); jCnt++)
                  {
                      grpGt = wkMeanCls.getGroupGt(jCnt, grpGt);
                      grpLt = wkMeanCls.getGroupLt(jCnt, grpLt);
                      Array.Copy(grpGt, grpWork, 2);
                      Array.Copy(grpLt, 0, grpWork, 2, 2);
                      encodedStr = encodeProc.GetChars(grpWork);
                      WDGroupTreeNode wkNode = getGroup(grpGt, grpLt);
                      if (wkNode != null)
                      {
                          outStr1 = wkNode.getName(null);
                      }
                      else
                      {
                          outStr1 = "(分類名が不明です)";
                      }

                      writeXml.WriteStartElement("GROUP");
                      // Category links from a side B page later run a category search on side B's
                      // meaning file.
                      writeXml.WriteAttributeString("GROUPID", String.Format("BG.{0} ", new string(encodedStr)));
                      writeXml.WriteString(outStr1);
                      writeXml.WriteEndElement();

                      encodedStr = null;
                  }
                  writeXml.WriteEndElement();

                  // The speech and rank labels come from side B's own segment table, using the
                  // same IDs 1 and 8.
                  outStr = getSegment(this.SegmentListB, 1, wkMeanCls.getSpeech()).getName(null);
                  writeXml.WriteElementString("MSPEECH", outStr);
                  outStr = getSegment(this.SegmentListB, 8, wkMeanCls.getRank()).getName(null);
                  writeXml.WriteElementString("MRANK", outStr);
                  
                  writeXml.WriteElementString("MITEM", wkMeanCls.getMean(null));
                  writeXml.WriteElementString("EXAMPLE", wkMeanCls.getExample(null));

                  RelCls = inWordGrp.getRelationNo(wkMeanCls.getMeanNo());
                  if (RelCls != null)
                  {
                      writeXml.WriteStartElement("RELS");
                      for (jCnt = 0; jCnt < RelCls.CountRelation(); jCnt++)
                      {
                          writeXml.WriteStartElement("RITEM");
                          outStr = getSegment(this.SegmentListB, 7, RelCls.getRelationType(jCnt)).getName(null);
                          writeXml.WriteElementString("RELTYPE", outStr);
                          outStr = String.Format("B.{0}", RelCls.getRelationID(jCnt).ToString());
                          writeXml.WriteElementString("RELID", outStr);
                          outStr = getRelationWordB(RelCls.getRelationID(jCnt));
                          writeXml.WriteElementString("REL", outStr);
                          writeXml.WriteEndElement();
                      }
                      writeXml.WriteEndElement();
                  }
                  writeXml.WriteEndElement();
              }
              writeXml.WriteEndElement();

              // 簡易見出し表示用情報
              writeXml.WriteStartElement("PRGROUPSEC");

              writeXml.WriteStartElement("PRGROUP");

              // 簡易見出しの先頭の品詞を取得
              wkWordCls = inWordGrp.getWord(0);

              // Grouping by read pattern starts at the first word, exactly as on side A.
              chkPattern = wkWordCls.getReadPattern();
              outStr = getSegment(this.SegmentListB, 6, wkWordCls.getType()).getName(null);
              writeXml.WriteElementString("PRTYPE", outStr);
              writeXml.WriteStartElement("PRATICALS");

              for (iCnt = 0; iCnt < inWordGrp.getWordCnt(); iCnt++)
              {
                  wkWordCls = inWordGrp.getWord(iCnt);
                  if (wkWordCls == null)
                  {
                      continue;
                  }

                  // 読み方パターンに差異があった場合は、グループを切り替え
                  if (chkPattern != wkWordCls.getReadPattern())
                  {
                      chkPattern = wkWordCls.getReadPattern();
                      // 新しいグループの見出しは全項目から作り直す
                      tmpPra = -1;
                      writeXml.WriteEndElement();     // WriteStartElement("PRATICALS");
                      writeXml.WriteEndElement();     // WriteStartElement("PRGROUP");

                      writeXml.WriteStartElement("PRGROUP");

                      outStr = getSegment(this.SegmentListB, 6, wkWordCls.getType()).getName(null);
                      writeXml.WriteElementString("PRTYPE", outStr);
                      writeXml.WriteStartElement("PRATICALS");

                  }

                  writeXml.WriteStartElement("PRITEM");
                  
                  // 品詞に差異があった場合、検索し直す
                  if (tmpPra != wkWordCls.getPractical())
                  {
                      tmpPra = wkWordCls.getPractical();
                      // 変化フラグを倒す
                      tmpPlu = -1;
                      tmpGra = -1;
                      tmpSex = -1;
                      // Same heading rule as WordGrpDispA, with the names taken from side B
                      // segments.
                      outStr = getSegment(this.SegmentListB, 2, tmpPra).getName(null);
                  }
                  // 数に差異があった場合、検索し直す
                  if (tmpPlu != wkWordCls.getPlurality())
                  {
                      tmpPlu = wkWordCls.getPlurality();
                      // 変化フラグを倒す
                      tmpGra = -1;
                      tmpSex = -1;
                      if (outStr != null && outStr.Length != 0)
                      {
                          outStr1 = getSegment(this.SegmentListB, 4, tmpPlu).getName(null);
                          if (outStr1.Length > 0)
                          {
                              outStr += String.Format("・{0}", outStr1);
                          }
                      }
                      else
                      {
                          outStr = getSegment(this.SegmentListB, 4, tmpPlu).getName(null);
                      }
                  }
                  // 文法に差異があった場合、検索し直す
                  if (tmpGra != wkWordCls.getGramatical())
                  {
                      tmpGra = wkWordCls.getGramatical();
                      tmpSex = -1;
                      if (outStr != null && outStr.Length != 0)
                      {
                          outStr1 = getSegment(this.SegmentListB, 3, tmpGra).getName(null);
                          if (outStr1.Length > 0)
                          {
                              outStr += String.Format("・{0}", outStr1);
                          }
                      }
                      else
                      {
                          outStr = getSegment(this.SegmentListB, 3, tmpGra).getName(null);
                      }
                  }
                  // 性別に差異があった場合、検索し直す
                  if (tmpSex != wkWordCls.getSex())
                  {
                      tmpSex = wkWordCls.getSex();
                      if (outStr != null && outStr.Length != 0)
                      {
                          outStr1 = getSegment(this.SegmentListB, 5, tmpSex).getName(null);
                          if (outStr1.Length > 0)
                          {
                              outStr += String.Format("・{0}", outStr1);
                          }
                      }
                      else
                      {
                          outStr = getSegment(this.SegmentListB, 5, tmpSex).getName(null);
                      }
                  }
                  // 見出し部分を書込み
                  writeXml.WriteStartElement("PRTITLE");
                  writeXml.WriteAttributeString("PRTYPEID", wkWordCls.getType().ToString());
                  writeXml.WriteAttributeString("PRTICALID", wkWordCls.getPractical().ToString());
                  
                writeXml.WriteString(outStr);

                  writeXml.WriteEndElement();
                  outStr = null;
                  // 単語を吐き出し
                  outStr = wkWordCls.getWord(null);
                  writeXml.WriteElementString("PRWORD", outStr);
                  outStr = wkWordCls.getRead1(null);
                  writeXml.WriteElementString("PRREAD1", outStr);
                  outStr = wkWordCls.getRead2(null);
                  writeXml.WriteElementString("PRREAD2", outStr);
                  outStr = null;
                  writeXml.WriteEndElement();
              }
              writeXml.WriteEndElement();   // WriteStartElement("PRATICALS");
              writeXml.WriteEndElement();   // WriteStartElement("PRGROUP");
              writeXml.WriteEndElement();   // WriteStartElement("PRGROUPSEC");
              writeXml.WriteEndElement();   // WriteStartElement("WORDS");
              // XMLファイルはこれで完成

              writeXml.Flush();
              // WriteXMLを閉じる。ファイルも閉じたことになる
              writeXml.Close();

              // ここで取得したファイル名を単語情報にセットする
              inWordGrp.setXMLFname(wkStr);
              // リードした単語のXMLファイル一覧に登録
              this.ReadedWordList.Add(inWordGrp);

              // 検索画面の本文ブラウザーに表示
              webBrowserBook.Url = new Uri(inWordGrp.getXMLFname());
          }
          catch (Exception tmpExp)
          {
              // 本表示データ作成にエラーが出った場合
              ErrExp = new WordDicException("表示データ作成時にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31306;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          finally
          {
              if (writeXml != null)
              {
                  writeXml.Dispose();
              }
              if (encodeProc != null)
              {
                  HelpIDis = encodeProc as IDisposable;
                  if (HelpIDis != null)
                  {
                      HelpIDis.Dispose();
                  }
              }
          }
      }
    
      // *** 翻訳語を取得 ***
      // 情報の作成の都合上、正転語情報が無い場合がある
      // その場合、基本語以外の情報しか取得できない場合があるので代替処理を実装
      private string getTransWordA(int inWordID)
      {
          // Returns the side B spelling for a translation ID. Cached side B groups are tried first
          // (base form, else first word). Otherwise the run under key 2 of WordFileB is walked
          // until a base-flagged record or the last record of the run, and that record's word is
          // returned. A missing record gives a placeholder text instead of an error.
          bool BlnFlg = true;
          // 返却用の文字列
          WDDatas.WDWord wkWordCls = null;
          string outStr;

          DataRecord tmpRec = null;

          WordDicException TmpExp;
          WordDicException ErrExp;
          
          IDisposable HelpIDis;

          outStr = null;

          // An ID of zero or less throws, and the page writer calling this then fails as a whole.
          if (inWordID <= 0)
          {
              ErrExp = new WordDicException("翻訳IDが不正です。");
              ErrExp.ErrorCode = 31307;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          try
          {
              // 既に翻訳語取得済みの場合は、単語グループから翻訳語を代入
              foreach (WDWordGrp wkGrp in this.ReadedWordList)
              {
                  // Language 2, because a side A page translates into side B.
                  if (wkGrp.getWordID() == inWordID && wkGrp.getSchLang() == 2)
                  {
                      wkWordCls = wkGrp.getBaseWord();
                      if (wkWordCls == null)
                      {
                          // A group without a base form falls back to its first word.
                          wkWordCls = wkGrp.getWord(0);
                      }
                      // This early return lies in a try without a finally block, so the cached
                      // word is not disposed.
                      return wkWordCls.getWord(null);
                  }
              }
          }
          catch (Exception TmpExp1)
          {
              // 事前キャンセル確認処理中にエラーが発生した場合の処理
              ErrExp = new WordDicException("翻訳語検索時にエラーが発生しました。", TmpExp1);
              ErrExp.ErrorCode = 31307;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          try
          {
              // 翻訳情報から合致する単語IDを検索する
              tmpRec = WordFileB.ReadRecord(SyriVan.Int32ToArray(inWordID, null, 0), 2);
              while (true)
              {
                  if (tmpRec == null)
                  {
                      // An unknown ID gives a placeholder text instead of an error, so the page is
                      // still written.
                      outStr = "(翻訳語が不明です。)";
                      return outStr;
                  }
                  // ポ→和は単語発見だけ
                  wkWordCls = new WDDatas.WDWord(tmpRec);
                  // もし、基幹レコード(見出し語ならBlnFlg判定で条件が満たせるはず)ならbreak
                  if (wkWordCls.getBaseFlg() == BlnFlg || tmpRec.getEachKeyFlg() == 0 || tmpRec.getEachKeyFlg() == 3)
                  {
                      break;
                  }
                  {
                      // NextRecord is passed the current record, so the old record and its word
                      // are disposed only after the next one is fetched.
                      DataRecord wrkRec = tmpRec;
                      tmpRec = WordFileB.NextRecord(tmpRec);
                      HelpIDis = wrkRec as IDisposable;
                      if (HelpIDis != null)
                      {
                          HelpIDis.Dispose();
                      }
                      HelpIDis = wkWordCls as IDisposable;
                      if (HelpIDis != null)
                      {
                          HelpIDis.Dispose();
                      }
                  }

              }
              // The word text is read before the finally block disposes the word and the record.
              outStr = wkWordCls.getWord(null);
          }
          catch (Exception tmpExp)
          {
              // 翻訳IDに紐付く単語情報にエラーが出った場合
              TmpExp = new WordDicException("翻訳語検索時にエラーが発生しました。", tmpExp);
              TmpExp.ErrorCode = 31307;    // 呼出し元のエラーコードを設定
              TmpExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
              throw TmpExp;
          }
          finally
          {
              if (wkWordCls != null)
              {
                  HelpIDis = wkWordCls as IDisposable;
                  if (HelpIDis != null)
                  {
                      HelpIDis.Dispose();
                  }
              }
              if (tmpRec != null)
              {
                  HelpIDis = tmpRec as IDisposable;
                  if (HelpIDis != null)
                  {
                      HelpIDis.Dispose();
                  }
              }
          }
          return outStr;
      }
      // *** 翻訳語を取得 ***
      // 情報の作成の都合上、正転語情報が無い場合がある
      // その場合、基本語以外の情報しか取得できない場合があるので代替処理を実装
      private string getTransWordB(int inWordID)
      {
          // Mirror of getTransWordA. Cached side A groups (language 1) are tried first, then a
          // walk of WordFileA.
          bool BlnFlg = true;
          // 返却用の文字列
          WDDatas.WDWord wkWordCls = null;
          string outStr;

          DataRecord tmpRec = null;

          WordDicException TmpExp;
          WordDicException ErrExp;
          
          IDisposable HelpIDis;

          outStr = null;

          if (inWordID <= 0)
          {
              ErrExp = new WordDicException("翻訳IDが不正です。");
              ErrExp.ErrorCode = 31308;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          try
          {
              // 既に翻訳語取得済みの場合は、単語グループから翻訳語を代入
              foreach (WDWordGrp wkGrp in this.ReadedWordList)
              {
                  if (wkGrp.getWordID() == inWordID && wkGrp.getSchLang() == 1)
                  {
                      wkWordCls = wkGrp.getBaseWord();
                      if (wkWordCls == null)
                      {
                          wkWordCls = wkGrp.getWord(0);
                      }
                      return wkWordCls.getWord(null);
                  }
              }
          }
          catch (Exception TmpExp1)
          {
              // 事前キャンセル確認処理中にエラーが発生した場合の処理
              ErrExp = new WordDicException("翻訳語検索時にエラーが発生しました。", TmpExp1);
              ErrExp.ErrorCode = 31308;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          try
          {
              // 翻訳情報から合致する単語IDを検索する
              tmpRec = WordFileA.ReadRecord(SyriVan.Int32ToArray(inWordID, null, 0), 2);
              while (true)
              {
                  if (tmpRec == null)
                  {
                      outStr = "(翻訳語が不明です。)";
                      return outStr;
                  }
                  // 和→葡は単語発見だけ
                  wkWordCls = new WDDatas.WDWord(tmpRec);

                  // もし、単語フラグが基本語であることを示しているか、レコードが最終データなら処理打ち切り
                  // 場合によって影響の出る不正な処理ではあるが、「基本語」=「つづり区分=0」と言えるし
                  // アプリケーションでつづり区分を「正書法」「旧正書法」「新正書法」に固定しているのでOK
                  if (wkWordCls.getBaseFlg() == BlnFlg || tmpRec.getEachKeyFlg() == 0 || tmpRec.getEachKeyFlg() == 3)
                  {
                      break;
                  }
                  {
                      DataRecord wrkRec = tmpRec;
                      tmpRec = WordFileA.NextRecord(tmpRec);
                      HelpIDis = wrkRec as IDisposable;
                      if (HelpIDis != null)
                      {
                          HelpIDis.Dispose();
                      }
                      HelpIDis = wkWordCls as IDisposable;
                      if (HelpIDis != null)
                      {
                          HelpIDis.Dispose();
                      }
                  }
              }
              outStr = wkWordCls.getWord(null);
          }
          catch (Exception tmpExp)
          {
              // 翻訳IDに紐付く単語情報にエラーが出った場合
              TmpExp = new WordDicException("翻訳語検索時にエラーが発生しました。", tmpExp);
              TmpExp.ErrorCode = 31308;    // 呼出し元のエラーコードを設定
              TmpExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
              throw TmpExp;
          }
          finally
          {
              if (wkWordCls != null)
              {
                  HelpIDis = wkWordCls as IDisposable;
                  if (HelpIDis != null)
                  {
                      HelpIDis.Dispose();
                  }
              }
              if (tmpRec != null)
              {
                  HelpIDis = tmpRec as IDisposable;
                  if (HelpIDis != null)
                  {
                      HelpIDis.Dispose();
                  }
              }
          }
          return outStr;
      }

      // *** 関連語を取得 ***
      // 情報の作成の都合上、正転語情報が無い場合がある
      // その場合、基本語以外の情報しか取得できない場合があるので代替処理を実装
    private string getRelationWordA(int inWordID)
      {
          // Returns the side A spelling for a related word ID, searching three places in order:
          // groups already displayed, the current result list, then the side A word file. The base
          // form is preferred, and the first word of a group or the last record of a run stands in
          // for it.
          bool BlnFlg = true;
          // 返却用の文字列
          WDDatas.WDWord wkWordCls = null;
          string outStr = null;

          DataRecord tmpRec = null;
          WDWordGrp tmpGrp;
          int iCnt;

          WordDicException ErrExp;
          WordDicException TmpExp;

          IDisposable HelpIDis;

          if (inWordID <= 0)
          {
              ErrExp = new WordDicException("関連語IDが不正です。");
              ErrExp.ErrorCode = 31309;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          // 読んだことのある単語情報から該当する単語を検索
          try
          {
              foreach (WDWordGrp wkGrp in this.ReadedWordList)
              {
                  if (wkGrp.getWordID() == inWordID && wkGrp.getSchLang() == 1)
                  {
                      wkWordCls = wkGrp.getBaseWord();
                      if (wkWordCls == null)
                      {
                          wkWordCls = wkGrp.getWord(0);
                      }
                      return wkWordCls.getWord(null);
                  }
              }
          }
          catch (Exception tmpExp)
          {
              TmpExp = new WordDicException("関連語検索時にエラーが発生しました。", tmpExp);
              TmpExp.ErrorCode = 31309;    // 呼出し元のエラーコードを設定
              TmpExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
              throw TmpExp;
          }

          // 検索単語一覧の単語をチェック
          try
          {
              // The result list is checked with the language too, since it holds groups of the
              // last search's side.
              for (iCnt = 0; iCnt < this.listBoxWordList.Items.Count; iCnt++)
              {
                  tmpGrp = (WDWordGrp)this.listBoxWordList.Items[iCnt];
                  if (tmpGrp.getWordID() == inWordID && tmpGrp.getSchLang() == 1)
                  {
                      wkWordCls = tmpGrp.getBaseWord();
                      if (wkWordCls == null)
                      {
                          wkWordCls = tmpGrp.getWord(0);
                      }
                      return wkWordCls.getWord(null);
                  }
              }
          }
          catch (Exception tmpExp)
          {
              // 単語リストのチェック時にエラーが出った場合
              TmpExp = new WordDicException("関連語検索時にエラーが発生しました。", tmpExp);
              TmpExp.ErrorCode = 31309;    // 呼出し元のエラーコードを設定
              TmpExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
              throw TmpExp;
          }

          // 上記で見付からない場合はリードする
          try
          {
              // ワ→和の場合は、単語IDからランダムリード
              {
                  // 関連語情報から関連語IDを取得
                  tmpRec = WordFileA.ReadRecord(SyriVan.Int32ToArray(inWordID, null, 0), 2);
                  // Same walk as in the translation lookups, over WordFileA.
                  while (true)
                  {
                      if (tmpRec == null)
                      {
                          // An unknown related ID gives a placeholder text, so the page is still
                          // written.
                          outStr = "(関連語が不明です。)";
                          return outStr;
                      }
                      wkWordCls = new WDDatas.WDWord(tmpRec);
                      if (wkWordCls.getBaseFlg() == BlnFlg || tmpRec.getEachKeyFlg() == 0 || tmpRec.getEachKeyFlg() == 3)
                      {
                          break;
                      }
                      {
                              DataRecord wrkRec = tmpRec;
                              tmpRec = WordFileA.NextRecord(tmpRec);
                              HelpIDis = wrkRec as IDisposable;
                              if(HelpIDis != null)
                              {
                                    HelpIDis.Dispose();
                              }
                              HelpIDis = wkWordCls as IDisposable;
                              if(HelpIDis != null)
                              {
                                    HelpIDis.Dispose();
                              }
                      }

                  }
                  outStr = wkWordCls.getWord(null);
              }
          }
          catch (Exception tmpExp)
          {
              // リードした情報が読めずに落ちた場合
              TmpExp = new WordDicException(" 関連語検索時にエラーが発生しました。", tmpExp);
              TmpExp.ErrorCode = 31309;    // 呼出し元のエラーコードを設定
              TmpExp.ErrorCode2 = 4;        // Catch部のエラーコードを設定
              throw TmpExp;
          }
          finally
          {
              if (wkWordCls != null)
              {
                  HelpIDis = wkWordCls as IDisposable;
                  if (HelpIDis != null)
                  {
                        HelpIDis.Dispose();
                  }
              }
              if (tmpRec != null)
              {
                  HelpIDis = tmpRec as IDisposable;
                  if (HelpIDis != null)
                  {
                        HelpIDis.Dispose();
                  }
              }
        }
          return outStr;
      }
    private string getRelationWordB(int inWordID)
      {
          // Side B version: language 2 groups, then the result list, then WordFileB.
          bool BlnFlg = true;
          WDDatas.WDWord wkWordCls = null;
          string outStr = null;

          DataRecord tmpRec = null;
          int iCnt;
          WDWordGrp tmpGrp;

          WordDicException ErrExp;
          WordDicException TmpExp;

          IDisposable HelpIDis;

          if (inWordID <= 0)
          {
              ErrExp = new WordDicException("関連語IDが不正です。");
              ErrExp.ErrorCode = 31310;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          // 読んだことのある単語情報から該当する単語を検索
          try
          {
              // 最初に前の検索結果から
              foreach (WDWordGrp wkGrp in this.ReadedWordList)
              {
                  if (wkGrp.getWordID() == inWordID && wkGrp.getSchLang() == 2)
                  {
                      wkWordCls = wkGrp.getBaseWord();
                      if (wkWordCls == null)
                      {
                          wkWordCls = wkGrp.getWord(0);
                      }
                      return wkWordCls.getWord(null);
                  }
              }
          }
          catch (Exception TmpExp1)
          {
              ErrExp = new WordDicException("関連語検索時にエラーが発生しました。", TmpExp1);
              ErrExp.ErrorCode = 31310;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          // 最後に検索単語一覧の単語をチェック
          try
          {
              for (iCnt = 0; iCnt < this.listBoxWordList.Items.Count; iCnt++)
              {
                  tmpGrp = (WDWordGrp)this.listBoxWordList.Items[iCnt];
                  if (tmpGrp.getWordID() == inWordID && tmpGrp.getSchLang() == 2)
                  {
                      wkWordCls = tmpGrp.getBaseWord();
                      if (wkWordCls == null)
                      {
                          wkWordCls = tmpGrp.getWord(0);
                      }
                      return wkWordCls.getWord(null);
                  }
              }
          }
          catch (Exception tmpExp2)
          {
              // 単語リストのチェック時にエラーが出った場合
              ErrExp = new WordDicException("関連語検索時にエラーが発生しました。", tmpExp2);
              ErrExp.ErrorCode = 31310;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          // 上記で見付からない場合はリードする
          try
          {
              // ポ→和の場合は、単語IDからランダムリード
              {
                  // 関連語情報から関連語IDを取得
                  tmpRec = WordFileB.ReadRecord(SyriVan.Int32ToArray(inWordID, null, 0), 2);
                  while (true)
                  {
                      if (tmpRec == null)
                      {
                          outStr = "(関連語が不明です。)";
                          return outStr;
                      }
                      wkWordCls = new WDDatas.WDWord(tmpRec);
                      if (wkWordCls.getBaseFlg() == BlnFlg || tmpRec.getEachKeyFlg() == 0 || tmpRec.getEachKeyFlg() == 3)
                      {
                          break;
                      }
                      {
                              DataRecord wrkRec = tmpRec;
                              tmpRec = WordFileB.NextRecord(tmpRec);
                              HelpIDis = wrkRec as IDisposable;
                              if(HelpIDis != null)
                              {
                                    HelpIDis.Dispose();
                              }
                              HelpIDis = wkWordCls as IDisposable;
                              if(HelpIDis != null)
                              {
                                    HelpIDis.Dispose();
                              }
                      }
                  }
                  outStr = wkWordCls.getWord(null);
              }
          }
          catch (Exception tmpExp)
          {
              // リードした情報が読めずに落ちた場合
              TmpExp = new WordDicException(" 関連語検索時にエラーが発生しました。", tmpExp);
              TmpExp.ErrorCode = 31310;    // 呼出し元のエラーコードを設定
              TmpExp.ErrorCode2 = 4;        // Catch部のエラーコードを設定
              throw TmpExp;
          }
          finally
          {
              if (wkWordCls != null)
              {
                  HelpIDis = wkWordCls as IDisposable;
                  if (HelpIDis != null)
                  {
                        HelpIDis.Dispose();
                  }
              }
              if (tmpRec != null)
              {
                  HelpIDis = tmpRec as IDisposable;
                  if (HelpIDis != null)
                  {
                        HelpIDis.Dispose();
                  }
              }
        }
          return outStr;
      }

      // *** 単語リストクリアー ***
      private void schWordLstClear()
      {
          WDWordGrp wkGrp;
          WordDicException ErrExp;

              try
              {
                    //"単語リスト"クリア
                    this.listBoxWordList.BeginUpdate();

                    for (int i = 0; i < this.listBoxWordList.Items.Count; i++)
                    {
                        // XMLリストに移っているかどうかのチェック
                        wkGrp = (WDWordGrp)this.listBoxWordList.Items[i];
                        // Groups also held in ReadedWordList keep their XML page for reuse, so
                        // DeleteDatas disposes them; every other group is disposed here.
                        if (wkGrp != null && !this.ReadedWordList.Contains(wkGrp))
                        {
                            wkGrp.Dispose();
                        }
                    }
                    // Clear runs only after every dispose succeeded; an exception leaves the items
                    // in place.
                    this.listBoxWordList.Items.Clear();
              }
              catch (Exception tmpExp)
              {
                  ErrExp = new WordDicException("検索単語リストクリア時にエラーが発生しました。", tmpExp);
                  ErrExp.ErrorCode = 31402;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
              finally
              {
                      this.listBoxWordList.EndUpdate();
              }
          }
      #endregion
  
      #region 辞書本文クラスの編集部分


      // *** 単語情報URLの解析 ***
      private void BrowserLinkChk(String inUrlStr)
      {
          // 本クラスは、inUrlStrが正確に指定されていることを前提で構築
          string FName;
          // Parses a link target of the form NAME.ID. A and B open a word ID on side 1 or 2, and
          // AG and BG run a category search with a 4-character code. Example: "A.1234" calls
          // WordDispMove(1, 1234), and "BG.0102" calls WordGroupSch(2, "0102").
          string RecID;
          WordDicException ErrExp;
          int wkInt;

          // ファイル名だけ切り出す(ごく稀にinUrlStrがnullになることあり)
          if (inUrlStr == null)
          {
              // A null name ends as error 31502-1 and is logged by the Navigating handler.
              ErrExp = new WordDicException("表示単語情報が未指定です。");
              ErrExp.ErrorCode = 31502;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          // ファイル名部分(スラッシュ後)を切り出し
          FName = System.IO.Path.GetFileNameWithoutExtension(inUrlStr);
          // An address like ".1234" has no name part and is refused.
          if (FName.Length == 0)
          {
              ErrExp = new WordDicException("リンクのコマンドが未設定です。");
              ErrExp.ErrorCode = 31502;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          // 拡張子部分からIDだけ切り出す
          String FExt = System.IO.Path.GetExtension(inUrlStr);
          // The extension must hold at least one character after the dot; "A" alone has an empty
          // extension and is refused.
          if (FExt.Length <= 1)
          {
              ErrExp = new WordDicException("リンクのIDが未設定です。");
              ErrExp.ErrorCode = 31502;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          char[] argChar ={'.'};
          // Removes only the leading dot, so ".1234" becomes "1234".
          RecID = FExt.TrimStart(argChar);

          // Names are compared case-sensitively, so "a.1234" falls through to the final error.
          if (String.Compare(FName, "A") == 0)
          {
              // 単語IDが数値では無い場合はエラー
              try
              {
                  // int.Parse rejects non-digits and values beyond Int32, such as "12x" or
                  // "99999999999". Zero and negative numbers pass here, and WordDispMove refuses
                  // them.
                  wkInt = int.Parse(RecID);
              }
              catch (Exception tmpExp)
              {
                  ErrExp = new WordDicException("単語IDの指定が不正です。", tmpExp);
                  ErrExp.ErrorCode = 31502;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 4;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
              WordDispMove(1, wkInt);
          }
          else if (String.Compare(FName, "B") == 0)
          {
              // 単語IDが数値では無い場合はエラー
              try
              {
                  wkInt = int.Parse(RecID);
              }
              catch (Exception tmpExp)
              {
                  ErrExp = new WordDicException("単語IDの指定が不正です。", tmpExp);
                  ErrExp.ErrorCode = 31502;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 5;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
              WordDispMove(2, wkInt);
          }
          else if (String.Compare(FName, "AG") == 0)
          {
              // 分類IDの桁数チェックのみ行う
              if (RecID.Length != 4)
              {
                  ErrExp = new WordDicException("分類IDの指定が不正です。");
                  ErrExp.ErrorCode = 31502;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 6;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
              // ワ→和の場合
              WordGroupSch(1, RecID);
          }
          else if (String.Compare(FName, "BG") == 0)
          {
              // 分類IDの桁数チェックのみ行う
              if (RecID.Length != 4)
              {
                  ErrExp = new WordDicException("分類IDの指定が不正です。");
                  ErrExp.ErrorCode = 31502;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 7;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
              // ポ→和の場合
              WordGroupSch(2, RecID);
          }
          else
          {
              // Any other name, such as a name from an ordinary web link, is refused and only
              // logged.
              ErrExp = new WordDicException("コマンドが正しくありません。");
              ErrExp.ErrorCode = 31502;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 8;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
      }

      // *** 指定した言語にあるワードID番号から単語情報を生成し、辞書表示用データを作成 ***
      private void WordDispMove(int inLang, int inWordID)
      {
          WordDicException ErrExp;
          WordDicException TmpExp;

          DataRecord outRec;
          WDWordGrp tmpGrp;
          WDDatas.WDWord tmpWord;
          // Both languages share the ID check and the cache lookup; the branch inside then picks
          // the word file and the matching load and display pair.
          switch (inLang)
          {
              // 日本語本文データクラスを使っている場合
              case 1:   // ワ→和
              // ポルトガル語本文データクラスを使っている場合
              case 2:   // ポ→和
                  // 単語IDからリンク先の単語情報を作成する
                  // 単語IDにマイナスやゼロがあるのはシステム的におかしい
                  if (inWordID <= 0)
                  {
                      ErrExp = new WordDicException("単語IDが不正です。");
                      ErrExp.ErrorCode = 31503;    // 呼出し元のエラーコードを設定
                      ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
                      throw ErrExp;
                  }
                  // 読んだことのある単語情報から該当する単語を検索
                  try
                  {
                      // テーブルの表示位置をこれまで読んだリストの最上位に移動
                      foreach (WDWordGrp wkCls in this.ReadedWordList)
                      {
                          if (inLang == wkCls.getSchLang() && inWordID == wkCls.getWordID())
                          {
                              this.ReadedWordList.Remove(wkCls);
                              this.ReadedWordList.Add(wkCls);
                              // Entries of ReadedWordList are added only after setXMLFname, so the
                              // name here is set.
                              webBrowserBook.Url = new Uri(wkCls.getXMLFname());
                              return;
                          }
                      }

                      // 探しても見付からない場合、ランダムリードしてリンクを作る
                  }
                  catch (Exception tmpExp)
                  {
                      // 過去に検索した単語データ検索中にエラーが出た場合
                      ErrExp = new WordDicException("既存の単語データ検索中にエラーが発生しました。", tmpExp);
                      ErrExp.ErrorCode = 31503;    // 呼出し元のエラーコードを設定
                      ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
                      throw ErrExp;
                  }
                  try
                  {
                      // The same ID key as in the load methods, used under key 2 of the word file.
                      byte[] work = SyriVan.Int32ToArray(inWordID, null, 0);
                      if (inLang == 1)
                      {
                          // レコード情報(前処理)
                          outRec = this.WordFileA.ReadRecord(work, 2);
                          if (outRec == null)
                          {
                              ErrExp = new WordDicException("該当する単語が見つかりません。");
                              ErrExp.ErrorCode = 31503;    // 呼出し元のエラーコードを設定
                              ErrExp.ErrorCode2 = 4;        // Catch部のエラーコードを設定
                              throw ErrExp;
                          }
                          // A new group seeded with the first record under the ID, not marked as a
                          // search hit. It is not added to the result list, so following links
                          // leaves the list box unchanged.
                          tmpGrp = new WDWordGrp(1, WDConfigParm.WordListDispA, WDConfigParm.WordListSubDispA);
                          tmpWord = new WDDatas.WDWord(outRec);
                          tmpGrp.addWord(tmpWord, false);
                          // 関連する単語情報をリードし、表示する
                          WordGrpLoadA(tmpGrp);
                          WordGrpDispA(tmpGrp);
                      }
                      else if (inLang == 2)
                      {
                          // レコード情報(前処理)
                          outRec = this.WordFileB.ReadRecord(work, 2);
                          if (outRec == null)
                          {
                              ErrExp = new WordDicException("該当する単語が見つかりません。");
                              ErrExp.ErrorCode = 31503;    // 呼出し元のエラーコードを設定
                              ErrExp.ErrorCode2 = 5;        // Catch部のエラーコードを設定
                              throw ErrExp;
                          }

                          // Same steps for side B with its own files and display modes.
                          tmpGrp = new WDWordGrp(2, WDConfigParm.WordListDispB, WDConfigParm.WordListSubDispB);
                          tmpWord = new WDDatas.WDWord(outRec);
                          tmpGrp.addWord(tmpWord, false);
                          // 関連する単語情報をリードし、表示する
                          WordGrpLoadB(tmpGrp);
                          WordGrpDispB(tmpGrp);
                      }
                  }
                  catch (Exception tmpExp)
                  {
                      // 移動先の単語データ作成でエラーが出った場合
                      TmpExp = new WordDicException("移動先の単語データ作成中にエラーが発生しました。", tmpExp);
                      TmpExp.ErrorCode = 31503;    // 呼出し元のエラーコードを設定
                      TmpExp.ErrorCode2 = 6;        // Catch部のエラーコードを設定
                      throw TmpExp;
                  }
                  break;
              // Languages other than 1 and 2 are refused.
              default:
              // 言語指定が不正な場合
                  ErrExp = new WordDicException("言語指定が不正です。");
                  ErrExp.ErrorCode = 31503;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
                  throw ErrExp;
          }
      }

      // *** 分類IDから単語リストを作成し、単語リストもしくは辞書表示用データを作成 ***
      private void WordGroupSch(int inLang, String inGroupID)
      {
          byte[] work;
          WordDicException ErrExp;
          WordDicException TmpExp;

          switch (inLang)
          {
              // 日本語本文データクラスを使っている場合
              case 1:   // ワ→和
              // ポルトガル語本文データクラスを使っている場合
              case 2:   // ポ→和
                  // グループIDから単語リストを作成する
                  if (inGroupID == null || inGroupID.Length != 4)
                  {
                      ErrExp = new WordDicException("分類IDが不正です。");
                      ErrExp.ErrorCode = 31503;    // 呼出し元のエラーコードを設定
                      ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
                      throw ErrExp;
                  }
                  else
                  {
                      // The four characters become four ASCII bytes, the same Gt+Lt key that the
                      // tree double-click builds.
                      work = System.Text.Encoding.ASCII.GetBytes(inGroupID);
                      // 検索分類の保管を初期化
                      if (this.SchGroup != null)
                      {
                          this.SchGroup = null;
                      }
                      this.SchGroup = work;
                      this.SchMethod = 2;          // 分類検索
                      if (inLang == 1)
                      {
                          // ワ・和
                          this.SchLanguage = 1; // ワ_和
                          // The group tab's radio button is synced so that a later tree
                          // double-click searches the same side.
                          this.radioButtonGroupA.Checked = true;
                      }
                      else
                      {
                          // ポ・和
                          this.SchLanguage = 2; // ポ_和
                          this.radioButtonGroupB.Checked = true; 
                      }

                      // "分類情報-->単語表示"
                      try
                      {
                          WordDicException RtnExp1;

                          listBoxWordList.BeginUpdate();
                          try
                          {
                              // ソート解除
                              this.listBoxWordList.Sorted = false;
                              // リストクリア
                              schWordLstClear();
                          }
                          catch (Exception exp)
                          {
                              // リストクリアでエラーが出った場合
                              RtnExp1 = new WordDicException("分類検索の前処理でエラーが発生しました。", exp);
                              RtnExp1.ErrorCode = 31503;    // 呼出し元のエラーコードを設定
                              RtnExp1.ErrorCode2 = 3;        // Catch部のエラーコードを設定
                              throw RtnExp1;
                          }

                          // This path sorts like the tree double-click but does not update the
                          // status text, which keeps its previous count.
                          if (inLang == 1)
                          {
                              // ワ・和
                              GroupSchA();
                              // 単語リストのソート
                              // Sorted with the schGrp mode, the same as a tree double-click.
                              WordSchListComparer.setSortOrder(WDWordSchListComparer.schGrp, WDConfigParm.WordListSortA1, WDConfigParm.WordListSortA2);
                              System.Collections.ArrayList.Adapter(
                                  this.listBoxWordList.Items).Sort(
                                  WordSchListComparer);
                          }
                          else
                          {
                              // ポ・和
                              GroupSchB();
                              // 単語リストのソート
                              WordSchListComparer.setSortOrder(WDWordSchListComparer.schGrp, WDConfigParm.WordListSortB1, WDConfigParm.WordListSortB2);
                              System.Collections.ArrayList.Adapter(
                                  this.listBoxWordList.Items).Sort(
                                  WordSchListComparer);
                          }
                      }
                      catch (Exception tmpExp)
                      {
                          // 分類検索でエラーが出た場合
                          TmpExp = new WordDicException("分類検索でエラーが発生しました。", tmpExp);
                          TmpExp.ErrorCode = 31504;    // 呼出し元のエラーコードを設定
                          TmpExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
                          throw TmpExp;
                      }
                      finally
                      {
                          listBoxWordList.EndUpdate();
                          // Setting Url to its own current value makes the browser navigate to
                          // that address again.
                          webBrowserBook.Url = webBrowserBook.Url;
                      }
                  }
                  break;
              default:
              // 言語指定が不正な場合
                  ErrExp = new WordDicException("言語指定が不正です。");
                  ErrExp.ErrorCode = 31504;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
                  throw ErrExp;
          }
      }
      #endregion

      #region 辞書本文クラスの出力部分
      // 単語情報表示欄のコピー
      // 選択範囲があれば選択範囲を、無ければ表示中の単語をコピーする
      private void BookWordCopy()
      {
          if (this.webBrowserBook.Document.Title != "")
          {
              // The text replaces the clipboard contents as plain text.
              System.Windows.Forms.Clipboard.SetText(GetProcWord());
          }
      }
      /// <summary>
      /// Reads the current selection through the MSHTML document: the selection's text range gives
      /// the selected text. When that text is null, the page title is returned instead.
      /// </summary>
      private string GetProcWord()
      {
          // 反転部分取得用の親処理
          mshtml.IHTMLTxtRange lclRange = (mshtml.IHTMLTxtRange)((mshtml.IHTMLDocument2)webBrowserBook.Document.DomDocument).selection.createRange();
          string tmpStr;
          if (lclRange.text != null)
          {
              tmpStr = lclRange.text;
          }
          else
          {
              tmpStr = this.webBrowserBook.Document.Title;
          }
          return tmpStr;
      }
      /// <summary>
      /// Percent-encodes a trimmed string as UTF-8, writing every byte as %XX with upper-case hex
      /// digits, letters and digits included. Example: "é a" is C3 A9 20 61 in UTF-8 and becomes
      /// "%C3%A9%20%61".
      /// </summary>
      private string createSearchStrBytes(string strSchWord)
      {
          // 前後の空白を取り除く
          string tmpStr = strSchWord.Trim();
          //
          //16進数UTF-8で表現
          //
          //UTF-8に変換
          byte[] bytes = System.Text.Encoding.UTF8.GetBytes(tmpStr);

          int StrNo = 0;
          // OutCnt points at the last of the three slots for the current byte: 2 for slots 0 to 2,
          // then 5, 8 and so on.
          int OutCnt = 2;
          // Each byte takes 3 characters. For "ab" the array has 2×3 = 6 chars.
          char[] outCh = new char[bytes.Length * 3];
          string outStr;

          // UTF-8で変換
          for (StrNo = 0; StrNo < bytes.Length; StrNo++)
          {
              // X2 gives two upper-case hex digits, so each piece is exactly three characters; 10
              // becomes "%0A".
              outStr = String.Format("%{0:X2}", bytes[StrNo]);
              outCh[OutCnt - 2] = outStr[0];
              outCh[OutCnt - 1] = outStr[1];
              outCh[OutCnt] = outStr[2];
              OutCnt = OutCnt + 3;
          }
          // Every slot is filled, so the result is exactly three times the UTF-8 length, and an
          // empty or all-space input gives an empty string.
          return new string(outCh);
      }
      #endregion

      #region プライベート関数

    // *** 区分情報の取得 ***
    private WDDatas.WDSegment getSegment(
        List<WDDatas.WDSegment> inSegmentLst
        , int inID
        , int inNum)
      {
          // Finds the row whose segment ID and number both match. A null list or a negative ID or
          // number throws, and no match returns null.
          if (inSegmentLst == null)
          {
              WordDicException ErrExp;
              ErrExp = new WordDicException("セグメントリストが未指定です。");
              ErrExp.ErrorCode = 31201;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          if (inID < 0)
          {
              WordDicException ErrExp;
              ErrExp = new WordDicException("区分IDの指定が間違えています。");
              ErrExp.ErrorCode = 31201;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          if (inNum < 0)
          {
              WordDicException ErrExp;
              ErrExp = new WordDicException("区分番号の指定が間違えています。");
              ErrExp.ErrorCode = 31201;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          // 合致する情報があるかを探すループ
          foreach (WDDatas.WDSegment Segment in inSegmentLst)
          {
              if (Segment != null)
              {
                  if (Segment.getSegmentID() == inID)
                  {
                      if (Segment.getSegmentNo() == inNum)
                      {
                          // 存在する時
                          return (Segment);
                      }
                  }
              }
          }
          return null;
      }

      // *** 分類情報の取得 ***
      private WDGroupTreeNode getGroup(byte[] inGroupGt, byte[] inGroupLt)
      {
          WordDicException ErrExp;

          // Depth-first search of the category tree for the node whose two Gt and two Lt bytes
          // match. It starts from the top-level nodes, descends through getGroupChld and returns
          // the first match or null.
          if (inGroupGt == null || inGroupGt.Length < 2)
          {
              // 分類大IDが指定されていない場合はエラー
              ErrExp = new WordDicException("分類大IDが未指定です。");
              ErrExp.ErrorCode = 31202;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          if (inGroupLt == null || inGroupLt.Length < 2)
          {
              // 分類小IDが指定されていない場合はエラー
              ErrExp = new WordDicException("分類小IDが未指定です。");
              ErrExp.ErrorCode = 31202;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          // 合致する情報があるかを探すループ
          try
          {
              foreach (WDGroupTreeNode tmpNode in treeViewGroupTree.Nodes)
              {
                  byte[] tmpGt = tmpNode.getGroupGt(null);
                  byte[] tmpLt = tmpNode.getGroupLt(null);
                  // Only the first two bytes of each code are compared, so longer arrays match on
                  // their first two bytes.
                  if (inGroupGt[0] == tmpGt[0] && inGroupGt[1] == tmpGt[1]
                      && inGroupLt[0] == tmpLt[0] && inGroupLt[1] == tmpLt[1])
                  {
                      // 存在する時
                      return (tmpNode);
                  }
                  else
                  {
                      // 葉に中身を探索しに行く処理
                      WDGroupTreeNode tmpNode2 = getGroupChld(tmpNode, inGroupGt, inGroupLt);
                      if (tmpNode2 != null)
                      {
                          return (tmpNode2);
                      }
                  }
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("分類検索中にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31202;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          return null;
      }

      // *** 分類情報の取得(子ノードの探索) ***
      private WDGroupTreeNode getGroupChld(WDGroupTreeNode inTreeNode, byte[] inGroupGt, byte[] inGroupLt)
      {
          WordDicException ErrExp;

          // Recursive step of getGroup: checks each child, then that child's subtree, and stops at
          // the first match. The argument checks are repeated at every level.
          if (inGroupGt == null || inGroupGt.Length < 2)
          {
              // 分類大IDが指定されていない場合はエラー
              ErrExp = new WordDicException("分類大IDが未指定です。");
              ErrExp.ErrorCode = 31203;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          if (inGroupLt == null || inGroupLt.Length < 2)
          {
              // 分類小IDが指定されていない場合はエラー
              ErrExp = new WordDicException("分類小IDが未指定です。");
              ErrExp.ErrorCode = 31203;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          if (inTreeNode == null)
          {
              // 検索元のTreeNodeが指定されていない場合はエラー
              ErrExp = new WordDicException("検索ノードが未指定です。");
              ErrExp.ErrorCode = 31203;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 3;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          WDGroupTreeNode outGroupTreeNode = null;

          // 合致する情報があるかを探すループ
          try
          {
              foreach (WDGroupTreeNode tmpNode in inTreeNode.Nodes)
              {
                  byte[] tmpGt = tmpNode.getGroupGt(null);
                  byte[] tmpLt = tmpNode.getGroupLt(null);
                  if (inGroupGt[0] == tmpGt[0] && inGroupGt[1] == tmpGt[1]
                      && inGroupLt[0] == tmpLt[0] && inGroupLt[1] == tmpLt[1])
                  {
                      // 存在する時
                      outGroupTreeNode = tmpNode;
                      break;
                  }
                  else
                  {
                      // 葉に中身を探索しに行く処理
                      WDGroupTreeNode tmpNode2 = getGroupChld(tmpNode, inGroupGt, inGroupLt);
                      if (tmpNode2 != null)
                      {
                          outGroupTreeNode = tmpNode2;
                          break;
                      }
                  }
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("分類検索中にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31203;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 4;        // Catch部のエラーコードを設定
              throw ErrExp;
          }
          return outGroupTreeNode;
      }

      // *** 単語情報表示用ファイル名の取得 ***
      private string getXMLFname()
      {
          int i;
          DateTime nowDt = DateTime.Now;
          WordDicException ErrExp;

          // The folder is required. CreateDatas sets it, so this throws only when that step did
          // not run.
          if (this.DispXMLForder == null || this.DispXMLForder.Length == 0)
          {
              ErrExp = new WordDicException("単語表示データ格納フォルダが定義されていません。");
              ErrExp.ErrorCode = 31204;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          string wkStr;
          try
          {
              // Builds a number from the clock and retries until no file with that name exists.
              // While a name is taken, the loop recomputes until the clock yields a free value,
              // which can take a millisecond or more.
              while (true)
              {
                  //日付から乱数に使えそうな整数を作る
                  nowDt = DateTime.Now;
                  i = nowDt.Year + nowDt.Day;
                  // (Year + Day + Month) × 1000 plus Hour + Minute + Second, then Millisecond.
                  // With the date fields summing to 2033 and a time of 10:20:30.500, that is
                  // 2033000 + 60 + 500 = 2033560.
                  i = (nowDt.Month + i) * 1000 + nowDt.Hour + nowDt.Minute + nowDt.Second;
                  i = nowDt.Millisecond + i;

                  // The name is the folder plus "WD", the number and ".xml", for example
                  // ...\WDSch\WD2033560.xml.
                  wkStr = String.Format("{0}WD{1:d08}.xml", this.DispXMLForder, i.ToString());

                  // 被る可能性があるので存在チェック入り
                  if (System.IO.File.Exists(wkStr) == false)
                  {
                      // 存在しない場合はそのファイル名を使う
                      break;
                  }
              }
          }
          catch (Exception tmpExp)
          {
              ErrExp = new WordDicException("単語表示ファイル名生成中にエラーが発生しました。", tmpExp);
              ErrExp.ErrorCode = 31204;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          return wkStr;
      }

      // *** 例外処理共通本体 ***
      private void ExceptionWrite(Exception exp)
      {
          // Appends a report of the exception and its inner chain to debug.txt beside the
          // executable, creating the file on first use. Console output is redirected to the file
          // for the report, and the writer is closed at the end. Errors while opening the file are
          // not caught here and escape to the calling catch block.
          string ExpTypeName;
          StreamWriter LclTextWriter;

          //デバッグ用処理
          if (File.Exists(getFilePathName("debug.txt")))
          {
              LclTextWriter = File.AppendText(getFilePathName("debug.txt"));
          }
          else
          {
              LclTextWriter = File.CreateText(getFilePathName("debug.txt"));
          }
          // AutoFlush writes each line at once, so lines already written are on disk even if a
          // later write fails.
          LclTextWriter.AutoFlush = true;
          // Console.SetOut redirects Console output for the whole process, not only for this
          // method.
          Console.SetOut(LclTextWriter);

          ExpTypeName = exp.GetType().Name;
          // Types are told apart by class name. The three custom types print "Type :
          // ErrorCode-ErrorCode2 : Message", such as "WordDicException : 31305-3 : ...". Any other
          // type prints its message and its type name.
          if (String.Compare(ExpTypeName, "PrivaDorException") == 0)
          {
              PrivaDor.PrivaDorException tmpExp = (PrivaDor.PrivaDorException)exp;
              Console.WriteLine("{0} : {1}-{2} : {3} \n",
                  tmpExp.GetType().Name,
                  tmpExp.ErrorCode,
                  tmpExp.ErrorCode2,
                  tmpExp.Message);
          }
          else if (String.Compare(ExpTypeName, "WDDatasException") == 0)
          {
              WDDatas.WDDatasException tmpExp = (WDDatas.WDDatasException)exp;
              Console.WriteLine("{0} : {1}-{2} : {3} \n",
                  tmpExp.GetType().Name,
                  tmpExp.ErrorCode,
                  tmpExp.ErrorCode2,
                  tmpExp.Message);
          }
          else if (String.Compare(ExpTypeName, "WordDicException") == 0)
          {
              WordDicException tmpExp = (WordDicException)exp;
              Console.WriteLine("{0} : {1}-{2} : {3} \n",
                  tmpExp.GetType().Name,
                  tmpExp.ErrorCode,
                  tmpExp.ErrorCode2,
                  tmpExp.Message);
          }
          else
          {
              Console.WriteLine("{0} : {1} \n", exp.Message, exp.GetType().Name);
          }

          // Each level's stack trace follows its line.
          Console.WriteLine(exp.StackTrace);
          if (exp.InnerException != null)
          {
              // Inner exceptions are printed with a " + " prefix from outermost to innermost. For
              // example, a WordDicException that wraps an PrivaDorException gives two entries.
              do
              {
                  exp = exp.InnerException;
                  ExpTypeName = exp.GetType().Name;
                  if (String.Compare(exp.GetType().Name, "PrivaDorException") == 0)
                  {
                      PrivaDor.PrivaDorException tmpExp = (PrivaDor.PrivaDorException)exp;
                      Console.WriteLine(" + {0} : {1}-{2} : {3} \n",
                          tmpExp.GetType().Name,
                          tmpExp.ErrorCode,
                          tmpExp.ErrorCode2,
                          tmpExp.Message);
                  }
                  else if (String.Compare(ExpTypeName, "WDDatasException") == 0)
                  {
                      WDDatas.WDDatasException tmpExp = (WDDatas.WDDatasException)exp;
                      Console.WriteLine(" + {0} : {1}-{2} : {3} \n",
                          tmpExp.GetType().Name,
                          tmpExp.ErrorCode,
                          tmpExp.ErrorCode2,
                          tmpExp.Message);
                  }
                  else if (String.Compare(ExpTypeName, "WordDicException") == 0)
                  {
                      WordDicException tmpExp = (WordDicException)exp;
                      Console.WriteLine(" + {0} : {1}-{2} : {3} \n",
                          tmpExp.GetType().Name,
                          tmpExp.ErrorCode,
                          tmpExp.ErrorCode2,
                          tmpExp.Message);
                  }
                  else
                  {
                      Console.WriteLine(" + {0} : {1} \n", exp.GetType().Name, exp.Message);
                  }
                  Console.WriteLine(exp.StackTrace);
              } while (exp.InnerException != null);
          }
          // ファイルストリームを使う場合はかならずCloseする
          LclTextWriter.Close();
      }

      // *** IE7未満の場合、結合チルダ(U+0303)を"~"に置き換える ***
      private string IE7UnderString(string inStr)
      {
          if (this.webBrowserBook.Version.Major >= 7)
          {
              return (inStr);
          }

          if (inStr == null)
          {
              return null;
          }

          int iCnt = 0;
          char[] tmpPrimitive = inStr.ToCharArray();

          for (iCnt = 0; iCnt < tmpPrimitive.Length; iCnt++)
          {
              if (tmpPrimitive[iCnt] == '\u0303')
              {
                  tmpPrimitive[iCnt] = '\u007E';
              }
          }
          return (new string(tmpPrimitive));
      }

      // *** ファイル名＋フルパスを返す ***
      private string getFilePathName(string inStr)
      {
          // Resolves a path against the executable's folder. null gives the folder itself, a
          // rooted path is returned unchanged, and a relative one is joined with a backslash, so
          // "Dic\WordPt-br.fis" becomes "<exe folder>\Dic\WordPt-br.fis".
          bool RtnFlg = true;
          if (inStr == null)
          {
              // パラメータが渡ってきていない場合は、実行ファイルのフォルダ名
              return (System.IO.Path.GetDirectoryName(Application.ExecutablePath));
          }

          if (System.IO.Path.IsPathRooted(inStr) == RtnFlg)
          {
              // 引数がフルパスの場合は、そのまま返却
              return inStr;
          }

          // 上記以外の場合は、相対パスとして処理
          return String.Format(@"{0}\{1}",System.IO.Path.GetDirectoryName(Application.ExecutablePath),inStr);
      }

      // *** 古いXMLファイルの削除処理 ***
      private void DeleteXmlFiles()
      {
          WordDicException ErrExp;

          // Empties and removes the temp page folder; CreateDatas recreates it at startup, and
          // Dispose calls this at shutdown. An unset folder field throws.
          if (this.DispXMLForder == null || this.DispXMLForder.Length == 0)
          {
              ErrExp = new WordDicException("単語表示データ格納フォルダが定義されていません。");
              ErrExp.ErrorCode = 31701;    // 呼出し元のエラーコードを設定
              ErrExp.ErrorCode2 = 1;        // Catch部のエラーコードを設定
              throw ErrExp;
          }

          try
          {
              try
              {
                  System.IO.DirectoryInfo MPath = new System.IO.DirectoryInfo(this.DispXMLForder);
                  // Files are deleted one by one before the folder; Delete(true) then also removes
                  // any subfolders and their files.
                  foreach (System.IO.FileInfo MKFile in MPath.GetFiles())
                  {
                      MKFile.Delete();
                  }
                  MPath.Delete(true);
              }
              catch (Exception tmpExp)
              {
                  ErrExp = new WordDicException("単語表示ファイル削除中にエラーが発生しました。", tmpExp);
                  ErrExp.ErrorCode = 31701;    // 呼出し元のエラーコードを設定
                  ErrExp.ErrorCode2 = 2;        // Catch部のエラーコードを設定
                  throw ErrExp;
              }
          }
          finally
          {
          }
      }

      // *** 辞書データベースの削除処理 ***
      private void DeleteDatas()
      {
        // Disposes every cached display group, then every dictionary file that was opened. Null
        // fields from a failed startup are skipped.
        if (ReadedWordList != null)
        {
            foreach (WDWordGrp wkGrp in ReadedWordList)
            {
                // Groups still in the result list that were never displayed are not disposed here.
                wkGrp.Dispose();
            }
            // List<T> is not IDisposable, so this branch does not run.
            IDisposable HelpIDisp = ReadedWordList as IDisposable;
            if (HelpIDisp != null)
            {
                HelpIDisp.Dispose();
            }
        }
        // 辞書ファイルのクローズ
        foreach (FIsam DicFile in new FIsam[] { WordFileA, MeanFileA, TransFileA, RelationFileA, WordFileB, MeanFileB, TransFileB, RelationFileB })
        {
            // Each opened file is released with Dispose alone, after all the searches and page
            // builds that used it.
            if (DicFile != null)
            {
                DicFile.Dispose();
            }
        }
      }
      #endregion
   }
}
