/*
 * Builds the settings dialog in code, with three tab pages laid out row by row through AddRow.
 * Each time the form becomes visible, ReadSettings copies AppGlobals.Settings into the controls
 * and selects the tab given by Page. OK copies the controls back, switches the resolver's DNS
 * servers at once, saves the file and closes with DialogResult.OK. Cancel closes without writing
 * anything, and the next showing reloads the stored values, so abandoned edits do not linger.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Common;
using Engine.SMTP;

namespace Verifier
{
	/// <summary>
	/// The settings, on pages: SMTP, verification, domain rules. The values are read from
	/// AppGlobals.Settings each time the dialog is shown; OK keeps the changes.
	/// </summary>
	public class SettingsDlg : DialogBase
	{
		/// <summary>
		/// The tab index to open on: 0 for SMTP, 1 for Verification and 2 for Domain Rules. Set it
		/// before the dialog is shown, because it is applied when the dialog becomes visible.
		/// </summary>
		public int Page;
		private TabControl tabControl = new TabControl();
		private TextBox textBoxMailFrom = new TextBox(), textBoxHelo = new TextBox();
		private TextBox textBoxPrimaryDns = new TextBox(), textBoxSecondaryDns = new TextBox();
		private NumericUpDown upDownThreads = new NumericUpDown(), upDownTimeout = new NumericUpDown();
		private NumericUpDown upDownGoodDays = new NumericUpDown(), upDownBadDays = new NumericUpDown();
		private RadioButton radioButtonDnsTcpIp = new RadioButton(), radioButtonDnsServers = new RadioButton();
		private CheckBox checkBoxCheckConnection = new CheckBox(), checkBoxGood = new CheckBox(), checkBoxBad = new CheckBox();
		private CheckBox checkBoxSkipJustBlocked = new CheckBox(), checkBoxDisableVisibility = new CheckBox();
		private DomainRulesBox domainRulesBox = new DomainRulesBox();
		private Button buttonOK = new Button(), buttonCancel = new Button();

		public SettingsDlg()
		{
			Text = "Settings";
			ClientSize = new Size(460, 384);
			TabPage smtp = new TabPage("SMTP"), verification = new TabPage("Verification"), rules = new TabPage("Domain Rules");
			// Each page has its own column of rows starting at 12 pixels, so y restarts for the
			// second page.
			int y = 12;
			AddRow(smtp, "MAIL FROM", textBoxMailFrom, ref y);
			AddRow(smtp, "HELO domain", textBoxHelo, ref y);
			// These limits match the clamping in ReadSettings; a value outside Minimum and Maximum
			// would make NumericUpDown.Value throw.
			upDownThreads.Minimum = 1;
			upDownThreads.Maximum = 100;
			AddRow(smtp, "Threads", upDownThreads, ref y);
			upDownTimeout.Minimum = 1;
			upDownTimeout.Maximum = 600;
			AddRow(smtp, "Timeout, seconds", upDownTimeout, ref y);
			radioButtonDnsTcpIp.Text = "DNS servers from the TCP/IP settings";
			AddRow(smtp, null, radioButtonDnsTcpIp, ref y);
			radioButtonDnsServers.Text = "These DNS servers:";
			AddRow(smtp, null, radioButtonDnsServers, ref y);
			AddRow(smtp, "Primary DNS", textBoxPrimaryDns, ref y);
			AddRow(smtp, "Secondary DNS", textBoxSecondaryDns, ref y);
			checkBoxCheckConnection.Text = "Check the connection before a verification";
			AddRow(smtp, null, checkBoxCheckConnection, ref y);
			// Keeps the two server boxes enabled only while "These DNS servers" is chosen.
			radioButtonDnsServers.CheckedChanged += new EventHandler(radioButtonDnsServers_CheckedChanged);

			y = 12;
			checkBoxGood.Text = "Don't check good addresses verified within, days:";
			AddRow(verification, null, checkBoxGood, ref y);
			upDownGoodDays.Maximum = 3650;
			AddRow(verification, null, upDownGoodDays, ref y);
			checkBoxBad.Text = "Don't check bad addresses verified within, days:";
			AddRow(verification, null, checkBoxBad, ref y);
			upDownBadDays.Maximum = 3650;
			AddRow(verification, null, upDownBadDays, ref y);
			checkBoxSkipJustBlocked.Text = "Skip the domains that have just blocked the verification";
			AddRow(verification, null, checkBoxSkipJustBlocked, ref y);
			checkBoxDisableVisibility.Text = "Don't show the progress window";
			AddRow(verification, null, checkBoxDisableVisibility, ref y);

			domainRulesBox.Dock = DockStyle.Fill;
			rules.Controls.Add(domainRulesBox);

			tabControl.TabPages.AddRange(new TabPage[] { smtp, verification, rules });
			tabControl.SetBounds(6, 6, 448, 334);
			buttonOK.Text = "OK";
			buttonOK.SetBounds(290, 350, 75, 26);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(375, 350, 75, 26);
			Controls.AddRange(new Control[] { tabControl, buttonOK, buttonCancel });
			// Enter runs buttonOK_Click and Escape presses Cancel, whose DialogResult closes the
			// form.
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
		}

		/// <summary>
		/// Each row is 28 pixels high. A labelled row puts the label at x 10 and the control at x
		/// 140, 280 wide, while a row without a label gives the control the full 410 width. For
		/// example, the SMTP rows start at y 12, 40, 68 and so on.
		/// </summary>
		private static void AddRow(Control page, string label, Control control, ref int y)
		{
			if (label != null)
			{
				Label text = new Label();
				text.Text = label;
				text.SetBounds(10, y + 2, 120, 18);
				page.Controls.Add(text);
				control.SetBounds(140, y, 280, 20);
			}
			else
				control.SetBounds(10, y, 410, 20);
			page.Controls.Add(control);
			y += 28;
		}

		private void radioButtonDnsServers_CheckedChanged(object sender, EventArgs e)
		{
			textBoxPrimaryDns.Enabled = textBoxSecondaryDns.Enabled = radioButtonDnsServers.Checked;
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			// The values are re-read on every showing, so edits left by a cancelled visit are
			// replaced by the stored settings.
			if (Visible)
				ReadSettings();
			base.OnVisibleChanged(e);
		}

		private void ReadSettings()
		{
			Settings settings = AppGlobals.Settings;
			SMTPSettings smtp = settings.SMTPSettings;
			textBoxMailFrom.Text = smtp.MailFROM;
			textBoxHelo.Text = smtp.DomainForHELO;
			// Values from the file are clamped to the control ranges, so an INI value such as
			// ThreadsCount 0 shows as 1 instead of throwing.
			upDownThreads.Value = Math.Max(1, Math.Min(100, smtp.ThreadsCount));
			upDownTimeout.Value = Math.Max(1, Math.Min(600, smtp.Timeout));
			radioButtonDnsTcpIp.Checked = smtp.DnsFromTcpIp;
			radioButtonDnsServers.Checked = !smtp.DnsFromTcpIp;
			textBoxPrimaryDns.Text = smtp.PrimaryDNS;
			textBoxSecondaryDns.Text = smtp.SecondaryDNS;
			// Set directly as well, since CheckedChanged may not fire when the radio state does
			// not change.
			textBoxPrimaryDns.Enabled = textBoxSecondaryDns.Enabled = !smtp.DnsFromTcpIp;
			checkBoxCheckConnection.Checked = smtp.CheckConnection;
			checkBoxGood.Checked = settings.DontCheckGoodEmailsWithin;
			// Only the upper limit of 3650 days is applied here.
			upDownGoodDays.Value = Math.Min(3650, settings.DontCheckGoodEmailsWithinDays);
			checkBoxBad.Checked = settings.DontCheckBadEmailsWithin;
			upDownBadDays.Value = Math.Min(3650, settings.DontCheckBadEmailsWithinDays);
			checkBoxSkipJustBlocked.Checked = settings.SkipJustBlocked;
			checkBoxDisableVisibility.Checked = settings.DisableVisibility;
			domainRulesBox.Bind(AppGlobals.DomainRules);
			tabControl.SelectedIndex = Page;
		}

		/// <summary>
		/// Writes every control back into the shared settings object, so the rest of the program
		/// sees the new values before the file is saved.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			Settings settings = AppGlobals.Settings;
			SMTPSettings smtp = settings.SMTPSettings;
			smtp.MailFROM = textBoxMailFrom.Text.Trim();
			smtp.DomainForHELO = textBoxHelo.Text.Trim();
			smtp.ThreadsCount = (int)upDownThreads.Value;
			smtp.Timeout = (int)upDownTimeout.Value;
			smtp.DnsFromTcpIp = radioButtonDnsTcpIp.Checked;
			smtp.PrimaryDNS = textBoxPrimaryDns.Text.Trim();
			smtp.SecondaryDNS = textBoxSecondaryDns.Text.Trim();
			smtp.CheckConnection = checkBoxCheckConnection.Checked;
			settings.DontCheckGoodEmailsWithin = checkBoxGood.Checked;
			settings.DontCheckGoodEmailsWithinDays = (int)upDownGoodDays.Value;
			settings.DontCheckBadEmailsWithin = checkBoxBad.Checked;
			settings.DontCheckBadEmailsWithinDays = (int)upDownBadDays.Value;
			settings.SkipJustBlocked = checkBoxSkipJustBlocked.Checked;
			settings.DisableVisibility = checkBoxDisableVisibility.Checked;
			// The resolver switches at once. A blank primary or secondary server is carried in the
			// list but skipped by Query.
			Engine.DNS.DnsResolver.DnsServers = smtp.DnsFromTcpIp ? Engine.DNS.DnsResolver.GetSystemDnsServers()
				: new string[] { smtp.PrimaryDNS, smtp.SecondaryDNS };
			settings.Save();
			// Setting DialogResult closes a modal dialog and reports OK to the caller.
			DialogResult = DialogResult.OK;
		}
	}
}
