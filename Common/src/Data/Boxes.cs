/*
 * Reusable controls for browsing databases and showing verification counts. DatabasesBox keeps its
 * rows in the same order as the Databases list it was opened with and relies on that match to edit
 * by index. After each accepted New or Edit it calls Serialize on that list. DatabaseExplorerBox
 * joins a TablesBox to a FieldsBox and fills in a table's fields as the selection changes, while
 * TableBox previews a table's first rows through DynTable. The rest are small input and display
 * boxes.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
	/// <summary>
	/// The user's database connections; New and Edit go through the DatabaseWizard.
	/// </summary>
	public class DatabasesBox : UserControl
	{
		public ListView listView = new ListView();
		public DatabaseWizard DatabaseWizard = new DatabaseWizard();
		private ToolBar toolBar = new ToolBar();
		private ToolBarButton buttonNew = new ToolBarButton("New");
		private ToolBarButton buttonEdit = new ToolBarButton("Edit");
		/// <summary>
		/// Set by Open; New and Edit use it, so Open must be called first.
		/// </summary>
		private Databases databases;

		public DatabasesBox()
		{
			listView.Dock = DockStyle.Fill;
			listView.View = View.Details;
			listView.FullRowSelect = true;
			listView.HideSelection = false;
			listView.MultiSelect = false;
			listView.Columns.Add("Name", 200, HorizontalAlignment.Left);
			listView.Columns.Add("Provider", 90, HorizontalAlignment.Left);
			listView.Columns.Add("Server or file", 130, HorizontalAlignment.Left);
			listView.DoubleClick += new EventHandler(listView_DoubleClick);
			toolBar.Appearance = ToolBarAppearance.Flat;
			toolBar.TextAlign = ToolBarTextAlign.Right;
			toolBar.Buttons.AddRange(new ToolBarButton[] { buttonNew, buttonEdit });
			toolBar.ButtonClick += new ToolBarButtonClickEventHandler(toolBar_ButtonClick);
			Controls.Add(listView);
			Controls.Add(toolBar);
		}

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			Edit();
		}

		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// Any button other than New means Edit.
			if (e.Button == buttonNew) New(); else Edit();
		}

		public void Open(Databases databases)
		{
			this.databases = databases;
			listView.Items.Clear();
			// Row i shows databases[i]; Edit depends on this order.
			foreach (Database database in databases)
				listView.Items.Add(GetItem(database));
			// Selects the first row so that Edit works without a click.
			if (listView.Items.Count > 0)
				listView.Items[0].Selected = true;
		}

		private ListViewItem GetItem(Database database)
		{
			return new ListViewItem(new string[] { database.Name, database.DataProvider.ToString(), database.DataSource });
		}

		public string SelectedListViewItem
		{
			// The first column's text, which is the database name; null when nothing is selected.
			get { return listView.SelectedItems.Count > 0 ? listView.SelectedItems[0].Text : null; }
		}

		public void SelectDatabase(string name)
		{
			foreach (ListViewItem item in listView.Items)
				item.Selected = item.Text == name;
		}

		public void New()
		{
			Database database = new Database();
			// The wizard gets the whole list along with the new entry.
			if (DatabaseWizard.New(database, databases) == DialogResult.OK)
			{
				// Added only after OK and appended at the end, matching the new row added below.
				databases.Add(database);
				databases.Serialize();
				listView.Items.Add(GetItem(database));
				SelectDatabase(database.Name);
			}
		}

		public void Edit()
		{
			// With nothing selected, as after a double-click on empty space, nothing happens.
			if (listView.SelectedIndices.Count < 1) return;
			int index = listView.SelectedIndices[0];
			// The wizard edits a clone, so Cancel leaves the stored connection untouched.
			Database database = (Database)DBSource.BinaryClone(databases[index]);
			if (DatabaseWizard.Edit(database, databases) == DialogResult.OK)
			{
				// Stored back at the same index, which keeps rows and list entries aligned.
				databases[index] = database;
				databases.Serialize();
				// The row is replaced rather than edited, so all three columns are refreshed.
				listView.Items[index] = GetItem(databases[index]);
				listView.Items[index].Selected = true;
			}
		}
	}

	/// <summary>
	/// The tables of a database.
	/// </summary>
	public class TablesBox : UserControl
	{
		public ListView listView = new ListView();

		public TablesBox()
		{
			listView.Dock = DockStyle.Fill;
			listView.View = View.Details;
			listView.FullRowSelect = true;
			listView.HideSelection = false;
			listView.MultiSelect = false;
			listView.Columns.Add("Tables", 140, HorizontalAlignment.Left);
			Controls.Add(listView);
		}

		public string SelectedTableName
		{
			// null when no table is selected.
			get { return listView.SelectedItems.Count > 0 ? listView.SelectedItems[0].Text : null; }
		}
	}

	/// <summary>
	/// The tables of a database on the left; the fields and rows of the selected one beside.
	/// </summary>
	public class DatabaseExplorerBox : UserControl
	{
		public TablesBox tablesBox = new TablesBox();
		private FieldsBox fieldsBox = new FieldsBox();
		private Database database;

		public DatabaseExplorerBox()
		{
			tablesBox.Dock = DockStyle.Left;
			tablesBox.Width = 150;
			fieldsBox.Dock = DockStyle.Fill;
			tablesBox.listView.SelectedIndexChanged += new EventHandler(tablesBox_SelectedIndexChanged);
			Controls.Add(fieldsBox);
			Controls.Add(tablesBox);
		}

		private void tablesBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Any failure while loading the table's fields goes to ExMgr.Alert: it is logged and
			// handed to the alert handler, with no dialog.
			try
			{
				string name = tablesBox.SelectedTableName;
				// Deselecting also raises the event with no selected item, and that case is
				// skipped.
				if (name != null)
					fieldsBox.Open(database, name, database.GetTable(name).Fields);
			}
			catch (Exception ex)
			{
				ExMgr.Alert(ex);
			}
		}

		public void Open(Database database)
		{
			this.database = database;
			tablesBox.listView.Items.Clear();
			// Replaces the table list; the fields box keeps showing the previous table until a new
			// one is selected.
			foreach (string name in database.GetTableNames())
				tablesBox.listView.Items.Add(name);
		}
	}

	/// <summary>
	/// The first rows of a table.
	/// </summary>
	public class TableBox : UserControl
	{
		/// <summary>
		/// Static, so it applies to every TableBox.
		/// </summary>
		public static int PreviewRows = 100;
		private DataGrid dataGrid = new DataGrid();

		public TableBox()
		{
			dataGrid.Dock = DockStyle.Fill;
			dataGrid.ReadOnly = true;
			dataGrid.CaptionVisible = false;
			Controls.Add(dataGrid);
		}

		public void Open(Database database, string tableName)
		{
			DynTable table = new DynTable();
			using (DbConnection cn = database.Connect())
			{
				// No filter; ordered by "1", the first column's position.
				table.Open(cn, database.GetCmdTableName(tableName), "*", "", "1");
				// The DataTable is filled before the connection is disposed, so the grid keeps its
				// rows afterwards.
				dataGrid.DataSource = table.GetDataTable(0, PreviewRows);
			}
		}
	}

	public class SelectDirectoryBox : UserControl
	{
		private TextBox textBox = new TextBox();
		private Button button = new Button();

		public SelectDirectoryBox()
		{
			textBox.SetBounds(8, 8, 300, 20);
			button.SetBounds(314, 7, 30, 22);
			button.Text = "...";
			button.Click += new EventHandler(button_Click);
			Controls.Add(textBox);
			Controls.Add(button);
		}

		private void button_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			// The dialog starts at the typed path; on Cancel the text is left as it was.
			dialog.SelectedPath = textBox.Text;
			if (dialog.ShowDialog() == DialogResult.OK)
				textBox.Text = dialog.SelectedPath;
		}

		public string DirectoryName
		{
			get { return textBox.Text; }
			set { textBox.Text = value; }
		}
	}

	public class RenameBox : UserControl
	{
		private Label labelOld = new Label();
		private TextBox textBoxNew = new TextBox();

		public RenameBox()
		{
			Label label1 = new Label(), label2 = new Label();
			label1.Text = "Old name";
			label1.SetBounds(8, 10, 70, 18);
			labelOld.SetBounds(80, 10, 170, 18);
			label2.Text = "New name";
			label2.SetBounds(8, 40, 70, 18);
			textBoxNew.SetBounds(80, 38, 170, 20);
			Controls.AddRange(new Control[] { label1, labelOld, label2, textBoxNew });
			Size = new Size(260, 80);
		}

		public string OldName
		{
			get { return labelOld.Text; }
			// Also fills in the new name, so leaving the box unchanged keeps the old name.
			set { labelOld.Text = value; textBoxNew.Text = value; }
		}

		public string NewName
		{
			get { return textBoxNew.Text; }
			set { textBoxNew.Text = value; }
		}
	}

	/// <summary>
	/// Counts of new, good and bad addresses.
	/// </summary>
	public class EmailStatisticsBox : UserControl
	{
		public ListView listView = new ListView();

		public EmailStatisticsBox()
		{
			listView.Dock = DockStyle.Fill;
			listView.View = View.Details;
			listView.Columns.Add("Addresses", 200, HorizontalAlignment.Left);
			listView.Columns.Add("Count", 100, HorizontalAlignment.Right);
			Controls.Add(listView);
		}

		public bool SetCheckBoxes
		{
			set { listView.CheckBoxes = value; }
		}

		/// <summary>
		/// statescnt is indexed by result code: 0 counts as New, 1 as Good, and every higher code
		/// as Bad, while count is the total shown. For example, {5, 10, 2, 3} with 20 gives New 5,
		/// Good 10, Bad 5 and Total 20. The array needs at least two entries.
		/// </summary>
		public void Open(int[] statescnt, int count)
		{
			int bad = 0;
			for (int i = 2; i < statescnt.Length; i++)
				bad += statescnt[i];
			// Cleared first, so repeated Opens do not stack rows.
			listView.Items.Clear();
			string[,] rows = { { "New", statescnt[0].ToString() }, { "Good", statescnt[1].ToString() },
				{ "Bad", bad.ToString() }, { "Total", count.ToString() } };
			for (int i = 0; i < rows.GetLength(0); i++)
				listView.Items.Add(new ListViewItem(new string[] { rows[i, 0], rows[i, 1] }));
		}
	}
}
