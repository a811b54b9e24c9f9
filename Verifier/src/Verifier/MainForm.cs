/*
 * Builds the main window: one SimpleSourceBox fills the client area, and the File menu forwards
 * import, folder search and save commands to it. Help items open pages or help topics through
 * shared helpers. Shared state such as sources, the settings dialog, sending results and the
 * conveyer lives in AppGlobals; the form reads it but does not create it. On load the form binds
 * the box, closes the global wait dialog and shows itself. Minimizing hides the window, clicking
 * the tray icon brings it back, and worker threads reach the UI through
 * ThreadSafeUpdateActiveThreadCount.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;



using Common;

namespace Verifier
{
	public class MainForm : System.Windows.Forms.Form
	{

		//***************************Vars**************************
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemSettings;
		private System.Windows.Forms.MenuItem menuItemDBConnectionManager;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem MenuItemHelp;

		private System.Windows.Forms.MenuItem MenuItemHomePage;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.MenuItem menuSeparator6;

		/// <summary>
		/// Created once with the form and reused by every ShowProgressDlg call rather than built
		/// per call.
		/// </summary>
		private SMTPProgressDlg smtpProgressDlg = new SMTPProgressDlg();
		public System.Windows.Forms.ToolTip toolTip;		
		private System.Windows.Forms.Panel panelRight;
		/// <summary>
		/// Passed to the tooltip and tray icon constructors, so disposing it in Dispose also
		/// disposes both of them and removes the tray icon.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MenuItem menuReg;

		private System.Windows.Forms.MenuItem menuItemUpdate;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuFile;

		private System.Windows.Forms.MenuItem MenuHelp;

		private System.Windows.Forms.MenuItem menuItemSendBugReport;

		private System.Windows.Forms.Label labelScripts;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItemFAQ;
		private System.Windows.Forms.MenuItem menuItemGettingStarted;
		private System.Windows.Forms.MenuItem menuItemSendFeedback;
		private System.Windows.Forms.MenuItem menuItemRecommendToFriends;
		private System.Windows.Forms.MenuItem menuItemBuyNow;
		private System.Windows.Forms.ContextMenu contextMenuListTreeView;
		private System.Windows.Forms.MenuItem menuItemContextExtract;
		private System.Windows.Forms.MenuItem menuItemContextExtractDublicates;
		private System.Windows.Forms.MenuItem menuItemContextExtractSurplus;
		private System.Windows.Forms.MenuItem menuItemContextExtractFromDomain;
		private System.Windows.Forms.MenuItem menuItem23;
		private System.Windows.Forms.MenuItem menuItemContextExtractSubscribed;
		private System.Windows.Forms.MenuItem menuItemContextExtractUnsubscribed;
		private System.Windows.Forms.MenuItem menuItem18;
		private System.Windows.Forms.MenuItem menuItemContextClearList;
		private System.Windows.Forms.MenuItem menuItemContextRefreshList;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItemContextRemoveList;
		private System.Windows.Forms.MenuItem menuItemContextRenameList;

		private System.Windows.Forms.MenuItem menuItemContextNewList2;

		private System.Windows.Forms.MenuItem menuItemTutorials;
		/// <summary>
		/// Docked to fill panelRight; the import, search and save menu handlers all call into it,
		/// and Init binds it to AppGlobals.SimpleSource.
		/// </summary>
		private SimpleSourceBox simpleSourceBox;

		/// <summary>
		/// Delegate type used to marshal UpdateActiveThreadCount onto the UI thread.
		/// </summary>
		private delegate void OnUpdateDelegate();
		/// <summary>
		/// Built once in the constructor, so each cross-thread Invoke reuses the same instance.
		/// </summary>
		private OnUpdateDelegate onUpdateDelegate;

		//********************************************************************
		public MainForm()
		{
			//
			// Windows Form Designer support
			//
			
			InitializeComponent();
			onUpdateDelegate = new OnUpdateDelegate(UpdateActiveThreadCount);
		}			

		protected override void Dispose(bool disposing)
		{
			// Managed components are released only when disposing is true; base.Dispose runs in
			// both cases.
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}

			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuItemOpen = new System.Windows.Forms.MenuItem();
            this.menuItemSearch = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemSaveGood = new System.Windows.Forms.MenuItem();
            this.menuItemSaveBad = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItemSettings = new System.Windows.Forms.MenuItem();
            this.menuItemDBConnectionManager = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.MenuHelp = new System.Windows.Forms.MenuItem();
            this.MenuItemHelp = new System.Windows.Forms.MenuItem();
            this.menuItemFAQ = new System.Windows.Forms.MenuItem();
            this.menuItemGettingStarted = new System.Windows.Forms.MenuItem();
            this.menuItemTutorials = new System.Windows.Forms.MenuItem();
            this.menuItemSendBugReport = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.MenuItemHomePage = new System.Windows.Forms.MenuItem();
            this.menuItemUpdate = new System.Windows.Forms.MenuItem();
            this.menuItemSendFeedback = new System.Windows.Forms.MenuItem();
            this.menuItemRecommendToFriends = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItemBuyNow = new System.Windows.Forms.MenuItem();
            this.menuReg = new System.Windows.Forms.MenuItem();
            this.menuSeparator6 = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panelRight = new System.Windows.Forms.Panel();
            this.simpleSourceBox = new Verifier.SimpleSourceBox();
            this.labelScripts = new System.Windows.Forms.Label();
            this.contextMenuListTreeView = new System.Windows.Forms.ContextMenu();
            this.menuItemContextNewList2 = new System.Windows.Forms.MenuItem();
            this.menuItemContextRenameList = new System.Windows.Forms.MenuItem();
            this.menuItemContextRemoveList = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuItemContextRefreshList = new System.Windows.Forms.MenuItem();
            this.menuItemContextClearList = new System.Windows.Forms.MenuItem();
            this.menuItem18 = new System.Windows.Forms.MenuItem();
            this.menuItemContextExtract = new System.Windows.Forms.MenuItem();
            this.menuItemContextExtractDublicates = new System.Windows.Forms.MenuItem();
            this.menuItemContextExtractSurplus = new System.Windows.Forms.MenuItem();
            this.menuItemContextExtractFromDomain = new System.Windows.Forms.MenuItem();
            this.menuItem23 = new System.Windows.Forms.MenuItem();
            this.menuItemContextExtractSubscribed = new System.Windows.Forms.MenuItem();
            this.menuItemContextExtractUnsubscribed = new System.Windows.Forms.MenuItem();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.panelRight.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile,
            this.MenuHelp});
            // 
            // menuFile
            // 
            this.menuFile.Index = 0;
            this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemOpen,
            this.menuItemSearch,
            this.menuItem1,
            this.menuItemSave,
            this.menuItem2,
            this.menuItemSaveGood,
            this.menuItemSaveBad,
            this.menuItem9,
            this.menuItemSettings,
            this.menuItemDBConnectionManager,
            this.menuItem6,
            this.menuItemExit});
            this.menuFile.Text = "File";
            this.menuFile.Click += new System.EventHandler(this.menuItemOpen_Click);
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Index = 0;
            this.menuItemOpen.Text = "Import Email Addresses From";
            this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
            // 
            // menuItemSearch
            // 
            this.menuItemSearch.Index = 1;
            this.menuItemSearch.Text = "Search Folder for Email Addresses";
            this.menuItemSearch.Visible = false;
            this.menuItemSearch.Click += new System.EventHandler(this.menuItemSearch_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 2;
            this.menuItem1.Text = "-";
            // 
            // menuItemSave
            // 
            this.menuItemSave.Index = 3;
            this.menuItemSave.Text = "Save Email Adresses";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 4;
            this.menuItem2.Text = "-";
            // 
            // menuItemSaveGood
            // 
            this.menuItemSaveGood.Index = 5;
            this.menuItemSaveGood.Text = "Save Good Email Addresses";
            this.menuItemSaveGood.Click += new System.EventHandler(this.menuItemSaveGood_Click);
            // 
            // menuItemSaveBad
            // 
            this.menuItemSaveBad.Index = 6;
            this.menuItemSaveBad.Text = "Save Bad Email Addresses";
            this.menuItemSaveBad.Click += new System.EventHandler(this.menuItemSaveBad_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 7;
            this.menuItem9.Text = "-";
            // 
            // menuItemSettings
            // 
            this.menuItemSettings.Index = 8;
            this.menuItemSettings.Text = "Settings";
            this.menuItemSettings.Click += new System.EventHandler(this.menuItemSettings_Click);
            // 
            // menuItemDBConnectionManager
            // 
            this.menuItemDBConnectionManager.Index = 9;
            this.menuItemDBConnectionManager.Text = "Database Sources";
            this.menuItemDBConnectionManager.Click += new System.EventHandler(this.menuItemDBConnectionManager_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 10;
            this.menuItem6.Text = "-";
            // 
            // menuItemExit
            // 
            this.menuItemExit.Index = 11;
            this.menuItemExit.Text = "Exit";
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            // 
            // MenuHelp
            // 
            this.MenuHelp.Index = 1;
            this.MenuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.MenuItemHelp,
            this.menuItemFAQ,
            this.menuItemGettingStarted,
            this.menuItemTutorials,
            this.menuItemSendBugReport,
            this.menuItem7,
            this.MenuItemHomePage,
            this.menuItemUpdate,
            this.menuItemSendFeedback,
            this.menuItemRecommendToFriends,
            this.menuItem3,
            this.menuItemBuyNow,
            this.menuReg,
            this.menuSeparator6,
            this.menuItemAbout});
            this.MenuHelp.Text = "Help";
            // 
            // MenuItemHelp
            // 
            this.MenuItemHelp.Index = 0;
            this.MenuItemHelp.Text = "Help";
            this.MenuItemHelp.Click += new System.EventHandler(this.menuItemHelp_Click);
            // 
            // menuItemFAQ
            // 
            this.menuItemFAQ.Index = 1;
            this.menuItemFAQ.Text = "Frequently Asked Questions";
            this.menuItemFAQ.Click += new System.EventHandler(this.menuItemFAQ_Click);
            // 
            // menuItemGettingStarted
            // 
            this.menuItemGettingStarted.Index = 2;
            this.menuItemGettingStarted.Text = "Getting Started";
            this.menuItemGettingStarted.Visible = false;
            this.menuItemGettingStarted.Click += new System.EventHandler(this.menuItemGettingStarted_Click);
            // 
            // menuItemTutorials
            // 
            this.menuItemTutorials.Index = 3;
            this.menuItemTutorials.Text = "Tutorials";
            this.menuItemTutorials.Visible = false;
            this.menuItemTutorials.Click += new System.EventHandler(this.menuItemTutorials_Click);
            // 
            // menuItemSendBugReport
            // 
            this.menuItemSendBugReport.Index = 4;
            this.menuItemSendBugReport.Text = "Send Bug Report";
            this.menuItemSendBugReport.Visible = false;
            this.menuItemSendBugReport.Click += new System.EventHandler(this.menuItemSendBugReport_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 5;
            this.menuItem7.Text = "-";
            // 
            // MenuItemHomePage
            // 
            this.MenuItemHomePage.Index = 6;
            this.MenuItemHomePage.Text = "Home Page";
            this.MenuItemHomePage.Click += new System.EventHandler(this.menuItemHomePage_Click);
            // 
            // menuItemUpdate
            // 
            this.menuItemUpdate.Index = 7;
            this.menuItemUpdate.Text = "Check for Updates";
            this.menuItemUpdate.Visible = false;
            this.menuItemUpdate.Click += new System.EventHandler(this.menuItemUpdate_Click);
            // 
            // menuItemSendFeedback
            // 
            this.menuItemSendFeedback.Index = 8;
            this.menuItemSendFeedback.Text = "Send Feedback";
            this.menuItemSendFeedback.Click += new System.EventHandler(this.menuItemSendFeedback_Click);
            // 
            // menuItemRecommendToFriends
            // 
            this.menuItemRecommendToFriends.Index = 9;
            this.menuItemRecommendToFriends.Text = "Recommend to Friends";
            this.menuItemRecommendToFriends.Click += new System.EventHandler(this.menuItemRecommendToFriends_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 10;
            this.menuItem3.Text = "-";
            // 
            // menuItemBuyNow
            // 
            this.menuItemBuyNow.Index = 11;
            this.menuItemBuyNow.Text = "Buy Now";
            this.menuItemBuyNow.Click += new System.EventHandler(this.menuItemBuyNow_Click);
            // 
            // menuReg
            // 
            this.menuReg.Index = 12;
            this.menuReg.Text = "Registration";
            this.menuReg.Click += new System.EventHandler(this.menuItemRegistration_Click);
            // 
            // menuSeparator6
            // 
            this.menuSeparator6.Index = 13;
            this.menuSeparator6.Text = "-";
            // 
            // menuItemAbout
            // 
            this.menuItemAbout.Index = 14;
            this.menuItemAbout.Text = "About";
            this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 50000;
            // 
            // panelRight
            // 
            this.panelRight.Controls.Add(this.simpleSourceBox);
            this.panelRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelRight.Location = new System.Drawing.Point(0, 0);
            this.panelRight.Name = "panelRight";
            this.panelRight.Size = new System.Drawing.Size(592, 439);
            this.panelRight.TabIndex = 21;
            // 
            // simpleSourceBox
            // 
            this.simpleSourceBox.BackColor = System.Drawing.SystemColors.Control;
            this.simpleSourceBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.simpleSourceBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.simpleSourceBox.Location = new System.Drawing.Point(0, 0);
            this.simpleSourceBox.Name = "simpleSourceBox";
            this.simpleSourceBox.Size = new System.Drawing.Size(592, 439);
            this.simpleSourceBox.TabIndex = 0;
            // 
            // labelScripts
            // 
            this.labelScripts.BackColor = System.Drawing.Color.Gray;
            this.labelScripts.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelScripts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.labelScripts.ForeColor = System.Drawing.SystemColors.Window;
            this.labelScripts.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelScripts.Location = new System.Drawing.Point(0, 0);
            this.labelScripts.Name = "labelScripts";
            this.labelScripts.Size = new System.Drawing.Size(824, 26);
            this.labelScripts.TabIndex = 66;
            this.labelScripts.Text = "      Scripts";
            this.labelScripts.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // contextMenuListTreeView
            // 
            this.contextMenuListTreeView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemContextNewList2,
            this.menuItemContextRenameList,
            this.menuItemContextRemoveList,
            this.menuItem14,
            this.menuItemContextRefreshList,
            this.menuItemContextClearList,
            this.menuItem18,
            this.menuItemContextExtract});
            // 
            // menuItemContextNewList2
            // 
            this.menuItemContextNewList2.Index = 0;
            this.menuItemContextNewList2.Text = "New";
            // 
            // menuItemContextRenameList
            // 
            this.menuItemContextRenameList.Index = 1;
            this.menuItemContextRenameList.Text = "Rename";
            // 
            // menuItemContextRemoveList
            // 
            this.menuItemContextRemoveList.Index = 2;
            this.menuItemContextRemoveList.Text = "Remove";
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 3;
            this.menuItem14.Text = "-";
            // 
            // menuItemContextRefreshList
            // 
            this.menuItemContextRefreshList.Index = 4;
            this.menuItemContextRefreshList.Text = "Refresh";
            // 
            // menuItemContextClearList
            // 
            this.menuItemContextClearList.Index = 5;
            this.menuItemContextClearList.Text = "Clear";
            // 
            // menuItem18
            // 
            this.menuItem18.Index = 6;
            this.menuItem18.Text = "-";
            // 
            // menuItemContextExtract
            // 
            this.menuItemContextExtract.Index = 7;
            this.menuItemContextExtract.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemContextExtractDublicates,
            this.menuItemContextExtractSurplus,
            this.menuItemContextExtractFromDomain,
            this.menuItem23,
            this.menuItemContextExtractSubscribed,
            this.menuItemContextExtractUnsubscribed});
            this.menuItemContextExtract.Text = "Extract";
            // 
            // menuItemContextExtractDublicates
            // 
            this.menuItemContextExtractDublicates.Index = 0;
            this.menuItemContextExtractDublicates.Text = "Dublicates";
            // 
            // menuItemContextExtractSurplus
            // 
            this.menuItemContextExtractSurplus.Index = 1;
            this.menuItemContextExtractSurplus.Text = "Surplus";
            // 
            // menuItemContextExtractFromDomain
            // 
            this.menuItemContextExtractFromDomain.Index = 2;
            this.menuItemContextExtractFromDomain.Text = "From domain";
            // 
            // menuItem23
            // 
            this.menuItem23.Index = 3;
            this.menuItem23.Text = "-";
            // 
            // menuItemContextExtractSubscribed
            // 
            this.menuItemContextExtractSubscribed.Index = 4;
            this.menuItemContextExtractSubscribed.Text = "Subscribed";
            // 
            // menuItemContextExtractUnsubscribed
            // 
            this.menuItemContextExtractUnsubscribed.Index = 5;
            this.menuItemContextExtractUnsubscribed.Text = "Unsubscribed";
            // 
            // notifyIcon
            // 
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "Live Email Verifier";
            this.notifyIcon.Visible = true;
            this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);
            // 
            // MainForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(592, 439);
            this.Controls.Add(this.panelRight);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.Menu = this.mainMenu;
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Live Email Verifier";
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.LocationChanged += new System.EventHandler(this.MainForm_LocationChanged);
            this.panelRight.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

		/// <summary>
		/// Declared after the designer region but created and wired in InitializeComponent, which
		/// also hides menuItemSearch.
		/// </summary>
		private System.Windows.Forms.MenuItem menuItemOpen;
		private System.Windows.Forms.MenuItem menuItemSearch;
		private System.Windows.Forms.MenuItem menuItemSave;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItemSaveGood;
		private System.Windows.Forms.MenuItem menuItemSaveBad;
		/// <summary>
		/// Its Click toggles window visibility and works with MainForm_LocationChanged, which hides
		/// the window once it is minimized.
		/// </summary>
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem1;

		#region Event Handlers


		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Init runs first, so the box is bound before the wait dialog closes and the form is
			// shown.
			Init();

			AppGlobals.waitDlg.Close();
	
			this.Show(); // Сначала пытается отображать главное окно, поэтому ждем загрузки
		}


		//*******************

		private void Init()
		{
			// Has an empty body; ChangeSettings also calls it after the settings dialog closes.
			UpdateThreadsBoxState();

			simpleSourceBox.Bind(AppGlobals.SimpleSource);
		}

		//***********************


		public System.Drawing.Color GetColor(int status)
		{
			// Uses the status as an index into SendingResults and returns that entry's color; for
			// example, status 2 gives SendingResults[2].Color. menuItemDBConnectionManager_Click
			// passes this method to the email list as its color callback.
			return AppGlobals.SendingResults[status].Color;
		}

		//*********************
		void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Explicitly lets the close go ahead.
			e.Cancel = false;
		}
		//***********************
		
		//****************************
		private void MainForm_Resize(object sender, System.EventArgs e)
		{
		}

		//***********************

		private void treeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
		}
		//*************
		private void treeView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{

		}
		//***********

		private void menuItemSettings_Click(object sender, System.EventArgs e)
		{
			// Opens the settings dialog at page index 0.
			ChangeSettings(0);
		}
		//*******************************
		private void menuItemOpen_Click(object sender, System.EventArgs e)
		{
			// The File menu's own Click is also wired to this handler, in addition to
			// menuItemOpen's.
			simpleSourceBox.OpenFile();
		}

		private void menuItemSearch_Click(object sender, System.EventArgs e)
		{
			simpleSourceBox.SearchFolder();
		}

		private void menuItemSave_Click(object sender, System.EventArgs e)
		{
			simpleSourceBox.SaveSourceToFile();
		}

		private void menuItemSaveGood_Click(object sender, System.EventArgs e)
		{
			simpleSourceBox.SaveGoodToFile();
		}	
		
		private void menuItemSaveBad_Click(object sender, System.EventArgs e)
		{
			simpleSourceBox.SaveBadToFile();
		}		
				
		//**********************
		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		//**********************
		public void ChangeSettings(int Page)
		{
			try
			{
				// The settings dialog is shared through AppGlobals; Page is set before ShowDialog,
				// which blocks until the user closes the dialog.
				AppGlobals.settingsDlg.Page = Page;
				AppGlobals.settingsDlg.ShowDialog(this);
				// Runs only after the modal dialog returns; any exception in this sequence goes to
				// ExMgr.Error instead of reaching the menu handler.
				UpdateThreadsBoxState();
			}
			catch(Exception ex)
			{
				Common.ExMgr.Error(ex);
			}
		}

		//**********************
		public void ShowProgressDlg()
		{
			// Gives the progress dialog the conveyer's send manager and task list; the conveyer's
			// Stop is called only after Open returns.
			smtpProgressDlg.Open(AppGlobals.Conveyer.SendMgr, AppGlobals.Conveyer.tasks);
			AppGlobals.Conveyer.Stop();
		}

		//**********************
		private RecipientsSource GetRecipientsSource()
		{
			return null;
		}

		public void ClearResults()
		{
			// Acts only when a source is returned: it clears that source's results and then calls
			// this form's Refresh.
			RecipientsSource source = GetRecipientsSource();
			if(source != null)
			{
				source.ClearResults();
				Refresh();
			}
		}

		/// <summary>
		/// The new modifier hides Control.Refresh, so Refresh() calls inside this class reach this
		/// empty method and do not repaint the form.
		/// </summary>
		private new void Refresh()
		{
		}

		private void OnConveyerStop()
		{
		}

		//**********************
		private void menuItemImport_Click(object sender, System.EventArgs e)
		{
		}

		private void menuItemExport_Click(object sender, System.EventArgs e)
		{
		}

		private void menuItemContactLists_Click(object sender, System.EventArgs e)
		{
		}

		private void menuItemExport_Select(object sender, System.EventArgs e)
		{
		}

		private void menuItemContactListsOperations_Click(object sender, System.EventArgs e)
		{
		}

		//**********************
		private void menuItemHelp_Click(object sender, System.EventArgs e)
		{
			// Help, FAQ, home page and buy-now targets come from AppGlobals and are opened through
			// Common.Tools.ShellExecute.
			Common.Tools.ShellExecute(AppGlobals.HelpPage);
		}

		private void menuItemFAQ_Click(object sender, System.EventArgs e)
		{
			Common.Tools.ShellExecute(AppGlobals.FAQPage);
		}

		private void menuItemGettingStarted_Click(object sender, System.EventArgs e)
		{
			// Opens a topic by its path inside the help file named by FileNames.Help; this menu
			// item and the Tutorials one are hidden.
			Help.ShowHelp(this, FileNames.Help, "top\\working.html");
		}

		private void menuItemTutorials_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp(this, FileNames.Help, "top\\tutorials.html");
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			AboutDlg aboutDlg = new AboutDlg();
			aboutDlg.ShowDialog(this);
			// ShowDialog hides a modal form instead of disposing it, so the dialog is disposed
			// here explicitly.
			aboutDlg.Dispose();
		}

		private void menuItemRegistration_Click(object sender, System.EventArgs e)
		{
			AppGlobals.Register();
		}

		private void menuItemHomePage_Click(object sender, System.EventArgs e)
		{
			Common.Tools.ShellExecute(AppGlobals.HomePage);
		}

		private void menuItemBuyNow_Click(object sender, System.EventArgs e)
		{
			Common.Tools.ShellExecute(AppGlobals.BuyNowPage);
		}

		private void menuItemUpdate_Click(object sender, System.EventArgs e)
		{
			// Passes AppGlobals.ApplicationUpdateData to the shared updater; its menu item is
			// hidden.
			Common.ApplicationUpdater.Update(AppGlobals.ApplicationUpdateData);
		}

		private void menuItemSendFeedback_Click(object sender, System.EventArgs e)
		{
			// Opens the default mail client through a mailto target.
			Common.Tools.ShellExecute("mailto:support@verifier-vendor.example");
		}

		private void menuItemRecommendToFriends_Click(object sender, System.EventArgs e)
		{
			// Uses mailto with no recipient and a prefilled subject and body, so the user chooses
			// who to send it to.
			Common.Tools.ShellExecute("mailto:?subject= A simple and powerful email marketing software - Email Verifier &body= http://www.verifier-vendor.example");
		}

		private void menuItemSendBugReport_Click(object sender, System.EventArgs e)
		{
		}

		private void menuItemDBConnectionManager_Click(object sender, System.EventArgs e)
		{
			// Builds the dialog in code: a DBSourceBox docked to fill it, its email list colored
			// through GetColor, and the box bound to the shared databases and sources before the
			// modal ShowDialog. Disposing the dialog afterwards also disposes the box it contains.
			Common.DialogBase dlg = new Common.DialogBase();
			dlg.Text = "Database Sources";
			dlg.ClientSize = new Size(736, 512);
			Common.DBSourceBox box = new Common.DBSourceBox();
			box.Dock = DockStyle.Fill;
			box.emailBox.GetColor = new EmailListBox.delegateGetColor(GetColor);
			dlg.Controls.Add(box);
			box.Bind(AppGlobals.Databases, AppGlobals.DBSources);
			dlg.ShowDialog(this);
			dlg.Dispose();
		}

		private void menuItemSendingResults_Click(object sender, System.EventArgs e)
		{
			Common.SendingResultsDlg dlg = new Common.SendingResultsDlg();
			// The dialog receives the shared SendingResults collection.
			dlg.Open(AppGlobals.SendingResults);
		}

		//**********************
		private void menuItemGC_Click(object sender, System.EventArgs e)
		{
			GC.Collect();
			// The second collection can reclaim objects whose finalizers only ran during the
			// first.
			GC.Collect();
		}

		/// <summary>
		/// Test handlers: this one reports through ExMgr.Error, the next throws an exception that
		/// no handler here catches, and the last reports through ExMgr.Alert.
		/// </summary>
		private void menuItemExMgrError_Click(object sender, System.EventArgs e)
		{
			Common.ExMgr.Error("Test", new Exception("Test ExMgr.Error"));
		}

		private void menuItemException_Click(object sender, System.EventArgs e)
		{
			throw new Exception("Exception test");
		}

		private void menuItemAlert_Click(object sender, System.EventArgs e)
		{
			Common.ExMgr.Alert(new Exception("Test ExMgr.Alert"));
		}

		//**********************
		public void UpdateThreadsBoxState()
		{
		}

		/// <summary>
		/// Has the EventHandler signature so it can subscribe to events raised on worker threads;
		/// Invoke runs UpdateActiveThreadCount on the UI thread and blocks the caller until it
		/// finishes.
		/// </summary>
		public void ThreadSafeUpdateActiveThreadCount(object sender, System.EventArgs e)
		{
			try
			{
				Invoke(onUpdateDelegate);
			}
			catch(Exception ex)
			{
				// Invoke throws when the form's handle has not been created yet or has already
				// been destroyed; such errors go to ExMgr.Alert instead of reaching the calling
				// thread.
				Common.ExMgr.Alert(ex);
			}
		}

		private void UpdateActiveThreadCount()
		{
		}

		private void upDownMaxThreads_ValueChanged(object sender, System.EventArgs e)
		{
		}

		private void upDownTimout_ValueChanged(object sender, System.EventArgs e)
		{
		}

		private void radioButton_Click(object sender, System.EventArgs e)
		{
		}

		private void radioButtonList_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		//**********************
		private void notifyIcon_Click(object sender, System.EventArgs e)
		{
			Visible = !Visible;
			// When the window is shown again while still minimized it is restored to Normal;
			// otherwise it would only reappear minimized.
			if(WindowState == FormWindowState.Minimized && Visible)
			{
				WindowState = FormWindowState.Normal;
			}
		}

		private void MainForm_LocationChanged(object sender, System.EventArgs e)
		{
			// Minimizing moves the window and raises this event; hiding it leaves only the tray
			// icon, and clicking that icon brings the window back.
			if(WindowState == FormWindowState.Minimized)
			{
				Hide();
			}
		}

		#endregion

	}
}
