/*
 * Verifies every address of a recipients source on a background thread. Start resets the counters,
 * sets up the shared direct mailer and launches Run. Run reads each record and settles it from
 * recent results, domain caches or domain rules where it can; otherwise it queues an SMTP check.
 * CheckVerified drains the mailer's processed queue, matches each reply to a pending task and
 * passes the result to Update, which writes it back to the source and counts it. Stop sets the
 * state that ends the read loop and clears the pending tasks, so replies that arrive later are
 * dropped.
 */
#region Using directives

using System;
using System.Data;
using System.Text;
using System.Collections;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;

using Common;
using Engine.SMTP;

#endregion

namespace Verifier
{
	/// <summary>
	/// Runs the verification of the addresses of a recipients source.
	/// </summary>
	[Serializable]
	public class Conveyer
	{
		#region Consts
		
		#region Log Events
		
		/// <summary>
		/// Fill the server and reply columns of results decided without an SMTP check; for example,
		/// an address whose domain is known not to exist is stored with server "Rule" and reply
		/// "Just does not exist".
		/// </summary>
		const string sRule = "Rule";
		const string sDomainRule = "Domain Rule";
		const string sJustBlocked = "Just blocked";
		const string sDoesntExist = "Just does not exist";
		const string sEnqueued = "Enqueued";
		const string sSendingError = "Sending error";

		#endregion
		#endregion

		#region Private Data Members

		public RecipientsSource source;
		public SendingManager SendMgr = new SendingManager();

		/// <summary>
		/// Domains whose check returned code 6 or 13; later addresses of these domains are settled
		/// without SMTP. Start does not clear them, so they carry over to later runs of the same
		/// Conveyer.
		/// </summary>
		private Hashtable NotExistsDomains = new Hashtable();
		private Hashtable BlockedDomains = new Hashtable();

		public ConveyerState State;
		/// <summary>
		/// SMTP checks handed to the mailer and not yet matched to a reply; their count drives
		/// throttling, the trial limit and the final wait.
		/// </summary>
		public SMTPTasks tasks;

		public DateTime StartTime;
		public DateTime StopTime;
		
		private bool SharewareStop;
		public Thread thread;

		public VoidDelegate Finished;

		#endregion

		#region Public Methods

		public Conveyer()
		{
			tasks = new SMTPTasks();
		}

		public bool Busy
		{
			get { return thread != null && thread.IsAlive; }
		}

		/// <summary>
		/// Returns false only when the connection test is enabled and the user cancels its dialog;
		/// the test text is logged either way.
		/// </summary>
		public bool CheckConnection()
		{
			if (AppGlobals.Settings.SMTPSettings.CheckConnection) 
			{
				TestDlg dlg = new TestDlg();
				dlg.Open(AppGlobals.Settings.SMTPSettings);
				dlg.StartTest();
				DialogResult result = dlg.ShowDialog(AppGlobals.MainForm);
				AppGlobals.Log.Add("Test", "Test Result", dlg.textBox.Text);
				dlg.Dispose();
				if (result == DialogResult.Cancel) return false;
			}

			return true;
		}

		public void Start()
		{
			StartTime = DateTime.Now;
			SendMgr = new SendingManager();
			SharewareStop = false;
			SendMgr.CountTotal = source.GetCount();

			lock(tasks) tasks.Clear();

			AppGlobals.Settings.SMTPSettings.SendingType = Engine.SMTP.SendingType.FromMany;
			AppGlobals.DirectMailer.Setup(AppGlobals.Settings.SMTPSettings);
			AppGlobals.DirectMailer.Start();

			AppGlobals.Log.Add("Verification", string.Format("Start verification of {0}.", source.Name), string.Format("Total Addresses: {0}\r\n", SendMgr.CountTotal));

			thread = new Thread(new ThreadStart(Run));
			thread.Name = "Conveyer";
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Run notices the state at its next record; clearing tasks lets its final wait end.
		/// </summary>
		public void Stop()
		{
			StopTime = DateTime.Now;
			State = ConveyerState.Stopped;
			
			AppGlobals.DirectMailer.Stop();
			
			lock(tasks) tasks.Clear();
		}

		private void Run()
		{
			try
			{
				State = ConveyerState.Working;

				source.Open();
				// A trial run ends once processed plus pending checks reach the limit.
				while(source.MoveNext() && !EvaluationExceed())
				{
					if (State != ConveyerState.Working) break;
					
					try
					{
						#region Preparation
						
						string email = Convert.ToString(source.Fields["Email"].Value);

						if (!EmailTools.IsEmail(email))
						{
							// A string that fails the e-mail check is stored with the result at
							// index 3 and is never sent to the mailer.
							Update(email, AppGlobals.SendingResults[3], string.Empty, string.Empty, string.Empty);
							continue;
						}

						#region Check for refresh
						try
						{
							// Skips recent results: with good-within set to 30 days, a record with
							// Code 1 dated 10 days ago is counted as 1 and left unchanged; a Code
							// above 1 uses the bad-within days and is counted as 2. A missing or
							// unconvertible Code or Date falls into the empty catch, and the
							// address is verified.
							if (AppGlobals.Settings.DontCheckGoodEmailsWithin || AppGlobals.Settings.DontCheckBadEmailsWithin)
							{
								// Load Last Verification Code
								MemField field = source.Fields["Code"];
								if (field != null)
								{
									int code = Convert.ToInt32(field.Value);
									// Load Last Date of Verification
									field = source.Fields["Date"];
									if (field != null)
									{
										DateTime date = (DateTime)field.Value;
										// Check
										if (AppGlobals.Settings.DontCheckGoodEmailsWithin && code == 1)
											if (DateTime.Now < date.AddDays(AppGlobals.Settings.DontCheckGoodEmailsWithinDays))
											{
												SendMgr.Add(1);
												continue;
											}
										if (AppGlobals.Settings.DontCheckBadEmailsWithin && code > 1)
											if (DateTime.Now < date.AddDays(AppGlobals.Settings.DontCheckBadEmailsWithinDays))
											{
												SendMgr.Add(2);
												continue;
											}
									}
								}
							}
						}
						catch(Exception){}
						#endregion

						string domain = EmailTools.GetDomain(email);

						try
						{
							// One reply with code 6 or 13 settles every later address of that
							// domain; the blocked cache is consulted only when SkipJustBlocked is
							// on.
							if (NotExistsDomains[domain]!=null)
							{
								SendingResult result = AppGlobals.SendingResults[6];
								Update(email, result, sRule, sDoesntExist, string.Empty);
								continue;
							}

							if (AppGlobals.Settings.SkipJustBlocked)
								if (BlockedDomains[domain]!=null)
								{
									SendingResult result = AppGlobals.SendingResults[13];
									Update(email, result, sRule, sJustBlocked, string.Empty);
									continue;
								}

							DomainRule domainRule = AppGlobals.DomainRules[domain];
							// With action None, result stays null, so Update throws, the empty
							// catch below swallows it and the address goes on to the SMTP check.
							if (domainRule != null)
							{
								SendingResult result = null;
								if (domainRule.Action == DomainAction.MarkGood)
									result = AppGlobals.SendingResults[1];
								else if (domainRule.Action == DomainAction.MarkBad)
								{
									result = AppGlobals.SendingResults[2];
									// A copy of SendingResults[2] under its own name, so the shared
									// result keeps its name.
									result = new SendingResult(result.Code, "Marked as Bad", result.Description, result.Color);
								}
								Update(email, result, sDomainRule, domainRule.ActionName, string.Empty);
								continue;
							}
						}
						catch(Exception){}
						
						StartVerify(email);

						// Holds the loop until the pending checks drop below the throttle limit
						// set in Wait.
						Wait();
						#endregion

					}
					catch(Exception ex)
					{
						ExMgr.Alert(ex);
					}
				}

				// Polls once a second until every queued check has been matched to a reply or Stop
				// has cleared the list.
				while (tasks.Count != 0) 
				{
					System.Threading.Thread.Sleep(1000);
					CheckVerified();
				}

				if (SharewareStop)
					Dialogs.Information(AppGlobals.MainForm, string.Format("Free edition of the tool verify only first {0} addresses.\r\nPlease register the product for the full functionality.", AppGlobals.TrialLimit));

				// A Stopped state set by Stop is kept; only a loop that ran out of records or hit
				// the trial limit is marked Finished.
				if (State == ConveyerState.Working)
					State = ConveyerState.Finished;

				StopTime = DateTime.Now;

				//
				// Log complete event
				//

				#region Log

				string title = string.Format("Complete verification of {0}.", source.Name);
				StringBuilder details = new StringBuilder();
				details.AppendFormat("Verification Time: {0}\r\n", (StopTime-StartTime).ToString());
				details.Append("Verification Result:\r\n");
				details.AppendFormat("Total Addresses: {0}\r\n", SendMgr.CountTotal);
				details.AppendFormat("  New(unverified): {0}\r\n", SendMgr.statescnt[0]);
				details.AppendFormat("  Good: {0}\r\n", SendMgr.CountOK);
				details.AppendFormat("  Bad: {0}\r\n", SendMgr.CountFailed);

				// Lists each code from 2 upward that has a nonzero count, under the name of the
				// result at that index.
				for (int i=2; i<SendMgr.statescnt.Length; i++)
					if (SendMgr.statescnt[i] > 0)
						details.AppendFormat("    {0}:  {1}\r\n", AppGlobals.SendingResults[i].Name, SendMgr.statescnt[i]);

				AppGlobals.Log.Add("Verification", title, details.ToString());

				#endregion
			}
			catch(Exception ex)
			{
				string errmsg = "Verification error";
				ExMgr.Error(errmsg, ex);
				LogExeption(errmsg, ex);
			}
			finally 
			{
				// Close Source
				source.Close();

				// Raised on the Conveyer thread after the source is closed, whether or not the run
				// failed.
				if (Finished != null)
					Finished();
			}
		}

		#endregion

		#region Private Methods

		private void Wait()
		{
			CheckVerified();

			// With 5 threads, the loop pauses while 15 or more checks are pending and drains
			// replies every 100 ms.
			while (tasks.Count >= AppGlobals.Settings.SMTPSettings.ThreadsCount * 3)
			{
				Thread.Sleep(100);
				CheckVerified();
			}
		}

		private void CheckVerified()
		{
			try 
			{
				while (AppGlobals.DirectMailer.Processed.Count > 0)
				{
					SMTPTask task = AppGlobals.DirectMailer.Processed.Dequeue();
					lock(tasks)
					{
						// A check that ended after Stop belongs to no run.
						if (!tasks.Contains(task)) continue;
						tasks.Remove(task);
					}

					int code = task.Reply.IntCode;
					string message = task.Reply.Message.ToLower();
					SendingResult result = AppGlobals.SendingResults.Get(code, message);

					string domain = EmailTools.GetDomain(task.Rcpt);
					// Fills the domain caches that Run checks before it queues further addresses.
					if (result.Code == 6 && NotExistsDomains[domain] == null)
						NotExistsDomains.Add(domain, domain);

					if (result.Code == 13 && BlockedDomains[domain] == null)
						BlockedDomains.Add(domain, domain);

					Update(task.Rcpt, result, task.Sender.smtpHost, task.Reply.Message, task.Log.ToString());
				}
			}
			catch (Exception ex) 
			{
				ExMgr.Alert(ex);
			}
		}

		/// <summary>
		/// Writes one record keyed by Email. The Code and Date written here are what Run's
		/// recent-result skip reads on a later run, and each call adds one to the count for
		/// result.Code.
		/// </summary>
		private void Update(string email, SendingResult result, string SMTPServer, string SMTPServerReply, string log)
		{
			MemFields fields = new MemFields();

			fields.IDFieldName = "Email";
			fields.Add("Email", email);
			fields.Add("Date", DateTime.Now);

			fields.Add("Code", result.Code);
			fields.Add("Result", result.Name);
			fields.Add("Description", result.Description);
			fields.Add("SMTPServer", SMTPServer);
			fields.Add("SMTPServerReply", SMTPServerReply);
			fields.Add("Log", log);

			source.Update(fields);
			SendMgr.Add(result.Code);
		}

		/// <summary>
		/// Only trial registrations stop: with a limit of 100, 90 processed plus 10 pending ends
		/// the loop and sets the flag for the registration notice.
		/// </summary>
		private bool EvaluationExceed()
		{
			if (tasks.Count + SendMgr.CountProcessed >= AppGlobals.TrialLimit && AppGlobals.Registration.IsTrial)
			{
				SharewareStop = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// The task is listed in tasks before it is handed to the mailer, so its reply can't arrive
		/// before CheckVerified can match it.
		/// </summary>
		private void StartVerify(string to)
		{
			SMTPTask task = new SMTPTask();
			
			#region SendFromVerifier
			task.From = AppGlobals.Settings.SMTPSettings.MailFROM;
			task.DomainForHELO = AppGlobals.Settings.SMTPSettings.DomainForHELO;
			task.Rcpt = to;
			task.Message = string.Empty;
			#endregion

			lock(tasks)
				tasks.Add(task);
				
			
			task.Status = sEnqueued;

			AppGlobals.DirectMailer.AddTask(task);
		}

		private void LogExeption(string errmsg, Exception ex)
		{
			string log = ex.ToString()+"\r\n"+GetCampaignInfo();
			AppGlobals.Log.Add(sSendingError, errmsg, log);
		}

		private string GetCampaignInfo()
		{
			return string.Format("Sending campaign '{0}' message '{1}'", string.Empty, 0);
		}
		#endregion
	}

}
