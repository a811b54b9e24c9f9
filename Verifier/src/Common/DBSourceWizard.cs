/*
 * Runs a modal four-step wizard (Database, Table, Mapping and Name) that fills in the DBSource
 * passed to the constructor. The base class sends Open, Next and Prev actions to Do, which checks
 * tabsHelper.curTabName and handles the step now shown; Go switches steps by tab name. Each step
 * writes straight into the shared DBSource: first the database, then the table, then the field
 * mappings and finally the name, before DialogResult is set to OK. New starts at the database
 * step, while Edit can skip it.
 */
namespace Common
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Windows.Forms;

	public class DBSourceWizard : WizardBase
	{
		private System.Windows.Forms.TabPage tabPageTable;
		private DatabaseExplorerBox databaseExplorerBox;
		private TabPage tabPageDatabase;
		private TabPage tabPageMapping;
		private DatabasesBox databasesBox;
		private TabPage tabPageName;
		private TextBox textBoxName;
		private MappingBox mappingBox;
		private Label labelName;
		public Databases Databases;
		public string email;
		public string name;
		public string url;
		public bool IsImportExcel;
		public bool threadIsExecuted;
		public bool execute;
		private DBSource DBSource;
		public DataTable DataTable = new DataTable();


		public DBSourceWizard(Databases Databases, DBSource DBSource)
		{
			InitializeComponent();
			// Built after InitializeComponent, since it needs the tab control and panel that are
			// created there.
			tabsHelper=new TabsHelper(this, tabControl, this.panel);
			this.DBSource=DBSource;
			this.Databases=Databases;
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if(components != null)
					components.Dispose();
			base.Dispose( disposing );
		}

		#region Designer generated code

		private System.ComponentModel.Container components = null;


		/// <summary>
		/// Shared by every wizard instance; when false, Edit starts at the table step and keeps the
		/// database already on the DBSource.
		/// </summary>
		public static bool createDBSource = true;


		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DBSourceWizard)); this.tabPageDatabase = new System.Windows.Forms.TabPage(); this.databasesBox = new Common.DatabasesBox(); this.tabPageTable = new System.Windows.Forms.TabPage();
			this.databaseExplorerBox = new Common.DatabaseExplorerBox(); this.tabPageMapping = new System.Windows.Forms.TabPage();
			this.mappingBox = new Common.MappingBox(); this.tabPageName = new System.Windows.Forms.TabPage(); this.textBoxName = new System.Windows.Forms.TextBox();
			this.labelName = new System.Windows.Forms.Label(); this.tabControl.SuspendLayout(); this.tabPageDatabase.SuspendLayout(); this.tabPageTable.SuspendLayout(); this.tabPageMapping.SuspendLayout();
			this.tabPageName.SuspendLayout(); this.buttonNext.Location = new System.Drawing.Point(270, 12); this.buttonNext.Name = "buttonNext"; this.buttonNext.Size = new System.Drawing.Size(76, 26); this.buttonPrev.Location = new System.Drawing.Point(194, 12); this.buttonPrev.Name = "buttonPrev";
			this.buttonPrev.Size = new System.Drawing.Size(76, 26); this.buttonCancel.Location = new System.Drawing.Point(354, 12); this.buttonCancel.Name = "buttonCancel"; this.buttonCancel.Size = new System.Drawing.Size(76, 26); this.labelStep.Name = "labelStep";
			this.labelStep.Size = new System.Drawing.Size(350, 18); this.panel.Name = "panel"; this.panel.Size = new System.Drawing.Size(440, 260); this.tabControl.Controls.Add(this.tabPageDatabase); this.tabControl.Controls.Add(this.tabPageTable);
			this.tabControl.Controls.Add(this.tabPageMapping); this.tabControl.Controls.Add(this.tabPageName); this.tabControl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204))); this.tabControl.Name = "tabControl";
			this.tabControl.Size = new System.Drawing.Size(440, 260); this.labelDescription.Name = "labelDescription"; this.labelDescription.Size = new System.Drawing.Size(343, 26); this.panelButtons.Location = new System.Drawing.Point(0, 318);
			this.panelButtons.Name = "panelButtons"; this.panelButtons.Size = new System.Drawing.Size(440, 50); this.tabPageDatabase.Controls.Add(this.databasesBox); this.tabPageDatabase.Location = new System.Drawing.Point(4, 22);
			this.tabPageDatabase.Name = "tabPageDatabase"; this.tabPageDatabase.Size = new System.Drawing.Size(432, 234); this.tabPageDatabase.TabIndex = 2; this.tabPageDatabase.Text = "Database";
			this.databasesBox.Dock = System.Windows.Forms.DockStyle.Fill; this.databasesBox.Location = new System.Drawing.Point(0, 0); this.databasesBox.Name = "databasesBox"; this.databasesBox.Size = new System.Drawing.Size(432, 234);
			this.databasesBox.TabIndex = 0; this.tabPageTable.Controls.Add(this.databaseExplorerBox); this.tabPageTable.Location = new System.Drawing.Point(4, 22); this.tabPageTable.Name = "tabPageTable"; this.tabPageTable.Size = new System.Drawing.Size(378, 144);
			this.tabPageTable.TabIndex = 3; this.tabPageTable.Text = "Table"; this.databaseExplorerBox.Dock = System.Windows.Forms.DockStyle.Fill; this.databaseExplorerBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.databaseExplorerBox.Location = new System.Drawing.Point(0, 0); this.databaseExplorerBox.Name = "databaseExplorerBox"; this.databaseExplorerBox.Size = new System.Drawing.Size(378, 144); this.databaseExplorerBox.TabIndex = 0; this.tabPageMapping.Controls.Add(this.mappingBox);
			this.tabPageMapping.Location = new System.Drawing.Point(4, 22); this.tabPageMapping.Name = "tabPageMapping"; this.tabPageMapping.Size = new System.Drawing.Size(378, 144); this.tabPageMapping.TabIndex = 5; this.tabPageMapping.Text = "Mapping";
			this.mappingBox.Dock = System.Windows.Forms.DockStyle.Fill; this.mappingBox.Location = new System.Drawing.Point(0, 0); this.mappingBox.Name = "mappingBox"; this.mappingBox.Size = new System.Drawing.Size(378, 144); this.mappingBox.TabIndex = 0;
			this.tabPageName.Controls.Add(this.textBoxName); this.tabPageName.Controls.Add(this.labelName); this.tabPageName.Location = new System.Drawing.Point(4, 22); this.tabPageName.Name = "tabPageName"; this.tabPageName.Size = new System.Drawing.Size(378, 144);
			this.tabPageName.TabIndex = 6; this.tabPageName.Text = "Name"; this.textBoxName.Location = new System.Drawing.Point(16, 24); this.textBoxName.Name = "textBoxName"; this.textBoxName.Size = new System.Drawing.Size(358, 21);
			this.textBoxName.TabIndex = 0; this.textBoxName.Text = ""; this.labelName.AutoSize = true; this.labelName.Location = new System.Drawing.Point(14, 10); this.labelName.Name = "labelName"; this.labelName.Size = new System.Drawing.Size(33, 17);
			this.labelName.TabIndex = 1; this.labelName.Text = "Name"; this.AutoScaleBaseSize = new System.Drawing.Size(5, 14); this.ClientSize = new System.Drawing.Size(440, 368); this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DBSourceWizard"; this.Text = "Database Source Wizard"; this.tabControl.ResumeLayout(false); this.tabPageDatabase.ResumeLayout(false); this.tabPageTable.ResumeLayout(false); this.tabPageMapping.ResumeLayout(false); this.tabPageName.ResumeLayout(false);
		}

		#endregion

		#region New,Edit

		/// <summary>
		/// Starts at the database step and blocks until the dialog closes; finishing the Name step
		/// gives OK.
		/// </summary>
		public System.Windows.Forms.DialogResult New()
		{
			Go("Database");
			return ShowDialog();
		}

		public System.Windows.Forms.DialogResult Edit()
		{
			if(createDBSource==false)
			{
				Go("Table");
			}
			else
			{
				Go("Database");
			}
			return ShowDialog();
		}

		#endregion


		#region Do


		/// <summary>
		/// Any exception from a step is passed to ExMgr.Error, so a failing step leaves the dialog
		/// open rather than closing it.
		/// </summary>
		protected override void Do(ActionType actionType)
		{
			try
			{
				int ind;
				string TableName;
				if(tabsHelper.curTabName=="Database")
				{
					switch(actionType)
					{
						case ActionType.Open:
							labelStep.Text="Select database";
							labelDescription.Text="Please select database or setup new.";
							buttonPrev.Enabled=false;
							databasesBox.Open(this.Databases);
							// With no database chosen yet, the Excel and text options in the
							// database wizard are disabled; otherwise the current database is
							// preselected.
							if(this.DBSource.Database==null)
							{								
								databasesBox.DatabaseWizard.radioButtonExcel.Enabled=databasesBox.DatabaseWizard.radioButtonText.Enabled=false;
							}
							else
							{
								databasesBox.SelectDatabase(this.DBSource.Database.Name);
							}
							break;
						case ActionType.Next:
							if(databasesBox.listView.SelectedIndices.Count<1)return;
							ind=databasesBox.listView.SelectedIndices[0];
							if(ind<0)return;
							// Moving to a different database drops the table, so the Table step
							// does not try to preselect a table from the old database.
							if(this.DBSource.Database!=null&&this.DBSource.Database.Name!=databasesBox.SelectedListViewItem)
							{
								this.DBSource.Table=null;
							}
							this.DBSource.Database=this.Databases[databasesBox.SelectedListViewItem];
							// An offline database keeps the wizard on this step and shows a
							// warning.
							if(this.DBSource.Database.Status==DatabaseStatusEnum.DatabaseIsOffline)
							{
								Dialogs.Warning("Can't open database");
								return;
							}
							Go("Table");
							break;				
					}
				}
				if(tabsHelper.curTabName=="Table")
				{
					switch(actionType)
					{
						case ActionType.Open:
							
							labelStep.Text="Select table";
							labelDescription.Text="Please select table";
							buttonPrev.Enabled=true;
							// The database is opened before the explorer lists its tables.
							this.DBSource.Database.Open();
							databaseExplorerBox.Open(this.DBSource.Database);
							if(this.DBSource.Table!=null)
							{
								SelectConnectionListViewItem(databaseExplorerBox.tablesBox.listView,this.DBSource.Table.Name);
							}							
							break;

						case ActionType.Next:
							TableName=databaseExplorerBox.tablesBox.SelectedTableName;
							// The table is reloaded and the mappings cleared only when the
							// selection differs, so going back and forward with the same table
							// keeps the mappings already chosen.
							if(this.DBSource.Table==null||this.DBSource.Table.Name!=TableName)
							{								
								this.DBSource.Table=this.DBSource.Database.GetTable(TableName);
								this.DBSource.FieldMappings.ClearValue();
							}
							// The mapping box is filled here because the Mapping step's Open only
							// sets the captions.
							mappingBox.Open(this.DBSource.FieldMappings, this.DBSource.Table.AllFields);
							Go("Mapping");
							break;

						// Prev also records the selected table, and clears the mappings when the
						// table changes, as Next does.
						case ActionType.Prev:
							TableName=databaseExplorerBox.tablesBox.SelectedTableName;
							if(this.DBSource.Table==null||this.DBSource.Table.Name!=TableName)
							{
								this.DBSource.Table=this.DBSource.Database.GetTable(TableName);
								this.DBSource.FieldMappings.ClearValue();
							}
							Go("Database");
							break;		
					}
				}
				if(tabsHelper.curTabName=="Mapping")
				{
					switch(actionType)
					{
						case ActionType.Open:
							
							labelStep.Text="Select Mapping";
							labelDescription.Text="Specify correspondent fields. Fill all required fields";
							buttonPrev.Enabled=true;
							
							break;

						case ActionType.Next:
							// On failure MappingBox.Validate has already shown its message, and
							// the wizard stays on the mapping step.
							if(!mappingBox.Validate())
							{
								Go("Mapping");
								return;
							}
							// Every mapped column is marked Checked on the table, and only those. An
							// empty TableField means the field is unmapped and is skipped.
							foreach(Field field in this.DBSource.Table.Fields)
								field.Checked=false;
							for(int i=0;i<this.DBSource.FieldMappings.Count;i++)
							{
								if(this.DBSource.FieldMappings[i].TableField.Length>0)
								{
									this.DBSource.Table.Fields[this.DBSource.FieldMappings[i].TableField].Checked=true;
								}
							}
							// CreateSqlText runs after the Checked flags are set and before
							// Refresh.
							this.DBSource.CreateSqlText();
							this.DBSource.Refresh();
							// The button reads Finish on the last step; Prev from the Name step
							// sets it back to Next >.
							buttonNext.Text="Finish";
							Go("Name");
							break;

						case ActionType.Prev:
							Go("Table");							
							break;
					}
				}	
				if(tabsHelper.curTabName=="Name")
				{
					switch(actionType)
					{
						case ActionType.Open:
							
							labelStep.Text="Name";
							labelDescription.Text="Enter name";
							buttonPrev.Enabled=true;
							
							// When both the box and the source name are empty, the table name is
							// offered (table Orders gives Orders); otherwise the box takes the
							// source's name.
							if(textBoxName.Text.Length==0 && this.DBSource.Name.Length==0)
							{
								textBoxName.Text=this.DBSource.Table.Name;
							}
							else
							{
								textBoxName.Text=this.DBSource.Name;
							}
							
							break;

						case ActionType.Next:
							// An empty name keeps the wizard on this step; setting DialogResult to
							// OK closes the modal dialog, and New or Edit then return OK.
							if(textBoxName.Text!=null && textBoxName.Text.Length==0)
							{
								Dialogs.Information("Please, Enter database sourse name!");
								Go("Name");
								return;
							}
							this.DBSource.Name=textBoxName.Text;							
							DialogResult=DialogResult.OK;
							break;

						case ActionType.Prev:
							buttonNext.Text="Next >";
							Go("Mapping");
							break;
					}
				}

			}
			catch(Exception ex)
			{
				ExMgr.Error(ex);
			}							
		}

		/// <summary>
		/// Selects and focuses the first row whose first column equals str exactly; with no match
		/// the list is left as it was.
		/// </summary>
		void SelectConnectionListViewItem(System.Windows.Forms.ListView listView,string str)
		{
			for(int i=0;i<listView.Items.Count;i++)
			{
				if(listView.Items[i].SubItems[0].Text==str) 
				{
					listView.Items[i].Selected=true;
					listView.Select();
					return;
				}
			}
		}
		#endregion
	}

}
