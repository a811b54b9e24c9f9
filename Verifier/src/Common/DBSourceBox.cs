/*
 * A user control that lists the database sources from a bound collection, shows the selected
 * source's field mappings beside the list and shows that source's table rows in the email box
 * below. Bind fills the list and selects the first row, and the selection handler runs RefreshView
 * to look the source up, refill the mappings and bind the email box. The toolbar adds, edits,
 * renames and removes sources through a wizard or a dialog, saving each change with
 * DBSources.Serialize, and starts, stops or clears verification through AppGlobals.Conveyer. List
 * rows and DBSources entries are kept at matching positions. The conveyer's Finished event
 * re-enables Start and refreshes the view, and Dispose detaches that handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Verifier;

namespace Common
{
	public class DBSourceBox : System.Windows.Forms.UserControl
	{
		public System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ToolBarButton toolBarButtonEdit;
		public System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ToolBarButton toolBarButtonAdd;
		private System.Windows.Forms.ToolBarButton toolBarButtonRemove;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ColumnHeader columnHeaderBDSourse;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ListView listViewFieldMapping;
		private System.Windows.Forms.ColumnHeader columnHeaderName;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Splitter splitter1;
		public Common.EmailListBox emailBox;
		private System.Windows.Forms.Panel panel;
		private System.Windows.Forms.Splitter splitter4;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter3;
		private System.Windows.Forms.ToolBarButton toolBarButtonRename;
		private System.Windows.Forms.ToolBarButton toolBarButtonStatistics;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButtonStart;
		private System.Windows.Forms.ToolBarButton toolBarButtonStop;
		private System.Windows.Forms.ToolBarButton toolBarButtonClear;
		private System.Windows.Forms.ToolBarButton toolBarButton5;
		private System.Windows.Forms.ColumnHeader columnHeaderTableField;
		private Common.DBSourceWizard DBSourceWizard;
		/// <summary>
		/// The source the view currently shows. RefreshView, Add, Edit and Rename set it, and Start
		/// and Clear act on it.
		/// </summary>
		public DBSource DBSource;
		/// <summary>
		/// Assigned only in Bind, so Bind must run before any toolbar action or selection refresh
		/// that reads it.
		/// </summary>
		private DBSources DBSources;
		private Databases Databases;
		private TableViewInfo TableViewInfo;
		
		public DBSourceBox()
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
				if( components != null )
					components.Dispose();
				// Start attaches OnStop to Finished, so detaching it here keeps the conveyer from
				// calling into the disposed control.
				AppGlobals.Conveyer.Finished -= new VoidDelegate(OnStop);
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Common.DBSourceBox));
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.toolBarButtonAdd = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonEdit = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonRename = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonRemove = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonStart = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonStop = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonClear = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonStatistics = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.listView = new System.Windows.Forms.ListView();
			this.columnHeaderBDSourse = new System.Windows.Forms.ColumnHeader();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.listViewFieldMapping = new System.Windows.Forms.ListView();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderTableField = new System.Windows.Forms.ColumnHeader();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.emailBox = new Common.EmailListBox();
			this.panel = new System.Windows.Forms.Panel();
			this.splitter3 = new System.Windows.Forms.Splitter();
			this.panel1 = new System.Windows.Forms.Panel();
			this.splitter4 = new System.Windows.Forms.Splitter();
			this.panel.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.AutoSize = false;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.toolBarButtonAdd,
																					   this.toolBarButtonEdit,
																					   this.toolBarButtonRename,
																					   this.toolBarButtonRemove,
																					   this.toolBarButton1,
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
			// toolBarButtonAdd
			// 
			this.toolBarButtonAdd.ImageIndex = 0;
			this.toolBarButtonAdd.Tag = "Add";
			this.toolBarButtonAdd.Text = "New";
			this.toolBarButtonAdd.ToolTipText = "Configure New Data Source";
			// 
			// toolBarButtonEdit
			// 
			this.toolBarButtonEdit.ImageIndex = 1;
			this.toolBarButtonEdit.Tag = "Edit";
			this.toolBarButtonEdit.Text = "Edit";
			this.toolBarButtonEdit.ToolTipText = "Edit connection properties";
			// 
			// toolBarButtonRename
			// 
			this.toolBarButtonRename.ImageIndex = 1;
			this.toolBarButtonRename.Text = "Rename";
			// 
			// toolBarButtonRemove
			// 
			this.toolBarButtonRemove.ImageIndex = 2;
			this.toolBarButtonRemove.Tag = "Remove";
			this.toolBarButtonRemove.Text = "Remove";
			this.toolBarButtonRemove.ToolTipText = "Remove connection ";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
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
			// listView
			// 
			this.listView.AutoArrange = false;
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnHeaderBDSourse,
																					   this.columnHeader1,
																					   this.columnHeader2});
			this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView.FullRowSelect = true;
			this.listView.HideSelection = false;
			this.listView.Location = new System.Drawing.Point(0, 0);
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(733, 220);
			this.listView.TabIndex = 6;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.SelectedIndexChanged += new System.EventHandler(this.listViewName_SelectedIndexChanged);
			this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
			// 
			// columnHeaderBDSourse
			// 
			this.columnHeaderBDSourse.Text = "Name";
			this.columnHeaderBDSourse.Width = 320;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Database";
			this.columnHeader1.Width = 131;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Status";
			// 
			// listViewFieldMapping
			// 
			this.listViewFieldMapping.AutoArrange = false;
			this.listViewFieldMapping.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																									this.columnHeaderName,
																									this.columnHeaderTableField});
			this.listViewFieldMapping.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listViewFieldMapping.HideSelection = false;
			this.listViewFieldMapping.Location = new System.Drawing.Point(0, 0);
			this.listViewFieldMapping.MultiSelect = false;
			this.listViewFieldMapping.Name = "listViewFieldMapping";
			this.listViewFieldMapping.Size = new System.Drawing.Size(216, 220);
			this.listViewFieldMapping.TabIndex = 0;
			this.listViewFieldMapping.View = System.Windows.Forms.View.Details;
			// 
			// columnHeaderName
			// 
			this.columnHeaderName.Text = "Mapping";
			this.columnHeaderName.Width = 106;
			// 
			// columnHeaderTableField
			// 
			this.columnHeaderTableField.Text = "Table Field";
			this.columnHeaderTableField.Width = 104;
			// 
			// splitter2
			// 
			this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter2.Location = new System.Drawing.Point(0, 258);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(733, 3);
			this.splitter2.TabIndex = 9;
			this.splitter2.TabStop = false;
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
			this.emailBox.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.emailBox.Location = new System.Drawing.Point(0, 261);
			this.emailBox.LogVisible = true;
			this.emailBox.Name = "emailBox";
			this.emailBox.Size = new System.Drawing.Size(733, 248);
			this.emailBox.TabIndex = 11;
			// 
			// panel
			// 
			this.panel.Controls.Add(this.splitter3);
			this.panel.Controls.Add(this.panel1);
			this.panel.Controls.Add(this.listView);
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.Location = new System.Drawing.Point(0, 38);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(733, 220);
			this.panel.TabIndex = 12;
			// 
			// splitter3
			// 
			this.splitter3.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter3.Location = new System.Drawing.Point(514, 0);
			this.splitter3.Name = "splitter3";
			this.splitter3.Size = new System.Drawing.Size(3, 220);
			this.splitter3.TabIndex = 9;
			this.splitter3.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.listViewFieldMapping);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(517, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(216, 220);
			this.panel1.TabIndex = 8;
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
			// DBSourceBox
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.panel);
			this.Controls.Add(this.splitter2);
			this.Controls.Add(this.emailBox);
			this.Controls.Add(this.splitter4);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.toolBar);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "DBSourceBox";
			this.Size = new System.Drawing.Size(736, 512);
			this.Resize += new System.EventHandler(this.DBSourceBox_Resize);
			this.panel.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The cells are the source name, its database name and the database status, in the column
		/// order Name, Database, Status, and the Tag keeps the source itself.
		/// </summary>
		private ListViewItem GetListViewItem(DBSource DBSource)
		{
			ListViewItem item = new ListViewItem(
				new string[] {
								 DBSource.Name,
								 DBSource.Database.Name,
								 DBSource.Database.StatusName
							 });
			item.Tag = DBSource;

			return item;
		}

		private ListViewItem GetListViewFieldMappingItem(FieldMapping fieldMapping)
		{
			ListViewItem item = new ListViewItem(
				new string[] { fieldMapping.Name, fieldMapping.TableField });
			item.Tag = fieldMapping;

			return item;
		}

		public void Bind(Databases Databases, DBSources DBSources)
		{
			this.DBSources = DBSources;
			this.Databases = Databases;

			for (int i=0; i<this.DBSources.Count; i++)
			{
				this.listView.Items.Add(GetListViewItem( this.DBSources[i] ));
			}
			if (listView.Items.Count>0)
			{
				// Selecting the row raises SelectedIndexChanged, which runs RefreshView for the
				// first source.
				listView.Items[0].Selected = true;
				this.listView.Select();
			}
		}
		public void Add()
		{
			try
			{
				DBSourceWizard.createDBSource = true;
				
				DBSource DBSource = new DBSource();
				DBSourceWizard = new DBSourceWizard(Databases, DBSource);

				// The row and the collection entry are only added on OK, and both are appended at
				// the end so their positions stay aligned.
				if (DBSourceWizard.New()==DialogResult.OK)
				{
					listView.Items.Add(GetListViewItem(DBSource));
					DBSources.Add(DBSource);
					DBSources.Serialize();
					// Selecting the new last row raises the selection handler, which refreshes the
					// view for it.
					listView.Items[listView.Items.Count-1].Selected = true;

					this.DBSource = DBSource;
					RefreshMappings();
				}
				DBSourceWizard.Close();
			}
			catch (Exception ex)
			{
				ExMgr.Error(ex);
			}
		}
		private void Edit()
		{
			try
			{
                if (listView.SelectedIndices.Count < 1)
                    return;

				int index = listView.SelectedIndices[0];
				if (index<0)
					return;

				// The wizard is told to create a database only when the selected source's database
				// has the NotExists status.
				if ( DBSources[index].Database.Status == DatabaseStatusEnum.NotExists)
					DBSourceWizard.createDBSource = true;
				else
					DBSourceWizard.createDBSource = false;

				// The wizard edits a clone, so Cancel leaves DBSources[index] untouched. On OK the
				// clone replaces both the entry and the row at the same index.
				DBSource DBSource = DBSources[index].Clone();
				DBSourceWizard = new DBSourceWizard(Databases, DBSource);

				if (DBSourceWizard.Edit()==DialogResult.OK)
				{
					DBSources[index] = DBSource;
					listView.Items[index] = GetListViewItem(DBSource);
					listView.Items[index].Selected = true;
					DBSources.Serialize();

					this.DBSource = DBSource;
					RefreshMappings();
				}
				DBSourceWizard.Close();
			}
			catch (Exception ex)
			{
				ExMgr.Error(ex);
			}

		}
		private void Rename()
		{
			try
			{
				if (listView.SelectedIndices.Count<1)
					return;

				int index = listView.SelectedIndices[0];
				if (index<0)
					return;

				// The dialog gets a clone, which is also stored in the DBSource field. On OK only
				// the new name is copied into the stored entry.
				DBSource = DBSources[index].Clone();
				RenameDBSourceDlg renameDBSourceDlg = new RenameDBSourceDlg();

				if ( renameDBSourceDlg.Open(DBSource, DBSources) == DialogResult.OK)
				{
					DBSources[index].Name = renameDBSourceDlg.DBSourceNewName;
					listView.Items[index] = GetListViewItem(DBSources[index]);
					listView.Items[index].Selected = true;
					DBSources.Serialize();
				}
				renameDBSourceDlg.Close();
			}
			catch (Exception ex)
			{
				ExMgr.Error(ex);
			}
		}
		private void Remove()
		{
			try
			{
				if (listView.SelectedIndices.Count<1)
					return;

				// Nothing is removed unless the user confirms.
				if (Dialogs.Confirm("Are you shure?") != DialogResult.OK)
					return;

				int index = listView.SelectedIndices[0];
				if (index<0)
					return;

				listView.Items.RemoveAt(index);
				DBSources.RemoveAt(index);
				DBSources.Serialize();
				// Selection moves to the previous row, or to the new first row when the first row
				// was removed. For example, removing index 2 of 4 selects index 1.
				if (listView.Items.Count>0)
				{
					if (index==0)
						listView.Items[0].Selected = true;
					else
						listView.Items[index-1].Selected = true;
				}
				else
				{
					// With no rows left, no selection event will refresh the side panes, so they
					// are emptied here.
					listViewFieldMapping.Items.Clear();
					emailBox.Unbind();
				}
			}
			catch (Exception ex)
			{
				ExMgr.Error(ex);
			}
		}
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// The clicked button is matched by reference. Separators match no branch and do
			// nothing.
			if (e.Button == toolBarButtonAdd)
				Add();
			else if (e.Button == toolBarButtonEdit)
				Edit();
			else if (e.Button == toolBarButtonRemove)
				Remove();
			else if (e.Button == toolBarButtonRename)
				Rename();
			else if (e.Button == toolBarButtonStatistics)
				Statistics();
			else if (e.Button == toolBarButtonStart)
				Start();
			else if (e.Button == toolBarButtonStop)
				Stop();
			else if (e.Button == toolBarButtonClear)
				Clear();
		}
		public void Start()
		{
            // While the conveyer is busy, the click is ignored.
            if (AppGlobals.Conveyer.Busy)
                return;

			Verifier.RecipientsSource recipientsSource = new Verifier.RecipientsSource();
			recipientsSource.Type = Verifier.RecipientsSourceType.Database;
			recipientsSource.DBSource = DBSource;

			AppGlobals.Conveyer.source = recipientsSource;
			// If the connection check fails, Start returns before any handler is attached or any
			// button state changes.
			if (!AppGlobals.Conveyer.CheckConnection())
				return;
			
			// Listens once however often Start is pressed; Dispose stops listening.
			AppGlobals.Conveyer.Finished -= new VoidDelegate(OnStop);
			// Removing before adding leaves a single subscription however many times Start runs.
			AppGlobals.Conveyer.Finished += new VoidDelegate(OnStop);
			AppGlobals.Conveyer.Start();

			// Start stays disabled and Stop stays enabled until OnStop runs on Finished.
			toolBarButtonStart.Enabled = false;
			toolBarButtonStop.Enabled = true;
			
			if (!AppGlobals.Settings.DisableVisibility)
				AppGlobals.MainForm.ShowProgressDlg();
		}
		public void Stop()
		{
			AppGlobals.Conveyer.Stop();
		}
		/// <summary>
		/// Clears the verifying results of the selected source.
		/// </summary>
		public void Clear()
		{
			// Builds the same database-type source that Start uses, for the currently shown
			// DBSource.
			Verifier.RecipientsSource recipientsSource = new Verifier.RecipientsSource();
			recipientsSource.Type = Verifier.RecipientsSourceType.Database;
			recipientsSource.DBSource = DBSource;
			recipientsSource.ClearResults();

			RefreshView();
		}
		public void OnStop()
		{
			toolBarButtonStart.Enabled = true;
			toolBarButtonStop.Enabled = false;

			RefreshView();
		}
		public void RefreshView()
		{
			if (listView.SelectedIndices.Count<1)
				return;
			
			try
			{
				// The source is found by the text in the Name column, not by the row index.
				string name = listView.SelectedItems[0].Text;
				
				DBSource = DBSources[name];
				RefreshMappings();
				
				// A source whose database does not exist still gets its mappings shown, but the
				// email box keeps whatever it was last bound to.
				if (DBSource.Database.Status == DatabaseStatusEnum.NotExists)
					return;

				DynTable table = DBSource.GetTable();
				
				TableViewInfo = new TableViewInfo();
				for (int i=0; i<DBSource.FieldMappings.Count; i++)
				{
					// Each mapping becomes a column except the one named Log and any with an empty
					// TableField. For example, Email→"addr", Log→"log" and Name→"" yield one
					// column, "addr".
					if ((DBSource.FieldMappings[i].Name != "Log") && (DBSource.FieldMappings[i].TableField.Length > 0))
						TableViewInfo.Add(new ColumnViewInfo( DBSource.FieldMappings[i].TableField, true ));
				}

				emailBox.Bind(table, TableViewInfo, DBSource.FieldMappings);
			}
			catch (Exception ex)
			{
				// Failures here go to ExMgr.Alert, while the toolbar actions report through
				// ExMgr.Error.
				ExMgr.Alert(ex);
			}
		}
		private void RefreshMappings()
		{
			// Clearing first stops rows from repeated refreshes piling up.
			listViewFieldMapping.Items.Clear();
			for (int i=0; i<DBSource.FieldMappings.Count; i++)
			{
				listViewFieldMapping.Items.Add(GetListViewFieldMappingItem(DBSource.FieldMappings[i]));
			}
		}
		private void Statistics()
		{
			try
			{
				if (listView.SelectedIndices.Count<1)
					return;

				int index = listView.SelectedIndices[0];
				if (index<0)
					return;

				DBSourceStatistics DBSourceStatistics = new DBSourceStatistics();
				// The statistics dialog is built fresh for the source at the selected index and
				// shown modally.
				DBSourceStatistics.Open(DBSources[index]);
			}
			catch (Exception ex)
			{
				ExMgr.Error(ex);
			}
		}

		private void listViewName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			RefreshView();
		}

		private void listView_DoubleClick(object sender, System.EventArgs e)
		{
			Edit();
		}

		private void DBSourceBox_Resize(object sender, System.EventArgs e)
		{
			// The email box is sized to the full width and two thirds of the height, using integer
			// division. For example, a height of 512 gives 1024/3 = 341.
			emailBox.Size = new System.Drawing.Size(this.Width, (this.Height * 2)/3);
		}
	}
}
