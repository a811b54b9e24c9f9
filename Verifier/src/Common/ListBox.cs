/*
 * Hosts an email grid under a toolbar and runs verification through the shared
 * AppGlobals.Conveyer. Start points the conveyer at AppGlobals.SimpleSource as a text recipients
 * source, checks the connection, hooks OnStop to the Finished event and starts the run. When the
 * run finishes, OnStop re-enables Start and calls RefreshView, which reloads the table of the
 * public DBSource field into emailBox. Bind only stores the database and source collections.
 * Callers must assign DBSource before RefreshView or Statistics, since both read it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Verifier;

namespace Common
{
	/// <summary>
	/// Summary description for ListBox.
	/// </summary>
	public class ListBox : UserControl
	{
		#region Variables
		#region Components
		public System.Windows.Forms.ToolBar toolBar;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.Splitter splitter1;
        public EmailListBox emailBox;
        private System.Windows.Forms.Splitter splitter4;
        private System.Windows.Forms.ToolBarButton toolBarButtonStatistics;
        private System.Windows.Forms.ToolBarButton toolBarButton1;
        private System.Windows.Forms.ToolBarButton toolBarButtonStart;
        private System.Windows.Forms.ToolBarButton toolBarButtonStop;
        private System.Windows.Forms.ToolBarButton toolBarButtonClear;
        private System.Windows.Forms.ToolBarButton toolBarButtonLoad;
        private System.Windows.Forms.ToolBarButton toolBarButtonSave;
        private System.Windows.Forms.ToolBarButton toolBarButtonImport;
        private System.Windows.Forms.ToolBarButton toolBarButtonExport;
        private System.Windows.Forms.ToolBarButton toolBarButton4;
        private System.Windows.Forms.ToolBarButton toolBarButton5;
        #endregion
		#region Custom
		DBSourceWizard			DBSourceWizard;
		public DBSource			DBSource;
		DBSources				DBSources;
		Databases				Databases;
		#endregion
		#endregion

        public ListBox()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ListBox));
            this.toolBar = new System.Windows.Forms.ToolBar();
            this.toolBarButtonLoad = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonSave = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonImport = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonExport = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonStart = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonStop = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonClear = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonStatistics = new System.Windows.Forms.ToolBarButton();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.emailBox = new Common.EmailListBox();
            this.splitter4 = new System.Windows.Forms.Splitter();
            this.SuspendLayout();
            // 
            // toolBar
            // 
            this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.toolBar.AutoSize = false;
            this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                this.toolBarButtonLoad,
                this.toolBarButtonSave,
                this.toolBarButton1,
                this.toolBarButtonImport,
                this.toolBarButtonExport,
                this.toolBarButton4,
                this.toolBarButtonStart,
                this.toolBarButtonStop,
                this.toolBarButtonClear,
                this.toolBarButton5,
                this.toolBarButtonStatistics});
            this.toolBar.DropDownArrows = true;
            this.toolBar.ImageList = this.imageList;
            this.toolBar.Location = new System.Drawing.Point(0, 0);
            this.toolBar.Name = "toolBar";
            this.toolBar.ShowToolTips = true;
            this.toolBar.Size = new System.Drawing.Size(736, 38);
            this.toolBar.TabIndex = 5;
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
            // 
            // toolBarButtonLoad
            // 
            this.toolBarButtonLoad.ImageIndex = 0;
            this.toolBarButtonLoad.Tag = "";
            this.toolBarButtonLoad.Text = "Load";
            // 
            // toolBarButtonSave
            // 
            this.toolBarButtonSave.ImageIndex = 1;
            this.toolBarButtonSave.Text = "Save";
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonImport
            // 
            this.toolBarButtonImport.Text = "Import";
            // 
            // toolBarButtonExport
            // 
            this.toolBarButtonExport.Text = "Export";
            // 
            // toolBarButton4
            // 
            this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonStart
            // 
            this.toolBarButtonStart.ImageIndex = 4;
            this.toolBarButtonStart.Text = "Start";
            // 
            // toolBarButtonStop
            // 
            this.toolBarButtonStop.ImageIndex = 5;
            this.toolBarButtonStop.Text = "Stop";
            // 
            // toolBarButtonClear
            // 
            this.toolBarButtonClear.ImageIndex = 6;
            this.toolBarButtonClear.Text = "Clear";
            this.toolBarButtonClear.ToolTipText = "Clear verifying results";
            // 
            // toolBarButton5
            // 
            this.toolBarButton5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonStatistics
            // 
            this.toolBarButtonStatistics.ImageIndex = 3;
            this.toolBarButtonStatistics.Text = "Statistics";
            this.toolBarButtonStatistics.ToolTipText = "Email Addresses Statistics (New, Good, Bad)";
            // 
            // imageList
            // 
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(733, 38);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 474);
            this.splitter1.TabIndex = 10;
            this.splitter1.TabStop = false;
            // 
            // emailBox
            // 
            this.emailBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.emailBox.LogVisible = true;
            this.emailBox.Location = new System.Drawing.Point(0, 38);
            this.emailBox.Name = "emailBox";
            this.emailBox.Size = new System.Drawing.Size(733, 471);
            this.emailBox.TabIndex = 11;
            // 
            // splitter4
            // 
            this.splitter4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter4.Location = new System.Drawing.Point(0, 509);
            this.splitter4.Name = "splitter4";
            this.splitter4.Size = new System.Drawing.Size(733, 3);
            this.splitter4.TabIndex = 13;
            this.splitter4.TabStop = false;
            // 
            // ListBox
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.emailBox);
            this.Controls.Add(this.splitter4);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.toolBar);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Name = "ListBox";
            this.Size = new System.Drawing.Size(736, 512);
            this.ResumeLayout(false);
        }
		#endregion

		#region Manage
		/// <summary>
		/// Builds a three-column row (source name, database name, database status). The Tag keeps
		/// the DBSource so a selected row leads back to its object.
		/// </summary>
		ListViewItem GetListViewItem(DBSource DBSource)
		{
			ListViewItem item;
			string[] items = new string[] {DBSource.Name, 
											 DBSource.Database.Name,
											 DBSource.Database.StatusName };
			item = new ListViewItem(items);
			item.Tag = DBSource;
			return item;
		}

		/// <summary>
		/// Builds a two-column row (mapping name, mapped table field). The Tag keeps the
		/// FieldMapping itself.
		/// </summary>
		ListViewItem GetListViewFieldMappingItem(FieldMapping fieldMapping)
		{
			ListViewItem item;
			string[] items = new string[] {fieldMapping.Name, 
											 fieldMapping.TableField };
			item = new ListViewItem(items);
			item.Tag = fieldMapping;
			return item;
		}

		public void Bind(Databases Databases, DBSources DBSources)
		{
			this.DBSources = DBSources;
			this.Databases = Databases;
		}
		#endregion

		#region Interface
		/// <summary>
		/// Compares the clicked button by reference. Statistics, Start and Stop each call their
		/// method and return.
		/// </summary>
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if(e.Button == toolBarButtonLoad)
			{
				return;
			}
			if(e.Button == toolBarButtonSave)
			{
				return;
			}
			if(e.Button == toolBarButtonStatistics)
			{
				Statistics();
				return;
			}
			if(e.Button == toolBarButtonStart)
			{
				Start();
				return;
			}
			if(e.Button == toolBarButtonStop)
			{
				Stop();
				return;
			}
		}

		public void Start()
		{
			// A run whose thread is still alive is left alone, so a second click cannot start a
			// parallel run.
			if(AppGlobals.Conveyer.thread!=null && AppGlobals.Conveyer.thread.IsAlive)
				return;
			
			Verifier.RecipientsSource source = new Verifier.RecipientsSource();
			source.Type = Verifier.RecipientsSourceType.Text;
			source.TextSource = AppGlobals.SimpleSource;
			AppGlobals.Conveyer.source = source;
			
			// On a failed connection check it returns with Start still enabled and Finished not
			// hooked, but the conveyer keeps the new source.
			if(!AppGlobals.Conveyer.CheckConnection())
				return;
			
			// Removing before adding keeps at most one OnStop subscription from this control, so
			// repeated Starts do not refresh the view several times per finish.
			AppGlobals.Conveyer.Finished -= new VoidDelegate(OnStop);
			AppGlobals.Conveyer.Finished += new VoidDelegate(OnStop);
			AppGlobals.Conveyer.Start();
			toolBarButtonStart.Enabled = false;
			toolBarButtonStop.Enabled = true;
			// The progress dialog appears only when DisableVisibility is off; the run itself
			// starts either way.
			if(!AppGlobals.Settings.DisableVisibility)
				AppGlobals.MainForm.ShowProgressDlg();
		}
		public void Stop()
		{
			// Only asks the conveyer to stop. The buttons are reset in OnStop, not here.
			AppGlobals.Conveyer.Stop();
		}
		public void OnStop()
		{
			toolBarButtonStart.Enabled = true;
			toolBarButtonStop.Enabled = false;
			RefreshView();
		}

		#region Table view
		TableViewInfo TableViewInfo;
		public void RefreshView()
		{
			try
			{
				// A database with Problem status leaves the grid as it was.
				if(DBSource.Database.Status == DatabaseStatusEnum.Problem)
					return;

				DynTable dynTable = DBSource.GetTable();
				TableViewInfo = new TableViewInfo();
				for(int i=0; i<DBSource.FieldMappings.Count; i++)
				{
					// Columns come only from mappings other than "Log" that have a table field.
					// For example, Email→"email", Log→"log", Phone→"" gives the single column
					// "email".
					if(DBSource.FieldMappings[i].Name != "Log" && DBSource.FieldMappings[i].TableField.Length > 0)
						TableViewInfo.Add(new ColumnViewInfo(DBSource.FieldMappings[i].TableField, true));
				}
				emailBox.Bind(dynTable, TableViewInfo, DBSource.FieldMappings);
			}
			catch(Exception ex)
			{
				// Any failure while loading, including a missing DBSource, is reported through
				// ExMgr and leaves the grid unchanged.
				ExMgr.Alert(ex);
			}

		}
		#endregion

		void Statistics()
		{
			try
			{
				DBSourceStatistics dialog = new DBSourceStatistics();
				dialog.Open(DBSource);
			}
			catch(Exception ex)
			{
				ExMgr.Error(ex);
			}
		}
		#endregion

		#region Events
		private void listViewName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			RefreshView();
		}
		#endregion
	}
}
