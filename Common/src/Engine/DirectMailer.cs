/*
 * Checks addresses by SMTP. DirectMailer hands each added SMTPTask to one of its worker threads,
 * where a fresh SMTPSender looks up the mail servers of the recipient's domain and talks to them
 * until one answers. The finished task is placed in Processed and passed to MessageSent. The
 * sender stops after RCPT TO, so no mail is sent; the verdict is the reply left in task.Reply,
 * with the whole dialogue in task.Log. All workers share one settings object and one DnsResolver,
 * and pending serves both as the work queue and as the lock over running and ActiveThreads.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Common;
using Engine.DNS;

namespace Engine.SMTP
{
	public enum SendingType { FromOne, FromMany }

	[Serializable]
	public class SMTPSettings
	{
		public string MailFROM = "verifier@localhost";
		public string DomainForHELO = "localhost";
		public int ThreadsCount = 5;
		/// <summary>
		/// Seconds to wait for a mail server.
		/// </summary>
		public int Timeout = 30;
		public bool DnsFromTcpIp = true;
		public string PrimaryDNS = string.Empty;
		public string SecondaryDNS = string.Empty;
		public bool CheckConnection = false;
		public SendingType SendingType = SendingType.FromMany;
	}

	public class SMTPReply
	{
		public int IntCode;
		public string Message = string.Empty;
	}

	public delegate void SMTPTaskEvent(SMTPTask task);

	public class SMTPTask
	{
		private static int lastID;

		/// <summary>
		/// Interlocked.Increment keeps IDs distinct across threads; the first task created gets 1.
		/// </summary>
		public int ID = Interlocked.Increment(ref lastID);
		public string From;
		public string DomainForHELO;
		public string Rcpt;
		public string Message = string.Empty;
		public string Status = string.Empty;
		public SMTPReply Reply = new SMTPReply();
		public SMTPSender Sender = new SMTPSender();
		/// <summary>
		/// The whole dialogue with the mail servers.
		/// </summary>
		public string Log = string.Empty;
	}

	public class SMTPTasks : ArrayList
	{
	}

	/// <summary>
	/// The tasks that the mailer has done, taken by another thread.
	/// </summary>
	public class SMTPTaskQueue
	{
		private Queue queue = new Queue();

		/// <summary>
		/// Queue.Dequeue throws on an empty queue, so a reader should check Count before calling
		/// Dequeue.
		/// </summary>
		public int Count { get { lock (queue) return queue.Count; } }

		public void Enqueue(SMTPTask task)
		{
			lock (queue) queue.Enqueue(task);
		}

		public SMTPTask Dequeue()
		{
			lock (queue) return (SMTPTask)queue.Dequeue();
		}
	}

	/// <summary>
	/// Asks the mail servers of a recipient's domain whether they take the recipient.
	/// </summary>
	public class SMTPSender
	{
		public string smtpHost = string.Empty;
		/// <summary>
		/// Static, so one value applies to every sender on every thread.
		/// </summary>
		public static int Port = 25;
		private SMTPTask task;
		private StreamReader reader;
		private StreamWriter writer;

		/// <summary>
		/// Hosts come from GetMX in preference order, and each address of a host is tried in turn.
		/// The first Dialogue that reaches a server ends the task. A DNS failure for one host is
		/// logged and the next host is tried.
		/// </summary>
		public void Send(SMTPTask task, SMTPSettings settings, DnsResolver resolver)
		{
			this.task = task;
			task.Sender = this;
			string[] hosts;
			try
			{
				// A DNS failure on the domain itself ends the task at once: a name error becomes
				// DomainNotFound, and any other failure becomes DnsFailed.
				hosts = resolver.GetMX(EmailTools.GetDomain(task.Rcpt));
			}
			catch (DnsException ex)
			{
				SetReply(ex.NameError ? SendingResults.DomainNotFound : SendingResults.DnsFailed, ex.Message);
				return;
			}
			foreach (string host in hosts)
			{
				try
				{
					foreach (IPAddress address in resolver.GetAddresses(host))
					{
						smtpHost = host;
						task.Status = "Connecting to " + host;
						if (Dialogue(address, settings))
							return;
					}
				}
				catch (DnsException ex)
				{
					AddLog(ex.Message);
				}
			}
			// Reached only when no address of any host could be connected.
			SetReply(SendingResults.ConnectFailed, "Can't connect to a mail server of the domain");
		}

		/// <summary>
		/// Returns false when the server could not be reached, so the next one is tried.
		/// </summary>
		private bool Dialogue(IPAddress address, SMTPSettings settings)
		{
			using (TcpClient client = new TcpClient())
			{
				try
				{
					IAsyncResult connect = client.BeginConnect(address, Port, null, null);
					// The connect wait is bounded by Timeout seconds, for example 30 gives 30000
					// ms. On expiry a timeout SocketException joins the normal connect-failure
					// path, and disposing the client drops the pending attempt.
					if (!connect.AsyncWaitHandle.WaitOne(settings.Timeout * 1000))
						throw new SocketException((int)SocketError.TimedOut);
					client.EndConnect(connect);
				}
				catch (SocketException ex)
				{
					AddLog(string.Format("Can't connect to {0} ({1}): {2}", smtpHost, address, ex.Message));
					return false;
				}
				// Reads and writes get the same limit, so a silent server makes ReadLine throw an
				// IOException instead of hanging the worker.
				client.ReceiveTimeout = client.SendTimeout = settings.Timeout * 1000;
				NetworkStream stream = client.GetStream();
				reader = new StreamReader(stream, Encoding.ASCII);
				writer = new StreamWriter(stream, Encoding.ASCII);
				// SMTP lines must end in CR LF whatever the platform's own newline is.
				writer.NewLine = "\r\n";
				SMTPReply reply = null;
				// An IOException comes from a read that passes the timeout or from the server
				// closing the connection. If it arrives before the RCPT reply is saved, the task
				// becomes a Timeout result.
				try
				{
					task.Status = "Checking on " + smtpHost;
					// Reads the greeting without sending anything. A greeting other than 220 ends
					// the task with that reply, and no other host is tried.
					if (Command(null) != 220)
						return true;
					// MAIL FROM is sent only after HELO gets 250. If either fails, only IntCode
					// changes to SenderRejected, so the server's own text stays in the reply.
					if (Command("HELO " + task.DomainForHELO) != 250 || Command("MAIL FROM:<" + task.From + ">") != 250)
					{
						task.Reply.IntCode = SendingResults.SenderRejected;
						return true;
					}
					Command("RCPT TO:<" + task.Rcpt + ">");
					// Command replaces task.Reply on every call, so the RCPT reply is kept here
					// and put back after QUIT; otherwise the QUIT reply would be the verdict.
					reply = task.Reply;
					Command("QUIT");
					task.Reply = reply;
				}
				catch (IOException ex)
				{
					// The RCPT reply stands whatever QUIT does.
					if (reply == null)
						SetReply(SendingResults.Timeout, ex.Message);
				}
				return true;
			}
		}

		/// <summary>
		/// Sends a line, unless it is null, and reads the reply into the task.
		/// </summary>
		private int Command(string line)
		{
			if (line != null)
			{
				AddLog("C: " + line);
				writer.WriteLine(line);
				writer.Flush();
			}
			StringBuilder message = new StringBuilder();
			string text;
			// A multi-line reply marks every line but the last with '-' after the code, as in
			// "250-first" followed by "250 last", so reading goes on until a line without it.
			do
			{
				text = reader.ReadLine();
				if (text == null)
					throw new IOException("The server closed the connection");
				AddLog("S: " + text);
				message.Append(text.Length > 4 ? text.Substring(4) : string.Empty).Append(' ');
			} while (text.Length > 3 && text[3] == '-');
			int code;
			// The code is taken from the last line's first three characters; text that is not a
			// number leaves code at 0.
			int.TryParse(text.Substring(0, Math.Min(3, text.Length)), out code);
			SetReply(code, text);
			return code;
		}

		private void SetReply(int code, string message)
		{
			task.Reply = new SMTPReply();
			task.Reply.IntCode = code;
			task.Reply.Message = message;
			// A negative code is also written into the log.
			if (code < 0) AddLog(message);
		}

		private void AddLog(string line)
		{
			task.Log += line + "\r\n";
		}
	}

	/// <summary>
	/// Works through the added tasks on ThreadsCount threads.
	/// </summary>
	public class DirectMailer
	{
		public SMTPTaskQueue Processed = new SMTPTaskQueue();
		/// <summary>
		/// Raised on the worker thread that finished the task, so handlers that touch the UI must
		/// marshal to it themselves.
		/// </summary>
		public event SMTPTaskEvent MessageSent;
		public event VoidDelegate ThreadCountChanged;
		/// <summary>
		/// Changed only while pending is locked.
		/// </summary>
		public int ActiveThreads;

		private SMTPSettings settings = new SMTPSettings();
		private Queue pending = new Queue();
		private bool running;
		private DnsResolver resolver = new DnsResolver();

		public void Setup(SMTPSettings settings)
		{
			this.settings = settings;
		}

		public void Start()
		{
			lock (pending)
			{
				running = true;
				// Only the missing threads are started. For example, with 2 active and
				// ThreadsCount 5, three more start.
				for (int i = ActiveThreads; i < settings.ThreadsCount; i++)
				{
					ActiveThreads++;
					Thread thread = new Thread(new ThreadStart(Work));
					thread.Name = "DirectMailer";
					thread.IsBackground = true;
					thread.Start();
				}
			}
			OnThreadCountChanged();
		}

		public void Stop()
		{
			lock (pending)
			{
				running = false;
				// Tasks still waiting are dropped, not finished. A worker already inside Send
				// completes its current task, then sees running false and exits.
				pending.Clear();
				// Wakes every waiting worker so each can see running false and leave.
				Monitor.PulseAll(pending);
			}
		}

		public void AddTask(SMTPTask task)
		{
			lock (pending)
			{
				pending.Enqueue(task);
				// One waiting worker is enough for one new task.
				Monitor.Pulse(pending);
			}
		}

		private void Work()
		{
			while (true)
			{
				SMTPTask task;
				lock (pending)
				{
					// The loop re-checks after every wake, because another worker may have taken
					// the task first or Stop may have run.
					while (running && pending.Count == 0)
						Monitor.Wait(pending);
					if (!running)
					{
						ActiveThreads--;
						break;
					}
					task = (SMTPTask)pending.Dequeue();
				}
				try
				{
					// A new sender per task keeps its reader, writer and task fields private to
					// this thread.
					new SMTPSender().Send(task, settings, resolver);
				}
				catch (Exception ex)
				{
					// An unexpected error still yields a finished task, with IntCode 0 and the
					// error text as its message.
					task.Reply = new SMTPReply();
					task.Reply.Message = ex.Message;
				}
				task.Status = "Done";
				Processed.Enqueue(task);
				// The delegate is copied first, so a handler removed on another thread between the
				// check and the call cannot leave it null.
				SMTPTaskEvent sent = MessageSent;
				if (sent != null)
					sent(task);
			}
			// Raised after this worker has already lowered ActiveThreads.
			OnThreadCountChanged();
		}

		private void OnThreadCountChanged()
		{
			VoidDelegate changed = ThreadCountChanged;
			if (changed != null)
				changed();
		}
	}
}
