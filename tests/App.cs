using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Verifier;

namespace Tests
{
	/// <summary>
	/// Starts the verifier's globals once, as AppGlobals.Main does, with the settings pointing at
	/// the test services on this machine (dnsmasq, the SMTP stand-in, MariaDB).
	/// </summary>
	public static class App
	{
		private static bool started;

		public static void Init()
		{
			if (!started)
			{
				started = true;
				AppGlobals.Registration = new Common.Registration("vendor-site.example", "EV", "verifier", AppGlobals.HKEY);
				AppGlobals.Start();
			}
			Modal.Pump(() => !AppGlobals.Conveyer.Busy);
			AppGlobals.Conveyer.Finished = null;
			AppGlobals.MainForm = null;
			Engine.SMTP.SMTPSettings smtp = AppGlobals.Settings.SMTPSettings;
			smtp.MailFROM = "verifier@good.test";
			smtp.DomainForHELO = "good.test";
			smtp.Timeout = 5;
			smtp.ThreadsCount = 3;
			smtp.DnsFromTcpIp = false;
			smtp.PrimaryDNS = "127.0.0.1";
			smtp.CheckConnection = false;
			Engine.DNS.DnsResolver.DnsServers = new string[] { "127.0.0.1" };
			AppGlobals.Settings.DisableVisibility = true;
			AppGlobals.Settings.DontCheckGoodEmailsWithin = AppGlobals.Settings.DontCheckBadEmailsWithin = false;
			AppGlobals.DomainRules.Clear();
		}

		/// <summary>
		/// Verifies the lines through the main window's list and returns when the run has ended.
		/// </summary>
		public static Conveyer Verify(params string[] lines)
		{
			File.WriteAllLines(AppGlobals.SimpleSource.FileNameSource, lines);
			RecipientsSource source = new RecipientsSource();
			source.Type = RecipientsSourceType.Text;
			source.TextSource = AppGlobals.SimpleSource;
			return Run(source);
		}

		public static Conveyer Run(RecipientsSource source)
		{
			Conveyer conveyer = AppGlobals.Conveyer;
			conveyer.source = source;
			bool finished = false;
			Common.VoidDelegate done = delegate { finished = true; };
			conveyer.Finished += done;
			conveyer.Start();
			Modal.Pump(() => finished, 60000);
			conveyer.Finished -= done;
			return conveyer;
		}

		/// <summary>
		/// A control that the object keeps in a private field.
		/// </summary>
		public static T Field<T>(object obj, string name)
		{
			return (T)obj.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(obj);
		}

		public static string Read(string fileName)
		{
			return File.ReadAllText(fileName).Replace("\r\n", "\n");
		}
	}
}
