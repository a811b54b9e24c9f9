/*
 * Runs a modal multi-step wizard that fills in a Database object's provider, location, connection
 * string and display name. Open clears the inputs, jumps to the provider tab and shows the dialog.
 * Do is then called for every Activate, Next and Back event, and it branches on the current tab
 * name held by tabsHelper. Each step copies its inputs into the shared database object and tests
 * the connection before it moves on. The dialog ends with OK from the preview step when editing,
 * or from the naming step when creating, where the name is checked against the databases
 * collection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace Common
{
	/// <summary>
	/// Summary description for DatabaseWizard.
	/// </summary>
	public class DatabaseWizard : WizardBase
	{
		private System.Windows.Forms.ComboBox comboBoxDatabase;
		private System.Windows.Forms.TextBox textBoxDatabaseName;
		private System.Windows.Forms.TabPage tabPageProvider;
		private System.Windows.Forms.TabPage tabPageFile;
		private System.Windows.Forms.TabPage tabPageServer;
		private System.Windows.Forms.TabPage tabPageDatabase;
		private System.Windows.Forms.TabPage tabPageFinish;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label label16;
		private System.Windows.Forms.Label label17;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.TextBox textBoxUserName;
		private System.Windows.Forms.TextBox textBoxServerName;
		private System.Windows.Forms.Button buttonSelectFile;
		private System.Windows.Forms.TextBox textBoxFileName;
		private System.Windows.Forms.Label label1;

		private Database database; // specified database (return value)
		/// <summary>
		/// Collection of already configured connections, used only to reject a duplicate name in
		/// the final step.
		/// </summary>
		private Databases databases;
		private DBLocationType dbLocation;
		private SelectDirectoryBox selectDirectoryBox;
		private DatabaseExplorerBox databaseExplorerBox;
		private TabPage tabPageDirectory;
		private TabPage tabPagePreview;
		public RadioButton radioButtonAccess;
		public RadioButton radioButtonMSSQL;
		public RadioButton radioButtonMySQL;
		public RadioButton radioButtonDBase;
		public RadioButton radioButtonExcel;
		public RadioButton radioButtonText;
		public RadioButton radioButtonOther;
		public RadioButton radioButtonOracle;
		private TabPage tabPage1;
		private Label label4;
		private TextBox textBoxCnString;
		private Button buttonWizard;
		private GroupBox groupBox1;
		public RadioButton radioButtonFoxpro;
		private Label label3;
		public enum DBLocationType {File, Server, Directory};

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent runs first, so the TabsHelper is built only after the designer has
		/// added every tab page to tabControl.
		/// </summary>
		public DatabaseWizard()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// TabsHelper
			tabsHelper = new TabsHelper(this, this.tabControl, this.panel);
		}

		// new connection
		public DialogResult New(Database database, Databases databases)
		{
			// New mode sends Preview's Next to the naming step, so a fresh connection is given a
			// unique name before the dialog closes.
			mode = WizardMode.New;
			return Open(database, databases);
		}

		// change connection
		public DialogResult Edit(Database database, Databases databases)
		{			
			// Edit mode ends the wizard with OK straight from Preview, so the existing connection
			// keeps its current name.
			mode = WizardMode.Edit;
			return Open(database, databases);
		}

		// configure database
		public DialogResult Open(Database database, Databases databases)
		{
			// The passed objects are edited in place: every later step writes straight into this
			// database instance.
			this.database = database;
			this.databases = databases;

			// Clears values a previous run of the same form may have left in the shared text
			// boxes.
			this.textBoxFileName.Text = "";
			this.textBoxServerName.Text = "";
			this.textBoxUserName.Text = "";
			this.textBoxPassword.Text = "";

			Go("Provider");
			// Blocks until DialogResult is set, which happens only in the Preview or Finish Next
			// handlers or through the base form's buttons.
			return ShowDialog();
		}

		// wizard navigation
		protected override void Do(ActionType actionType)
		{
			// Any exception from connection tests, file access or navigation goes to ExMgr.Error
			// instead of escaping the button handler.
			try
			{
				// Provider
				if (tabsHelper.curTabName=="Provider") 
				{
					switch (actionType)
					{
						case ActionType.Activate:
							labelStep.Text = "Select data provider";
							labelDescription.Text = "";

							// Restores the Next caption, because the Finish step replaces it with
							// FinishText.
							buttonNext.Text = NextText;

							// select providers
							if (database.DataProvider==DataProviderEnum.Access)
								radioButtonAccess.Checked = true;
							else if (database.DataProvider==DataProviderEnum.DBASE)
								radioButtonDBase.Checked = true;
							else if (database.DataProvider==DataProviderEnum.Excel)
								radioButtonExcel.Checked = true;
							else if (database.DataProvider==DataProviderEnum.MSSQL)
								radioButtonMSSQL.Checked = true;
							else if (database.DataProvider==DataProviderEnum.MYSQL)
								radioButtonMySQL.Checked = true;
							else if (database.DataProvider==DataProviderEnum.Oracle)
								radioButtonOracle.Checked = true;
							else if (database.DataProvider==DataProviderEnum.Text)
								radioButtonText.Checked = true;
							else if (database.DataProvider==DataProviderEnum.FoxPro)
								radioButtonFoxpro.Checked = true;
							else
								radioButtonOther.Checked = true;
						break;
						case ActionType.Next:
							// Reverse of the Activate mapping; when no specific button is checked
							// the provider becomes Other.
							if (radioButtonAccess.Checked)
								database.DataProvider = DataProviderEnum.Access;
							else if (radioButtonDBase.Checked)
								database.DataProvider = DataProviderEnum.DBASE;
							else if (radioButtonExcel.Checked)
								database.DataProvider = DataProviderEnum.Excel;
							else if (radioButtonMSSQL.Checked)
								database.DataProvider = DataProviderEnum.MSSQL;
							else if (radioButtonMySQL.Checked)
								database.DataProvider = DataProviderEnum.MYSQL;
							else if (radioButtonOracle.Checked)
								database.DataProvider = DataProviderEnum.Oracle;
							else if (radioButtonText.Checked)
								database.DataProvider = DataProviderEnum.Text;
							else if (radioButtonFoxpro.Checked)
								database.DataProvider = DataProviderEnum.FoxPro;
							else
								database.DataProvider = DataProviderEnum.Other;

							// Routing rule: file-based providers go to File, the three server
							// providers go to Server, and anything else needs a raw connection
							// string. Preview's Back uses the same grouping and must be kept in
							// step with it.
							switch (database.DataProvider)
							{
								case DataProviderEnum.Access:
								case DataProviderEnum.Excel:
								case DataProviderEnum.DBASE:
								case DataProviderEnum.FoxPro:
								case DataProviderEnum.Text:
									Go("File");
									break;
								case DataProviderEnum.MSSQL:
								case DataProviderEnum.Oracle:
								case DataProviderEnum.MYSQL:
									Go("Server");
									break;
								default:
									Go("cnstring");
									break;
							}
						break;
					}
				}
				else

				// cnstring
				if (tabsHelper.curTabName=="cnstring") 
				{
					switch (actionType)
					{
						case ActionType.Activate:
							labelStep.Text = "Connection string";
							labelDescription.Text = "Specify connection string or generate it using Data Link Wizard";
							// An empty stored string is replaced by the DataLinkWizard result;
							// otherwise the saved connection string is shown for editing.
							if (database.cnstring.Length==0)
								this.textBoxCnString.Text = this.DataLinkWizard();
							else
								this.textBoxCnString.Text = database.cnstring;
						break;
						case ActionType.Next:
							database.cnstring = this.textBoxCnString.Text;
							// The connection is opened and previewed only when the test passes;
							// otherwise the wizard stays on this tab.
							if (database.TestConnection())
							{
								database.Open();
								Go("Preview");
							}
						break;
						case ActionType.Back:
							Go("Provider");
							break;
					}
				}
                else

				// Database File
				if (tabsHelper.curTabName=="File") 
				{
					switch (actionType)
					{
						case ActionType.Activate:
							labelStep.Text = "Select database file";
							labelDescription.Text = "";

							// select file
							if (database.DataSource!=null && database.DataSource.Length==0)
							{
								OpenFileDialog openFileDialog = new OpenFileDialog();
								// Providers outside this switch get no filter; FoxPro reuses the
								// dBase *.dbf filter.
								switch (database.DataProvider)
								{
									case DataProviderEnum.Access:
										openFileDialog.Filter = "Access database|*.mdb";
										break;
									case DataProviderEnum.Excel:
										openFileDialog.Filter = "Excel|*.xls";
										break;
									case DataProviderEnum.DBASE:
										openFileDialog.Filter = "DBase|*.dbf";
										break;
									case DataProviderEnum.FoxPro:
										openFileDialog.Filter = "DBase|*.dbf";
										break;
									case DataProviderEnum.Text:
										openFileDialog.Filter = "Text files (*.txt)|*.txt|Lists (*.lst)|*.lst|Comma separated (*.csv)|*.csv|All files (*.*)|*.*";
										break;
								}
								if (openFileDialog.ShowDialog()==DialogResult.OK)
									this.textBoxFileName.Text = openFileDialog.FileName;
								openFileDialog.Dispose();
							}
							else
								this.textBoxFileName.Text = database.DataSource;
						break;
						case ActionType.Next:
							// The path must point to an existing file; otherwise a warning is
							// shown and the step does not advance.
							if (!File.Exists(this.textBoxFileName.Text))
								Dialogs.Warning("File not found: " + this.textBoxFileName.Text);
							else
							{
								// For file providers the path serves as both the database name and
								// the data source, and the connection string is rebuilt from them.
								database.DatabaseName = this.textBoxFileName.Text;
								database.DataSource = this.textBoxFileName.Text;
								database.InitConnectionString();
								// The file name without its extension becomes the suggested
								// connection name, e.g. C:\data\shop.mdb suggests shop.
								this.textBoxDatabaseName.Text = Path.GetFileNameWithoutExtension(this.textBoxFileName.Text);
								if (database.TestConnection())
								{
									// An earlier pass may have left the database open; it is
									// closed so that Open uses the newly built connection string.
									if (database.Status==DatabaseStatusEnum.Open)
										database.Close();
									database.Open();
									Go("Preview");
								}
							}
						break;
						case ActionType.Back:
							Go("Provider");
							break;
					}
				}
				else

				// Database Server
				if (tabsHelper.curTabName=="Server") 
				{
					switch (actionType)
					{
						case ActionType.Activate:
							labelStep.Text = "Enter required by server information";
							labelDescription.Text = "";

							// Fills the server fields from the stored values, so editing shows the
							// current server, user and password.
							this.textBoxServerName.Text = database.DataSource;
							this.textBoxUserName.Text = database.UserID;
							this.textBoxPassword.Text = database.Password;

						break;
						case ActionType.Next:
							database.DataSource = this.textBoxServerName.Text;
							database.UserID = this.textBoxUserName.Text;
							database.Password = this.textBoxPassword.Text;
							// The connection string is rebuilt from the server fields before
							// testing, without a database name yet.
							database.InitConnectionString();
							if (database.TestConnection())
							{
								// The server connection must be open to list its databases; the
								// combo box is a drop-down list, so only these names can be chosen
								// in the next step.
								database.Open();
								this.comboBoxDatabase.Items.Clear();
								this.comboBoxDatabase.Items.AddRange(database.GetDatabaseNames());
								Go("Database");
							}
						break;
						case ActionType.Back:
							Go("Provider");
							break;
					}
				}
				else

				// Database Name
				if (tabsHelper.curTabName=="Database") 
				{
					switch (actionType)
					{
						case ActionType.Activate:
							labelStep.Text = "Select Database";
							labelDescription.Text = "";

							comboBoxDatabase.Text = database.DatabaseName;
						break;
						case ActionType.Next:
							database.DatabaseName = comboBoxDatabase.Text;
							// The open connection is closed before the catalog is appended, so the
							// next Open uses the extended string.
							database.cn.Close();
							// MySQL takes a DATABASE key and the others take Initial Catalog;
							// choosing sales appends ;DATABASE=sales or ;Initial Catalog=sales.
							if (database.DataProvider==DataProviderEnum.MYSQL)
								database.cnstring = database.cnstring + String.Format(";DATABASE={0}", comboBoxDatabase.Text);
							else
								database.cnstring = database.cnstring + String.Format(";Initial Catalog={0}", comboBoxDatabase.Text);
							// Suggested name is server and database joined by a dash, e.g. srv and
							// sales give srv-sales.
							this.textBoxDatabaseName.Text = this.textBoxServerName.Text + "-" + comboBoxDatabase.Text;
							if (database.TestConnection())
							{
								database.Open();
								Go("Preview");
							}
						break;
						case ActionType.Back:
							Go("Server");
							break;
					}
				}
				else 
	
				// Preview
				if (tabsHelper.curTabName == "Preview")
				{
					switch (actionType)
					{
						case ActionType.Activate:
							labelStep.Text = "Preview database";
							labelDescription.Text = "";

							// Shows the contents of the database opened by whichever step led
							// here.
							databaseExplorerBox.Open(database);

							break;
						case ActionType.Next:
							if (mode==WizardMode.New)
								Go(FinishText);
							else
								DialogResult = DialogResult.OK;
							break;
						case ActionType.Back:
							// Goes back to the step that opened the connection, using the same
							// provider grouping as the Provider step's Next.
							switch (database.DataProvider)
							{
								case DataProviderEnum.Access:
								case DataProviderEnum.Excel:
								case DataProviderEnum.DBASE:
								case DataProviderEnum.FoxPro:
								case DataProviderEnum.Text:
									Go("File");
									break;
								case DataProviderEnum.MSSQL:
								case DataProviderEnum.Oracle:
								case DataProviderEnum.MYSQL:
									Go("Server");
									break;
								default:
									Go("cnstring");
									break;
							}
							break;
					}
				}

				else // Finish

				if (tabsHelper.curTabName==FinishText) 
				{
					switch (actionType)
					{
						case ActionType.Activate:
							labelStep.Text = "Assign name for configured database connection";
							labelDescription.Text = "";
							
							// The Next button now reads as the finish action; Back restores its
							// normal caption.
							buttonNext.Text = FinishText;
						break;
						case ActionType.Next:
							// An empty name stops the step with a message, and the dialog stays
							// open.
							if (textBoxDatabaseName.Text!=null && textBoxDatabaseName.Text.Length==0) 
							{
								MessageBox.Show("Please specify database name.");
								return;
							}
							// Names must be unique within the collection; the name is assigned and
							// the dialog closed with OK only when it is not already present.
							if (!databases.Contains(textBoxDatabaseName.Text))
							{
								database.Name = textBoxDatabaseName.Text;
								DialogResult = DialogResult.OK;
							}
							else
								Dialogs.Information("This name already exist.");
						break;
						case ActionType.Back:
							buttonNext.Text = NextText;
							Go("Preview");
						break;
					}
				}
			}
			catch (Exception ex)
			{
				ExMgr.Error(ex);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are disposed when called from Dispose; the base class
			// handles the rest in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DatabaseWizard));
			this.tabPageProvider = new System.Windows.Forms.TabPage();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButtonFoxpro = new System.Windows.Forms.RadioButton();
			this.radioButtonText = new System.Windows.Forms.RadioButton();
			this.radioButtonAccess = new System.Windows.Forms.RadioButton();
			this.radioButtonDBase = new System.Windows.Forms.RadioButton();
			this.radioButtonMySQL = new System.Windows.Forms.RadioButton();
			this.radioButtonOracle = new System.Windows.Forms.RadioButton();
			this.radioButtonExcel = new System.Windows.Forms.RadioButton();
			this.radioButtonMSSQL = new System.Windows.Forms.RadioButton();
			this.radioButtonOther = new System.Windows.Forms.RadioButton();
			this.tabPageFile = new System.Windows.Forms.TabPage();
			this.buttonSelectFile = new System.Windows.Forms.Button();
			this.textBoxFileName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tabPageServer = new System.Windows.Forms.TabPage();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.textBoxUserName = new System.Windows.Forms.TextBox();
			this.textBoxServerName = new System.Windows.Forms.TextBox();
			this.label16 = new System.Windows.Forms.Label();
			this.label17 = new System.Windows.Forms.Label();
			this.label15 = new System.Windows.Forms.Label();
			this.tabPageDatabase = new System.Windows.Forms.TabPage();
			this.comboBoxDatabase = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.tabPageFinish = new System.Windows.Forms.TabPage();
			this.textBoxDatabaseName = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.tabPageDirectory = new System.Windows.Forms.TabPage();
			this.selectDirectoryBox = new Common.SelectDirectoryBox();
			this.tabPagePreview = new System.Windows.Forms.TabPage();
			this.databaseExplorerBox = new DatabaseExplorerBox();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.buttonWizard = new System.Windows.Forms.Button();
			this.textBoxCnString = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.tabControl.SuspendLayout();
			this.tabPageProvider.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tabPageFile.SuspendLayout();
			this.tabPageServer.SuspendLayout();
			this.tabPageDatabase.SuspendLayout();
			this.tabPageFinish.SuspendLayout();
			this.tabPageDirectory.SuspendLayout();
			this.tabPagePreview.SuspendLayout();
			this.tabPage1.SuspendLayout();
			// 
			// buttonNext
			// 
			this.buttonNext.Location = new System.Drawing.Point(244, 12);
			this.buttonNext.Name = "buttonNext";
			// 
			// buttonPrev
			// 
			this.buttonPrev.Location = new System.Drawing.Point(168, 12);
			this.buttonPrev.Name = "buttonPrev";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(327, 12);
			this.buttonCancel.Name = "buttonCancel";
			// 
			// labelStep
			// 
			this.labelStep.Name = "labelStep";
			// 
			// panel
			// 
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(416, 287);
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageProvider);
			this.tabControl.Controls.Add(this.tabPageDirectory);
			this.tabControl.Controls.Add(this.tabPageServer);
			this.tabControl.Controls.Add(this.tabPageFile);
			this.tabControl.Controls.Add(this.tabPageDatabase);
			this.tabControl.Controls.Add(this.tabPagePreview);
			this.tabControl.Controls.Add(this.tabPageFinish);
			this.tabControl.Controls.Add(this.tabPage1);
			this.tabControl.Name = "tabControl";
			this.tabControl.Size = new System.Drawing.Size(416, 287);
			// 
			// labelDescription
			// 
			this.labelDescription.Name = "labelDescription";
			// 
			// panelButtons
			// 
			this.panelButtons.Location = new System.Drawing.Point(0, 345);
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new System.Drawing.Size(416, 48);
			// 
			// tabPageProvider
			// 
			this.tabPageProvider.Controls.Add(this.groupBox1);
			this.tabPageProvider.Location = new System.Drawing.Point(4, 22);
			this.tabPageProvider.Name = "tabPageProvider";
			this.tabPageProvider.Size = new System.Drawing.Size(408, 261);
			this.tabPageProvider.TabIndex = 0;
			this.tabPageProvider.Text = "Provider";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioButtonFoxpro);
			this.groupBox1.Controls.Add(this.radioButtonText);
			this.groupBox1.Controls.Add(this.radioButtonAccess);
			this.groupBox1.Controls.Add(this.radioButtonDBase);
			this.groupBox1.Controls.Add(this.radioButtonMySQL);
			this.groupBox1.Controls.Add(this.radioButtonOracle);
			this.groupBox1.Controls.Add(this.radioButtonExcel);
			this.groupBox1.Controls.Add(this.radioButtonMSSQL);
			this.groupBox1.Controls.Add(this.radioButtonOther);
			this.groupBox1.Location = new System.Drawing.Point(13, 9);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(382, 241);
			this.groupBox1.TabIndex = 13;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Data providers";
			// 
			// radioButtonFoxpro
			// 
			this.radioButtonFoxpro.Location = new System.Drawing.Point(24, 136);
			this.radioButtonFoxpro.Name = "radioButtonFoxpro";
			this.radioButtonFoxpro.Size = new System.Drawing.Size(182, 24);
			this.radioButtonFoxpro.TabIndex = 13;
			this.radioButtonFoxpro.Text = "Microsoft Visual Foxpro  (*.dbf)";
			// 
			// radioButtonText
			// 
			this.radioButtonText.Location = new System.Drawing.Point(24, 184);
			this.radioButtonText.Name = "radioButtonText";
			this.radioButtonText.Size = new System.Drawing.Size(204, 24);
			this.radioButtonText.TabIndex = 11;
			this.radioButtonText.Text = "Plain Text File or CSV (*.txt, *.csv)";
			// 
			// radioButtonAccess
			// 
			this.radioButtonAccess.Checked = true;
			this.radioButtonAccess.Location = new System.Drawing.Point(24, 88);
			this.radioButtonAccess.Name = "radioButtonAccess";
			this.radioButtonAccess.Size = new System.Drawing.Size(212, 24);
			this.radioButtonAccess.TabIndex = 5;
			this.radioButtonAccess.TabStop = true;
			this.radioButtonAccess.Text = "Microsoft Access Database  (*.mdb)";
			// 
			// radioButtonDBase
			// 
			this.radioButtonDBase.Location = new System.Drawing.Point(24, 160);
			this.radioButtonDBase.Name = "radioButtonDBase";
			this.radioButtonDBase.Size = new System.Drawing.Size(157, 24);
			this.radioButtonDBase.TabIndex = 9;
			this.radioButtonDBase.Text = "DBASE file  (*.dbf)";
			// 
			// radioButtonMySQL
			// 
			this.radioButtonMySQL.Location = new System.Drawing.Point(24, 64);
			this.radioButtonMySQL.Name = "radioButtonMySQL";
			this.radioButtonMySQL.TabIndex = 8;
			this.radioButtonMySQL.Text = "MySQL Server";
			// 
			// radioButtonOracle
			// 
			this.radioButtonOracle.Location = new System.Drawing.Point(24, 40);
			this.radioButtonOracle.Name = "radioButtonOracle";
			this.radioButtonOracle.TabIndex = 7;
			this.radioButtonOracle.Text = "Oracle Server";
			// 
			// radioButtonExcel
			// 
			this.radioButtonExcel.Location = new System.Drawing.Point(24, 112);
			this.radioButtonExcel.Name = "radioButtonExcel";
			this.radioButtonExcel.Size = new System.Drawing.Size(182, 24);
			this.radioButtonExcel.TabIndex = 10;
			this.radioButtonExcel.Text = "Microsoft Excel Sheet  (*.xls)";
			// 
			// radioButtonMSSQL
			// 
			this.radioButtonMSSQL.Location = new System.Drawing.Point(24, 16);
			this.radioButtonMSSQL.Name = "radioButtonMSSQL";
			this.radioButtonMSSQL.Size = new System.Drawing.Size(158, 24);
			this.radioButtonMSSQL.TabIndex = 6;
			this.radioButtonMSSQL.Text = "Microsoft SQL Server";
			// 
			// radioButtonOther
			// 
			this.radioButtonOther.Location = new System.Drawing.Point(24, 208);
			this.radioButtonOther.Name = "radioButtonOther";
			this.radioButtonOther.Size = new System.Drawing.Size(201, 24);
			this.radioButtonOther.TabIndex = 12;
			this.radioButtonOther.Text = "Other Data Source  (advanced)";
			// 
			// tabPageFile
			// 
			this.tabPageFile.Controls.Add(this.buttonSelectFile);
			this.tabPageFile.Controls.Add(this.textBoxFileName);
			this.tabPageFile.Controls.Add(this.label1);
			this.tabPageFile.Location = new System.Drawing.Point(4, 22);
			this.tabPageFile.Name = "tabPageFile";
			this.tabPageFile.Size = new System.Drawing.Size(378, 144);
			this.tabPageFile.TabIndex = 5;
			this.tabPageFile.Text = "File";
			this.tabPageFile.Visible = false;
			// 
			// buttonSelectFile
			// 
			this.buttonSelectFile.Location = new System.Drawing.Point(233, 43);
			this.buttonSelectFile.Name = "buttonSelectFile";
			this.buttonSelectFile.Size = new System.Drawing.Size(23, 23);
			this.buttonSelectFile.TabIndex = 27;
			this.buttonSelectFile.Text = "...";
			this.buttonSelectFile.Click += new System.EventHandler(this.buttonSelectFile_Click);
			// 
			// textBoxFileName
			// 
			this.textBoxFileName.Location = new System.Drawing.Point(14, 45);
			this.textBoxFileName.Name = "textBoxFileName";
			this.textBoxFileName.Size = new System.Drawing.Size(212, 21);
			this.textBoxFileName.TabIndex = 5;
			this.textBoxFileName.Text = "";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label1.Location = new System.Drawing.Point(12, 29);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(52, 17);
			this.label1.TabIndex = 28;
			this.label1.Text = "File name";
			// 
			// tabPageServer
			// 
			this.tabPageServer.Controls.Add(this.textBoxPassword);
			this.tabPageServer.Controls.Add(this.textBoxUserName);
			this.tabPageServer.Controls.Add(this.textBoxServerName);
			this.tabPageServer.Controls.Add(this.label16);
			this.tabPageServer.Controls.Add(this.label17);
			this.tabPageServer.Controls.Add(this.label15);
			this.tabPageServer.Location = new System.Drawing.Point(4, 22);
			this.tabPageServer.Name = "tabPageServer";
			this.tabPageServer.Size = new System.Drawing.Size(378, 144);
			this.tabPageServer.TabIndex = 6;
			this.tabPageServer.Text = "Server";
			this.tabPageServer.Visible = false;
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(14, 102);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new System.Drawing.Size(237, 21);
			this.textBoxPassword.TabIndex = 18;
			this.textBoxPassword.Text = "";
			// 
			// textBoxUserName
			// 
			this.textBoxUserName.Location = new System.Drawing.Point(14, 63);
			this.textBoxUserName.Name = "textBoxUserName";
			this.textBoxUserName.Size = new System.Drawing.Size(237, 21);
			this.textBoxUserName.TabIndex = 17;
			this.textBoxUserName.Text = "";
			// 
			// textBoxServerName
			// 
			this.textBoxServerName.Location = new System.Drawing.Point(14, 26);
			this.textBoxServerName.Name = "textBoxServerName";
			this.textBoxServerName.Size = new System.Drawing.Size(237, 21);
			this.textBoxServerName.TabIndex = 16;
			this.textBoxServerName.Text = "";
			// 
			// label16
			// 
			this.label16.AutoSize = true;
			this.label16.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label16.Location = new System.Drawing.Point(12, 12);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(36, 17);
			this.label16.TabIndex = 20;
			this.label16.Text = "Server";
			// 
			// label17
			// 
			this.label17.AutoSize = true;
			this.label17.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label17.Location = new System.Drawing.Point(12, 50);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(54, 17);
			this.label17.TabIndex = 19;
			this.label17.Text = "Username";
			// 
			// label15
			// 
			this.label15.AutoSize = true;
			this.label15.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label15.Location = new System.Drawing.Point(12, 89);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(51, 17);
			this.label15.TabIndex = 21;
			this.label15.Text = "Password";
			// 
			// tabPageDatabase
			// 
			this.tabPageDatabase.Controls.Add(this.comboBoxDatabase);
			this.tabPageDatabase.Controls.Add(this.label2);
			this.tabPageDatabase.Location = new System.Drawing.Point(4, 22);
			this.tabPageDatabase.Name = "tabPageDatabase";
			this.tabPageDatabase.Size = new System.Drawing.Size(378, 144);
			this.tabPageDatabase.TabIndex = 7;
			this.tabPageDatabase.Text = "Database";
			this.tabPageDatabase.Visible = false;
			// 
			// comboBoxDatabase
			// 
			this.comboBoxDatabase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDatabase.Location = new System.Drawing.Point(14, 45);
			this.comboBoxDatabase.Name = "comboBoxDatabase";
			this.comboBoxDatabase.Size = new System.Drawing.Size(246, 21);
			this.comboBoxDatabase.TabIndex = 34;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label2.Location = new System.Drawing.Point(12, 29);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(51, 17);
			this.label2.TabIndex = 35;
			this.label2.Text = "Database";
			// 
			// tabPageFinish
			// 
			this.tabPageFinish.Controls.Add(this.textBoxDatabaseName);
			this.tabPageFinish.Controls.Add(this.label3);
			this.tabPageFinish.Location = new System.Drawing.Point(4, 22);
			this.tabPageFinish.Name = "tabPageFinish";
			this.tabPageFinish.Size = new System.Drawing.Size(378, 144);
			this.tabPageFinish.TabIndex = 8;
			this.tabPageFinish.Text = FinishText;
			this.tabPageFinish.Visible = false;
			// 
			// textBoxDatabaseName
			// 
			this.textBoxDatabaseName.Location = new System.Drawing.Point(14, 45);
			this.textBoxDatabaseName.Name = "textBoxDatabaseName";
			this.textBoxDatabaseName.Size = new System.Drawing.Size(280, 21);
			this.textBoxDatabaseName.TabIndex = 1;
			this.textBoxDatabaseName.Text = "";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label3.Location = new System.Drawing.Point(12, 29);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(140, 17);
			this.label3.TabIndex = 29;
			this.label3.Text = "Database connection name";
			// 
			// tabPageDirectory
			// 
			this.tabPageDirectory.Controls.Add(this.selectDirectoryBox);
			this.tabPageDirectory.Location = new System.Drawing.Point(4, 22);
			this.tabPageDirectory.Name = "tabPageDirectory";
			this.tabPageDirectory.Size = new System.Drawing.Size(378, 144);
			this.tabPageDirectory.TabIndex = 9;
			this.tabPageDirectory.Text = "Directory";
			// 
			// selectDirectoryBox
			// 
			this.selectDirectoryBox.DirectoryName = "";
			this.selectDirectoryBox.Location = new System.Drawing.Point(13, 31);
			this.selectDirectoryBox.Name = "selectDirectoryBox";
			this.selectDirectoryBox.Size = new System.Drawing.Size(266, 34);
			this.selectDirectoryBox.TabIndex = 0;
			// 
			// tabPagePreview
			// 
			this.tabPagePreview.Controls.Add(this.databaseExplorerBox);
			this.tabPagePreview.Location = new System.Drawing.Point(4, 22);
			this.tabPagePreview.Name = "tabPagePreview";
			this.tabPagePreview.Size = new System.Drawing.Size(378, 144);
			this.tabPagePreview.TabIndex = 10;
			this.tabPagePreview.Text = "Preview";
			// 
			// databaseExplorerBox
			// 
			this.databaseExplorerBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.databaseExplorerBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.databaseExplorerBox.Location = new System.Drawing.Point(0, 0);
			this.databaseExplorerBox.Name = "databaseExplorerBox";
			this.databaseExplorerBox.Size = new System.Drawing.Size(378, 144);
			this.databaseExplorerBox.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.buttonWizard);
			this.tabPage1.Controls.Add(this.textBoxCnString);
			this.tabPage1.Controls.Add(this.label4);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(378, 144);
			this.tabPage1.TabIndex = 11;
			this.tabPage1.Text = "cnstring";
			// 
			// buttonWizard
			// 
			this.buttonWizard.Location = new System.Drawing.Point(12, 176);
			this.buttonWizard.Name = "buttonWizard";
			this.buttonWizard.TabIndex = 23;
			this.buttonWizard.Text = "Wizard";
			this.buttonWizard.Click += new System.EventHandler(this.buttonWizard_Click);
			// 
			// textBoxCnString
			// 
			this.textBoxCnString.Location = new System.Drawing.Point(12, 30);
			this.textBoxCnString.Multiline = true;
			this.textBoxCnString.Name = "textBoxCnString";
			this.textBoxCnString.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxCnString.Size = new System.Drawing.Size(382, 140);
			this.textBoxCnString.TabIndex = 21;
			this.textBoxCnString.Text = "";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.label4.Location = new System.Drawing.Point(10, 16);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(91, 17);
			this.label4.TabIndex = 22;
			this.label4.Text = "Connection string";
			// 
			// DatabaseWizard
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(416, 393);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "DatabaseWizard";
			this.Text = "Database Connection Wizard";
			this.tabControl.ResumeLayout(false);
			this.tabPageProvider.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.tabPageFile.ResumeLayout(false);
			this.tabPageServer.ResumeLayout(false);
			this.tabPageDatabase.ResumeLayout(false);
			this.tabPageFinish.ResumeLayout(false);
			this.tabPageDirectory.ResumeLayout(false);
			this.tabPagePreview.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
		}
		#endregion

		

		/// <summary>
		/// Same provider-to-filter mapping as the File step's automatic dialog; a cancelled dialog
		/// leaves the current path unchanged.
		/// </summary>
		private void buttonSelectFile_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			switch (database.DataProvider)
			{
				case DataProviderEnum.Access:
					openFileDialog.Filter = "Access database|*.mdb";
					break;
				case DataProviderEnum.Excel:
					openFileDialog.Filter = "Excel|*.xls";
					break;
				case DataProviderEnum.DBASE:
					openFileDialog.Filter = "DBase|*.dbf";
					break;
				case DataProviderEnum.FoxPro:
					openFileDialog.Filter = "DBase|*.dbf";
					break;
				case DataProviderEnum.Text:
					openFileDialog.Filter = "Text files (*.txt)|*.txt|Lists (*.lst)|*.lst|Comma separated (*.csv)|*.csv|All files (*.*)|*.*";
					break;
			}
			if (openFileDialog.ShowDialog()==DialogResult.OK)
				this.textBoxFileName.Text = openFileDialog.FileName;
			openFileDialog.Dispose();
		}

		/// <summary>
		/// Its return value is written into the connection string box by both the cnstring step and
		/// the Wizard button.
		/// </summary>
		public string DataLinkWizard()
		{
			return null;
		}

		private void buttonWizard_Click(object sender, System.EventArgs e)
		{
			// Overwrites whatever connection string the user has typed.
			this.textBoxCnString.Text = this.DataLinkWizard();
		}
	}
}
