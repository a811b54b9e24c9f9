/*
 * Runs verification end to end in the environment App.Init sets up, where good.test resolves to
 * mx.good.test and missing.test does not resolve. The tests cover sorting results into the good,
 * bad and log files, rules that skip the server, the trial limit, stopping a run, the connection
 * test and how replies map to results. Two tests swap in an in-process Server by pointing
 * SMTPSender.Port at its listener, and disposing the Server sets the port back to 25.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Linq;
using System.Windows.Forms;
using Common;
using Engine.DNS;
using Engine.SMTP;
using Verifier;
using Xunit;

namespace Tests
{
	public class VerificationTests
	{
		public VerificationTests()
		{
			App.Init();
		}

		[Fact]
		public void RunSortsTheListIntoGoodAndBad()
		{
			Conveyer run = App.Verify("known@good.test", "nobody@good.test", "not an address", "someone@missing.test");

			SimpleSource files = AppGlobals.SimpleSource;
			Assert.Equal("known@good.test\n", App.Read(files.FileNameGood));
			string[] bad = App.Read(files.FileNameBad).Split('\n');
			// Sorting makes the check independent of thread order. The string "not an address"
			// counts as failed below but is not written to the bad file.
			Assert.Equal(new[] { "Bad", "nobody@good.test", "someone@missing.test" }, bad.Where(l => l.Length > 0).OrderBy(l => l));
			string log = App.Read(files.FileNameLog);
			Assert.Contains("nobody@good.test\tmx.good.test\tBad email address", log);
			Assert.Contains("550 5.1.1 <nobody@good.test>: user unknown", log);
			Assert.Contains("someone@missing.test\t\tDomain does not exist", log);
			Assert.Equal(4, run.SendMgr.CountTotal);
			Assert.Equal(1, run.SendMgr.CountOK);
			Assert.Equal(3, run.SendMgr.CountFailed);
			Assert.Equal(ConveyerState.Finished, run.State);
			Assert.Contains("Complete verification of Contact list", App.Read(AppGlobals.Log.FileName));
		}

		[Fact]
		public void DomainRulesAndCachedDomainsNeedNoServer()
		{
			AppGlobals.DomainRules.Add(new DomainRule("good.test", DomainAction.MarkGood));
			App.Verify("a@gone.test");
			App.Verify("nobody@good.test", "b@gone.test");

			string log = App.Read(AppGlobals.SimpleSource.FileNameLog);
			Assert.Contains("nobody@good.test\tDomain Rule\tOK", log);
			Assert.Contains("b@gone.test\tRule\tDomain does not exist", log);
			Assert.Equal("nobody@good.test\n", App.Read(AppGlobals.SimpleSource.FileNameGood));
		}

		[Fact]
		public void TrialStopsAtTheLimitAndSaysWhy()
		{
			// The list has five more entries than the limit. The run must process exactly
			// TrialLimit of them and then show a message, which Pump waits for.
			string[] list = Enumerable.Range(0, AppGlobals.TrialLimit + 5).Select(i => "bad" + i).ToArray();
			using (Modal modal = new Modal("OK"))
			{
				Conveyer run = App.Verify(list);
				Modal.Pump(() => modal.Seen.Count > 0);
				Assert.Equal(AppGlobals.TrialLimit, run.SendMgr.CountProcessed);
				Assert.Contains("Free edition of the tool verify only first 50 addresses", modal.All);
			}
		}

		/// <summary>
		/// A mail server of the test's own on a free port: it greets once let, takes every
		/// recipient, refuses MAIL FROM when told, and closes the connection on QUIT.
		/// </summary>
		private class Server : IDisposable
		{
			/// <summary>
			/// Starts set. A test resets it to hold every connection before the greeting, and
			/// Dispose sets it so that the held threads can finish.
			/// </summary>
			public ManualResetEvent Greet = new ManualResetEvent(true);
			public string MailReply = "250 OK";
			public List<TcpClient> Clients = new List<TcpClient>();
			private TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

			public Server()
			{
				listener.Start();
				// Port 0 lets the system pick a free port, and the sender is pointed at that port
				// for as long as the server lives.
				SMTPSender.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
				new Thread(() =>
				{
					try
					{
						while (true)
						{
							TcpClient client = listener.AcceptTcpClient();
							lock (Clients) Clients.Add(client);
							new Thread(() => Talk(client)).Start();
						}
					}
					catch (SocketException) {}
				}).Start();
			}

			private void Talk(TcpClient client)
			{
				try
				{
					Greet.WaitOne();
					StreamReader reader = new StreamReader(client.GetStream());
					StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
					writer.WriteLine("220 test");
					string line;
					// Every command gets 250 OK except MAIL, which gets MailReply. QUIT or a
					// closed stream ends the session.
					while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
						writer.WriteLine(line.StartsWith("MAIL") ? MailReply : "250 OK");
				}
				catch (Exception) {}
				client.Close();
			}

			public void Dispose()
			{
				SMTPSender.Port = 25;
				listener.Stop();
				lock (Clients) Clients.ForEach(c => c.Close());
				Greet.Set();
			}
		}

		[Fact]
		public void AStoppedRunsLateChecksStayOutOfTheNextRun()
		{
			using (Server server = new Server())
			{
				// With the greeting held, each worker thread stays connected, so Pump can wait
				// until ThreadsCount connections are open before the run is stopped.
				server.Greet.Reset();
				File.WriteAllLines(AppGlobals.SimpleSource.FileNameSource, Enumerable.Range(0, 20).Select(i => "user" + i + "@good.test"));
				RecipientsSource source = new RecipientsSource();
				source.Type = RecipientsSourceType.Text;
				source.TextSource = AppGlobals.SimpleSource;
				AppGlobals.Conveyer.source = source;
				AppGlobals.Conveyer.Start();
				Modal.Pump(() => server.Clients.Count == AppGlobals.Settings.SMTPSettings.ThreadsCount);
				AppGlobals.Conveyer.Stop();
				Modal.Pump(() => !AppGlobals.Conveyer.Busy);
				Assert.Equal(ConveyerState.Stopped, AppGlobals.Conveyer.State);
			}
			// Waiting for the mailer's threads to finish keeps late results from the stopped run
			// out of the counts and the bad file checked next.
			Modal.Pump(() => AppGlobals.DirectMailer.ActiveThreads == 0);

			Conveyer run = App.Verify("known@good.test", "nobody@good.test");
			Assert.Equal(2, run.SendMgr.CountProcessed);
			Assert.Equal(1, run.SendMgr.CountFailed);
			Assert.Equal("nobody@good.test\n", App.Read(AppGlobals.SimpleSource.FileNameBad));
		}

		[Fact]
		public void TheRecipientsReplyStandsAndARefusedSenderIsTold()
		{
			using (Server server = new Server())
			{
				App.Verify("anyone@good.test");
				string log = App.Read(AppGlobals.SimpleSource.FileNameLog);
				Assert.Contains("anyone@good.test\tmx.good.test\tOK", log);
				Assert.DoesNotContain("Can't connect", log);

				// Only MAIL FROM is refused, so the logged result has to name the sender as
				// rejected.
				server.MailReply = "550 5.7.1 sender refused";
				App.Verify("anyone@good.test");
				Assert.Contains("anyone@good.test\tmx.good.test\tSender rejected", App.Read(AppGlobals.SimpleSource.FileNameLog));
			}
		}

		[Fact]
		public void ConnectionTestReachesTheMailServerAndCancelAbortsTheRun()
		{
			TestDlg dlg = new TestDlg();
			dlg.Open(AppGlobals.Settings.SMTPSettings);
			dlg.StartTest();
			Assert.Contains("Connected to mx.good.test (127.0.0.1): 220", dlg.textBox.Text);

			// With CheckConnection on, Cancel must make CheckConnection return false and Continue
			// must make it return true.
			AppGlobals.Settings.SMTPSettings.CheckConnection = true;
			using (new Modal("Cancel"))
				Assert.False(AppGlobals.Conveyer.CheckConnection());
			using (new Modal("Continue"))
				Assert.True(AppGlobals.Conveyer.CheckConnection());
		}

		[Fact]
		public void ResultsMapTheServerReplies()
		{
			SendingResults results = AppGlobals.SendingResults;
			// Each assertion pairs a reply number and its text with the result code that
			// SendingResults picks. DomainNotFound and ConnectFailed are passed in place of a
			// reply number, with empty text.
			Assert.Equal(1, results.Get(250, "ok").Code);
			Assert.Equal(3, results.Get(550, "550 5.1.1 user unknown").Code);
			Assert.Equal(13, results.Get(554, "554 blocked, listed at a blacklist").Code);
			Assert.Equal(7, results.Get(552, "552 mailbox full").Code);
			Assert.Equal(9, results.Get(421, "421 try again later").Code);
			Assert.Equal(6, results.Get(SendingResults.DomainNotFound, "").Code);
			Assert.Equal(8, results.Get(SendingResults.ConnectFailed, "").Code);
			Assert.Equal(2, results.Get(0, "").Code);
		}

		[Fact]
		public void ResolverTellsAMissingDomainFromASilentServer()
		{
			DnsResolver resolver = new DnsResolver();
			Assert.Equal(new[] { "mx.good.test" }, resolver.GetMX("good.test"));
			Assert.True(Assert.Throws<DnsException>(() => resolver.GetMX("missing.test")).NameError);
			string[] servers = DnsResolver.DnsServers;
			try
			{
				// The resolver's servers and timeout are static, so the finally block restores
				// them even when an assertion fails. NameError being false marks a failure that is
				// not a missing domain.
				DnsResolver.DnsServers = new string[] { "127.0.0.2" };
				DnsResolver.Timeout = 500;
				Assert.False(Assert.Throws<DnsException>(() => resolver.GetMX("good.test")).NameError);
			}
			finally
			{
				DnsResolver.DnsServers = servers;
				DnsResolver.Timeout = 3000;
			}
		}
	}
}
