/*
 * Exercises the box that holds the list of addresses to check: importing addresses from a file,
 * saving the list and its good and bad results, and starting a run that shows a progress dialog.
 * Each test gets a new SimpleSourceBox bound to AppGlobals.SimpleSource, whose source file the
 * constructor seeds with one address, so every file assertion starts from that line. File and
 * message dialogs are answered by a Modal, which has to exist before the call that opens them,
 * because those calls block until the dialog closes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Verifier;
using Xunit;

namespace Tests
{
	public class ListTests
	{
		private SimpleSourceBox box = new SimpleSourceBox();
		private string folder = Path.Combine(Path.GetTempPath(), "verifier-list-tests");

		public ListTests()
		{
			App.Init();
			Directory.CreateDirectory(folder);
			// The import test expects imported addresses to be appended after this line, so the
			// file is written before Bind.
			File.WriteAllText(AppGlobals.SimpleSource.FileNameSource, "first@good.test\r\n");
			box.Bind(AppGlobals.SimpleSource);
		}

		[Fact]
		public void ImportAddsTheAddressesFoundAndSaysWhenThereAreNone()
		{
			string file = Path.Combine(folder, "contacts.html");
			// The assertion below expects only the mailto address and the plain address to be
			// added, with not@all left out.
			File.WriteAllText(file, "<a href=\"mailto:Ann.Lee@good.test\">Ann</a>, bob@example.org; not@all");
			using (new Modal(Modal.FileDialog(file)))
				box.OpenFile();
			Assert.Equal("first@good.test\r\nAnn.Lee@good.test\r\nbob@example.org\r\n", File.ReadAllText(AppGlobals.SimpleSource.FileNameSource));

			File.WriteAllText(file, "nothing here");
			using (Modal modal = new Modal("OK"))
			{
				// A file with no address in it raises a message box, answered with OK, and leaves
				// the list text exactly as it was.
				box.Import(new string[] { file });
				Assert.Contains("No email addresses were found.", modal.All);
			}
			Assert.Equal("first@good.test\r\nAnn.Lee@good.test\r\nbob@example.org\r\n", App.Field<TextBox>(box, "textBoxEmails").Text);
		}

		[Fact]
		public void SaveWritesTheListTheGoodAndTheBadAddresses()
		{
			File.WriteAllText(AppGlobals.SimpleSource.FileNameGood, "known@good.test\r\n");
			File.WriteAllText(AppGlobals.SimpleSource.FileNameBad, "nobody@good.test\r\n");
			box.Bind(AppGlobals.SimpleSource);
			string file = Path.Combine(folder, "saved.txt");
			using (new Modal(Modal.FileDialog(file)))
			{
				File.Delete(file);
				box.SaveSourceToFile();
				Assert.Equal("first@good.test\r\n", File.ReadAllText(file));
				File.Delete(file);
				box.SaveGoodToFile();
				Assert.Equal("known@good.test\r\n", File.ReadAllText(file));
				File.Delete(file);
				box.SaveBadToFile();
				Assert.Equal("nobody@good.test\r\n", File.ReadAllText(file));
			}
		}

		[Fact]
		public void StartShowsTheProgressAndThenTheGoodAddresses()
		{
			Form owner = new Form();
			owner.Controls.Add(box);
			owner.Show();
			AppGlobals.MainForm = new MainForm();
			AppGlobals.Settings.DisableVisibility = false;
			App.Field<TextBox>(box, "textBoxEmails").Text = "known@good.test\r\nwrong";
			string processed = null;
			using (new Modal(form =>
			{
				// Returns false until the run has finished, meaning Start is enabled again and
				// Stop is disabled on the progress dialog, so Modal keeps checking on later ticks.
				if (!(form is SMTPProgressDlg) || !App.Field<ToolBarButton>(box, "toolBarButtonStart").Enabled || ((SMTPProgressDlg)form).buttonStop.Enabled) return false;
				processed = string.Join(",", new[] { "LabelTotal", "LabelProcessed", "LabelSucc", "LabelErr" }.Select(n => form.Controls[n].Text));
				form.Close();
				return true;
			}))
			{
				box.Start();
			}
			Modal.Pump(() => !AppGlobals.Conveyer.Busy);
			Assert.Equal("2,2,1,1", processed);
			Assert.Equal("known@good.test", App.Field<TextBox>(box, "textBoxGood").Text.Trim());
			owner.Dispose();
			AppGlobals.MainForm.Dispose();
		}
	}
}
