/*
 * Checks the settings dialog and the domain rules page. The settings test fills fields found by
 * their private control names, then reloads the settings file to prove that OK wrote them and that
 * Cancel left the in-memory settings unchanged. The rules test adds, edits, applies and removes a
 * rule, checking the rules file, the list view and a verification log after each step.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Common;
using Verifier;
using Xunit;

namespace Tests
{
	public class SettingsTests
	{
		public SettingsTests()
		{
			App.Init();
		}

		[Fact]
		public void OkKeepsTheSettingsInTheFileAndCancelDropsThem()
		{
			int page = -1;
			using (new Modal(form =>
			{
				page = App.Field<TabControl>(form, "tabControl").SelectedIndex;
				App.Field<TextBox>(form, "textBoxMailFrom").Text = "me@good.test";
				App.Field<NumericUpDown>(form, "upDownThreads").Value = 7;
				App.Field<CheckBox>(form, "checkBoxGood").Checked = true;
				App.Field<NumericUpDown>(form, "upDownGoodDays").Value = 12;
				return Modal.Press(form, "OK");
			}))
			{
				// Page chooses the tab the dialog opens on. The callback records SelectedIndex so
				// that the assertion can show the choice was applied.
				AppGlobals.settingsDlg.Page = 1;
				AppGlobals.settingsDlg.ShowDialog();
			}
			Assert.Equal(1, page);
			Settings saved = Settings.Load(FileNames.Settings);
			Assert.Equal("me@good.test", saved.SMTPSettings.MailFROM);
			Assert.Equal(7, saved.SMTPSettings.ThreadsCount);
			Assert.True(saved.DontCheckGoodEmailsWithin);
			Assert.Equal(12, saved.DontCheckGoodEmailsWithinDays);
			Assert.False(saved.SMTPSettings.DnsFromTcpIp);
			Assert.Equal("127.0.0.1", saved.SMTPSettings.PrimaryDNS);

			using (new Modal(form =>
			{
				App.Field<TextBox>(form, "textBoxMailFrom").Text = "other@good.test";
				return Modal.Press(form, "Cancel");
			}))
				AppGlobals.settingsDlg.ShowDialog();
			Assert.Equal("me@good.test", AppGlobals.Settings.SMTPSettings.MailFROM);
		}

		/// <summary>
		/// Fills the rule dialog and presses OK; after a message, presses Cancel.
		/// </summary>
		private static Func<Form, bool> RuleDialog(string domain, int action, List<string> messages)
		{
			// Marks that OK has been clicked once. If the rule dialog is still open after that,
			// validation refused it, and Cancel is pressed only once a message newer than before
			// has been recorded.
			bool pressed = false;
			int before = messages.Count;
			return form =>
			{
				if (!(form is DomainRuleDlg))
				{
					messages.Add(Modal.Text(form));
					return Modal.Press(form, "OK");
				}
				if (pressed)
					return messages.Count > before && Modal.Press(form, "Cancel");
				Modal.Find<TextBox>(form, t => true).Text = domain;
				// A negative action leaves the combo box unselected, which provokes the
				// missing-action message.
				if (action >= 0) Modal.Find<ComboBox>(form, c => true).SelectedIndex = action;
				pressed = Modal.Press(form, "OK");
				return false;
			};
		}

		[Fact]
		public void DomainRulesAreAddedEditedSavedAppliedAndDeleted()
		{
			DomainRulesBox box = new DomainRulesBox();
			Form page = new Form();
			page.Controls.Add(box);
			page.Show();
			box.Bind(AppGlobals.DomainRules);
			List<string> messages = new List<string>();
			bool edited = false;
			using (new Modal(RuleDialog("", -1, messages)))
				box.Add();
			Assert.Contains("Please, enter domain!", messages[0]);
			using (new Modal(RuleDialog("x.test", -1, messages)))
				box.Add();
			Assert.Contains("Please, select action!", messages[1]);
			using (new Modal(RuleDialog("x.test", (int)DomainAction.MarkGood, messages)))
				box.Add();
			// A valid rule adds no third message, and the saved rules file already holds the rule.
			Assert.Equal(2, messages.Count);
			Assert.Equal(DomainAction.MarkGood, DomainRules.Deserialize(FileNames.DomainRules)["x.test"].Action);

			using (new Modal(form =>
			{
				Modal.Find<ComboBox>(form, c => true).SelectedIndex = (int)DomainAction.MarkBad;
				edited = true;
				return Modal.Press(form, "OK");
			}))
				box.Edit();
			Assert.True(edited);
			Assert.Equal(DomainAction.MarkBad, DomainRules.Deserialize(FileNames.DomainRules)["x.test"].Action);
			Assert.Equal("Mark as Bad", box.listView.Items[0].SubItems[1].Text);
			// With the MarkBad rule in place, verifying an address in x.test logs Domain Rule
			// where a server name would otherwise appear.
			App.Verify("someone@x.test");
			Assert.Contains("someone@x.test\tDomain Rule\tMarked as Bad", App.Read(AppGlobals.SimpleSource.FileNameLog));
			Assert.Equal("Unknown error", AppGlobals.SendingResults[2].Name);
			Assert.Equal(DomainAction.MarkBad, AppGlobals.DomainRules.Clone()[0].Action);

			using (new Modal("OK"))
				box.Remove();
			Assert.Empty(DomainRules.Deserialize(FileNames.DomainRules));
			Assert.Empty(box.listView.Items);
			page.Dispose();
		}
	}
}
