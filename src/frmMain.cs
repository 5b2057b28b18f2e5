/*
 * Runs one search across many sites and lists the merged results. Picking a search type builds one
 * SearchSite per row of that type's definition file. The Search button then runs these sites
 * either one after another on the UI thread or each on its own thread, waiting until every site
 * clears its gbRunning flag. Sites report back through delegates: ThreadAddResult deduplicates,
 * formats and lists each hit, ThreadUpdateStatus sets the window title, and ThreadEnd records a
 * failure and stops the rest. Program.gbStop, glResults and the list box are shared by all of
 * these, and ButtonsDisable must reset the stop flag before any site starts.
 */
namespace MultiSearch
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows.Forms;
    using System.Diagnostics;
    using System.Threading;
    using System.IO;

  /// <summary>
  /// Each list box line matches the glResults row at the same index, so the double-click handler,
  /// the context menu and the export all read their URLs and titles from glResults by list
  /// position.
  /// </summary>
  public class frmMain : Form {
    #region FormManagement

    /// <summary>
    /// Frees the designer container, which owns the result context menu, before the base form
    /// releases its controls.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if ( disposing && ( components != null ) ) {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    // docu: http://msdn.microsoft.com/library/default.asp?url=/library/en-us/winui/winui/windowsuserinterface/userinput/keyboardaccelerators.asp
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
      this.bttSearch = new System.Windows.Forms.Button();
      this.txbSearch = new System.Windows.Forms.TextBox();
      this.lblSearch = new System.Windows.Forms.Label();
      this.lsbResults = new System.Windows.Forms.ListBox();
      this.cmsResultItem = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.tsmiResultExclude = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiLabelExclude = new System.Windows.Forms.ToolStripMenuItem();
      this.lblNbMaxResults = new System.Windows.Forms.Label();
      this.txbNbMaxResults = new System.Windows.Forms.TextBox();
      this.bttPlus = new System.Windows.Forms.Button();
      this.cmbSearchTypes = new System.Windows.Forms.ComboBox();
      this.bttStop = new System.Windows.Forms.Button();
      this.msMainMenu = new System.Windows.Forms.MenuStrip();
      this.tsmiHeaderFile = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiItemQuit = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiHeaderTools = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiItemExportResults = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiItemOpenAllResults = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiHeaderSettings = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiItemConfManual = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.tsmiConfSettings = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiConfSearchTypes = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiDirSearchTypes = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiConfExcludedSites = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiConfExcludedTitles = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiInternetConnection = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.tsmiItemReloadSettings = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiHeaderHelp = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiItemHomepage = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiItemLicense = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiItemDonate = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.tsmiItemTranslate = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiItemChangeLog = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiItemGetSupport = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiItemOtherProjects = new System.Windows.Forms.ToolStripMenuItem();
      this.tsmiItemContactAuthor = new System.Windows.Forms.ToolStripMenuItem();
      this.cmsResultItem.SuspendLayout();
      this.msMainMenu.SuspendLayout();
      this.SuspendLayout();

      // bttSearch
      this.bttSearch.Location = new System.Drawing.Point(410, 54);
      this.bttSearch.Name = "bttSearch";
      this.bttSearch.Size = new System.Drawing.Size(107, 22);
      this.bttSearch.TabIndex = 0;
      this.bttSearch.TabStop = false;
      this.bttSearch.Text = "<undefined>";
      this.bttSearch.UseVisualStyleBackColor = true;
      this.bttSearch.Click += new System.EventHandler(this.bttSearch_Click);

      // txbSearch
      this.txbSearch.Location = new System.Drawing.Point(80, 54);
      this.txbSearch.Name = "txbSearch";
      this.txbSearch.Size = new System.Drawing.Size(324, 20);
      this.txbSearch.TabIndex = 0;

      // lblSearch
      this.lblSearch.AutoSize = true;
      this.lblSearch.Location = new System.Drawing.Point(8, 57);
      this.lblSearch.Name = "lblSearch";
      this.lblSearch.Size = new System.Drawing.Size(66, 13);
      this.lblSearch.TabIndex = 2;
      this.lblSearch.Text = "<undefined>";

      // lsbResults
      this.lsbResults.Anchor = ( ( ( System.Windows.Forms.AnchorStyles.Top 
                  | System.Windows.Forms.AnchorStyles.Bottom )
                  | System.Windows.Forms.AnchorStyles.Left )
                  | System.Windows.Forms.AnchorStyles.Right );
      this.lsbResults.ContextMenuStrip = this.cmsResultItem;
      this.lsbResults.FormattingEnabled = true;
      this.lsbResults.HorizontalScrollbar = true;
      this.lsbResults.Location = new System.Drawing.Point(11, 82);
      this.lsbResults.Name = "lsbResults";
      this.lsbResults.ScrollAlwaysVisible = true;
      this.lsbResults.Size = new System.Drawing.Size(636, 485);
      this.lsbResults.TabIndex = 3;
      this.lsbResults.TabStop = false;
      this.lsbResults.DoubleClick += new System.EventHandler(this.lsbResults_DoubleClick);

      // cmsResultItem
      this.cmsResultItem.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiResultExclude,
            this.tsmiLabelExclude});
      this.cmsResultItem.Name = "cmsResultItem";
      this.cmsResultItem.Size = new System.Drawing.Size(145, 48);
      this.cmsResultItem.Opening += new System.ComponentModel.CancelEventHandler(this.cmsResultItem_Opening);
      this.cmsResultItem.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.cmsResultItem_ItemClicked);
      // 
      // tsmiResultExclude
      // 
      this.tsmiResultExclude.Name = "tsmiResultExclude";
      this.tsmiResultExclude.Size = new System.Drawing.Size(144, 22);
      this.tsmiResultExclude.Text = "<undefined>";
      // 
      // tsmiLabelExclude
      // 
      this.tsmiLabelExclude.Name = "tsmiLabelExclude";
      this.tsmiLabelExclude.Size = new System.Drawing.Size(144, 22);
      this.tsmiLabelExclude.Text = "<undefined>";

      // lblNbMaxResults
      this.lblNbMaxResults.Location = new System.Drawing.Point(410, 31);
      this.lblNbMaxResults.Name = "lblNbMaxResults";
      this.lblNbMaxResults.Size = new System.Drawing.Size(202, 20);
      this.lblNbMaxResults.TabIndex = 5;
      this.lblNbMaxResults.Text = "<undefined>";
      this.lblNbMaxResults.TextAlign = System.Drawing.ContentAlignment.TopRight;

      // txbNbMaxResults
      this.txbNbMaxResults.Location = new System.Drawing.Point(618, 28);
      this.txbNbMaxResults.Name = "txbNbMaxResults";
      this.txbNbMaxResults.Size = new System.Drawing.Size(29, 20);
      this.txbNbMaxResults.TabIndex = 1;
      this.txbNbMaxResults.Text = "30";

      // bttPlus
      this.bttPlus.Location = new System.Drawing.Point(523, 54);
      this.bttPlus.Name = "bttPlus";
      this.bttPlus.Size = new System.Drawing.Size(59, 22);
      this.bttPlus.TabIndex = 6;
      this.bttPlus.TabStop = false;
      this.bttPlus.Text = "<undefined>";
      this.bttPlus.UseVisualStyleBackColor = true;
      this.bttPlus.Click += new System.EventHandler(this.bttPlus_Click);

      // cmbSearchTypes
      this.cmbSearchTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.cmbSearchTypes.FormattingEnabled = true;
      this.cmbSearchTypes.Location = new System.Drawing.Point(12, 27);
      this.cmbSearchTypes.Name = "cmbSearchTypes";
      this.cmbSearchTypes.Size = new System.Drawing.Size(392, 21);
      this.cmbSearchTypes.TabIndex = 7;
      this.cmbSearchTypes.TabStop = false;
      this.cmbSearchTypes.SelectedIndexChanged += new System.EventHandler(this.cmbSearchTypes_SelectedIndexChanged);

      // bttStop
      this.bttStop.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.bttStop.Location = new System.Drawing.Point(588, 54);
      this.bttStop.Name = "bttStop";
      this.bttStop.Size = new System.Drawing.Size(59, 22);
      this.bttStop.TabIndex = 9;
      this.bttStop.TabStop = false;
      this.bttStop.Text = "<undefined>";
      this.bttStop.UseVisualStyleBackColor = true;
      this.bttStop.Click += new System.EventHandler(this.bttStop_Click);
      // 
      // msMainMenu
      // 
      this.msMainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiHeaderFile,
            this.tsmiHeaderTools,
            this.tsmiHeaderSettings,
            this.tsmiHeaderHelp});
      this.msMainMenu.Location = new System.Drawing.Point(0, 0);
      this.msMainMenu.Name = "msMainMenu";
      this.msMainMenu.Size = new System.Drawing.Size(656, 24);
      this.msMainMenu.TabIndex = 10;
      this.msMainMenu.Text = "msMainMenu";
      this.msMainMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.msMainMenu_ItemClicked);
      // 
      // tsmiHeaderFile
      // 
      this.tsmiHeaderFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiItemQuit});
      this.tsmiHeaderFile.Name = "tsmiHeaderFile";
      this.tsmiHeaderFile.Size = new System.Drawing.Size(89, 20);
      this.tsmiHeaderFile.Text = "<undefined>";
      this.tsmiHeaderFile.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.msMainMenu_ItemClicked);
      // 
      // tsmiItemQuit
      // 
      this.tsmiItemQuit.Name = "tsmiItemQuit";
      this.tsmiItemQuit.ShortcutKeys = ( (System.Windows.Forms.Keys) ( ( System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Alt ) ) );
      this.tsmiItemQuit.Size = new System.Drawing.Size(186, 22);
      this.tsmiItemQuit.Text = "<undefined>";
      // 
      // tsmiHeaderTools
      // 
      this.tsmiHeaderTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiItemExportResults,
            this.tsmiItemOpenAllResults});
      this.tsmiHeaderTools.Name = "tsmiHeaderTools";
      this.tsmiHeaderTools.Size = new System.Drawing.Size(89, 20);
      this.tsmiHeaderTools.Text = "<undefined>";
      this.tsmiHeaderTools.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.msMainMenu_ItemClicked);
      // 
      // tsmiItemExportResults
      // 
      this.tsmiItemExportResults.Name = "tsmiItemExportResults";
      this.tsmiItemExportResults.ShortcutKeys = ( (System.Windows.Forms.Keys) ( ( System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control ) ) );
      this.tsmiItemExportResults.Size = new System.Drawing.Size(184, 22);
      this.tsmiItemExportResults.Text = "<undefined>";
      // 
      // tsmiItemOpenAllResults
      // 
      this.tsmiItemOpenAllResults.Name = "tsmiItemOpenAllResults";
      this.tsmiItemOpenAllResults.Size = new System.Drawing.Size(184, 22);
      this.tsmiItemOpenAllResults.Text = "<undefined>";
      // 
      // tsmiHeaderSettings
      // 
      this.tsmiHeaderSettings.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiItemConfManual,
            this.toolStripSeparator3,
            this.tsmiConfSettings,
            this.tsmiConfSearchTypes,
            this.tsmiDirSearchTypes,
            this.tsmiConfExcludedSites,
            this.tsmiConfExcludedTitles,
            this.tsmiInternetConnection,
            this.toolStripSeparator2,
            this.tsmiItemReloadSettings});
      this.tsmiHeaderSettings.Name = "tsmiHeaderSettings";
      this.tsmiHeaderSettings.Size = new System.Drawing.Size(89, 20);
      this.tsmiHeaderSettings.Text = "<undefined>";
      this.tsmiHeaderSettings.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.msMainMenu_ItemClicked);
      // 
      // tsmiItemConfManual
      // 
      this.tsmiItemConfManual.Name = "tsmiItemConfManual";
      this.tsmiItemConfManual.Size = new System.Drawing.Size(181, 22);
      this.tsmiItemConfManual.Text = "<undefined>";
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      this.toolStripSeparator3.Size = new System.Drawing.Size(178, 6);
      // 
      // tsmiConfSettings
      // 
      this.tsmiConfSettings.Name = "tsmiConfSettings";
      this.tsmiConfSettings.Size = new System.Drawing.Size(181, 22);
      this.tsmiConfSettings.Text = "<undefined>";
      // 
      // tsmiConfSearchTypes
      // 
      this.tsmiConfSearchTypes.Name = "tsmiConfSearchTypes";
      this.tsmiConfSearchTypes.Size = new System.Drawing.Size(181, 22);
      this.tsmiConfSearchTypes.Text = "<undefined>";
      // 
      // tsmiDirSearchTypes
      // 
      this.tsmiDirSearchTypes.Name = "tsmiDirSearchTypes";
      this.tsmiDirSearchTypes.Size = new System.Drawing.Size(181, 22);
      this.tsmiDirSearchTypes.Text = "<undefined>";
      // 
      // tsmiConfExcludedSites
      // 
      this.tsmiConfExcludedSites.Name = "tsmiConfExcludedSites";
      this.tsmiConfExcludedSites.Size = new System.Drawing.Size(181, 22);
      this.tsmiConfExcludedSites.Text = "<undefined>";
      // 
      // tsmiConfExcludedTitles
      // 
      this.tsmiConfExcludedTitles.Name = "tsmiConfExcludedTitles";
      this.tsmiConfExcludedTitles.Size = new System.Drawing.Size(181, 22);
      this.tsmiConfExcludedTitles.Text = "<undefined>";
      // 
      // tsmiInternetConnection
      // 
      this.tsmiInternetConnection.Name = "tsmiInternetConnection";
      this.tsmiInternetConnection.Size = new System.Drawing.Size(181, 22);
      this.tsmiInternetConnection.Text = "<undefined>";
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      this.toolStripSeparator2.Size = new System.Drawing.Size(178, 6);
      // 
      // tsmiItemReloadSettings
      // 
      this.tsmiItemReloadSettings.Name = "tsmiItemReloadSettings";
      this.tsmiItemReloadSettings.ShortcutKeys = ( (System.Windows.Forms.Keys) ( ( System.Windows.Forms.Keys.R | System.Windows.Forms.Keys.Alt ) ) );
      this.tsmiItemReloadSettings.Size = new System.Drawing.Size(181, 22);
      this.tsmiItemReloadSettings.Text = "<undefined>";
      // 
      // tsmiHeaderHelp
      // 
      this.tsmiHeaderHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiItemHomepage,
            this.tsmiItemLicense,
            this.tsmiItemDonate,
            this.toolStripSeparator1,
            this.tsmiItemTranslate,
            this.tsmiItemChangeLog,
            this.tsmiItemGetSupport,
            this.tsmiItemOtherProjects,
            this.tsmiItemContactAuthor});
      this.tsmiHeaderHelp.Name = "tsmiHeaderHelp";
      this.tsmiHeaderHelp.Size = new System.Drawing.Size(89, 20);
      this.tsmiHeaderHelp.Text = "<undefined>";
      this.tsmiHeaderHelp.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.msMainMenu_ItemClicked);
      // 
      // tsmiItemHomepage
      // 
      this.tsmiItemHomepage.Name = "tsmiItemHomepage";
      this.tsmiItemHomepage.Size = new System.Drawing.Size(151, 22);
      this.tsmiItemHomepage.Text = "<undefinded>";
      // 
      // tsmiItemLicense
      // 
      this.tsmiItemLicense.Name = "tsmiItemLicense";
      this.tsmiItemLicense.Size = new System.Drawing.Size(151, 22);
      this.tsmiItemLicense.Text = "<undefinded>";
      // 
      // tsmiItemDonate
      // 
      this.tsmiItemDonate.Name = "tsmiItemDonate";
      this.tsmiItemDonate.Size = new System.Drawing.Size(151, 22);
      this.tsmiItemDonate.Text = "<undefinded>";
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      this.toolStripSeparator1.Size = new System.Drawing.Size(148, 6);
      // 
      // tsmiItemTranslate
      // 
      this.tsmiItemTranslate.Name = "tsmiItemTranslate";
      this.tsmiItemTranslate.Size = new System.Drawing.Size(151, 22);
      this.tsmiItemTranslate.Text = "<undefinded>";
      // 
      // tsmiItemChangeLog
      // 
      this.tsmiItemChangeLog.Name = "tsmiItemChangeLog";
      this.tsmiItemChangeLog.Size = new System.Drawing.Size(151, 22);
      this.tsmiItemChangeLog.Text = "<undefinded>";
      // 
      // tsmiItemGetSupport
      // 
      this.tsmiItemGetSupport.Name = "tsmiItemGetSupport";
      this.tsmiItemGetSupport.Size = new System.Drawing.Size(151, 22);
      this.tsmiItemGetSupport.Text = "<undefinded>";
      // 
      // tsmiItemOtherProjects
      // 
      this.tsmiItemOtherProjects.Name = "tsmiItemOtherProjects";
      this.tsmiItemOtherProjects.Size = new System.Drawing.Size(151, 22);
      this.tsmiItemOtherProjects.Text = "<undefinded>";
      // 
      // tsmiItemContactAuthor
      // 
      this.tsmiItemContactAuthor.Name = "tsmiItemContactAuthor";
      this.tsmiItemContactAuthor.Size = new System.Drawing.Size(151, 22);
      this.tsmiItemContactAuthor.Text = "<undefinded>";
      // 
      // frmMain
      // 
      this.AcceptButton = this.bttSearch;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.bttStop;
      this.ClientSize = new System.Drawing.Size(656, 578);
      this.Controls.Add(this.msMainMenu);
      this.Controls.Add(this.lsbResults);
      this.Controls.Add(this.cmbSearchTypes);
      this.Controls.Add(this.txbSearch);
      this.Controls.Add(this.lblSearch);
      this.Controls.Add(this.bttStop);
      this.Controls.Add(this.bttSearch);
      this.Controls.Add(this.bttPlus);
      this.Controls.Add(this.txbNbMaxResults);
      this.Controls.Add(this.lblNbMaxResults);
      this.Icon = ( (System.Drawing.Icon) ( resources.GetObject("$this.Icon") ) );
      this.MainMenuStrip = this.msMainMenu;
      this.Name = "frmMain";
      this.Text = "MultiSearch";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
      this.Load += new System.EventHandler(this.Form1_Load);
      this.cmsResultItem.ResumeLayout(false);
      this.msMainMenu.ResumeLayout(false);
      this.msMainMenu.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
    #region Data
    /// <summary>
    /// Owner of components created with it, such as cmsResultItem; Dispose frees it.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private Button bttSearch;
    private TextBox txbSearch;
    private Label lblSearch;
    private ListBox lsbResults;
    private Label lblNbMaxResults;
    private TextBox txbNbMaxResults;
    private Button bttPlus;
    private ComboBox cmbSearchTypes;
    private Button bttStop;
    private ContextMenuStrip cmsResultItem;
    private ToolStripMenuItem tsmiResultExclude;
    private MenuStrip msMainMenu;
    private ToolStripMenuItem tsmiHeaderFile;
    private ToolStripMenuItem tsmiItemQuit;
    private ToolStripMenuItem tsmiHeaderSettings;
    private ToolStripMenuItem tsmiHeaderTools;
    private ToolStripMenuItem tsmiItemExportResults;
    private ToolStripMenuItem tsmiDirSearchTypes;
    private ToolStripMenuItem tsmiConfExcludedSites;
    private ToolStripMenuItem tsmiConfExcludedTitles;
    private ToolStripMenuItem tsmiConfSearchTypes;
    private ToolStripMenuItem tsmiConfSettings;
    private ToolStripMenuItem tsmiHeaderHelp;
    private ToolStripMenuItem tsmiLabelExclude;
    private ToolStripMenuItem tsmiItemHomepage;
    private ToolStripMenuItem tsmiItemGetSupport;
    private ToolStripMenuItem tsmiItemLicense;
    private ToolStripMenuItem tsmiItemDonate;
    private ToolStripMenuItem tsmiItemChangeLog;
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripSeparator toolStripSeparator2;
    private ToolStripMenuItem tsmiItemReloadSettings;
    private ToolStripMenuItem tsmiItemTranslate;
    private ToolStripMenuItem tsmiItemOtherProjects;
    private ToolStripMenuItem tsmiItemContactAuthor;
    private ToolStripMenuItem tsmiItemConfManual;
    private ToolStripSeparator toolStripSeparator3;
    private ToolStripMenuItem tsmiInternetConnection;
    private ToolStripMenuItem tsmiItemOpenAllResults;

    /// <summary>
    /// When true, a search contacts no site and pushes one fake result through the first
    /// SearchSite, so at least one search type must be loaded.
    /// </summary>
    private bool bDebugTest = false;
    /// <summary>
    /// Rows accepted by AddResult, in the same order as the list box lines. Each search replaces
    /// the list, and rows are never removed during a search.
    /// </summary>
    private List<String[]> glResults;
    /// <summary>
    /// Rows read by ReloadSettings with column 0 lowercased. The whole list is handed to every
    /// SearchSite.
    /// </summary>
    private List<String[]> glsExcludedSite;
    /// <summary>
    /// Column 0 is lowercased on load. Each SearchSite gets only the rows whose column 0 occurs in
    /// its lowercased base page URL.
    /// </summary>
    private List<String[]> glsExcludedTitles;

    /// <summary>
    /// Result cap read from txbNbMaxResults when a search starts. Once glResults reaches it,
    /// AddResult accepts no more rows.
    /// </summary>
    private int gnMaxResultsTotal;
    /// <summary>
    /// The last failure that a site reported and that site's config row. ThreadEnd writes both
    /// under goLockFailure, and the search handler reads them after all sites have finished.
    /// </summary>
    private Exception geLastFailure = null;
    private String[] glsLastFailedSite = null;
    private Object goLockFailure = new Object();

    private const String gsUrlHomepage = "http://www.project.example/";
    private const String gsUrlGetSupport = "https://www.project.example/support";
    private const String gsUrlDonate = "http://www.project.example/donate";
    private const String gsUrlOtherProjects = "http://www.project.example/author";
    /// <summary>
    /// Built when the form is created, so the mail subject carries the product name and version
    /// ("%20" encodes the space).
    /// </summary>
    private String gsUrlContactAuthor = "mailto:author@project.example?subject=" + Application.ProductName + "%20v" + Application.ProductVersion;
    private const String gsFileLicense = "license.txt";
    private const String gsFileChangeLog = "changeslog.txt";
    private const String gsFileTranslate = "translate.txt";
    private const String gsFileManual = "manual.txt";

    /// <summary>
    /// Bit values tested against gnSearchOptions; Sequential is bit 0.
    /// </summary>
    private enum geSiteOpt {
      Sequential    = 1,
    }
    /// <summary>
    /// Column 3 of the selected search type. It stays 0 when that column is missing or not a
    /// number, because TryParse writes 0 on failure.
    /// </summary>
    private int gnSearchOptions = 0;
    /// <summary>
    /// Set at each search start. It decides whether site callbacks call the UI methods directly or
    /// marshal them to the UI thread.
    /// </summary>
    private bool gbSiteOptSequential = false;
    /// <summary>
    /// Replaced on every search type selection; a search runs every instance in it.
    /// </summary>
    private List<SearchSite> glsSearchSite = new List<SearchSite>();

    #endregion
    #region Methods
    /// <summary>
    /// Replaces the "&lt;undefined&gt;" designer texts with locale strings and fills in the default
    /// search and result count. ButtonsEnable then leaves More, Export and Open all disabled while
    /// the list is empty.
    /// </summary>
    public frmMain() {
      InitializeComponent();

      // set GUI labels
      lblNbMaxResults.Text                  = lib_Config.GetLocaleString( "formLabelNbMaxResults" );
      lblSearch.Text                        = lib_Config.GetLocaleString( "formLabelSearch" );
      bttSearch.Text                        = lib_Config.GetLocaleString( "formButtonSearch" );
      bttPlus.Text                          = lib_Config.GetLocaleString( "formButtonMore" );
      bttStop.Text                          = lib_Config.GetLocaleString( "formButtonStop" );
		  // menu label
      tsmiHeaderFile.Text                   = lib_Config.GetLocaleString( "menuHeaderFile" );
      tsmiItemQuit.Text                     = lib_Config.GetLocaleString( "menuItemQuit" );
      tsmiHeaderSettings.Text               = lib_Config.GetLocaleString( "menuHeaderSettings" );
      tsmiItemConfManual.Text               = lib_Config.GetLocaleString( "menuItemConfManual" );
      tsmiDirSearchTypes.Text               = lib_Config.GetLocaleString( "menuItemDirSearchTypes" );
      tsmiConfExcludedSites.Text            = lib_Config.GetLocaleString( "menuItemConfExcludedSites" );
      tsmiConfExcludedTitles.Text           = lib_Config.GetLocaleString( "menuItemConfExcludedTitles" );
      tsmiConfSearchTypes.Text              = lib_Config.GetLocaleString( "menuItemConfSearchTypes" );
      tsmiConfSettings.Text                 = lib_Config.GetLocaleString( "menuItemConfSettings" );
      tsmiInternetConnection.Text           = lib_Config.GetLocaleString( "menuItemInternetConnection" );
      tsmiItemReloadSettings.Text           = lib_Config.GetLocaleString( "menuItemReloadSettings" );
      tsmiHeaderTools.Text                  = lib_Config.GetLocaleString( "menuHeaderTools" );
      tsmiItemExportResults.Text            = lib_Config.GetLocaleString( "menuItemExport" );
      tsmiItemOpenAllResults.Text           = lib_Config.GetLocaleString( "menuItemOpenAllResults" );
      tsmiHeaderHelp.Text                   = lib_Config.GetLocaleString( "menuHeaderHelp" );
      tsmiItemLicense.Text                  = lib_Config.GetLocaleString( "menuItemLicense" );
      tsmiItemHomepage.Text                 = lib_Config.GetLocaleString( "menuItemHomepage" );
      tsmiItemGetSupport.Text               = lib_Config.GetLocaleString( "menuItemGetSupport" );
      tsmiItemDonate.Text                   = lib_Config.GetLocaleString( "menuItemDonate" );
      tsmiItemChangeLog.Text                = lib_Config.GetLocaleString( "menuItemChangeLog" );
      tsmiItemTranslate.Text                = lib_Config.GetLocaleString( "menuItemTranslate" );
      tsmiItemOtherProjects.Text            = lib_Config.GetLocaleString( "menuItemOtherProjects" );
      tsmiItemContactAuthor.Text            = lib_Config.GetLocaleString( "menuItemContactAuthor" );

      tsmiResultExclude.Text                = lib_Config.GetLocaleString( "menuContextExcludeUrl" );
      tsmiLabelExclude.Text                 = lib_Config.GetLocaleString( "menuContextExcludeLabel" );

      // default settings
      txbNbMaxResults.Text                  = Program.gnDefaultNbResults.ToString();
      txbSearch.Text                        = Program.gsDefaultSearch;

      ButtonsEnable( );
    }

    /// <summary>
    /// Called by GUI actions
    /// Return true if input entries are OK
    ///  Verify MaxNb
    /// </summary>    
    private bool CheckEntries() {
      // The trimmed text is written back, so the text that is searched and later used to build the
      // export file name carries no outer spaces. An empty search is refused unless the program
      // allows it.
      txbSearch.Text = txbSearch.Text.Trim();
      if (!Program.gbAllowEmptySearch && txbSearch.Text.Length == 0) {
        MessageBox.Show( lib_Config.GetLocaleString( "formBadSearchCriteria" ), lib_Config.GetLocaleString( "formBadEntryTitle" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
        txbSearch.Focus( );
        return false;
      }

      // The cap must parse and lie in 1..Program.gnMaxNbResultsTotal. For example, with a limit of
      // 100, "30" passes, while "0", "250" or "abc" show an error and move focus to the field.
      bool bWrongMaxNb = true;
      int  nValue      = 0;
      if (Int32.TryParse( txbNbMaxResults.Text, out nValue )) {
        if (nValue > 0 && nValue <= Program.gnMaxNbResultsTotal) {
          bWrongMaxNb = false;
        }
      }
      if (bWrongMaxNb) {
        String[] lsArgs = { Program.gnMaxNbResultsTotal.ToString() };
        MessageBox.Show( lib_Config.GetLocaleString( "formBadMaxNbOfSearches", lsArgs ), lib_Config.GetLocaleString( "formBadEntryTitle" ), MessageBoxButtons.OK, MessageBoxIcon.Error );
        txbNbMaxResults.Focus( );
        return false;
      }

      return true;
    }
    
    /// <summary>
    /// Called by SearchSite instances
    /// Our thread failed, so we stop everything
    /// </summary>
    private void ThreadEnd( String[] lsConfig, Exception eFailure ) {
      // Only failures act here; a site that ends normally passes null and nothing happens. When
      // several sites fail, the last one to take the lock is the one reported.
      if (eFailure != null) {
        // Sites fail on their own threads: the lock keeps each failure with its own site.
        lock (goLockFailure) {
          geLastFailure = eFailure;
          glsLastFailedSite = lsConfig;
        }
        ThreadStop( );
      }
    }

    /// <summary>
    /// Only raises flags and does not wait for threads. Each site sees gbContinue and ends on its
    /// own, and the search loop keeps waiting on gbRunning. AddResult checks Program.gbStop, so
    /// results that arrive late are dropped.
    /// </summary>
    private void ThreadStop() {
      // tell all threads to stop working
      for (int i = 0; i < glsSearchSite.Count; i++) {
        glsSearchSite[i].gbContinue = false;
      }
      Program.gbStop = true;
    }

    /// <summary>
    /// Called by SearchSite instances
    /// Add result to the results listbox
    /// </summary>
    /// <returns>code: >0 saved, 2 shown on page, 0=no result shown</returns>
    private int ThreadAddResult( String[] srElement ) {
      // Sequential runs already execute on the UI thread. Threaded runs use the blocking Invoke
      // because the site needs AddResult's return code; this only works because the search handler
      // keeps pumping messages while it waits.
      if ( gbSiteOptSequential ) {
        return AddResult( srElement );
      } else {
        Object[] lsParams = new Object[] { srElement };
        return (int) this.Invoke( new SearchSite.gdResultFound( AddResult ), lsParams );
      }
    }

    /// <summary>
    /// Add result to the results listbox
    /// </summary>
    /// <returns>code: >0 saved, 2 shown on page, 0=no result shown</returns>
    private int AddResult( String[] srElement ) {
      // has the user pressed Quit?
      if (Program.gbStop) return 0;

      // have we enought results saved?
      if (glResults.Count >= gnMaxResultsTotal) return 0;

      // if this url is already recorded, leave
      String sCompactUrl = srElement[(int)SearchSite.geResultCol.LowUrl];
      foreach(String[] srOneResult in glResults) {
        if (srOneResult[(int)SearchSite.geResultCol.LowUrl] == sCompactUrl) {
          return 1;
        }
      }

      // display the element & save it into glResults
      // compact the url if necessary
      String sResultUrl = srElement[(int)SearchSite.geResultCol.Url];
      String[] lsDelPrefix = { "http://www.", "http://" };
      foreach (String sPrefix in lsDelPrefix) {
        if (sResultUrl.StartsWith(sPrefix)) {
          sResultUrl = sResultUrl.Substring(sPrefix.Length);
        }
      }

      if (sResultUrl.Substring(sResultUrl.Length-1) == @"/") {
        // strip last '/'
        sResultUrl = sResultUrl.Substring( 0, sResultUrl.Length - 1 );
      }

      if (!Program.gbShowFullURL) {
        int nPosSlash = sResultUrl.IndexOf( "://" );
        if (nPosSlash > -1) nPosSlash = nPosSlash + 2;
        nPosSlash = sResultUrl.IndexOf( '/', nPosSlash + 1 );
        if (nPosSlash > -1) sResultUrl = sResultUrl.Substring( 0, nPosSlash );
      }

      // add formatted result to the results list
      String sResultDisplay = Program.gsResultRow.Replace( "${TITLE}",   srElement[(int)SearchSite.geResultCol.Title]);
      sResultDisplay        = sResultDisplay.Replace     ( "${URL}",     sResultUrl     );
      sResultDisplay        = sResultDisplay.Replace     ( "${SOURCE}",  srElement[(int)SearchSite.geResultCol.Source]);
      sResultDisplay        = sResultDisplay.Replace     ( "${RANK}",    srElement[(int)SearchSite.geResultCol.Rank]);
      lsbResults.Items.Add( sResultDisplay );

      // Added right after the list box line, which keeps the two lists index-aligned.
      glResults.Add( srElement );

      return 2;
    }


    /// <summary>
    /// The Enabled check keeps a second search from starting while one is still running, for
    /// example through bttPlus_Click or the Enter key mapped to this button.
    /// </summary>
    private void bttSearch_Click(object sender, EventArgs e) {
      // if this button is disabled, leave this function
      if (!bttSearch.Enabled) return;
      if (!CheckEntries()) return;

      // Rereads the exclusion files and reselects the search type, which reruns
      // cmbSearchTypes_SelectedIndexChanged. Each search therefore starts with fresh SearchSite
      // objects that carry the current exclusions, and the old results are cleared.
      ReloadSettings();

      lib_Log log = new lib_Log( "newSearch", "newSearch failed" );
      // ButtonsDisable clears Program.gbStop. The Stop button is enabled only after that, because
      // ButtonsSub leaves it alone.
      ButtonsDisable();
      bttStop.Enabled = true;
      // Example: options 3 gives 3 & 1 = 1, so the run is sequential. Options 2 gives 0, so the
      // run is threaded unless the global setting turns threading off.
      gbSiteOptSequential  = ( gnSearchOptions & (int) geSiteOpt.Sequential  ) == (int) geSiteOpt.Sequential;
      gbSiteOptSequential  = Program.gbDisableMultiThreading || gbSiteOptSequential;
      // Safe to parse, because CheckEntries has already validated this text.
      gnMaxResultsTotal = Int32.Parse(txbNbMaxResults.Text);

      // resets failure information
      geLastFailure = null;
      glsLastFailedSite = null;
      
      log.TrackMessage("type: \"" + cmbSearchTypes.Text + "\"");
      String sSearch = txbSearch.Text;
      log.TrackMessage("terms: \"" + sSearch + "\"");

      int nNbBlockedUrl = 0;  // number of wrongly formated urls found while searching pages
      glResults = new List<String[]>();   // searh results
      lsbResults.Items.Clear();

      // Debug path: the fake result goes through the first site's normal ResultFound route and so
      // through AddResult.
      if (bDebugTest) {
        // testmode: returns formatted fake result
        SearchSite Instance = glsSearchSite[0];
        const String FAKE_URL = "http://www.thiswebsite.net/does/not?exist=on&the=web";
        Instance.ResultFound("This label is a fake result for debugging", FAKE_URL, FAKE_URL.ToLower());

      } else {
        // Every site is marked running before any thread starts. Otherwise the wait loop could see
        // a site that has not started yet as already finished.
        bool bSiteRunning = true;
        for (int i = 0; i < glsSearchSite.Count; i++) {
          glsSearchSite[i].gbRunning = true;
        }
        Object[] lsParams;
        if ( gbSiteOptSequential ) {
          // Sequential exploring
          for (int nSite = 0; nSite < glsSearchSite.Count; nSite++) {
            lsParams = new Object[] { log, sSearch };
            // Each SearchPages call blocks the UI thread until that site is done. UpdateStatus
            // pumps messages, so the window still repaints.
            glsSearchSite[nSite].SearchPages( lsParams );
          }

        } else {
          // Multi-Threaded exploring
          Thread[] loThread = new Thread[glsSearchSite.Count];
          for (int nSite = 0; nSite < glsSearchSite.Count; nSite++) {
            lsParams = new Object[] { log, sSearch };
            loThread[nSite] = new Thread( new ParameterizedThreadStart( glsSearchSite[nSite].SearchPages ) );
            loThread[nSite].Start( lsParams );
          }

          // Polls until no site reports gbRunning. DoEvents serves the workers' Invoke calls to
          // AddResult and clicks on Stop; without it, both the workers and this loop would wait
          // forever.
          while (bSiteRunning) {
            bSiteRunning = false;
            for (int i = 0; i < glsSearchSite.Count; i++) {
              if (glsSearchSite[i].gbRunning) bSiteRunning = true;
            }

            // everybody knows this workaround ;-)
            Application.DoEvents();
          }
        }

        // count blocked urls & failures
        for (int nSite = 0; nSite < glsSearchSite.Count; nSite++) {
          nNbBlockedUrl = nNbBlockedUrl + glsSearchSite[nSite].gnBlockedUrl;
        }
      }

      // display status
      String[] lsStatusArgs = new String[4] { glResults.Count.ToString(), string.Empty, nNbBlockedUrl.ToString(), string.Empty };
      // add 's' to words if necessary
      if (glResults.Count > 1) lsStatusArgs[1] = "s";
      if (nNbBlockedUrl  > 1) lsStatusArgs[3] = "s";
      // ThreadEnd also sets gbStop, so a search that ended in a failure shows the stopped status
      // as well.
      if (Program.gbStop) {
        UpdateStatus(lib_Config.GetLocaleString( "statusStopped" ));
      }
      else{
        UpdateStatus(lib_Config.GetLocaleString( "statusCompleted", lsStatusArgs ));
      }

      // display errors & failures for users if necessary
      if (geLastFailure == null) {
        log.CheckCall(true);
      } else {

        String sDomain = glsLastFailedSite[(int)SearchSite.geConf.UrlBasePage];
        int nPos = sDomain.IndexOf( "://" );
        if (nPos > -1) sDomain = sDomain.Substring( nPos + 3 );
        nPos = sDomain.IndexOf( '/' );
        if (nPos > -1) sDomain = sDomain.Substring( 0, nPos );
        sDomain = glsLastFailedSite[(int)SearchSite.geConf.Source]  + " - " + sDomain;

        log.ShowDialog( sDomain, geLastFailure, MessageBoxButtons.OK, MessageBoxIcon.Error );

      }
      log.TrackEnd();

      // Runs after the new results are listed, so More, Export and Open all are enabled only when
      // there are results.
      ButtonsEnable();
    }

    /// <summary>
    /// Raises the cap by 10 and reruns the whole search; for example, 30 becomes 40. The list is
    /// rebuilt rather than extended, and CheckEntries still refuses a value above the global limit.
    /// </summary>
    private void bttPlus_Click(object sender, EventArgs e) {
      // if this button is disabled, leave this function
      if (!bttPlus.Enabled) return;

      int nInput = 0;
      if (Int32.TryParse( txbNbMaxResults.Text, out nInput )) {
        nInput = nInput + 10;    // random value
        txbNbMaxResults.Text = nInput.ToString();
      }

      bttSearch_Click( sender, e );
    }

    /// <summary>
    /// Unlike ThreadAddResult, this needs no return value, so BeginInvoke queues the call and lets
    /// the worker go on without waiting.
    /// </summary>
    public void ThreadUpdateStatus( string sNewStatus ) {
      if ( gbSiteOptSequential ) {
        UpdateStatus( sNewStatus );
      } else {
        Object[] lsParams = new Object[] { sNewStatus };
        BeginInvoke( new SearchSite.gdUpdateStatus( UpdateStatus ), lsParams );
      }
    }

    /// <summary>
    /// An empty status restores the default title with version and homepage. Refresh and DoEvents
    /// make the new title visible even while the UI thread is busy with a sequential search.
    /// </summary>
    public void UpdateStatus( string sNewStatus ) {
      String sMainTitle = Application.ProductName;
      if (sNewStatus.Length == 0) {
        this.Text = sMainTitle + " v" + Application.ProductVersion + " - " + gsUrlHomepage;
      } else {
        this.Text = sMainTitle + " - " + sNewStatus;
      }
      this.Refresh();
      Application.DoEvents();
    }


    /// <summary>
    /// The selected list index is used directly as the glResults index. Anything other than an http
    /// or https URL is ignored.
    /// </summary>
    private void lsbResults_DoubleClick(object sender, EventArgs e) {
      // if results are hidden, leave this function
      if (!lsbResults.Enabled) return;

      int nResultIndex = lsbResults.SelectedIndex;
      if (nResultIndex == -1) return;

      String sUrl = glResults[nResultIndex][(int)SearchSite.geResultCol.Url];
      if (!IsWebUrl(sUrl)) return;

      ButtonsDisable( );
      Program.OpenDocument(sUrl);
      ButtonsEnable( );
    }

    /// <summary>
    /// True only for absolute URIs with an http or https scheme; a relative path or a file URI
    /// returns false.
    /// </summary>
    private static bool IsWebUrl( String sUrl ) {
      Uri oUri;
      return Uri.TryCreate( sUrl, UriKind.Absolute, out oUri )
          && ( oUri.Scheme == Uri.UriSchemeHttp || oUri.Scheme == Uri.UriSchemeHttps );
    }

    /// <summary>
    /// ReloadSettings triggers the type selection, which sets a "loaded" status. UpdateStatus("")
    /// then replaces it with the default title.
    /// </summary>
    private void Form1_Load(object sender, EventArgs e) {
      ReloadSettings();
      UpdateStatus("");
    }

    /// <summary>
    /// Remembers the selected type by name before the combo is cleared. If that name no longer
    /// exists after the reload, the first type is selected.
    /// </summary>
    private void ReloadSettings() {
      String sSearchTypeName = null;
      if (cmbSearchTypes.SelectedIndex > -1) {
        sSearchTypeName = (String) cmbSearchTypes.SelectedItem;
      }

      lsbResults.Items.Clear();
      cmbSearchTypes.Items.Clear();

      // load ignored sites & exclusion conditions
      glsExcludedSite = lib_Config.ReadConfig( Program.gsConfExcludedSites, Program.gnConfMinColExcludedSites, Program.gcConfigSeparator );
      // Lowercased once here, so later substring checks need only lowercase the other side.
      for (int i = 0; i < glsExcludedSite.Count; i++) {
        glsExcludedSite[i][ 0] = glsExcludedSite[i][0].ToLower( );
      }

      glsExcludedTitles = lib_Config.ReadConfig( Program.gsConfExcludedTitles, Program.gnConfMinColExcludedTitles, Program.gcConfigSeparator );
      for (int i = 0; i < glsExcludedTitles.Count; i++) {
        glsExcludedTitles[i][0] = glsExcludedTitles[i][0].ToLower( );
      }

      // parse all defined search types
      int nTypeIndex = 0;
      // Column 0 of each search type is its display name, and the combo index matches the
      // Program.glsSearchType index.
      for (int i = 0; i < Program.glsSearchType.Count; i++) {
        cmbSearchTypes.Items.Add( Program.glsSearchType[i][0] );

        // if we have a SearchTypeName, take care of it
        if (sSearchTypeName != null && sSearchTypeName == Program.glsSearchType[i][0])
          nTypeIndex = i;
      }

      // The list was just cleared, which reset the selection, so this assignment always changes
      // the index and rebuilds the site list.
      cmbSearchTypes.SelectedIndex = nTypeIndex;
    } // END ReloadSettings

    private void cmbSearchTypes_SelectedIndexChanged(object sender, EventArgs e) {
      UpdateStatus(lib_Config.GetLocaleString("statusLoading"));
      String sConfig = "(no file)";

      try {
        // Search type columns used here: 1 is the definition file under gsDirSearchTypes, 2 is the
        // text that replaces ${PARAMS}, and 3 is the optional option bits.
        String[] lsSearchType = Program.glsSearchType[cmbSearchTypes.SelectedIndex];
        gnSearchOptions = 0;
        if (lsSearchType.Length > 3) {
          Int32.TryParse( lsSearchType[3], out gnSearchOptions );
        }

        // Assigned before the read, so the error messages below can name the file that failed.
        sConfig = Program.gsDirSearchTypes + @"\" + lsSearchType[1];
        // Replaced before reading. If reading fails, the list keeps only the sites built before
        // the exception.
        glsSearchSite = new List<SearchSite>();
        List<String[]> lsConfig = lib_Config.ReadConfig( sConfig, 5, Program.gcConfigSeparator );
        foreach (String[] psConfig in lsConfig) {

          // build url containing parameters
          psConfig[(int)SearchSite.geConf.UrlBasePage] = psConfig[(int)SearchSite.geConf.UrlBasePage].Replace("${PARAMS}", lsSearchType[2]);
          psConfig[(int)SearchSite.geConf.UrlNextPage] = psConfig[(int)SearchSite.geConf.UrlNextPage].Replace("${PARAMS}", lsSearchType[2]);

          // create instance, init its variables and add instance to results
          List<String[]> lsTitles = new List<String[]>();
          String sTitle = psConfig[(int)SearchSite.geConf.UrlBasePage].ToLower();
          foreach (String[] sExcludeTitle in glsExcludedTitles) {
            if (sTitle.IndexOf( sExcludeTitle[0] ) > -1) {
              lsTitles.Add( sExcludeTitle );
            } // END if
          } // END foreach

          // The callbacks route results, status text and failure reports back to this form. The
          // pause between requests and the per-site cap come from Program settings.
          SearchSite instance = new SearchSite(psConfig,
            new SearchSite.gdResultFound( ThreadAddResult ),
            new SearchSite.gdUpdateStatus( ThreadUpdateStatus ),
            new SearchSite.gdThreadEnd( ThreadEnd ),
            Program.gnMsecBetweenRequests, glsExcludedSite, lsTitles, Program.gnMaxNbResultsPerSite 
          );
          glsSearchSite.Add( instance );
        } // END foreach

        String[] lsStatusArgs = new String[2] { glsSearchSite.Count.ToString(), string.Empty };
        // add 's' to words if necessary
        if (glsSearchSite.Count > 1) lsStatusArgs[1] = "s";
        UpdateStatus(lib_Config.GetLocaleString("statusLoaded", lsStatusArgs));
        txbSearch.Focus( );
      } catch (System.IO.FileNotFoundException) {
        String[] lsArgs = new String[1] { sConfig };
        String sMessage = lib_Config.GetLocaleString("errFileNotFound", lsArgs);
        Program.glGlobal.ExceptionManaged(sMessage);
        MessageBox.Show(sMessage, lib_Log.gsMsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        UpdateStatus(lib_Config.GetLocaleString("statusError"));
      } catch (System.FormatException) {
        String[] lsArgs = new String[1] { sConfig };
        String sMessage = lib_Config.GetLocaleString("errIncorrectFileFormat", lsArgs);
        Program.glGlobal.ExceptionManaged(sMessage);
        MessageBox.Show(sMessage, lib_Log.gsMsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        UpdateStatus(lib_Config.GetLocaleString("statusError"));
      }
    } // END cmbSearchTypes_SelectedIndexChanged

    /// <summary>
    /// Replaces each character in Program.gsExportInvalidChars with a space, squeezes runs of
    /// spaces, then trims. For example, if '/' and ':' are listed, "a/b:c" becomes "a b c". An
    /// empty result, or one starting with '.', falls back to sDefault.
    /// </summary>
    private String ProtectFilename( String sFilename, String sDefault ) {
      char[] loForbiddenChars = Program.gsExportInvalidChars.ToCharArray();
      foreach (char cChar in loForbiddenChars) {
        sFilename = sFilename.Replace( cChar, ' ' );
      }
      while (sFilename.Contains("  ")) {
        sFilename = sFilename.Replace( "  ", " " );
      }

      sFilename = sFilename.Trim();
      if (sFilename.Length == 0 || sFilename.Substring( 0, 1 ) == ".") sFilename = sDefault;

      return sFilename;
    }

    private void bttExport_Click(object sender, EventArgs e) {
    }

    /// <summary>
    /// Clearing gbStop here is what re-arms AddResult and the sites for the next operation; it has
    /// to happen before any site starts.
    /// </summary>
    private void ButtonsDisable() {
      this.Cursor = Cursors.WaitCursor;
      ButtonsSub(false);
      Program.gbStop = false;
    }

    private void ButtonsEnable() {
      ButtonsSub(true);
      bttStop.Enabled = false;
      this.Cursor = Cursors.Default;
    }
    /// <summary>
    /// Items that act on results also need a non-empty list. Stop is left unchanged so callers can
    /// set it separately.
    /// </summary>
    private void ButtonsSub( bool bEnable ) {
      bool bHasResults = lsbResults.Items.Count > 0;

      bttSearch.Enabled = bEnable;
      bttPlus.Enabled = bEnable && bHasResults;
      lsbResults.Enabled = bEnable;
      // A new type or reloaded settings would replace the site list that a search waits on.
      cmbSearchTypes.Enabled = bEnable;
      tsmiItemReloadSettings.Enabled = bEnable;

      tsmiItemExportResults.Enabled = bEnable && bHasResults;
      tsmiItemOpenAllResults.Enabled = bEnable && bHasResults;
    }

    /// <summary>
    /// Disabled first so a repeated Escape or click cannot call ThreadStop again during the same
    /// search.
    /// </summary>
    private void bttStop_Click(object sender, EventArgs e) {
      // make sure we do not get called again:
      bttStop.Enabled = false;
      ThreadStop();
    }

    /// <summary>
    /// Only signals the stop; closing does not wait for the site threads to finish.
    /// </summary>
    private void Form1_FormClosing(object sender, FormClosingEventArgs e) {
      // signal to all threads that it's time to stop
      ThreadStop();
    }

    /// <summary>
    /// The menu opens only when a row is selected, because both entries read glResults at the
    /// selected index.
    /// </summary>
    private void cmsResultItem_Opening( object sender, System.ComponentModel.CancelEventArgs e ) {
      e.Cancel = lsbResults.SelectedIndex < 0;
    }

    /// <summary>
    /// The URL exclusion dialog gets the full result URL. The label exclusion dialog gets the
    /// BaseUrl column and the title.
    /// </summary>
    private void cmsResultItem_ItemClicked( object sender, ToolStripItemClickedEventArgs e ) {
      ToolStripItem loClick = e.ClickedItem;
      int nResIndex = lsbResults.SelectedIndex;
      if ( nResIndex == -1 ) return;

      switch (loClick.Name) {
        case "tsmiResultExclude":
          frmExcludeUrl lfExclUrl = new frmExcludeUrl();
          lfExclUrl.InitParameters( glResults[nResIndex][(int)SearchSite.geResultCol.Url] );
          lfExclUrl.ShowDialog( this );
        break;
        case "tsmiLabelExclude":
          frmExcludeLabel lfExclLabel = new frmExcludeLabel();
          lfExclLabel.InitParameters( glResults[nResIndex][(int)SearchSite.geResultCol.BaseUrl], glResults[nResIndex][(int)SearchSite.geResultCol.Title] );
          lfExclLabel.ShowDialog( this );
        break;
      }
    }

    // uses methods to prevent locking the menuStrip, note that this works; no idea why
    private delegate void delegateMsMainMenuItemClicked( ToolStripItem tsiClicked );
    /// <summary>
    /// This overload is attached to the main strip and to each header's drop-down. It posts the
    /// click so the real handler runs after the menu has finished processing it; header clicks
    /// themselves land in the default case.
    /// </summary>
    private void msMainMenu_ItemClicked( object sender,ToolStripItemClickedEventArgs e) {
      delegateMsMainMenuItemClicked fItemClicked = new delegateMsMainMenuItemClicked( msMainMenu_ItemClicked );
      Object[] loArgs               = new Object[] { e.ClickedItem };
      BeginInvoke( fItemClicked, loArgs );
    } // END msMainMenu_ItemClicked

    /// <summary>
    /// Manages reaction to clicks on the top menu strip
    /// </summary>
    private void msMainMenu_ItemClicked( ToolStripItem tsiClicked ) {
      // Process.Start opens files and URLs through their shell association. A failure, such as a
      // missing file, is shown as a message instead of ending the program.
      try {
        switch (tsiClicked.Name) {
        case "tsmiItemQuit":
          // exit the application
          Close();
        break;

        case "tsmiItemConfManual":
          // open the manual.txt file
          Process.Start( gsFileManual );
        break;

        // Settings
        case "tsmiConfSettings":
          Process.Start( Program.gsConfMain );
        break;
        case "tsmiConfSearchTypes":
          Process.Start( Program.gsConfSearchTypes );
        break;
        case "tsmiDirSearchTypes":
          Process.Start( Program.gsConfDirTypeDefinitions );
        break;
        case "tsmiConfExcludedSites":
          Process.Start( Program.gsConfExcludedSites );
        break;
        case "tsmiConfExcludedTitles":
          Process.Start( Program.gsConfExcludedTitles );
        break;
        case "tsmiInternetConnection":
          lib_Web.ConnectionDialog();
        break;
        case "tsmiItemReloadSettings":
          // reload all settings from configuration files
          if (lsbResults.Items.Count > 0) {
            if (MessageBox.Show( lib_Config.GetLocaleString( "askReloadConfirmation" ), lib_Log.gsMsgBoxCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Information ) == DialogResult.Cancel) {
              return;
            }
          }

          if (!Program.LoadSettings()) {
            Close();
          }
          ReloadSettings();
        break;
      
        // tools
        case "tsmiItemExportResults":
          // create export of results
          MenuItem_ExportResults();
        break;
        case "tsmiItemOpenAllResults":
          // create open all results
          MenuItem_OpenAllResults();
        break;

        // Help
        case "tsmiItemHomepage":
          Process.Start( gsUrlHomepage );
        break;
        case "tsmiItemLicense":
          Process.Start( gsFileLicense );
        break;
        case "tsmiItemDonate":
          Process.Start( gsUrlDonate );
        break;
        case "tsmiItemChangeLog":
          Process.Start( gsFileChangeLog );
        break;
        case "tsmiItemGetSupport":
          Process.Start( gsUrlGetSupport );
        break;
        case "tsmiItemTranslate":
          MenuItem_HowToTranslate();
        break;
        case "tsmiItemOtherProjects":
          Process.Start( gsUrlOtherProjects );
        break;
        case "tsmiItemContactAuthor":
          Process.Start( gsUrlContactAuthor );
        break;

        default:
        break;
        }
      } catch (Exception e) {
        Program.ExceptionMessage( e );
      }

    } // END msMainMenu_ItemClicked(tsiClicked)

    /// <summary>
    /// Asks for confirmation when the list holds more items than the "openAllWithoutWarning"
    /// setting (default 5). For example, 8 results with the default prompt first. URLs that are not
    /// http or https are skipped, and the first failure stops the rest.
    /// </summary>
    private void MenuItem_OpenAllResults() {
      String[] lsArgs = { lsbResults.Items.Count.ToString() };
      if ( lsbResults.Items.Count > lib_Config.GetSettings( "openAllWithoutWarning", 5 ) ) {
        if ( System.Windows.Forms.MessageBox.Show( lib_Config.GetLocaleString( "askOpenAllConfirmation", lsArgs ), lib_Log.gsMsgBoxCaption, MessageBoxButtons.OKCancel, MessageBoxIcon.Information ) == DialogResult.Cancel ) {
          return; 
        }
      }

      try {
        foreach ( String[] lsOneResult in glResults ) {
          if ( !IsWebUrl( lsOneResult[ (int)SearchSite.geResultCol.Url ] ) ) continue;
          Process.Start( lsOneResult[ (int)SearchSite.geResultCol.Url ] );
        }
      } catch (Exception e) {
        Program.ExceptionMessage( e );
      }
    } // END MenuItem_OpenAllResults

    /// <summary>
    /// The message gets the three-letter code of the current language, and the translation file
    /// opens afterwards.
    /// </summary>
    private void MenuItem_HowToTranslate() {
      String[] lsArgs = { Application.CurrentCulture.ThreeLetterISOLanguageName };
      String sMsg = lib_Config.GetLocaleString( "msgTranslate", lsArgs );
      MessageBox.Show( sMsg, lib_Log.gsMsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Information );
      Process.Start( gsFileTranslate );
    } // END MenuItem_HowToTranslate

    /// <summary>
    /// Tools / Export results function
    /// </summary>
    private void MenuItem_ExportResults() {
      // ButtonsDisable inside the try is matched by ButtonsEnable in the finally, so the controls
      // come back even when the export fails.
      lib_Log log = new lib_Log( "createExport", "createExport failed" );
      String sFilename = "(no file)";
      try {
        ButtonsDisable();
        // ${SEARCH} in the configured export path is replaced by the sanitised search text, or by
        // the product name when that text is unusable.
        sFilename = Program.gsExportFilename.Replace("${SEARCH}", ProtectFilename(txbSearch.Text, Application.ProductName) );

        String sDirectory = Path.GetDirectoryName( sFilename );
        Directory.CreateDirectory( sDirectory );

        log.TrackMessage( "exported file: " + sFilename );
        StreamWriter writer = new StreamWriter( sFilename, false, System.Text.Encoding.Default );
        if (writer != null) {
          try {
            // headers
            String[] loRow = new String[4];
            // more readable out file so that it does not have the same as internal col names
            loRow[0]    = lib_Config.GetLocaleString("exportLabelTitle");
            loRow[1]    = lib_Config.GetLocaleString("exportLabelURL");
            loRow[2]    = lib_Config.GetLocaleString("exportLabelSource");
            loRow[3]    = lib_Config.GetLocaleString("exportLabelRank");

            // The header row is written on its own, before the data rows.
            String[][] Tables = new String[1][] { loRow };
            lib_FileCsv.WriteFile( writer, Tables, -1 );

            List<String[]> loTable = new List<String[]>();
            // Each result row is cut to the first four columns, matching the four header labels,
            // so the column order must line up with those labels.
            int nCols = loRow.Length;
            foreach (String[] oSourceRow in glResults) {
              loRow = new String[nCols];
              for (int i = 0; i < nCols; i++) {
                loRow[i] = oSourceRow[i];
              }
              loTable.Add( loRow );
            }

            lib_FileCsv.WriteFile( writer, loTable.ToArray( ), -1 );
          } // END try ( writer != null )
          finally {
            // Closed before the file is opened, so the viewer sees the complete content.
            writer.Close();
          }

          Program.OpenDocument( sFilename );
          log.CheckCall(true);

        } // END if ( writer != null )
      } catch ( System.IO.IOException e ) {
        String[] lsArgs = new String[2] { sFilename, e.Message };
        String sMessage = lib_Config.GetLocaleString( "errIOException", lsArgs );
        log.ExceptionManaged(sMessage);
        MessageBox.Show( sMessage, lib_Log.gsMsgBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error );
        UpdateStatus(lib_Config.GetLocaleString("statusError"));
      } finally {
        ButtonsEnable();
      }

      log.TrackEnd();
    } // END MenuItem_ExportResults

    #endregion

  }
}
