/*
 * Edits a list of people, each with a first name, last name, company and numeric entrance key, all
 * protected by a master key. The list is stored in a chosen SD-card or local backup folder as a
 * 240-byte key file "codes.sec" plus a tab-separated "metadata\metadata.txt". The ListView is the
 * only data store: sub-items 1 to 3 hold the names, each item's Tag holds its key string, and
 * m_MasterKey fixes the length every key must have. Every edit, load or master-key change is
 * followed by the UI_Update methods, which recompute colours, icons, link texts and enabled states
 * from that state. Remembered folders and the language code live in the current user's registry,
 * and visible texts come from the shared ResourceManager through Translate with g_Language.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Text;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace Velravex
{

	/// <summary>
	/// Zusammenfassung für Form1.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
    /// <summary>
    /// Sort state for the grid: the column last clicked and its direction. listView_ColumnClick
    /// flips or resets it and hands it to a fresh IListViewComparer.
    /// </summary>
    private bool             m_bSortAscending = true;
    private int              m_iSortColumn    = 0;
    /// <summary>
    /// Language code passed to every Translate call. Main sets "EN", LoadLastLocationsFromRegistry
    /// replaces it with the stored value, and menuItemLanguage_Click changes it at run time.
    /// </summary>
    public static string     g_Language     = "";
    
    /// <summary>
    /// One resource manager shared through GetResourceManager. Main loads it from the languages
    /// folder before the form is created, so it is filled by the time Form1_Load builds the
    /// language menu from it.
    /// </summary>
    private static ResourceManager g_Manager = new ResourceManager();

    public static ResourceManager GetResourceManager()
    {
      return g_Manager;
    }

    public static void SetResourceLanguage( string languageCode )
    {
      g_Language = languageCode;
    }

    private System.Windows.Forms.MenuItem menuItemOptions;
    private System.Windows.Forms.MenuItem menuItemLanguages;
    private System.Windows.Forms.MenuItem menuItemHelp;
    private System.Windows.Forms.MenuItem menuItemDisplayVersion;
    private System.Windows.Forms.Panel    panel1;
    private System.Windows.Forms.Panel    panel2;
    private System.Windows.Forms.Panel    panel3;
    private System.Windows.Forms.GroupBox groupBoxKeyColorLegend;
    private System.Windows.Forms.Label    labelKeyColorGreen;
    private System.Windows.Forms.Label    labelKeyColorOrange;
    private System.Windows.Forms.Label    labelKeyColorRed;
    private System.Windows.Forms.MenuItem menuItemDisplayHelp;
    private System.Windows.Forms.Splitter splitter1;

    private System.Windows.Forms.MenuItem menuItem1;
    private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem10;

    /// <summary>
    /// Current master key; empty means none is set. Its length is the length every entry key must
    /// have, it limits the key text boxes, and it is written as the first four-byte slot of
    /// codes.sec.
    /// </summary>
    private            string m_MasterKey = "";
    /// <summary>
    /// Folders last used for SD-card and backup saves or loads. They seed the folder dialogs, are
    /// compared to warn when both point at the same place, and are kept in the registry between
    /// runs.
    /// </summary>
    private string m_LastSDCardLocation = "";
    private string m_LastBackupLocation = "";
    private System.Windows.Forms.Splitter splitter2;

    private System.Windows.Forms.Label      labelFirstName;
    private System.Windows.Forms.TextBox    textBoxFirstName;
    private System.Windows.Forms.TextBox    textBoxLastName;
    private System.Windows.Forms.Label      labelLastName;
    private System.Windows.Forms.TextBox    textBoxCompanyName;
    private System.Windows.Forms.Label      labelCompanyName;
    private System.Windows.Forms.Button     buttonSaveRecord;
    private System.Windows.Forms.TextBox    textBoxKey;
    private System.Windows.Forms.Label      labelKey;
    
    private System.Windows.Forms.MainMenu   mainMenu;
    private System.Windows.Forms.ColumnHeader columnHeaderFirstName;
    private System.Windows.Forms.ColumnHeader columnHeaderLastName;
    private System.Windows.Forms.ColumnHeader columnHeaderCompanyName;
    private System.Windows.Forms.ImageList    imageListGrid;
    private System.Windows.Forms.Label        labelStatus;
    private System.Windows.Forms.ContextMenu  contextMenuGrid;
    private System.Windows.Forms.LinkLabel    linkLabelMasterKey;
		private System.Windows.Forms.LinkLabel    linkLabelCreateBackup;
		private System.Windows.Forms.LinkLabel    linkLabelSaveToSDCard;
		private System.Windows.Forms.StatusBar    statusBar;
		private System.Windows.Forms.StatusBarPanel statusBarPanelHint;
    private System.Windows.Forms.MenuItem     menuItemOpenSDCard;
    private System.Windows.Forms.MenuItem     menuItemOpenBackup;

    /// <summary>
    /// Set by record edits, deletions and master-key changes, and cleared after a successful
    /// SaveData. MainForm_Closing uses it to offer a final local backup.
    /// </summary>
    private bool              m_DataModified   = false;
    private System.Windows.Forms.MenuItem menuItemSaveToSD;
    private System.Windows.Forms.MenuItem menuItemBackup;
    private System.Windows.Forms.MenuItem menuItemExit;
    private System.Windows.Forms.MenuItem menuItemSetMasterCode;
    private System.Windows.Forms.ImageList imageListActionIcons;
    private System.Windows.Forms.Label labelImageMasterKey;
    private System.Windows.Forms.Label labelImageBackup;
    private System.Windows.Forms.Label labelImageSave;
    private System.Windows.Forms.ListView listView;
    private System.Windows.Forms.ColumnHeader columnHeaderIcon;
    private System.Windows.Forms.MenuItem menuItemAddItemToGrid;
    private System.Windows.Forms.MenuItem menuItemDeleteItemsFromGrid;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Panel panelEdit;
    private System.Windows.Forms.TextBox textBoxRetypeKey;
    private System.Windows.Forms.Label labelRetypKey;
    private System.Windows.Forms.MenuItem menuItem2;
    private System.Windows.Forms.MenuItem menuItemDeleteItem;
    private System.Windows.Forms.MenuItem menuItemAddItem;
    private System.Windows.Forms.Button buttonDelete;
    private System.Windows.Forms.MenuItem menuItemInstallAppOnSDCard;
    private System.Windows.Forms.Panel panelAction;
		
    /// <summary>
    /// Orders grid rows by the text of one sub-item, ignoring case, and negates the result for
    /// descending order. Column 0 is the icon column, whose text is empty in every row, so sorting
    /// on it leaves every pair equal.
    /// </summary>
    public class IListViewComparer : IComparer
    {
      /// <summary>
      /// Sets the direction and sub-item index that Compare reads; listView_ColumnClick calls it
      /// right before sorting.
      /// </summary>
      public void Init( bool bSortAsc, int iCol2Sort )
      {
        bSortAscending   = bSortAsc;
        iSortColumn      = iCol2Sort;
      }

      /// <summary>
      /// A null on either side counts as equal. Ascending, "Meyer" against "adams" gives a positive
      /// value, so adams comes first; descending flips the sign.
      /// </summary>
      public int Compare( Object x, Object y )
      {
        ListViewItem viewX = (ListViewItem)x;
        ListViewItem viewY = (ListViewItem)y;

        if( (viewX != null) && (viewY != null) ) {
          string strText1 = viewX.SubItems[iSortColumn].Text;
          string strText2 = viewY.SubItems[iSortColumn].Text;

          if( bSortAscending ) {
            return String.Compare( strText1, strText2, true );
          } else {
            return -String.Compare( strText1, strText2, true );
          }
        }
        return 0;
      }

      private bool bSortAscending  = true;
      private int  iSortColumn     = 0;
    };

    /// <summary>
    /// Only builds the controls here. Translations, registry values and the language menu are
    /// applied later in Form1_Load.
    /// </summary>
    public MainForm()
		{
			//
			// Required for Windows Form Designer-Unterstützung
			//
			InitializeComponent();

		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
    {
			// components owns the two image lists created with it, so disposing it frees them
			// along with the form.
			if( disposing && components != null ){
				components.Dispose();
      }
      base.Dispose( disposing );
		}

    #region Vom Windows Form Designer generierter Code

    /// <summary>
    /// Designer layout: the grid fills the space left of a splitter and the right-docked edit
    /// panel, with the action panel docked at the bottom. The English texts set here are defaults
    /// that InitResources replaces. The key boxes start at eight masked characters, and the three
    /// legend swatches use the same red, orange and green that UI_UpdateKeyBoxes paints into the
    /// key boxes.
    /// </summary>
    private void InitializeComponent()
    {
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.mainMenu = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItemOpenSDCard = new System.Windows.Forms.MenuItem();
			this.menuItemOpenBackup = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItemSaveToSD = new System.Windows.Forms.MenuItem();
			this.menuItemBackup = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemAddItem = new System.Windows.Forms.MenuItem();
			this.menuItemDeleteItem = new System.Windows.Forms.MenuItem();
			this.menuItemLanguages = new System.Windows.Forms.MenuItem();
			this.menuItemOptions = new System.Windows.Forms.MenuItem();
			this.menuItemSetMasterCode = new System.Windows.Forms.MenuItem();
			this.menuItemInstallAppOnSDCard = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemDisplayVersion = new System.Windows.Forms.MenuItem();
			this.menuItemDisplayHelp = new System.Windows.Forms.MenuItem();
			this.listView = new System.Windows.Forms.ListView();
			this.columnHeaderIcon = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderFirstName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderLastName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderCompanyName = new System.Windows.Forms.ColumnHeader();
			this.contextMenuGrid = new System.Windows.Forms.ContextMenu();
			this.menuItemAddItemToGrid = new System.Windows.Forms.MenuItem();
			this.menuItemDeleteItemsFromGrid = new System.Windows.Forms.MenuItem();
			this.imageListGrid = new System.Windows.Forms.ImageList(this.components);
			this.panelAction = new System.Windows.Forms.Panel();
			this.labelImageSave = new System.Windows.Forms.Label();
			this.imageListActionIcons = new System.Windows.Forms.ImageList(this.components);
			this.labelImageBackup = new System.Windows.Forms.Label();
			this.labelImageMasterKey = new System.Windows.Forms.Label();
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.statusBarPanelHint = new System.Windows.Forms.StatusBarPanel();
			this.linkLabelSaveToSDCard = new System.Windows.Forms.LinkLabel();
			this.linkLabelCreateBackup = new System.Windows.Forms.LinkLabel();
			this.linkLabelMasterKey = new System.Windows.Forms.LinkLabel();
			this.labelStatus = new System.Windows.Forms.Label();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.panelEdit = new System.Windows.Forms.Panel();
			this.groupBoxKeyColorLegend = new System.Windows.Forms.GroupBox();
			this.labelKeyColorGreen = new System.Windows.Forms.Label();
			this.labelKeyColorOrange = new System.Windows.Forms.Label();
			this.labelKeyColorRed = new System.Windows.Forms.Label();
			this.panel3 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.textBoxRetypeKey = new System.Windows.Forms.TextBox();
			this.labelRetypKey = new System.Windows.Forms.Label();
			this.textBoxKey = new System.Windows.Forms.TextBox();
			this.labelKey = new System.Windows.Forms.Label();
			this.buttonSaveRecord = new System.Windows.Forms.Button();
			this.textBoxCompanyName = new System.Windows.Forms.TextBox();
			this.labelCompanyName = new System.Windows.Forms.Label();
			this.textBoxLastName = new System.Windows.Forms.TextBox();
			this.labelLastName = new System.Windows.Forms.Label();
			this.textBoxFirstName = new System.Windows.Forms.TextBox();
			this.labelFirstName = new System.Windows.Forms.Label();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panelAction.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelHint)).BeginInit();
			this.panelEdit.SuspendLayout();
			this.groupBoxKeyColorLegend.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu
			// 
			this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem1,
																						 this.menuItem2,
																						 this.menuItemLanguages,
																						 this.menuItemOptions,
																						 this.menuItemHelp});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItemOpenSDCard,
																						  this.menuItemOpenBackup,
																						  this.menuItem6,
																						  this.menuItemSaveToSD,
																						  this.menuItemBackup,
																						  this.menuItem10,
																						  this.menuItemExit});
			this.menuItem1.Text = "&File";
			// 
			// menuItemOpenSDCard
			// 
			this.menuItemOpenSDCard.DefaultItem = true;
			this.menuItemOpenSDCard.Index = 0;
			this.menuItemOpenSDCard.Text = "Load From &SDCard";
			this.menuItemOpenSDCard.Click += new System.EventHandler(this.menuItemOpenSDCard_Click);
			// 
			// menuItemOpenBackup
			// 
			this.menuItemOpenBackup.Index = 1;
			this.menuItemOpenBackup.Text = "Load &Local Backup";
			this.menuItemOpenBackup.Click += new System.EventHandler(this.menuItemOpenBackup_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 2;
			this.menuItem6.Text = "-";
			// 
			// menuItemSaveToSD
			// 
			this.menuItemSaveToSD.Index = 3;
			this.menuItemSaveToSD.Text = "&Save To SDCard";
			this.menuItemSaveToSD.Click += new System.EventHandler(this.menuItemSaveToSD_Click);
			// 
			// menuItemBackup
			// 
			this.menuItemBackup.Index = 4;
			this.menuItemBackup.Text = "Save Locally";
			this.menuItemBackup.Click += new System.EventHandler(this.menuItemBackup_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 5;
			this.menuItem10.Text = "-";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 6;
			this.menuItemExit.Text = "&Exit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItemAddItem,
																						  this.menuItemDeleteItem});
			this.menuItem2.Text = "&Edit";
			// 
			// menuItemAddItem
			// 
			this.menuItemAddItem.Index = 0;
			this.menuItemAddItem.Text = "Add Item";
			this.menuItemAddItem.Click += new System.EventHandler(this.menuItemAddItem_Click);
			// 
			// menuItemDeleteItem
			// 
			this.menuItemDeleteItem.Index = 1;
			this.menuItemDeleteItem.Text = "Delete Selected Item(s)";
			this.menuItemDeleteItem.Click += new System.EventHandler(this.menuItemDeleteItem_Click);
			// 
			// menuItemLanguages
			// 
			this.menuItemLanguages.Index = 2;
			this.menuItemLanguages.Text = "Languages";
			// 
			// menuItemOptions
			// 
			this.menuItemOptions.Index = 3;
			this.menuItemOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menuItemSetMasterCode,
																							this.menuItemInstallAppOnSDCard});
			this.menuItemOptions.Text = "&Options";
			// 
			// menuItemSetMasterCode
			// 
			this.menuItemSetMasterCode.Index = 0;
			this.menuItemSetMasterCode.Text = "Set &Mastercode";
			this.menuItemSetMasterCode.Click += new System.EventHandler(this.menuItemSetMasterCode_Click);
			// 
			// menuItemInstallAppOnSDCard
			// 
			this.menuItemInstallAppOnSDCard.Index = 1;
			this.menuItemInstallAppOnSDCard.Text = "Install Application on SDCard";
			this.menuItemInstallAppOnSDCard.Click += new System.EventHandler(this.menuItemInstallAppOnSDCard_Click);
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.Index = 4;
			this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemDisplayVersion,
																						 this.menuItemDisplayHelp});
			this.menuItemHelp.Text = "&Help";
			// 
			// menuItemDisplayVersion
			// 
			this.menuItemDisplayVersion.Index = 0;
			this.menuItemDisplayVersion.Text = "&Version";
			this.menuItemDisplayVersion.Click += new System.EventHandler(this.menuItemDisplayVersion_Click);
			// 
			// menuItemDisplayHelp
			// 
			this.menuItemDisplayHelp.Index = 1;
			this.menuItemDisplayHelp.Text = "&Help";
			this.menuItemDisplayHelp.Click += new System.EventHandler(this.menuItemDisplayHelp_Click);
			// 
			// listView
			// 
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnHeaderIcon,
																					   this.columnHeaderFirstName,
																					   this.columnHeaderLastName,
																					   this.columnHeaderCompanyName});
			this.listView.ContextMenu = this.contextMenuGrid;
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.FullRowSelect = true;
			this.listView.GridLines = true;
			this.listView.HideSelection = false;
			this.listView.Location = new System.Drawing.Point(0, 0);
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(733, 517);
			this.listView.SmallImageList = this.imageListGrid;
			this.listView.TabIndex = 0;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView_ColumnClick);
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
			// 
			// columnHeaderIcon
			// 
			this.columnHeaderIcon.Text = "";
			this.columnHeaderIcon.Width = 16;
			// 
			// columnHeaderFirstName
			// 
			this.columnHeaderFirstName.Text = "First Name";
			this.columnHeaderFirstName.Width = 140;
			// 
			// columnHeaderLastName
			// 
			this.columnHeaderLastName.Text = "Last Name";
			this.columnHeaderLastName.Width = 200;
			// 
			// columnHeaderCompanyName
			// 
			this.columnHeaderCompanyName.Text = "Company Name:";
			this.columnHeaderCompanyName.Width = 180;
			// 
			// contextMenuGrid
			// 
			this.contextMenuGrid.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							this.menuItemAddItemToGrid,
																							this.menuItemDeleteItemsFromGrid});
			this.contextMenuGrid.Popup += new System.EventHandler(this.contextMenuGrid_Popup);
			// 
			// menuItemAddItemToGrid
			// 
			this.menuItemAddItemToGrid.Index = 0;
			this.menuItemAddItemToGrid.Text = "&Add Item";
			this.menuItemAddItemToGrid.Click += new System.EventHandler(this.menuItemAddItemToGrid_Click);
			// 
			// menuItemDeleteItemsFromGrid
			// 
			this.menuItemDeleteItemsFromGrid.Index = 1;
			this.menuItemDeleteItemsFromGrid.Text = "Delete selected Item(s)";
			this.menuItemDeleteItemsFromGrid.Click += new System.EventHandler(this.menuItemDeleteItemsFromGrid_Click);
			// 
			// imageListGrid
			// 
			this.imageListGrid.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageListGrid.ImageSize = new System.Drawing.Size(16, 16);
			this.imageListGrid.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListGrid.ImageStream")));
			this.imageListGrid.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// panelAction
			// 
			this.panelAction.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelAction.Controls.Add(this.labelImageSave);
			this.panelAction.Controls.Add(this.labelImageBackup);
			this.panelAction.Controls.Add(this.labelImageMasterKey);
			this.panelAction.Controls.Add(this.statusBar);
			this.panelAction.Controls.Add(this.linkLabelSaveToSDCard);
			this.panelAction.Controls.Add(this.linkLabelCreateBackup);
			this.panelAction.Controls.Add(this.linkLabelMasterKey);
			this.panelAction.Controls.Add(this.labelStatus);
			this.panelAction.Controls.Add(this.splitter2);
			this.panelAction.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelAction.Location = new System.Drawing.Point(0, 517);
			this.panelAction.Name = "panelAction";
			this.panelAction.Size = new System.Drawing.Size(936, 144);
			this.panelAction.TabIndex = 1;
			// 
			// labelImageSave
			// 
			this.labelImageSave.ImageIndex = 2;
			this.labelImageSave.ImageList = this.imageListActionIcons;
			this.labelImageSave.Location = new System.Drawing.Point(8, 88);
			this.labelImageSave.Name = "labelImageSave";
			this.labelImageSave.Size = new System.Drawing.Size(24, 24);
			this.labelImageSave.TabIndex = 14;
			// 
			// imageListActionIcons
			// 
			this.imageListActionIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageListActionIcons.ImageSize = new System.Drawing.Size(48, 48);
			this.imageListActionIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListActionIcons.ImageStream")));
			this.imageListActionIcons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// labelImageBackup
			// 
			this.labelImageBackup.ImageIndex = 0;
			this.labelImageBackup.ImageList = this.imageListActionIcons;
			this.labelImageBackup.Location = new System.Drawing.Point(8, 60);
			this.labelImageBackup.Name = "labelImageBackup";
			this.labelImageBackup.Size = new System.Drawing.Size(24, 24);
			this.labelImageBackup.TabIndex = 13;
			// 
			// labelImageMasterKey
			// 
			this.labelImageMasterKey.ImageIndex = 1;
			this.labelImageMasterKey.ImageList = this.imageListActionIcons;
			this.labelImageMasterKey.Location = new System.Drawing.Point(8, 32);
			this.labelImageMasterKey.Name = "labelImageMasterKey";
			this.labelImageMasterKey.Size = new System.Drawing.Size(24, 24);
			this.labelImageMasterKey.TabIndex = 12;
			// 
			// statusBar
			// 
			this.statusBar.Location = new System.Drawing.Point(0, 118);
			this.statusBar.Name = "statusBar";
			this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						 this.statusBarPanelHint});
			this.statusBar.ShowPanels = true;
			this.statusBar.Size = new System.Drawing.Size(932, 22);
			this.statusBar.TabIndex = 11;
			this.statusBar.Text = "Hint : click right in the grid to add or delete items!";
			// 
			// statusBarPanelHint
			// 
			this.statusBarPanelHint.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.statusBarPanelHint.Text = "Hint: click right in the grid to add or delete items !";
			this.statusBarPanelHint.Width = 916;
			// 
			// linkLabelSaveToSDCard
			// 
			this.linkLabelSaveToSDCard.Location = new System.Drawing.Point(44, 92);
			this.linkLabelSaveToSDCard.Name = "linkLabelSaveToSDCard";
			this.linkLabelSaveToSDCard.Size = new System.Drawing.Size(880, 16);
			this.linkLabelSaveToSDCard.TabIndex = 10;
			this.linkLabelSaveToSDCard.TabStop = true;
			this.linkLabelSaveToSDCard.Text = "Click here to save this data to the SDCard";
			this.linkLabelSaveToSDCard.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelSaveToSDCard_LinkClicked);
			// 
			// linkLabelCreateBackup
			// 
			this.linkLabelCreateBackup.Location = new System.Drawing.Point(44, 64);
			this.linkLabelCreateBackup.Name = "linkLabelCreateBackup";
			this.linkLabelCreateBackup.Size = new System.Drawing.Size(880, 16);
			this.linkLabelCreateBackup.TabIndex = 8;
			this.linkLabelCreateBackup.TabStop = true;
			this.linkLabelCreateBackup.Text = "No local backup created yet. Click here to create a backup";
			this.linkLabelCreateBackup.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelCreateBackup_LinkClicked);
			// 
			// linkLabelMasterKey
			// 
			this.linkLabelMasterKey.Location = new System.Drawing.Point(44, 36);
			this.linkLabelMasterKey.Name = "linkLabelMasterKey";
			this.linkLabelMasterKey.Size = new System.Drawing.Size(880, 16);
			this.linkLabelMasterKey.TabIndex = 4;
			this.linkLabelMasterKey.TabStop = true;
			this.linkLabelMasterKey.Text = "Master Key is VALID.  Click here to change the Master Key";
			this.linkLabelMasterKey.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelMasterKey_LinkClicked);
			// 
			// labelStatus
			// 
			this.labelStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelStatus.Location = new System.Drawing.Point(8, 8);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(56, 16);
			this.labelStatus.TabIndex = 1;
			this.labelStatus.Text = "Actions :";
			// 
			// splitter2
			// 
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter2.Enabled = false;
			this.splitter2.Location = new System.Drawing.Point(0, 0);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(932, 3);
			this.splitter2.TabIndex = 0;
			this.splitter2.TabStop = false;
			// 
			// panelEdit
			// 
			this.panelEdit.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelEdit.Controls.Add(this.groupBoxKeyColorLegend);
			this.panelEdit.Controls.Add(this.buttonDelete);
			this.panelEdit.Controls.Add(this.textBoxRetypeKey);
			this.panelEdit.Controls.Add(this.labelRetypKey);
			this.panelEdit.Controls.Add(this.textBoxKey);
			this.panelEdit.Controls.Add(this.labelKey);
			this.panelEdit.Controls.Add(this.buttonSaveRecord);
			this.panelEdit.Controls.Add(this.textBoxCompanyName);
			this.panelEdit.Controls.Add(this.labelCompanyName);
			this.panelEdit.Controls.Add(this.textBoxLastName);
			this.panelEdit.Controls.Add(this.labelLastName);
			this.panelEdit.Controls.Add(this.textBoxFirstName);
			this.panelEdit.Controls.Add(this.labelFirstName);
			this.panelEdit.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelEdit.Location = new System.Drawing.Point(736, 0);
			this.panelEdit.Name = "panelEdit";
			this.panelEdit.Size = new System.Drawing.Size(200, 517);
			this.panelEdit.TabIndex = 2;
			// 
			// groupBoxKeyColorLegend
			// 
			this.groupBoxKeyColorLegend.Controls.Add(this.labelKeyColorGreen);
			this.groupBoxKeyColorLegend.Controls.Add(this.labelKeyColorOrange);
			this.groupBoxKeyColorLegend.Controls.Add(this.labelKeyColorRed);
			this.groupBoxKeyColorLegend.Controls.Add(this.panel3);
			this.groupBoxKeyColorLegend.Controls.Add(this.panel2);
			this.groupBoxKeyColorLegend.Controls.Add(this.panel1);
			this.groupBoxKeyColorLegend.Location = new System.Drawing.Point(8, 368);
			this.groupBoxKeyColorLegend.Name = "groupBoxKeyColorLegend";
			this.groupBoxKeyColorLegend.Size = new System.Drawing.Size(184, 128);
			this.groupBoxKeyColorLegend.TabIndex = 13;
			this.groupBoxKeyColorLegend.TabStop = false;
			this.groupBoxKeyColorLegend.Text = "Key color legend:";
			// 
			// labelKeyColorGreen
			// 
			this.labelKeyColorGreen.Location = new System.Drawing.Point(40, 80);
			this.labelKeyColorGreen.Name = "labelKeyColorGreen";
			this.labelKeyColorGreen.Size = new System.Drawing.Size(136, 32);
			this.labelKeyColorGreen.TabIndex = 17;
			this.labelKeyColorGreen.Text = "Key and Retype match";
			this.labelKeyColorGreen.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelKeyColorOrange
			// 
			this.labelKeyColorOrange.Location = new System.Drawing.Point(40, 48);
			this.labelKeyColorOrange.Name = "labelKeyColorOrange";
			this.labelKeyColorOrange.Size = new System.Drawing.Size(136, 32);
			this.labelKeyColorOrange.TabIndex = 16;
			this.labelKeyColorOrange.Text = "Key length is correct";
			this.labelKeyColorOrange.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelKeyColorRed
			// 
			this.labelKeyColorRed.Location = new System.Drawing.Point(40, 16);
			this.labelKeyColorRed.Name = "labelKeyColorRed";
			this.labelKeyColorRed.Size = new System.Drawing.Size(136, 32);
			this.labelKeyColorRed.TabIndex = 15;
			this.labelKeyColorRed.Text = "Key length doesn\'t match";
			this.labelKeyColorRed.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// panel3
			// 
			this.panel3.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(255)), ((System.Byte)(128)));
			this.panel3.Location = new System.Drawing.Point(8, 88);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(16, 16);
			this.panel3.TabIndex = 14;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(192)), ((System.Byte)(128)));
			this.panel2.Location = new System.Drawing.Point(8, 56);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(16, 16);
			this.panel2.TabIndex = 13;
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.panel1.Location = new System.Drawing.Point(8, 24);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(16, 16);
			this.panel1.TabIndex = 12;
			// 
			// buttonDelete
			// 
			this.buttonDelete.Enabled = false;
			this.buttonDelete.Location = new System.Drawing.Point(16, 328);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(80, 23);
			this.buttonDelete.TabIndex = 11;
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// textBoxRetypeKey
			// 
			this.textBoxRetypeKey.Location = new System.Drawing.Point(16, 288);
			this.textBoxRetypeKey.MaxLength = 8;
			this.textBoxRetypeKey.Name = "textBoxRetypeKey";
			this.textBoxRetypeKey.PasswordChar = '*';
			this.textBoxRetypeKey.Size = new System.Drawing.Size(160, 20);
			this.textBoxRetypeKey.TabIndex = 10;
			this.textBoxRetypeKey.Text = "";
			this.textBoxRetypeKey.TextChanged += new System.EventHandler(this.textBoxRetypeKey_TextChanged);
			// 
			// labelRetypKey
			// 
			this.labelRetypKey.Location = new System.Drawing.Point(16, 264);
			this.labelRetypKey.Name = "labelRetypKey";
			this.labelRetypKey.Size = new System.Drawing.Size(160, 16);
			this.labelRetypKey.TabIndex = 9;
			this.labelRetypKey.Text = "Retype Entrance Key : ";
			// 
			// textBoxKey
			// 
			this.textBoxKey.Location = new System.Drawing.Point(16, 232);
			this.textBoxKey.MaxLength = 8;
			this.textBoxKey.Name = "textBoxKey";
			this.textBoxKey.PasswordChar = '*';
			this.textBoxKey.Size = new System.Drawing.Size(160, 20);
			this.textBoxKey.TabIndex = 7;
			this.textBoxKey.Text = "";
			this.textBoxKey.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxKey_KeyPress);
			this.textBoxKey.TextChanged += new System.EventHandler(this.textBoxKey_TextChanged);
			// 
			// labelKey
			// 
			this.labelKey.Location = new System.Drawing.Point(16, 208);
			this.labelKey.Name = "labelKey";
			this.labelKey.Size = new System.Drawing.Size(168, 16);
			this.labelKey.TabIndex = 7;
			this.labelKey.Text = "Entrance Key : ";
			// 
			// buttonSaveRecord
			// 
			this.buttonSaveRecord.Location = new System.Drawing.Point(104, 328);
			this.buttonSaveRecord.Name = "buttonSaveRecord";
			this.buttonSaveRecord.TabIndex = 12;
			this.buttonSaveRecord.Text = "Save";
			this.buttonSaveRecord.Click += new System.EventHandler(this.buttonSaveRecord_Click);
			// 
			// textBoxCompanyName
			// 
			this.textBoxCompanyName.Location = new System.Drawing.Point(8, 152);
			this.textBoxCompanyName.MaxLength = 100;
			this.textBoxCompanyName.Name = "textBoxCompanyName";
			this.textBoxCompanyName.Size = new System.Drawing.Size(168, 20);
			this.textBoxCompanyName.TabIndex = 5;
			this.textBoxCompanyName.Text = "";
			// 
			// labelCompanyName
			// 
			this.labelCompanyName.Location = new System.Drawing.Point(8, 128);
			this.labelCompanyName.Name = "labelCompanyName";
			this.labelCompanyName.Size = new System.Drawing.Size(168, 16);
			this.labelCompanyName.TabIndex = 4;
			this.labelCompanyName.Text = "Company Name : ";
			// 
			// textBoxLastName
			// 
			this.textBoxLastName.Location = new System.Drawing.Point(8, 96);
			this.textBoxLastName.MaxLength = 100;
			this.textBoxLastName.Name = "textBoxLastName";
			this.textBoxLastName.Size = new System.Drawing.Size(168, 20);
			this.textBoxLastName.TabIndex = 3;
			this.textBoxLastName.Text = "";
			// 
			// labelLastName
			// 
			this.labelLastName.Location = new System.Drawing.Point(8, 72);
			this.labelLastName.Name = "labelLastName";
			this.labelLastName.Size = new System.Drawing.Size(168, 16);
			this.labelLastName.TabIndex = 2;
			this.labelLastName.Text = "Last Name : ";
			// 
			// textBoxFirstName
			// 
			this.textBoxFirstName.Location = new System.Drawing.Point(8, 40);
			this.textBoxFirstName.MaxLength = 100;
			this.textBoxFirstName.Name = "textBoxFirstName";
			this.textBoxFirstName.Size = new System.Drawing.Size(168, 20);
			this.textBoxFirstName.TabIndex = 1;
			this.textBoxFirstName.Text = "";
			// 
			// labelFirstName
			// 
			this.labelFirstName.Location = new System.Drawing.Point(8, 16);
			this.labelFirstName.Name = "labelFirstName";
			this.labelFirstName.Size = new System.Drawing.Size(168, 16);
			this.labelFirstName.TabIndex = 0;
			this.labelFirstName.Text = "First Name : ";
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter1.Location = new System.Drawing.Point(733, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 517);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(936, 661);
			this.Controls.Add(this.listView);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panelEdit);
			this.Controls.Add(this.panelAction);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Menu = this.mainMenu;
			this.Name = "MainForm";
			this.Text = "SelreVel";
			this.Resize += new System.EventHandler(this.MainForm_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.Form1_Load);
			this.panelAction.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelHint)).EndInit();
			this.panelEdit.ResumeLayout(false);
			this.groupBoxKeyColorLegend.ResumeLayout(false);
			this.ResumeLayout(false);

		}
    
    #endregion

    /// <summary>
    /// Replaces every caption with its translation for g_Language. The master-key and backup links
    /// get their "not yet created" wording here. UI_UpdateTranslation then runs UI_UpdateMasterKey
    /// and UI_UpdateBackupLocation to put in the wording that matches the actual state.
    /// </summary>
    private void InitResources()
    {
        this.menuItem1.Text         = GetResourceManager().Translate( "MENU_FILE", g_Language );
        this.menuItemOpenSDCard.Text= GetResourceManager().Translate( "MENU_FILE_LOADSD", g_Language );
        this.menuItemOpenBackup.Text= GetResourceManager().Translate( "MENU_FILE_LOADBACKUP", g_Language );
        this.menuItemSaveToSD.Text  = GetResourceManager().Translate( "MENU_FILE_SAVESD", g_Language );
        this.menuItemBackup.Text    = GetResourceManager().Translate( "MENU_FILE_SAVEBACKUP", g_Language );
        this.menuItemExit.Text      = GetResourceManager().Translate( "MENU_FILE_EXIT", g_Language );

        this.menuItem2.Text         = GetResourceManager().Translate( "MENU_EDIT", g_Language );
        this.menuItemAddItem.Text   = GetResourceManager().Translate( "MENU_EDIT_ADDITEM", g_Language );
       this.menuItemDeleteItem.Text = GetResourceManager().Translate( "MENU_EDIT_DELETEITEM", g_Language );

        this.menuItemLanguages.Text = GetResourceManager().Translate( "MENU_LANGUAGES", g_Language );

        this.menuItemOptions.Text     = GetResourceManager().Translate( "MENU_OPTIONS", g_Language );
        this.menuItemSetMasterCode.Text= GetResourceManager().Translate( "MENU_OPTIONS_SETMK", g_Language );
        this.menuItemInstallAppOnSDCard.Text= GetResourceManager().Translate( "MENU_OPTIONS_INSTALL", g_Language );

        this.menuItemHelp.Text           = GetResourceManager().Translate( "MENU_HELP", g_Language );
        this.menuItemDisplayVersion.Text = GetResourceManager().Translate( "MENU_HELP_VERSION", g_Language );

        this.columnHeaderIcon.Text          =    GetResourceManager().Translate( "GRID_HEADER_ICON", g_Language );
        this.columnHeaderFirstName.Text     =    GetResourceManager().Translate( "GRID_HEADER_FNAME", g_Language );
        this.columnHeaderLastName.Text      =    GetResourceManager().Translate( "GRID_HEADER_NAME", g_Language );
        this.columnHeaderCompanyName.Text   =    GetResourceManager().Translate( "GRID_HEADER_COMPANY", g_Language );

        // The grid's context menu reuses the Edit menu's translation keys, so both menus read the
        // same.
        this.menuItemAddItemToGrid.Text        = GetResourceManager().Translate( "MENU_EDIT_ADDITEM", g_Language );
        this.menuItemDeleteItemsFromGrid.Text  = GetResourceManager().Translate( "MENU_EDIT_DELETEITEM", g_Language );

        this.statusBar.Text              = GetResourceManager().Translate( "STATUS_HINT", g_Language );
        this.statusBarPanelHint.Text     = GetResourceManager().Translate( "STATUS_HINT", g_Language );
        this.linkLabelSaveToSDCard.Text  = GetResourceManager().Translate( "ACTIONS_SAVESD", g_Language );
        this.linkLabelCreateBackup.Text  = GetResourceManager().Translate( "ACTIONS_BACKUPINVALID_SAVEBACKUP", g_Language );
        this.linkLabelMasterKey.Text     = GetResourceManager().Translate( "ACTIONS_MKINVALID_MKCREATE", g_Language );
        this.labelStatus.Text            = GetResourceManager().Translate( "ACTIONS_TITLE", g_Language );
        this.buttonDelete.Text           = GetResourceManager().Translate( "PROP_DELETE", g_Language );

        this.labelKey.Text               = GetResourceManager().Translate( "PROP_KEY1", g_Language );
        this.labelRetypKey.Text          = GetResourceManager().Translate( "PROP_KEY2", g_Language );
        this.buttonSaveRecord.Text       = GetResourceManager().Translate( "PROP_SAVE", g_Language );

        this.labelCompanyName.Text       = GetResourceManager().Translate( "PROP_COMPANY", g_Language );
        this.labelLastName.Text          = GetResourceManager().Translate( "PROP_NAME", g_Language );
        this.labelFirstName.Text         = GetResourceManager().Translate( "PROP_FNAME", g_Language );

        // The window title is not taken from the resources and stays the same in every language.
        this.Text                        = "SelreVel";

        this.groupBoxKeyColorLegend.Text = GetResourceManager().Translate( "LABEL_KEYCOLORLEGEND", g_Language );
        this.labelKeyColorRed.Text       = GetResourceManager().Translate( "LABEL_KEYCOLORRED", g_Language );
        this.labelKeyColorGreen.Text     = GetResourceManager().Translate( "LABEL_KEYCOLORGREEN", g_Language );
        this.labelKeyColorOrange.Text    = GetResourceManager().Translate( "LABEL_KEYCOLORORANGE", g_Language );

        this.menuItemDisplayHelp.Text   = GetResourceManager().Translate( "MENU_HELP_MANUAL", g_Language );

    }

    /// <summary>
    /// Reapplies all texts and then every state-dependent view. InitResources must run first,
    /// because the later calls overwrite some of its texts with state-specific ones.
    /// UI_UpdateEditPanel also reloads the edit boxes from the selection, or empties them when
    /// nothing is selected.
    /// </summary>
    public void UI_UpdateTranslation()
    {

      InitResources();
      UI_UpdateGrid();
      UI_UpdateEditPanel();
      UI_UpdateBackupLocation();
      UI_UpdateMasterKey();
      UI_UpdateMenu();
      UI_UpdateSaveButtonOnPanel();
    }

    /// <summary>
    /// Returns true when every character passes char.IsNumber, which accepts other Unicode numeric
    /// characters besides 0 to 9. An empty string returns true, so callers also check the length.
    /// </summary>
    static public bool isnumeric( string number )
    {
      for( int i = 0; i < number.Length; i++ )
      {
        if( char.IsNumber( number, i) == false ) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Finds the folder of the running executable, loads translations from its languages subfolder
    /// and starts in English; Form1_Load later switches to the language stored in the registry. If
    /// the path has no separator, the manager is left unloaded.
    /// </summary>
    [STAThread]
    static void Main() 
    {
      string CurrPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
      int pos = CurrPath.LastIndexOf( Path.DirectorySeparatorChar );
      if( pos >= 0 ){
        string dir = CurrPath.Substring( 0, pos + 1 );
        string langdir = dir + "languages\\";
        g_Manager.Load( langdir );
        SetResourceLanguage( "EN" );
      }
      Application.Run(new MainForm());
    }


    /// <summary>
    /// Icon 0 with black text marks a key that fits the master key; icon 1 with red text marks one
    /// that does not.
    /// </summary>
    private void UI_UpdateListItemState( ListViewItem i, bool bValid )
    {
      if( bValid ){
        i.ImageIndex = 0;
        i.ForeColor  = Color.Black;
      }else{
        i.ImageIndex = 1;
        i.ForeColor  = Color.Red;
      }
    }
    
    /// <summary>
    /// Appends a row whose empty main text fills the icon column, so the names land at sub-items 1
    /// to 3 and the key lives only in Tag, never shown. A key is valid here only when it is
    /// non-empty and exactly as long as the master key. With master "1234", "5678" gets icon 0,
    /// while "567" or "" gets icon 1.
    /// </summary>
    private void AddGridItem( string firstname, 
                              string lastname,
                              string company,
                              string key )
    {
      ListViewItem item = new ListViewItem();
      item.Text = "";
      item.SubItems.Add( firstname );
      item.SubItems.Add( lastname );
      item.SubItems.Add( company );
      if( key.Length > 0 && key.Length == m_MasterKey.Length )
      {
        item.ImageIndex = 0;
      }else{
        item.ImageIndex = 1;
      }
      item.Tag = key;
      listView.Items.Add( item );

      UI_UpdateListItemState( item, key.Length > 0 && key.Length == m_MasterKey.Length );

    }

    /// <summary>
    /// Rewrites the row at index in place, keeping its position in the grid. The sub-items are
    /// rebuilt so the names sit at indices 1 to 3 again, and validity is judged as in AddGridItem.
    /// </summary>
    private void UpdateGridItem( int index, 
                                 string firstname, 
                                 string lastname, 
                                 string company,
                                 string key )
    {
      ListViewItem item = listView.Items[index];
      item.SubItems.Clear();
      item.Text = "";
      item.SubItems.Add( firstname );
      item.SubItems.Add( lastname );
      item.SubItems.Add( company );
      if( key.Length > 0 && key.Length == m_MasterKey.Length )
      {
        item.ImageIndex = 0;
      }else{
        item.ImageIndex = 1;
      }
      item.Tag = key;
      UI_UpdateListItemState( item, key.Length > 0 && key.Length == m_MasterKey.Length );
    }

    /// <summary>
    /// Empties every entry key and marks each row invalid. EditMasterKey calls it when the
    /// master-key length changes, because no existing key can match the new length.
    /// </summary>
    private void ClearAllKeys()
    {
      for( int i = 0; i < listView.Items.Count; i++ ){
        ListViewItem item = listView.Items[i];
        item.Tag = "";
        item.ImageIndex = 1;
        UI_UpdateListItemState( item, false );
      }
    }

    /// <summary>
    /// Checked before saving. Returns true only when each row's key has exactly the master key's
    /// length; with master "1234", rows "1111" and "22" make it return false at the second row. An
    /// empty grid passes.
    /// </summary>
    private bool AllKeysValid()
    {
      for( int i = 0; i < listView.Items.Count; i++ )
      {
        string strCode = (string)listView.Items[i].Tag;
        if( strCode.Length != m_MasterKey.Length ){
          return false;
        }
      }
      return true;
    }
 
    /// <summary>
    /// Guards against duplicate keys. Selected rows are skipped, so updating a row with its own
    /// unchanged key is allowed. A key equal to the master key is rejected too, and the comparison
    /// ignores case.
    /// </summary>
    private bool DoesCodeAlreadyExist( string code )
    {
      for( int i = 0; i < listView.Items.Count; i++ )
      {
        ListViewItem item = listView.Items[i];
        if( listView.SelectedItems.Contains( item ) == false ) {
          string strCode = (string)item.Tag;
          if( String.Compare( code, strCode, true ) == 0 ) {
            return true;
          }
        }
      }
      if( String.Compare( m_MasterKey, code, true ) == 0 ) {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Handles the Save button, and stores nothing unless key and retype match. With exactly one
    /// selected row, that row is updated; with several selected, nothing changes. With none
    /// selected, a new row is added, up to 59 rows, and the boxes are emptied for the next entry.
    /// Both paths reject a key already used by another row or equal to the master key.
    /// </summary>
    private void AddOrUpdateItem()
    {
      // make sure the key and retype are equal
      if( String.Compare( this.textBoxKey.Text, this.textBoxRetypeKey.Text, true ) != 0 )
      {
        MessageBox.Show( GetResourceManager().Translate( "MSG_NOKEYMATCH", g_Language ),
                         GetResourceManager().Translate( "MSG_WARNING", g_Language ),
                         MessageBoxButtons.OK,
                         MessageBoxIcon.Warning );
        return;
      }

      if( listView.SelectedItems.Count > 0 )
      {
        // update selected items
        if( listView.SelectedItems.Count == 1 )
        {
          // update item
          if( DoesCodeAlreadyExist( this.textBoxKey.Text ) ) {
            MessageBox.Show( GetResourceManager().Translate( "MSG_CODEALREADYEXISTS", g_Language ),
                             GetResourceManager().Translate( "MSG_WARNING", g_Language ),
                             MessageBoxButtons.OK,
                             MessageBoxIcon.Warning );
            return;
          }
          UpdateGridItem( listView.SelectedIndices[0],
                          textBoxFirstName.Text,
                          textBoxLastName.Text,
                          textBoxCompanyName.Text,
                          textBoxKey.Text );
        }     
      }else{
        // 59 rows is the limit because codes.sec holds 60 four-byte slots and the first one holds
        // the master key.
        if( listView.Items.Count >= 59 )
        {
          MessageBox.Show( GetResourceManager().Translate( "MSG_MAX_USERS", g_Language ),
                           GetResourceManager().Translate( "MSG_WARNING", g_Language ),
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Information );
          return;
        }
        // add item
        if( DoesCodeAlreadyExist( this.textBoxKey.Text ) ) {
          MessageBox.Show( GetResourceManager().Translate( "MSG_CODEALREADYEXISTS", g_Language ),
                           GetResourceManager().Translate( "MSG_WARNING", g_Language ),
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Warning );
          return;
        }
        AddGridItem( textBoxFirstName.Text,
                     textBoxLastName.Text,
                     textBoxCompanyName.Text,
                     textBoxKey.Text );
        // Clears the boxes and the selection so the panel stays in add mode. UI_UpdateEditPanel
        // below also empties the retype box, since nothing is selected any more.
        textBoxFirstName.Text = "";
        textBoxLastName.Text = "";
        textBoxCompanyName.Text = "";
        textBoxKey.Text = "";
        listView.SelectedItems.Clear();
      }
      UI_UpdateGrid();
      UI_UpdateEditPanel();
      textBoxFirstName.Focus();
    }

    /// <summary>
    /// Icon index 1 of the action image list shows a set master key and index 0 a missing one; the
    /// link text offers to change or to create it.
    /// </summary>
    private void UI_UpdateMasterKey()
    {
      if( m_MasterKey.Length > 0 )
      {
        this.labelImageMasterKey.ImageIndex = 1;
        this.linkLabelMasterKey.Text = GetResourceManager().Translate( "ACTIONS_MKVALID_MKCHANGE", g_Language );
      }else{
        this.labelImageMasterKey.ImageIndex = 0;
        this.linkLabelMasterKey.Text = GetResourceManager().Translate( "ACTIONS_MKINVALID_MKCREATE", g_Language );
      }
    }
    /// <summary>
    /// A backup counts as present only when the remembered folder exists and contains a codes.sec
    /// file; the metadata file is not checked here. The icon and link text follow that result.
    /// </summary>
    private void UI_UpdateBackupLocation()
    {
      bool bBackupIsValid = false;
      if( m_LastBackupLocation.Length > 0 && Directory.Exists( m_LastBackupLocation ) )
      {
        string[] strFile = Directory.GetFiles( m_LastBackupLocation, "codes.sec" );
        if( strFile.Length > 0 ){
          bBackupIsValid = true;
        }
      }
      if( bBackupIsValid )
      {
        this.labelImageBackup.ImageIndex = 1;
        this.linkLabelCreateBackup.Text = GetResourceManager().Translate( "ACTIONS_BACKUPVALID_SAVEBACKUP", g_Language );
      }else{
        this.labelImageBackup.ImageIndex = 0;
        this.linkLabelCreateBackup.Text = GetResourceManager().Translate( "ACTIONS_BACKUPINVALID_SAVEBACKUP", g_Language );
      }
    }
    /// <summary>
    /// Recolours each row after the master key or the keys change. Validity here is length equality
    /// alone, so with no master key set, a row with an empty key is shown as valid.
    /// </summary>
    private void UI_UpdateGrid()
    {
      for( int i = 0; i < listView.Items.Count; i++ ){
        string strText = (string)listView.Items[i].Tag;
        UI_UpdateListItemState( listView.Items[i], (strText.Length == m_MasterKey.Length) );
      }
      listView.Invalidate();
    }

    /// <summary>
    /// Brings the edit panel in line with the selection. The key boxes accept as many characters as
    /// the master key has, or eight when there is none. Several selected rows disable every field.
    /// One selected row copies its names and key into the boxes and turns the button into Update,
    /// while no selection empties the boxes and shows Add. It ends by recolouring the key boxes and
    /// re-evaluating both buttons.
    /// </summary>
    private void UI_UpdateEditPanel()
    {
      bool EnableAllFields = true;
      if( m_MasterKey.Length == 0 ){
        this.textBoxKey.MaxLength = 8;
        this.textBoxRetypeKey.MaxLength = 8;
      }else{
        this.textBoxKey.MaxLength = m_MasterKey.Length;
        this.textBoxRetypeKey.MaxLength = m_MasterKey.Length;
      }
      // The field lock also applies when the grid holds more than 59 rows, the most a key file
      // stores besides the master key.
      if( (listView.SelectedItems.Count > 1) || (listView.Items.Count >59) ){
        EnableAllFields = false;
        this.buttonSaveRecord.Text   = GetResourceManager().Translate( "PROP_ADD", g_Language );
      }else
      if( listView.SelectedItems.Count == 1 ){
        ListViewItem item = listView.SelectedItems[0];
        textBoxFirstName.Text = item.SubItems[1].Text;
        textBoxLastName.Text = item.SubItems[2].Text;
        textBoxCompanyName.Text = item.SubItems[3].Text;
        this.textBoxKey.Text = (string)item.Tag;
        this.textBoxRetypeKey.Text = (string)item.Tag;
        this.buttonSaveRecord.Text   = GetResourceManager().Translate( "PROP_UPDATE", g_Language );
      }else{
        textBoxFirstName.Text = "";
        textBoxLastName.Text = "";
        textBoxCompanyName.Text = "";
        this.textBoxKey.Text = "";
        this.textBoxRetypeKey.Text = "";
        this.buttonSaveRecord.Text   = GetResourceManager().Translate( "PROP_ADD", g_Language );
      }

      this.labelFirstName.Enabled = EnableAllFields;
      this.textBoxFirstName.Enabled = EnableAllFields;
 
      this.labelLastName.Enabled = EnableAllFields;
      this.textBoxLastName.Enabled = EnableAllFields;

      this.labelCompanyName.Enabled = EnableAllFields;
      this.textBoxCompanyName.Enabled = EnableAllFields;

      this.labelKey.Enabled = EnableAllFields;
      this.textBoxKey.Enabled = EnableAllFields;

      this.labelRetypKey.Enabled = EnableAllFields;
      this.textBoxRetypeKey.Enabled = EnableAllFields;

      UI_UpdateKeyBoxes();

      UI_UpdateSaveButtonOnPanel();
    }

    /// <summary>
    /// Paints each key box red while it holds fewer characters than its MaxLength, green when full
    /// and equal to the other box, and orange when full but different. With master "1234", key
    /// "1234" and retype "12" give an orange key box and a red retype box; typing "34" into the
    /// retype box turns both green.
    /// </summary>
    private void UI_UpdateKeyBoxes()
    {
      if( this.textBoxKey.Text.Length < this.textBoxKey.MaxLength ){
        this.textBoxKey.BackColor = System.Drawing.Color.FromArgb(255,128,128);
      }else
      if( this.textBoxKey.Text == this.textBoxRetypeKey.Text ){
        this.textBoxKey.BackColor = System.Drawing.Color.FromArgb(128,255,128);
      }else{
        this.textBoxKey.BackColor = System.Drawing.Color.FromArgb(255,192,128);
      }

      if( this.textBoxRetypeKey.Text.Length < this.textBoxRetypeKey.MaxLength ){
        this.textBoxRetypeKey.BackColor = System.Drawing.Color.FromArgb(255,128,128);
      }else
      if( this.textBoxKey.Text == this.textBoxRetypeKey.Text ){
        this.textBoxRetypeKey.BackColor = System.Drawing.Color.FromArgb(128,255,128);
      }else{
        this.textBoxRetypeKey.BackColor = System.Drawing.Color.FromArgb(255,192,128);
      }
    }

    /// <summary>
    /// Both buttons start disabled and stay so while no master key exists. Delete needs exactly one
    /// selected row. Save needs at most one selected row, a key exactly as long as the master key,
    /// both boxes numeric, and key and retype equal ignoring case. With master "1234", key "12a4"
    /// keeps Save disabled because 'a' is not numeric.
    /// </summary>
    private void UI_UpdateSaveButtonOnPanel()
    {
      this.buttonDelete.Enabled = false;
      this.buttonSaveRecord.Enabled = false;
      if( m_MasterKey.Length == 0 ){
        return;
      }
      if( listView.SelectedItems.Count == 1 ){
        this.buttonDelete.Enabled = true;
      }
      this.buttonSaveRecord.Enabled=  ((   listView.SelectedItems.Count == 1 )||
                                       (   listView.SelectedItems.Count == 0 ))&&
                                       ((   this.textBoxKey.Text.Length == m_MasterKey.Length )&&
                                        (   isnumeric(this.textBoxKey.Text) )&&
                                        (   isnumeric( this.textBoxRetypeKey.Text) )&&
                                        (   String.Compare(this.textBoxKey.Text,this.textBoxRetypeKey.Text, true ) == 0 ));
    }

    /// <summary>
    /// Turns a stored 32-bit slot back into a key string by walking its eight nibbles from the most
    /// significant. A nibble of 10 becomes 'A', and any other nibble is written as its decimal
    /// number. Leading 'A's, the padding added by KeyStringToDWORD, are then stripped. So
    /// 0xAAAA0123 gives "AAAA0123" and then "0123", and the filler 0xAAAAAAAA gives an empty
    /// string.
    /// </summary>
    private string DWORDToKeyString( UInt32 Key )
    {
      string strHex = "";
      for( int i = 7; i >= 0; i-- )
      {
        UInt32 nibble = Key;
        nibble >>= (i*4);
        nibble &= 0xf;
        if( nibble == 10 ){
          strHex += "A";
        }else{
          strHex += nibble.ToString();
        }
      }
      for(;strHex.Length > 0;)
      {
        if( strHex[0] == 'A' ){
          strHex = strHex.Substring(1);
        }else{
          break;
        }
      }
      return strHex;
    }

    /// <summary>
    /// Packs a key of up to eight digits into 32 bits, one character per nibble. Shorter keys are
    /// first padded on the left with 'A', which stands for nibble value 10 and can never be a
    /// digit, so leading zeros survive the round trip: "0123" becomes "AAAA0123" and then
    /// 0xAAAA0123. Each position is multiplied by 16 to the power cntr, which counts down from 7 to
    /// 0.
    /// </summary>
    private UInt32 KeyStringToDWORD( string Key )
    {
      UInt32 retVal = 0;
      UInt32 cntr = 7;
      for(; Key.Length < 8;)
      {
        Key = "A" + Key;
      }
      for( int i = 0; i < Key.Length; i++ )
      {
        UInt32 mul = 1;
        for( int j = 0; j < cntr; j++ )
        {
          mul *= 0x10;
        }
        if( Key[i] == 'A' ){
          retVal += 10 * mul;
        }else{
          retVal += ((UInt32)Key[i]-(UInt32)'0') * mul;
        }
        cntr--;
      }
      return retVal;
    }

    /// <summary>
    /// Opens HKCU\software\velravex\SelreVel, creating the keys when missing, and reads the two
    /// remembered folders and the language code. Absent values come back null and are replaced by
    /// empty strings, or by "EN" for the language, so later code can read Length without a null
    /// check.
    /// </summary>
    private void LoadLastLocationsFromRegistry()
    {
      RegistryKey Software  = Registry.CurrentUser.CreateSubKey( "software" );
      RegistryKey Velravex    = Software.CreateSubKey( "velravex");
      RegistryKey Listeditor   = Velravex.CreateSubKey( "SelreVel" );

      m_LastSDCardLocation  = (string)Listeditor.GetValue( "LastSDLocation" );
      m_LastBackupLocation  = (string)Listeditor.GetValue( "LastBackupLocation" );
      g_Language            = (string)Listeditor.GetValue( "Language" );

      if( g_Language == null || g_Language.Length == 0 ){
        g_Language = "EN";
      }

      if( m_LastSDCardLocation == null ){
        m_LastSDCardLocation = "";
      }
      if( m_LastBackupLocation == null ){
        m_LastBackupLocation = "";
      }
      Listeditor.Close();
      Velravex.Close();
      Software.Close();
    }

    /// <summary>
    /// Writes the same three values back under the same key. MainForm_Closing calls it before
    /// asking about unsaved data.
    /// </summary>
    private void SaveLastLocationsToRegistry()
    {
      RegistryKey Software  = Registry.CurrentUser.CreateSubKey( "software" );
      RegistryKey Velravex    = Software.CreateSubKey( "velravex");
      RegistryKey Listeditor   = Velravex.CreateSubKey( "SelreVel" );
      Listeditor.SetValue( "LastSDLocation", m_LastSDCardLocation );
      Listeditor.SetValue( "LastBackupLocation", m_LastBackupLocation );
      Listeditor.SetValue( "Language", g_Language );
      Listeditor.Close();
      Velravex.Close();
      Software.Close();
    }

    /// <summary>
    /// Writes the grid to a chosen folder: the SD card when bToSD is true, the local backup
    /// otherwise. It refuses while any key has the wrong length, and warns when the chosen folder
    /// equals the other remembered location. On success it remembers the folder, clears
    /// m_DataModified and refreshes the backup status. It returns true only after both files are
    /// written; a cancelled dialog or a declined warning returns false.
    /// </summary>
    private bool SaveData( bool bToSD )
    {
      if( AllKeysValid()  )
      {
        // save data now
        FolderBrowserDialog Brws = new FolderBrowserDialog();
        if( bToSD ){
          Brws.SelectedPath = m_LastSDCardLocation;
          // The SD-card dialog has no New Folder button, so an existing folder must be chosen.
          Brws.ShowNewFolderButton = false;
        }else{
          Brws.SelectedPath = m_LastBackupLocation;
        }
        DialogResult res = Brws.ShowDialog();
        if( res == System.Windows.Forms.DialogResult.OK )
        {
          if( !bToSD && string.Compare( m_LastSDCardLocation, Brws.SelectedPath, true ) == 0 ){
            // saving a backup to the same location where the SD card is. Strange!!!!
            res = MessageBox.Show( GetResourceManager().Translate( "MSG_STRANGE_BACKUPLOCATION", g_Language ),
                                   GetResourceManager().Translate( "MSG_WARNING", g_Language ),
                                   MessageBoxButtons.YesNo,
                                   MessageBoxIcon.Warning );
            if( res != System.Windows.Forms.DialogResult.Yes ){
              return false;
            }
          }
          if( bToSD && string.Compare( m_LastBackupLocation, Brws.SelectedPath, true ) == 0 ){
            // saving to the SD card at the same location where the backup is. Strange!!!!
            res = MessageBox.Show( GetResourceManager().Translate( "MSG_STRANGE_SDLOCATION", g_Language ),
                                   GetResourceManager().Translate( "MSG_WARNING", g_Language ),
                                   MessageBoxButtons.YesNo,
                                   MessageBoxIcon.Warning );
            if( res != System.Windows.Forms.DialogResult.Yes ){
              return false;
            }
          }

          // The chosen folder becomes the remembered location for this kind of save.
          string strLocation = Brws.SelectedPath;
          if( bToSD ){
            m_LastSDCardLocation = strLocation;
          }else{
            m_LastBackupLocation = strLocation;
          }
          // A trailing backslash is added when missing so the file names can be appended directly.
          if( strLocation[strLocation.Length-1] != '\\' ){
            strLocation += "\\";
          }
          // Layout: <folder>\codes.sec holds the keys and <folder>\metadata\metadata.txt holds the
          // names.
          string strFile       = strLocation + "codes.sec";
          string strDir        = strLocation + "metadata";
          string strMetaFile   = strDir      + "\\metadata.txt";
          // write byte code stuff now
          FileStream tFile = File.Create( strFile );
          if( tFile != null )
          {
            // write master key first
            UInt32 Key = KeyStringToDWORD( m_MasterKey );
            // Slot 0 holds the master key. BitConverter uses the machine's byte order, and
            // LoadData reads it back with the same converter.
            tFile.Write( BitConverter.GetBytes( Key ), 0, 4 );
            // write keys next
            for( int i = 0; i < listView.Items.Count; i++ )
            {
              string strKey = (string)listView.Items[i].Tag;
              Key = KeyStringToDWORD( strKey );
              tFile.Write( BitConverter.GetBytes( Key ), 0, 4 );
            }
            // Filler slots bring the file to 60 slots in total, 240 bytes, the exact size LoadData
            // requires; with 3 rows it writes 1 + 3 + 56 slots. Each filler is 0xAAAAAAAA, which
            // DWORDToKeyString turns into an empty string, so reading stops there.
            for( int i = 0; i < (60-listView.Items.Count)-1; i++ )
            {
              Key = 0xAAAAAAAA;
              tFile.Write( BitConverter.GetBytes( Key ), 0, 4 );
            }
            // finished
            tFile.Flush();
            tFile.Close();
          }
          // CreateDirectory does nothing when the metadata folder already exists, and File.Create
          // replaces an earlier metadata file.
          Directory.CreateDirectory( strDir );
          FileStream mFile = File.Create( strMetaFile );

          // Header line; LoadData skips the first line before reading rows.
          string strText = "FirstName" + "\t" + "LastName" + "\t" + "Company" + "\t" + "Checksum" + "\r\n";
          Encoding eo = Encoding.UTF8;
          byte[] buffer = eo.GetBytes( strText );
          mFile.Write( buffer, 0, buffer.Length );

          // One MD5 instance serves both the per-row hashes and the final hash over all keys.
          MD5 md5CPS = MD5.Create();
          // Starts the whole-file hash input with the master key, then appends each row's key in
          // grid order. Master "1234" with keys "5678" and "9012" hashes the UTF-8 bytes of
          // "123456789012".
          string strFile2Hash = m_MasterKey;

          // write one metadata line for each item
          for( int i = 0; i < listView.Items.Count; i++ )
          {
            string strFirstName    = listView.Items[i].SubItems[1].Text;
            string strLastName     = listView.Items[i].SubItems[2].Text;
            string strCompany      = listView.Items[i].SubItems[3].Text;
            string strKey          = (string)listView.Items[i].Tag;
            strFile2Hash += strKey;
            strText = "";
            strText+= strFirstName;
            strText+= "\t";
            strText+= strLastName;
            strText+= "\t";
            strText+= strCompany;
            // The per-row checksum covers the three names joined without separators, not the key.
            // It is stored Base64-encoded as the fourth field.
            string strCheckPoint = strFirstName + strLastName + strCompany;
            byte[] cpBytes   = eo.GetBytes( strCheckPoint );
            byte[] cpHash    = md5CPS.ComputeHash( cpBytes );
            string cpString  = Convert.ToBase64String( cpHash);
            strText+= "\t";
            strText+= cpString;
            strText+= "\r\n";
            byte[] dataBytes = eo.GetBytes( strText );
            mFile.Write( dataBytes, 0, dataBytes.Length );
          }
          byte[] byteFile2Hash = eo.GetBytes( strFile2Hash );
          byte[] byteFileHash  = md5CPS.ComputeHash( byteFile2Hash );
          string strFileHash   = Convert.ToBase64String( byteFileHash );
          // The closing line has three empty fields before the hash, so it splits into four fields
          // like the rows. LoadData finds the hash as the text after the last tab once trailing
          // line breaks are trimmed.
          strText = "\t\t\t" + strFileHash + "\r\n";
          byte[] hashLineBytes = eo.GetBytes( strText );
          mFile.Write( hashLineBytes, 0, hashLineBytes.Length );
                         
          mFile.Flush();
          mFile.Close();
          MessageBox.Show( GetResourceManager().Translate( "MSG_SAVED", g_Language ),
                           GetResourceManager().Translate( "APP_TITLE", g_Language ) );
          m_DataModified = false;
          UI_UpdateBackupLocation();
          return true;
        }
      }else{
        MessageBox.Show( GetResourceManager().Translate( "MSG_INVALID_KEYS", g_Language ), 
                         GetResourceManager().Translate( "APP_TITLE", g_Language ) );
      }
      return false;
    }

    /// <summary>
    /// Reads a saved folder back into the grid. With bSkipBrowsing it uses the remembered SD or
    /// backup folder directly; otherwise it shows a folder dialog. The key file must exist and
    /// yield 240 bytes, and the master key the user types must match its first slot. Only then is
    /// the grid cleared and refilled, with names from metadata.txt when present and accepted, or
    /// placeholders otherwise. It returns false for a missing, unreadable or short key file or a
    /// wrong master key, and true otherwise, including a cancelled dialog.
    /// </summary>
    private bool LoadData( bool bFromSD, bool bSkipBrowsing )
    {
      string strLocation = "";
      if( !bSkipBrowsing )
      {
        // load data now
        FolderBrowserDialog Brws = new FolderBrowserDialog();
        if( bFromSD ){
          Brws.SelectedPath = m_LastSDCardLocation;
        }else{
          Brws.SelectedPath = m_LastBackupLocation;
        }
        DialogResult res = Brws.ShowDialog();
        if( res == System.Windows.Forms.DialogResult.OK )
        {
          strLocation = Brws.SelectedPath;
        }
      }else{
        if( bFromSD ){
          strLocation = m_LastSDCardLocation;
        }else{
          strLocation = m_LastBackupLocation;
        }
      }
      // An empty location means the dialog was cancelled or nothing is remembered, and the grid is
      // left untouched.
      if( strLocation.Length > 0 )
      {
        Encoding eo = Encoding.UTF8;

        // The remembered folder is updated before the files are opened, so it changes even when
        // the load below stops early.
        if( bFromSD ){
          m_LastSDCardLocation = strLocation;
        }else{
          m_LastBackupLocation = strLocation;
        }
        if( strLocation[strLocation.Length-1] != '\\' ){
          strLocation += "\\";
        }
        string strFile = strLocation + "codes.sec";
        string strDir = strLocation + "metadata";
        string strMetaFile = strDir + "\\metadata.txt";
        FileStream tFile = null;
        FileStream mFile = null;
        // A missing or unreadable key file ends the load with a message. A missing or unreadable
        // metadata file only shows a message, and the load continues without names.
        try{
          tFile = File.OpenRead( strFile );
        }catch( FileNotFoundException ){
          MessageBox.Show( GetResourceManager().Translate( "MSG_KEYFILE_MISSING", g_Language ), 
                           GetResourceManager().Translate( "APP_TITLE", g_Language ) );
          return false;
        }catch( Exception ){
          MessageBox.Show( GetResourceManager().Translate( "MSG_KEYFILE_INACCESSIBLE", g_Language ), 
                           GetResourceManager().Translate( "APP_TITLE", g_Language ) );
          return false;
        }
        try{
          mFile = File.OpenRead( strMetaFile );
        }catch( FileNotFoundException ){
          MessageBox.Show( GetResourceManager().Translate( "MSG_METAFILE_MISSING", g_Language), 
                           GetResourceManager().Translate( "APP_TITLE", g_Language) );
        }catch( Exception ){
          MessageBox.Show( GetResourceManager().Translate( "MSG_METAFILE_INACCESSIBLE", g_Language ), 
                           GetResourceManager().Translate( "APP_TITLE", g_Language ) );
        }
        if( tFile != null )
        {
          int readDataCount = 0;
          int readMetaCount = 0;

          // Room for exactly the 60 four-byte slots that SaveData writes.
          byte[] buffer     = new byte[60*4];
          byte[] mBuffer    = null;
          string strMeta    = "";
          // The whole metadata file is read in one call and decoded as UTF-8, the encoding
          // SaveData writes it in.
          if( mFile != null )
          {
            mBuffer   = new byte[mFile.Length];
            readMetaCount = mFile.Read( mBuffer, 0, (int)mFile.Length );
            mFile.Close();
            strMeta          = eo.GetString( mBuffer );
          }
          readDataCount  = tFile.Read( buffer, 0, 4*60 );
          tFile.Close();
          // Fewer than 240 bytes means the file is treated as corrupt; any bytes past 240 are
          // ignored.
          if( readDataCount != 4*60 )
          {
            MessageBox.Show( GetResourceManager().Translate( "MSG_CODEFILE_CORRUPT", g_Language ), 
                             GetResourceManager().Translate( "APP_TITLE", g_Language ) );
            return false;
          }else{
            int curr = 0;
            int start = 0;
            int end   = 0;
            UInt32 Key = BitConverter.ToUInt32( buffer, curr );
            // The user must enter the master key stored in slot 0, compared ignoring case;
            // AskForMasterkey returns an empty string on cancel or a refused entry. The grid is
            // cleared only after this check, so a wrong key leaves the current data in place.
            string strKey    = AskForMasterkey();
            string strMasterKey = DWORDToKeyString( Key );
            if( String.Compare( strKey, strMasterKey, true ) != 0 ){
              MessageBox.Show( GetResourceManager().Translate( "MSG_INVALID_MASTERCODE_FOR_FILE", g_Language ), 
                               GetResourceManager().Translate( "APP_TITLE", g_Language ) );
              return false;
            }
            listView.Items.Clear();
            // Loading a file replaces the current master key with the file's own.
            m_MasterKey = DWORDToKeyString( Key );
            m_MasterKey = m_MasterKey.Trim();

            // read first metafile line (header info)
            end = strMeta.IndexOf( "\r\n", start );
            if( end > 0 ){
              start = end + 2;
            }
            // prepare checksum stuff
            MD5 Cpsum = MD5.Create();
            bool bCheckMeta = true;
            // Without a metadata file there is nothing to verify, and every row gets placeholder
            // names.
            if( mBuffer == null )
            {
              bCheckMeta = false;
            }
            if( bCheckMeta )
            {
              // Rebuilds the whole-file hash input as SaveData did: the master key first, then
              // each stored key until a zero slot or a filler slot, which decodes to an empty
              // string.
              string strMKeys = m_MasterKey;
              for( int i = 4; i < (60*4); i+= 4 )
              {
                UInt32 Key2 = BitConverter.ToUInt32( buffer, i );
                if( Key2 == 0 ){
                  break;
                }
                string strKey2 = DWORDToKeyString( Key2 );
                strKey2 = strKey2.Trim();
                strMKeys += strKey2;
                if( strKey2.Length == 0 ){
                  break;
                }
              }
              bool bFileValid = false;
              byte[] byteFile2Hash = eo.GetBytes( strMKeys );
              byte[] byteFileHash = Cpsum.ComputeHash( byteFile2Hash );
              string hashC = Convert.ToBase64String( byteFileHash );

              // search for end of metadata file
              string strTrimmed = strMeta;
              // Trailing line breaks are trimmed so the text after the last tab is the stored hash
              // alone.
              strTrimmed = strTrimmed.TrimEnd();
              int lastTab     = strTrimmed.LastIndexOf( "\t" );
              if( lastTab >= 0 ){
                string hashF = strTrimmed.Substring( lastTab + 1 );
                if( String.Compare( hashC, hashF, true ) == 0 ){
                  bFileValid = true;
                }
              }
              // On a mismatch the user decides. Yes keeps the names from the file; No ignores the
              // metadata and shows placeholders for every row.
              if( bFileValid == false ){
                DialogResult res = MessageBox.Show( GetResourceManager().Translate( "MSG_META_MISMATCH", g_Language ),
                                                    GetResourceManager().Translate( "MSG_META_MISMATCH_CAPTION", g_Language ),
                                                    MessageBoxButtons.YesNo );
                if( res == DialogResult.No )
                {
                  bCheckMeta = false;
                }
              }
            }// end of full meta file checksum checking
            // Reads slots 1 to 59 in order and stops at a zero slot or a filler. Each key becomes
            // one row, matched by position with the next metadata line.
            for( int i = 4; i < (60*4); i+= 4 )
            {
              UInt32 Key2 = BitConverter.ToUInt32( buffer, i );
              if( Key2 == 0 ){
                break;
              }
              string strKey2 = DWORDToKeyString( Key2 );
              strKey2 = strKey2.Trim();
              if( strKey2.Length == 0 ){
                break;
              }
              // Names come from the metadata only when some was read and the user did not reject
              // it after a checksum mismatch.
              if( readMetaCount > 0 && bCheckMeta != false )
              {
                if( start >= 0 ){
                  end = strMeta.IndexOf( "\r\n", start );
                }
                // No further line break, or a line ending within the last ten bytes of the file
                // (the closing hash line), means there is no name line for this key, so
                // placeholders are used.
                if( (end <= 0) ||( end > readMetaCount-10) ){
                  AddGridItem( GetResourceManager().Translate( "GRID_VALUE_UNKNOWN", g_Language ),
                               GetResourceManager().Translate( "GRID_VALUE_UNKNOWN", g_Language ),
                               GetResourceManager().Translate( "GRID_VALUE_UNKNOWN", g_Language ), strKey2 );
                }else{
                  // A well-formed row splits into first name, last name, company and the row
                  // checksum. After the row is added, start moves past the line break to the next
                  // row.
                  string strLine = strMeta.Substring( start, end - start );
                  string[] Fields = strLine.Split( '\t' );
                  if( Fields.Length == 4 ){
                    byte[] cpBytes = eo.GetBytes( strKey2 + Fields[0] + Fields[1] + Fields[2] );
                    byte[] cpHash = Cpsum.ComputeHash( cpBytes );
                    string cpString = Convert.ToBase64String( cpHash );
                    AddGridItem( Fields[0], Fields[1], Fields[2], strKey2 );
                    // jump to next start
                    start = end + 2;
                  }else{
                    // file invalid
                    start = -1;
                    // A line without exactly four fields gives placeholder names for this key.
                    AddGridItem( GetResourceManager().Translate( "GRID_VALUE_UNKNOWN", g_Language ),
                               GetResourceManager().Translate( "GRID_VALUE_UNKNOWN", g_Language ),
                               GetResourceManager().Translate( "GRID_VALUE_UNKNOWN", g_Language ), strKey2 );
                  }
                }
              }else{
                // skip first and lastname
                AddGridItem( GetResourceManager().Translate( "GRID_VALUE_UNKNOWN", g_Language ),
                             GetResourceManager().Translate( "GRID_VALUE_UNKNOWN", g_Language ),
                             GetResourceManager().Translate( "GRID_VALUE_UNKNOWN", g_Language ), strKey2 );
              }
            }
          }
        }
      }
      return true;
    }
	
    /// <summary>
    /// Shows the master-key dialog, captioned as a request for the file's key and prefilled with
    /// the current master key. An entry with leading whitespace or fewer than four characters is
    /// refused with a warning. In those cases and on cancel it returns an empty string; otherwise
    /// it returns the entered key.
    /// </summary>
    private string AskForMasterkey()
    {
      MasterKeyForm MKfrm = new MasterKeyForm();
      MKfrm.Text          = GetResourceManager().Translate( "MSG_MK_ENTERKEYFORFILE", g_Language );
      MKfrm.OKText        = GetResourceManager().Translate( "MK_OK", g_Language );
      MKfrm.m_MasterKey=m_MasterKey;
      DialogResult res = MKfrm.ShowDialog( this );
      if( res == DialogResult.OK )
      {
        string strTest = MKfrm.m_MasterKey.TrimStart();
        if( strTest.Length != MKfrm.m_MasterKey.Length ){
          MessageBox.Show( GetResourceManager().Translate( "MSG_MK_INVALID", g_Language ), 
                           GetResourceManager().Translate( "MSG_WARNING", g_Language ),
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Warning );
          return "";
        }
        if( strTest.Length < 4 ){
          MessageBox.Show( GetResourceManager().Translate( "MSG_MK_TOOSHORT", g_Language ), 
                           GetResourceManager().Translate( "MSG_WARNING", g_Language ),
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Warning );
          return "";
        }

        return strTest;
      }
      return "";
    }

    /// <summary>
    /// Lets the user set or change the master key, with the same leading-whitespace and
    /// four-character checks as AskForMasterkey. If a master key already exists and the new one
    /// differs in length, the user must confirm, and every entry key is cleared because none could
    /// match any more. The new key then marks the data modified, and all status views are
    /// refreshed.
    /// </summary>
    private void EditMasterKey()
    {
      MasterKeyForm MKfrm = new MasterKeyForm();
      MKfrm.m_MasterKey=m_MasterKey;
      DialogResult res = MKfrm.ShowDialog( this );
      if( res == DialogResult.OK )
      {
        string strTest = MKfrm.m_MasterKey.TrimStart();
        if( strTest.Length != MKfrm.m_MasterKey.Length ){
          MessageBox.Show( GetResourceManager().Translate( "MSG_MK_INVALID", g_Language ), 
                           GetResourceManager().Translate( "MSG_WARNING", g_Language ),
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Warning );
          return;
        }
        if( strTest.Length < 4 ){
          MessageBox.Show( GetResourceManager().Translate( "MSG_MK_TOOSHORT", g_Language ), 
                           GetResourceManager().Translate( "MSG_WARNING", g_Language ),
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Warning );
          return;
        }

        if( m_MasterKey.Length > 0 && MKfrm.m_MasterKey.Length != m_MasterKey.Length ){
          res = MessageBox.Show( this, GetResourceManager().Translate( "MSG_MK_CHLEN", g_Language ), 
                           GetResourceManager().Translate( "MSG_WARNING", g_Language ),
                           MessageBoxButtons.YesNo,
                           MessageBoxIcon.Warning );
          if( res != DialogResult.Yes ){
            return;
          }
          ClearAllKeys();
        }
        m_MasterKey = MKfrm.m_MasterKey;
        m_DataModified = true;
        UI_UpdateMasterKey();
        UI_UpdateBackupLocation();
        UI_UpdateGrid();
        UI_UpdateEditPanel();
      }
    }

    /// <summary>
    /// Maps the clicked menu caption back to a language code by comparing it, ignoring case, with
    /// each loaded resource file's language name. When none matches, English is used; everything is
    /// then retranslated.
    /// </summary>
    private void menuItemLanguage_Click(object sender, System.EventArgs e)
    {
      if( sender == null ){
        return;
      }
      MenuItem mI         = (MenuItem)sender;
      string   strLanguage= mI.Text;
      string   code       = "EN";
      ArrayList   resources = g_Manager.GetAvailableResources();
      for( int i = 0; i < resources.Count; i++ )
      {
        ResourceFile file = (ResourceFile)resources[i];
        if( string.Compare( file.LanguageName, strLanguage, true ) == 0 ){
          code = file.LanguageCode;
          break;
        }
      }
      SetResourceLanguage( code );
      UI_UpdateTranslation();
    }
    /// <summary>
    /// Adds one submenu entry per loaded resource file, captioned with its language name, all
    /// sharing one click handler; Form1_Load calls it once at startup.
    /// </summary>
    private void LoadLanguageMenu()
    {
      ArrayList resources = g_Manager.GetAvailableResources();
      for( int i = 0; i < resources.Count; i++ )
      {
        ResourceFile file = (ResourceFile)resources[i];
        MenuItem mI = new MenuItem( file.LanguageName, new EventHandler( menuItemLanguage_Click ) );
        this.menuItemLanguages.MenuItems.Add( mI );
      }
    }

    /// <summary>
    /// On startup it builds the language menu and sets up the panels for an empty grid. The
    /// registry then supplies the language and remembered folders, and UI_UpdateTranslation applies
    /// that language. If the remembered backup folder holds a codes.sec, the user is offered a
    /// reload without browsing; the master key is still asked for.
    /// </summary>
    private void Form1_Load(object sender, System.EventArgs e)
    {
      LoadLanguageMenu();
      this.panelAction.BackColor = System.Drawing.Color.White;
      UI_UpdateEditPanel();
      UI_UpdateMasterKey();
      UI_UpdateBackupLocation();
      UI_UpdateMenu();
      LoadLastLocationsFromRegistry();
      UI_UpdateTranslation();

      if( m_LastBackupLocation.Length > 0 && Directory.Exists( m_LastBackupLocation ) ){
        string[] strFile = Directory.GetFiles( m_LastBackupLocation, "codes.sec" );
        if( strFile.Length > 0 )
        {
          DialogResult res = 
            MessageBox.Show( GetResourceManager().Translate( "MSG_RELOAD_BACKUP", g_Language ),
                             GetResourceManager().Translate( "MSG_BACKUP_FOUND", g_Language ),
                             MessageBoxButtons.YesNo,
                             MessageBoxIcon.Question );
          if( res == 
            System.Windows.Forms.DialogResult.Yes )
          {
            LoadData( false, true );
            UI_UpdateMasterKey();
            UI_UpdateBackupLocation();
            UI_UpdateGrid();
            UI_UpdateEditPanel();
          }
        }
      }
    }


    private void contextMenuGrid_Popup(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Marks the data modified after every click, whether or not AddOrUpdateItem changed a row.
    /// </summary>
    private void buttonSaveRecord_Click(object sender, System.EventArgs e)
    {
      AddOrUpdateItem();
      m_DataModified = true;
    }

    private void linkLabelMasterKey_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      EditMasterKey();
    }

    /// <summary>
    /// The backup icon follows the result directly; on success SaveData has already updated the
    /// link text.
    /// </summary>
    private void linkLabelCreateBackup_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      if( SaveData( false ) ){
        this.labelImageBackup.ImageIndex = 1;
      }else{
        this.labelImageBackup.ImageIndex = 0;
      }
    }

    /// <summary>
    /// Saves to the SD card; the backup status is refreshed inside SaveData.
    /// </summary>
    private void linkLabelSaveToSDCard_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      SaveData( true );
    }

    /// <summary>
    /// The status views are refreshed after every load attempt, whether it succeeded or not.
    /// </summary>
    private void menuItemOpenSDCard_Click(object sender, System.EventArgs e)
    {
      LoadData( true, false );
      UI_UpdateMasterKey();
      UI_UpdateBackupLocation();
      UI_UpdateGrid();
      UI_UpdateEditPanel();
    }

    private void menuItemOpenBackup_Click(object sender, System.EventArgs e)
    {
      LoadData( false, false );
      UI_UpdateMasterKey();
      UI_UpdateBackupLocation();
      UI_UpdateGrid();
      UI_UpdateEditPanel();
    }

    private void menuItemSaveToSD_Click(object sender, System.EventArgs e)
    {
      SaveData( true );
    }

    private void menuItemBackup_Click(object sender, System.EventArgs e)
    {
      SaveData( false );
    }

    /// <summary>
    /// Closing goes through MainForm_Closing, which stores the registry values and may offer a
    /// backup.
    /// </summary>
    private void menuItemExit_Click(object sender, System.EventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// Selection changes switch the edit panel between add, update and locked modes and update the
    /// Edit menu's delete entry.
    /// </summary>
    private void listView_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      UI_UpdateEditPanel();
      UI_UpdateMenu();
    }
    /// <summary>
    /// Enables the Edit menu's delete entry only when at least one row is selected.
    /// </summary>
    private void UI_UpdateMenu()
    {
      menuItemDeleteItem.Enabled = (listView.SelectedItems.Count >= 1);
    }

    /// <summary>
    /// Clearing the selection puts the edit panel into add mode with empty boxes before focus moves
    /// to the first-name box.
    /// </summary>
    private void menuItemAddItemToGrid_Click(object sender, System.EventArgs e)
    {
      listView.SelectedItems.Clear();
      UI_UpdateEditPanel();
      this.textBoxFirstName.Select();
    }

    private void menuItemDeleteItemsFromGrid_Click(object sender, System.EventArgs e)
    {
      // Removes rows from the last selected one backwards, because each removal shrinks
      // SelectedItems; a forward loop would skip every second row.
      for( int i = listView.SelectedItems.Count-1; i >= 0; i-- ){
        listView.Items.Remove( listView.SelectedItems[i] );
        m_DataModified = true;
      }
      UI_UpdateEditPanel();
    }

    private void menuItemDeleteItem_Click(object sender, System.EventArgs e)
    {
      this.menuItemDeleteItemsFromGrid_Click(sender, e);
    }

    private void menuItemAddItem_Click(object sender, System.EventArgs e)
    {
      this.menuItemAddItemToGrid_Click( sender, e );
    }

    private void textBoxKey_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
    }

    /// <summary>
    /// The key boxes are recoloured and the Save button re-checked on every change to either box.
    /// </summary>
    private void textBoxKey_TextChanged(object sender, System.EventArgs e)
    {
      UI_UpdateKeyBoxes();
      UI_UpdateSaveButtonOnPanel();
    }

    private void textBoxRetypeKey_TextChanged(object sender, System.EventArgs e)
    {
      UI_UpdateKeyBoxes();
      UI_UpdateSaveButtonOnPanel();
    }

    private void menuItemSetMasterCode_Click(object sender, System.EventArgs e)
    {
      EditMasterKey();
    }

    /// <summary>
    /// The remembered folders and language are written first, so they are kept whatever the user
    /// answers. With unsaved changes, the user may save a local backup through SaveData's folder
    /// dialog; the close goes ahead in either case.
    /// </summary>
    private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      SaveLastLocationsToRegistry();
      if( m_DataModified )
      {
        DialogResult res = MessageBox.Show( GetResourceManager().Translate( "MSG_DATA_MODIFIED_SAVE", g_Language ),
                                            GetResourceManager().Translate( "MSG_DATA_MODIFIED_SAVE_CAPTION", g_Language ),
                                            MessageBoxButtons.YesNo );
        if( res == DialogResult.Yes ){
          SaveData( false );
        }
      }
    }

    private void buttonDelete_Click(object sender, System.EventArgs e)
    {
      this.menuItemDeleteItemsFromGrid_Click( sender, e );
      m_DataModified = true;
    }

    /// <summary>
    /// Copies the running executable as bin\SelreVel.exe onto the card, together with every file in
    /// the "languages" and "manuals" folders next to it. Existing files are overwritten. An empty
    /// metadata folder is created for later saves.
    /// </summary>
    private void InstallApplicationToSDCard()
    {
      // choose the SD card location
      FolderBrowserDialog Brws = new FolderBrowserDialog();
      // Starts at the last SD-card folder; unlike SaveData, this does not change the remembered
      // location.
      Brws.SelectedPath = m_LastSDCardLocation;
      Brws.ShowNewFolderButton = false;
      DialogResult res = Brws.ShowDialog();
      string strLocation = "";
      if( res == System.Windows.Forms.DialogResult.OK )
      {
        strLocation = Brws.SelectedPath;

        // An empty selection is refused with a warning.
        if( strLocation.Length > 0 )
        {
          if( strLocation[strLocation.Length-1] != '\\' ){
            strLocation += "\\";
          }
          string dirMetadata = strLocation + "metadata";
          string dirBin      = strLocation + "bin";
          string dirlang     = strLocation + "bin\\languages";
          string dirmanual   = strLocation + "bin\\manuals";
          // CreateDirectory also creates missing parents and does nothing for existing folders, so
          // installing again over an earlier install works.
          Directory.CreateDirectory( dirMetadata );
          Directory.CreateDirectory( dirBin );
          Directory.CreateDirectory( dirlang );
          Directory.CreateDirectory( dirmanual );
          
          // get path to application
          string SourceFileName = Assembly.GetExecutingAssembly().Location;
          // The running executable is read into one buffer the size of the file and written out
          // under the fixed name.
          FileStream FileIn  = File.OpenRead( SourceFileName );
          FileStream FileOut = File.Create( dirBin + "\\SelreVel.exe" );
          if( (FileIn != null) && (FileOut != null) )
          {
            // Copy file in one chunk
            byte[] buffer = new byte[FileIn.Length];
            FileIn.Read( buffer, 0, (int)FileIn.Length );
            FileOut.Write( buffer, 0, (int)FileIn.Length );
            FileIn.Close();
            FileOut.Flush();
            FileOut.Close();

            // get path to languages
            string strDir = Assembly.GetExecutingAssembly().Location;
            // The executable's folder is found by cutting the path after its last separator.
            if( strDir[strDir.Length-1] == '\\' ){
              strDir = strDir.Substring( 0, strDir.Length - 1 );
            }
            int i = strDir.LastIndexOf( Path.DirectorySeparatorChar );
            strDir = strDir.Substring( 0, i + 1 );
            strDir += "languages\\";

            string[] langFiles = Directory.GetFiles( strDir );
            for( int j = 0; j < langFiles.Length; j++ )
            {
              string FileName = langFiles[j];
              // Only the file-name part is kept so each copy lands directly in the card's
              // languages folder. GetFiles lists files only, so subfolders are not copied.
              int pos     = langFiles[j].LastIndexOf('\\');
              if( pos >= 0 ){
                FileName = langFiles[j].Substring(pos+1);
              }
              System.IO.File.Copy( langFiles[j], dirlang + "\\" + FileName, true );
            }

            // get path to manuals
            string strDir2 = Assembly.GetExecutingAssembly().Location;
            // Same folder lookup as for the languages, this time for the manuals folder.
            if( strDir2[strDir2.Length-1] == '\\' ){
              strDir2 = strDir2.Substring( 0, strDir2.Length - 1 );
            }
            i = strDir2.LastIndexOf( Path.DirectorySeparatorChar );
            strDir2 = strDir2.Substring( 0, i + 1 );
            strDir2 += "manuals\\";

            string[] ManualFiles = Directory.GetFiles( strDir2 );
            for( int j = 0; j < ManualFiles.Length; j++ )
            {
              string FileName = ManualFiles[j];
              int pos     = ManualFiles[j].LastIndexOf('\\');
              if( pos >= 0 ){
                FileName = ManualFiles[j].Substring(pos+1);
              }
              System.IO.File.Copy( ManualFiles[j], dirmanual + "\\" + FileName, true );
            }

            MessageBox.Show( GetResourceManager().Translate( "MSG_INSTALL_OK", g_Language ),
                             GetResourceManager().Translate( "APP_TITLE", g_Language ),
                             MessageBoxButtons.OK,
                             MessageBoxIcon.Information );
          }else{
            MessageBox.Show( GetResourceManager().Translate( "MSG_INSTALL_FAILED", g_Language ),
                             GetResourceManager().Translate( "MSG_ERROR", g_Language ),
                             MessageBoxButtons.OK,
                             MessageBoxIcon.Warning );
          }
        }else{
          MessageBox.Show( GetResourceManager().Translate( "MSG_INVALID_LOCATION", g_Language ),
                           GetResourceManager().Translate( "MSG_WARNING", g_Language ),
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Warning );
        return;
        }
      }
    }
    private void menuItemInstallAppOnSDCard_Click(object sender, System.EventArgs e)
    {
      InstallApplicationToSDCard();
    }

		/// <summary>
		/// Clicking a new column sorts it ascending, and clicking the same column again reverses
		/// the order. For example, Last Name (column 2) sorts A to Z, a second click sorts Z to A,
		/// and Company (column 3) then restarts ascending. A fresh comparer is assigned each time,
		/// and Sort applies it at once.
		/// </summary>
		private void listView_ColumnClick( object sender, ColumnClickEventArgs e )
		{
			int iCol2Sort = e.Column;

			if( iCol2Sort != m_iSortColumn ){
				m_iSortColumn = iCol2Sort;
				m_bSortAscending = true;
			}else{
				m_bSortAscending =  m_bSortAscending ? false : true;
			}

			IListViewComparer lvc = new IListViewComparer();
			lvc.Init( m_bSortAscending, m_iSortColumn );
			listView.ListViewItemSorter = lvc;
			listView.Sort();
		}

		private void menuItemDisplayVersion_Click(object sender, System.EventArgs e)
		{
      string strCaption = GetResourceManager().Translate( "APP_VERSION_CAPTION", g_Language );
			MessageBox.Show( "Version 1.2", strCaption );
		}

    /// <summary>
    /// Sizes the grid to the area left of the splitter and above the action panel.
    /// </summary>
    private void MainForm_Resize(object sender, System.EventArgs e)
    {
      this.listView.Size = new Size( this.splitter1.Left, this.panelAction.Top );
      this.listView.Refresh();
    }

    /// <summary>
    /// Opens manuals\help_&lt;language&gt;.pdf next to the executable with the program the shell
    /// associates with it. If that fails and the language is not English, help_EN.pdf is tried; a
    /// not-found message appears only when no manual opens.
    /// </summary>
    private void menuItemDisplayHelp_Click(object sender, System.EventArgs e)
    {
      string CurrPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
      int pos = CurrPath.LastIndexOf( Path.DirectorySeparatorChar );
      if( pos >= 0 ){
        string dir = CurrPath.Substring( 0, pos + 1 );
        string manual = dir + "manuals\\help_";
        string manualFile= manual + g_Language + ".pdf";
        try{
          System.Diagnostics.Process.Start( manualFile );
        }catch( Exception ){
          if( String.Compare( g_Language, "EN", true ) != 0 ){
            manualFile= manual + "EN.pdf";
            try {
              System.Diagnostics.Process.Start( manualFile );
            }catch( Exception ){
              string strText = GetResourceManager().Translate( "APP_HELP_NOTFOUND", g_Language );
              MessageBox.Show( strText, GetResourceManager().Translate( "APP_TITLE", g_Language ) );
            }
          }else{
            string strText = GetResourceManager().Translate( "APP_HELP_NOTFOUND", g_Language );
            MessageBox.Show( strText, GetResourceManager().Translate( "APP_TITLE", g_Language ) );
          }
        }
      }
    }
	}
}
