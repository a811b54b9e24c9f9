/*
 * xUnit tests that drive the database features against a local MariaDB database named
 * verifier_test. Before every test, the shared app settings are reset through App.Init and a
 * contacts table is rebuilt with three plain rows and 27 rows already coded 1 with a log. Dialogs
 * that open during a test are answered by callbacks given to Modal; these read the shown form and
 * its current tab, set fields (some private, through reflection) and press buttons. Each test then
 * checks the UI and what was written to the table or to the saved sources file.
 */
using System;
using System.Data.Odbc;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Common;
using Verifier;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Database sources against MariaDB (database verifier_test, user verifier) through the OLE DB
	/// stand-in.
	/// </summary>
	public class DatabaseTests
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so this runs before every test and each test
		/// starts from the same 30-row table.
		/// </summary>
		public DatabaseTests()
		{
			App.Init();
			Sql("DROP TABLE IF EXISTS contacts");
			Sql("CREATE TABLE contacts (Email VARCHAR(100), Date DATETIME, Code INT, Result VARCHAR(100), Description VARCHAR(200), " +
				"SMTPServer VARCHAR(100), SMTPServerReply VARCHAR(200), VerifyLog TEXT)");
			// Two addresses on good.test and one value, 'wrong', that is not an address.
			Sql("INSERT INTO contacts (Email) VALUES ('known@good.test'), ('nobody@good.test'), ('wrong')");
			for (int i = 0; i < 27; i++)
				Sql("INSERT INTO contacts (Email, Code, VerifyLog) VALUES ('z" + i.ToString("00") + "@x.test', 1, 'log " + i + "')");
		}

		private static object Sql(string sql)
		{
			using (OdbcConnection cn = new OdbcConnection("Driver={MariaDB Unicode};Server=127.0.0.1;UID=verifier;PWD=verifier;Database=verifier_test"))
			{
				cn.Open();
				// ExecuteScalar gives the first column of the first row: DBNull.Value for an SQL
				// NULL and null for statements that return no rows. Each call opens and closes its
				// own connection.
				return new OdbcCommand(sql, cn).ExecuteScalar();
			}
		}

		private static DBSource Source()
		{
			Database database = new Database();
			database.Name = "test";
			database.DataProvider = DataProviderEnum.MYSQL;
			database.DataSource = "127.0.0.1";
			database.UserID = database.Password = "verifier";
			database.InitConnectionString();
			// Appended after InitConnectionString so the connection selects the test database.
			database.cnstring += ";DATABASE=verifier_test";
			DBSource source = new DBSource();
			source.Name = "contacts";
			source.Database = database;
			source.Table = database.GetTable("contacts");
			// Each field maps to the column of the same name, except Log, which maps to VerifyLog;
			// the table built above has a column for every mapping.
			foreach (FieldMapping mapping in source.FieldMappings)
				mapping.TableField = mapping.Name == "Log" ? "VerifyLog" : mapping.Name;
			return source;
		}

		[Fact]
		public void TheWizardConnectsToMySqlAndNamesTheDatabase()
		{
			Database database = new Database();
			Databases databases = new Databases();
			string done = "";
			bool other = false;
			Func<Form, bool> answer = form =>
			{
				DatabaseWizard wizard = form as DatabaseWizard;
				// Forms other than the wizard, such as message boxes, are answered with OK.
				if (wizard == null) return Modal.Press(form, "OK");
				string step = Modal.Find<TabControl>(form, t => true).SelectedTab.Text;
				// A tab already handled is skipped until the wizard moves on, so each step is
				// filled and pressed once.
				if (done.EndsWith(step + ";")) return false;
				Func<string, object> field = name => typeof(DatabaseWizard).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(wizard);
				// The MySQL choice leads through Server and Database, while Other leads through
				// the cnstring tab instead, as the two done strings below show.
				if (step == "Provider") (other ? wizard.radioButtonOther : wizard.radioButtonMySQL).Checked = true;
				if (step == "cnstring") ((TextBox)field("textBoxCnString")).Text = "Provider=MySQLProv;Data Source=127.0.0.1;User Id=verifier;Password=verifier;Database=verifier_test";
				if (step == "Server")
				{
					((TextBox)field("textBoxServerName")).Text = "127.0.0.1";
					((TextBox)field("textBoxUserName")).Text = ((TextBox)field("textBoxPassword")).Text = "verifier";
				}
				if (step == "Database") ((ComboBox)field("comboBoxDatabase")).SelectedItem = "verifier_test";
				if (step == "Finish") ((TextBox)field("textBoxDatabaseName")).Text = "Contacts DB";
				done += step + ";";
				Modal.Press(form, step == "Finish" ? "Finish" : "Next >");
				// Returns true only once Finish has been pressed.
				return step == "Finish";
			};
			using (new Modal(answer))
				Assert.Equal(DialogResult.OK, new DatabaseWizard().New(database, databases));
			// The MySQL path never shows the cnstring tab.
			Assert.Equal("Provider;Server;Database;Preview;Finish;", done);
			Assert.Equal("Contacts DB", database.Name);
			Assert.Contains("contacts", database.GetTableNames());

			// An Other data source is given by its connection string.
			database = new Database();
			done = "";
			other = true;
			using (new Modal(answer))
				Assert.Equal(DialogResult.OK, new DatabaseWizard().New(database, databases));
			Assert.Equal("Provider;cnstring;Preview;Finish;", done);
			Assert.Contains("contacts", database.GetTableNames());
		}

		[Fact]
		public void ARunWritesTheResultsIntoTheMappedColumns()
		{
			DBSource source = Source();
			RecipientsSource recipients = new RecipientsSource();
			recipients.Type = RecipientsSourceType.Database;
			recipients.DBSource = source;
			AppGlobals.Registration = new Common.Registration("vendor-site.example", "EV", "verifier", AppGlobals.HKEY);
			// Only the three plain rows and the recent row remain, so four addresses are counted.
			Sql("DELETE FROM contacts WHERE Email LIKE 'z%'");
			Sql("INSERT INTO contacts (Email, Code, Date) VALUES ('recent@x.test', 1, NOW())");
			// With this on, the recent row, already coded 1 and dated now, gets no Result written,
			// as the DBNull check below shows.
			AppGlobals.Settings.DontCheckGoodEmailsWithin = true;
			Conveyer run = App.Run(recipients);

			Assert.Equal(4, run.SendMgr.CountTotal);
			Assert.Equal(2, run.SendMgr.CountOK);
			Assert.Equal(DBNull.Value, Sql("SELECT Result FROM contacts WHERE Email = 'recent@x.test'"));
			Assert.Equal(1, Convert.ToInt32(Sql("SELECT Code FROM contacts WHERE Email = 'known@good.test'")));
			Assert.Equal("Bad email address", Sql("SELECT Result FROM contacts WHERE Email = 'nobody@good.test'"));
			// The SMTP dialogue lands in VerifyLog, the column mapped to Log.
			Assert.Contains("RCPT TO:<nobody@good.test>", (string)Sql("SELECT VerifyLog FROM contacts WHERE Email = 'nobody@good.test'"));
			Assert.Equal("mx.good.test", Sql("SELECT SMTPServer FROM contacts WHERE Email = 'known@good.test'"));
			source.GetDBStatistics();
			// GetDBStatistics refills statescnt from the table; only its first four counts are
			// compared.
			Assert.Equal(new[] { 0, 2, 0, 2 }, source.statescnt.Take(4));
		}

		[Fact]
		public void TheSourceWizardMapsATableOfADatabase()
		{
			Sql("DROP TABLE IF EXISTS mailing");
			Sql("CREATE TABLE mailing (Address VARCHAR(100), Code INT, Result VARCHAR(100))");
			Databases databases = new Databases();
			databases.Add(Source().Database);
			// Loaded and cleared, so the new source is expected at index 0 when the file is read
			// back.
			DBSources sources = DBSources.Deserialize(FileNames.DBSources);
			sources.Clear();
			Form form = new Form();
			DBSourceBox box = new DBSourceBox();
			form.Controls.Add(box);
			form.Show();
			box.Bind(databases, sources);
			// Maps contacts, goes back to pick mailing, maps it, then unmaps its Result column.
			string[] steps = { "Database", "Table", "Mapping", "Table", "Database", "Table", "Mapping", "Name", "Mapping", "Name" };
			int k = 0;
			using (new Modal(f =>
			{
				// Message boxes and other windows are closed with OK or, if there is none, with
				// Close.
				if (!(f is DBSourceWizard)) return Modal.Press(f, "OK") || Modal.Press(f, "Close");
				// k counts the handled tabs; a tab that is not the next expected one is left
				// alone, so a repeated call does nothing and the final check of k fails if the
				// wizard goes elsewhere.
				if (k == steps.Length || Modal.Find<TabControl>(f, t => true).SelectedTab.Text != steps[k]) return false;
				k++;
				// Picks: database test at k = 1, table contacts at k = 2, and mailing at k = 4;
				// nothing is picked at k = 6.
				string pick = k == 1 ? "test" : k == 2 ? "contacts" : k == 4 ? "mailing" : null;
				if (pick != null)
					foreach (ListViewItem item in (k == 1 ? ((DatabasesBox)f.Controls.Find("databasesBox", true)[0]).listView : ((DatabaseExplorerBox)f.Controls.Find("databaseExplorerBox", true)[0]).tablesBox.listView).Items)
						item.Selected = item.Text == pick;
				if (k == 7) ((ComboBox)f.Controls.Find("Email", true)[0]).SelectedItem = "Address";
				if (k == 9) ((ComboBox)f.Controls.Find("Result", true)[0]).SelectedItem = "";
				if (k == 10) Modal.Find<TextBox>(f, t => t.Name == "textBoxName").Text = "mailing";
				// Back is pressed at k = 3 (Mapping to Table), k = 4 (Table to Database) and k = 8
				// (Name to Mapping); Finish is pressed at k = 10, and Next everywhere else.
				Modal.Press(f, k == 3 || k == 4 || k == 8 ? "< Back" : k == 10 ? "Finish" : "Next >");
				return k == 10;
			}))
				box.Add();
			Assert.Equal(10, k);
			DBSource added = DBSources.Deserialize(FileNames.DBSources)[0];
			Assert.Equal("mailing", added.Name);
			Assert.Equal("Address", added.FieldMappings["Email"].TableField);
			Assert.Equal("", added.FieldMappings["Date"].TableField);
			// Only mapped columns are selected: Result was unmapped at k = 9, and mailing has none
			// of the other fields, whose mappings stay empty, as Date's does.
			Assert.Equal("SELECT `Address`, `Code` FROM `mailing`", added.SqlText);
			form.Dispose();
		}

		[Fact]
		public void SourcesAreRenamedCountedClearedAndRemoved()
		{
			DBSources sources = DBSources.Deserialize(FileNames.DBSources);
			sources.Clear();
			sources.Add(Source());
			DBSource other = Source();
			other.Name = "other";
			// A second source on a table that does not exist, used below to make Clear fail.
			other.Table.Name = "missing";
			sources.Add(other);
			Form form = new Form();
			DBSourceBox box = new DBSourceBox();
			form.Controls.Add(box);
			form.Show();
			box.Bind(new Databases(), sources);
			// OnButtonClick is protected; invoking it through reflection raises ButtonClick as a
			// real click would, with the button found by its text.
			MethodInfo click = typeof(ToolBar).GetMethod("OnButtonClick", BindingFlags.NonPublic | BindingFlags.Instance);
			Action<string> press = text => click.Invoke(box.toolBar, new object[] { new ToolBarButtonClickEventArgs(box.toolBar.Buttons.Cast<ToolBarButton>().First(b => b.Text == text)) });

			string said = "";
			using (new Modal(f =>
			{
				if (!(f is RenameDBSourceDlg)) { said += Modal.Text(f); return Modal.Press(f, "OK"); }
				TextBox name = Modal.Find<TextBox>(f, t => true);
				// First pass: entering 'other', a name already in use, and pressing OK should
				// bring up a message, whose text is added to said.
				if (said.Length == 0 && name.Text == "contacts") { name.Text = "other"; Modal.Press(f, "OK"); return false; }
				// The new name is typed only after a message has been seen and while the name box
				// is empty.
				if (said.Length == 0 || name.Text != "") return false;
				name.Text = "renamed";
				return Modal.Press(f, "OK");
			}))
				press("Rename");
			Assert.Contains("Can't use a name which is in use", said);
			Assert.Equal("renamed", DBSources.Deserialize(FileNames.DBSources)[0].Name);

			string counts = null;
			using (new Modal(f =>
			{
				counts = string.Join(";", Modal.Find<ListView>(f, l => true).Items.Cast<ListViewItem>().Select(i => i.Text + "=" + i.SubItems[1].Text));
				// The close is posted with BeginInvoke, so the form closes after this callback
				// returns.
				f.BeginInvoke(new MethodInvoker(f.Close));
				return true;
			}))
				press("Statistics");
			// 3 rows have no code and the 27 z rows have code 1.
			Assert.Equal("New=3;Good=27;Bad=0;Total=30", counts);

			press("Clear");
			// The first Clear empties Code and VerifyLog in every row of contacts.
			Assert.Equal(0L, Convert.ToInt64(Sql("SELECT COUNT(*) FROM contacts WHERE Code IS NOT NULL OR VerifyLog IS NOT NULL")));
			box.listView.Items[1].Selected = true;
			// The log's length before the failing Clear, so that only text written after it is
			// matched below.
			int logged = App.Read(ExMgr.Log.FileName).Length;
			using (Modal modal = new Modal("Close"))
			{
				press("Clear");
				// Clear on the source whose table is missing shows an error naming that table, and
				// the error is also written to the log.
				Assert.Contains("missing", modal.All);
			}
			Assert.Matches("Error: .*'verifier_test.missing' doesn't exist", App.Read(ExMgr.Log.FileName).Substring(logged));

			using (new Modal("OK"))
				press("Remove");
			// Remove, confirmed with OK, takes the selected source and leaves only the renamed one
			// in the file.
			Assert.Equal(new[] { "renamed" }, DBSources.Deserialize(FileNames.DBSources).Cast<DBSource>().Select(s => s.Name));
			form.Dispose();
		}

		[Fact]
		public void TheViewPagesThroughTheTableAndShowsTheLogOfARow()
		{
			Form form = new Form();
			form.ClientSize = new System.Drawing.Size(500, 400);
			EmailListBox box = new EmailListBox();
			box.Dock = DockStyle.Fill;
			form.Controls.Add(box);
			form.Show();
			DBSource source = Source();
			TableViewInfo view = new TableViewInfo();
			view.Add(new ColumnViewInfo("Email", true));
			view.Add(new ColumnViewInfo("Code", true));
			// Set before Bind, so the cells get the colour of their code when they are filled.
			box.GetColor = code => AppGlobals.SendingResults[code].Color;
			box.Bind(source.GetTable(), view, source.FieldMappings);

			SourceGrid2.Grid grid = Modal.Find<SourceGrid2.Grid>(box, g => true);
			// Data starts at row 1, with Email in column 1 and Code in column 2.
			Assert.Equal("known@good.test", grid[1, 1].Value);
			box.buttonNext.PerformClick();
			Assert.Equal("nobody@good.test", grid[1, 1].Value);
			box.buttonLast.PerformClick();
			Assert.Equal("z26@x.test", grid[grid.Rows.Count - 1, 1].Value);
			Assert.Equal(AppGlobals.SendingResults[1].Color, grid[1, 1].BackColor);

			// A click on the last row selects it and shows its log; a result updates the row.
			MethodInfo mouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
			// Two pixels inside the last row: with 18 px rows and last = 3, y = 2 + 54 = 56.
			int last = grid.Rows.Count - 1, y = 2;
			for (int r = 0; r < last; r++) y += grid.Rows[r].Height;
			Action click = () => mouseDown.Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 20, y, 0) });
			click();
			Assert.Equal("log 26", Modal.Find<RichTextBox>(box, r => true).Text);
			Assert.Equal("z26@x.test", ((MemFields)box.GetSelectedItems()[0])["Email"].Value);
			MemFields result = new MemFields();
			result.Add("Email", "z26@x.test");
			result.Add("Code", 3);
			result.Add("Log", "log new");
			// A result keyed by Email updates the row for z26: it shows code 3 and that code's
			// colour, and the next click shows the new log.
			box.Update(result);
			Assert.Equal("3", grid[last, 2].Value);
			Assert.Equal(AppGlobals.SendingResults[3].Color, grid[last, 1].BackColor);
			click();
			Assert.Equal("log new", Modal.Find<RichTextBox>(box, r => true).Text);
			// First goes back to the first page.
			box.buttonFirst.PerformClick();
			Assert.Equal("known@good.test", grid[1, 1].Value);
			form.Dispose();
		}
	}
}
