/*
 * Three small windows: a loading notice, an About box, and a connection test that writes each step
 * to a read-only text box. The test needs Open to supply the SMTP settings before StartTest runs.
 * StartTest looks up the MX hosts of the MAIL FROM domain and tries each address of each host in
 * turn on the SMTP port. It stops at the first connection that opens and whose first line can be
 * read without error.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Common;
using Engine.DNS;
using Engine.SMTP;

namespace Verifier
{
	public class WaitDlg : Form
	{
		public WaitDlg()
		{
			FormBorderStyle = FormBorderStyle.FixedSingle;
			// Without a control box the window has no close button, so it can only be closed from
			// code.
			ControlBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(260, 60);
			Text = "Live Email Verifier";
			Label label = new Label();
			label.Text = "Loading, please wait...";
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			Controls.Add(label);
		}
	}

	public class AboutDlg : DialogBase
	{
		public AboutDlg()
		{
			Text = "About";
			ClientSize = new Size(300, 130);
			Label label = new Label();
			label.Text = string.Format("{0}\r\nVersion {1}\r\n\r\n{2}", "Live Email Verifier", Application.ProductVersion, AppGlobals.HomePage);
			label.SetBounds(10, 10, 280, 70);
			Button button = new Button();
			button.Text = "OK";
			button.DialogResult = DialogResult.OK;
			button.SetBounds(112, 92, 75, 26);
			Controls.Add(label);
			Controls.Add(button);
			// The same button is both accept and cancel, so Enter and Esc both close the box with
			// OK.
			AcceptButton = CancelButton = button;
		}
	}

	/// <summary>
	/// Tries the DNS servers and a mail server with the settings, and shows what happened.
	/// </summary>
	public class TestDlg : DialogBase
	{
		public TextBox textBox = new TextBox();
		private SMTPSettings settings;

		public TestDlg()
		{
			Text = "Connection Test";
			ClientSize = new Size(420, 240);
			textBox.Multiline = true;
			textBox.ReadOnly = true;
			textBox.ScrollBars = ScrollBars.Vertical;
			textBox.SetBounds(8, 8, 404, 186);
			Button ok = new Button(), cancel = new Button();
			ok.Text = "Continue";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(250, 204, 75, 26);
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(337, 204, 75, 26);
			Controls.AddRange(new Control[] { textBox, ok, cancel });
			AcceptButton = ok;
			// Continue returns OK and Cancel returns Cancel to the caller of ShowDialog.
			CancelButton = cancel;
		}

		public void Open(SMTPSettings settings)
		{
			// StartTest reads these settings, so Open must be called first.
			this.settings = settings;
		}

		/// <summary>
		/// Looks up the mail servers of the MAIL FROM domain and asks the first that answers.
		/// </summary>
		public void StartTest()
		{
			DnsResolver resolver = new DnsResolver();
			string domain = EmailTools.GetDomain(settings.MailFROM);
			// Lists the servers the resolver will ask, taken from the static DnsServers list.
			Write("DNS servers: " + string.Join(", ", DnsResolver.DnsServers));
			try
			{
				string[] hosts = resolver.GetMX(domain);
				Write(string.Format("Mail servers of {0}: {1}", domain, string.Join(", ", hosts)));
				// With no MX hosts the loops are skipped, and the failure line below is written
				// after an empty server list.
				foreach (string host in hosts)
					foreach (IPAddress address in resolver.GetAddresses(host))
						using (System.Net.Sockets.TcpClient client = new System.Net.Sockets.TcpClient())
						{
							try
							{
								// Timeout is in seconds and ReceiveTimeout in milliseconds: a
								// Timeout of 5 gives 5000 ms to wait for the server's greeting
								// line.
								client.ReceiveTimeout = settings.Timeout * 1000;
								client.Connect(address, SMTPSender.Port);
								System.IO.StreamReader reader = new System.IO.StreamReader(client.GetStream());
								// The first line read is the server's greeting; once it is read,
								// the return ends the whole test at this address.
								Write(string.Format("Connected to {0} ({1}): {2}", host, address, reader.ReadLine()));
								Write("Test passed.");
								return;
							}
							catch (Exception ex)
							{
								// A failure on one address is logged, and the loops go on to the
								// next address, then to the next host.
								Write(string.Format("Can't connect to {0} ({1}): {2}", host, address, ex.Message));
							}
						}
				Write("Test failed: no mail server could be reached.");
			}
			catch (Exception ex)
			{
				// Errors outside the per-address try, such as those from the MX or address
				// lookups, end the whole test here.
				Write("Test failed: " + ex.Message);
			}
		}

		private void Write(string line)
		{
			textBox.AppendText(line + "\r\n");
		}
	}
}
