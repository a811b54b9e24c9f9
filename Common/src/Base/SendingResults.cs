/*
 * Defines the verification outcomes and maps server replies onto them. SendingResults fills itself
 * with fourteen results whose codes equal their list positions, so the indexer and Get can look
 * one up by code. Get turns an SMTP reply code and its text, or one of the negative engine codes,
 * into a result by a fixed order of tests, where the first test that matches wins.
 * SendingResultsDlg lists the results with their colours.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
	/// <summary>
	/// One outcome; its Code is also its position in SendingResults.
	/// </summary>
	public class SendingResult
	{
		public int Code;
		public string Name;
		public string Description;
		public Color Color;

		public SendingResult(int code, string name, string description, Color color)
		{
			Code = code;
			Name = name;
			Description = description;
			Color = color;
		}
	}

	/// <summary>
	/// The results of a verification, indexed by their code.
	/// </summary>
	public class SendingResults : ArrayList
	{
		/// <summary>
		/// Codes that the engine gives when no SMTP reply was had.
		/// </summary>
		public const int DomainNotFound = -1, ConnectFailed = -2, DnsFailed = -3, Timeout = -4, SenderRejected = -5;

		/// <summary>
		/// The results must be added in code order, because the indexer reads position code; a
		/// result added out of order would be returned for the wrong code.
		/// </summary>
		public SendingResults()
		{
			Add(new SendingResult(0, "New", "Not verified yet", Color.White));
			Add(new SendingResult(1, "OK", "The mail server accepts the address", Color.PaleGreen));
			Add(new SendingResult(2, "Unknown error", "The mail server gave an unknown error", Color.LightSalmon));
			Add(new SendingResult(3, "Bad email address", "The address is malformed or the mailbox does not exist", Color.LightCoral));
			Add(new SendingResult(4, "Duplicate", "The address is in the list more than once", Color.LightGray));
			Add(new SendingResult(5, "Unsubscribed", "The address is unsubscribed", Color.LightGray));
			Add(new SendingResult(6, "Domain does not exist", "The domain of the address does not exist", Color.LightCoral));
			Add(new SendingResult(7, "Mailbox full", "The mailbox is over its quota", Color.Khaki));
			Add(new SendingResult(8, "Connection failed", "No mail server of the domain could be reached", Color.Khaki));
			Add(new SendingResult(9, "Temporary error", "The mail server asks to try again later", Color.Khaki));
			Add(new SendingResult(10, "Timeout", "The mail server did not answer in time", Color.Khaki));
			Add(new SendingResult(11, "DNS error", "The DNS server did not answer", Color.Khaki));
			Add(new SendingResult(12, "Sender rejected", "The mail server refuses the sender", Color.Khaki));
			Add(new SendingResult(13, "Just blocked", "The mail server blocks the verification", Color.Orange));
		}

		/// <summary>
		/// Hides ArrayList's indexer with a typed, read-only one; a code outside 0 to 13 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public new SendingResult this[int code]
		{
			get { return (SendingResult)base[code]; }
		}

		/// <summary>
		/// Maps an SMTP reply code and its lower-case message, or an engine code, onto a result.
		/// </summary>
		public SendingResult Get(int code, string message)
		{
			// The default for any reply that no test below matches, such as 354 or 0, is Unknown
			// error.
			int result = 2;
			if (code == 250 || code == 251) result = 1;
			else if (code == DomainNotFound) result = 6;
			else if (code == ConnectFailed) result = 8;
			else if (code == DnsFailed) result = 11;
			else if (code == Timeout) result = 10;
			else if (code == SenderRejected) result = 12;
			else if (code >= 500 && Contains(message, "block", "spam", "blacklist", "listed", "reputation", "policy")) result = 13;
			else if (code == 552 || code == 452 || Contains(message, "quota", "mailbox full")) result = 7;
			else if (code >= 550 && code <= 553) result = 3;
			else if (code >= 400 && code < 500) result = 9;
			return this[result];
		}

		/// <summary>
		/// A word anywhere counts, so "listed" also matches inside "unlisted". message must not be
		/// null because IndexOf is called on it, and it must be lower-case because the words are.
		/// </summary>
		private static bool Contains(string message, params string[] words)
		{
			foreach (string word in words)
				if (message.IndexOf(word) >= 0)
					return true;
			return false;
		}
	}

	public class SendingResultsDlg : DialogBase
	{
		private ListView listView = new ListView();

		public SendingResultsDlg()
		{
			Text = "Verification Results";
			ClientSize = new Size(480, 300);
			listView.Dock = DockStyle.Fill;
			listView.View = View.Details;
			listView.FullRowSelect = true;
			listView.Columns.Add("Code", 50, HorizontalAlignment.Left);
			listView.Columns.Add("Name", 140, HorizontalAlignment.Left);
			listView.Columns.Add("Description", 270, HorizontalAlignment.Left);
			Controls.Add(listView);
		}

		/// <summary>
		/// Adds one row per result, each coloured with its result's colour, to whatever rows the
		/// list already holds.
		/// </summary>
		public void Open(SendingResults results)
		{
			foreach (SendingResult result in results)
			{
				ListViewItem item = new ListViewItem(new string[] { result.Code.ToString(), result.Name, result.Description });
				item.BackColor = result.Color;
				listView.Items.Add(item);
			}
			ShowDialog();
		}
	}
}
