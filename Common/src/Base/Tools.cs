/*
 * Holds process-wide state and small helpers used across the program. Other code reads
 * StaticCommon's fields: the error path uses MainForm to pick the UI thread, and the statistics
 * use SendingResults to size their counts. The other classes cover a single-instance check,
 * launching the shell, message boxes, a text log, binary and text files, email matching, named
 * record fields and an update check.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Common
{
	public class StaticCommon
	{
		/// <summary>
		/// Left null, ExMgr.Error shows its dialog on the calling thread.
		/// </summary>
		public static Form MainForm;
		/// <summary>
		/// Must be set before DBSource.GetDBStatistics, which sizes its counts from it.
		/// </summary>
		public static SendingResults SendingResults;
	}

	public class Tools
	{
		[System.Runtime.InteropServices.DllImport("libc")]
		private static extern int flock(int fd, int operation);
		/// <summary>
		/// Kept in a static field so that the stream, and with it the lock, lives for the rest of
		/// the process.
		/// </summary>
		private static FileStream instanceLock;

		/// <summary>
		/// Named mutexes do not reach other processes under Mono; there a locked file tells
		/// whether another instance runs.
		/// </summary>
		public static bool FirstInstance(string name)
		{
			// On any other platform this check always passes.
			if (Environment.OSVersion.Platform != PlatformID.Unix)
				return true;
			// OpenOrCreate with shared access lets every instance open the same file, so only the
			// lock decides.
			instanceLock = new FileStream(Path.Combine(Path.GetTempPath(), name + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
			// flock returns 0 when this process gets the lock, so a second instance sees a nonzero
			// result.
			return flock((int)instanceLock.SafeFileHandle.DangerousGetHandle(), 6) == 0;
		}

		/// <summary>
		/// Hands a URL or mailto link to the desktop; without a handler the user is told so.
		/// </summary>
		public static void ShellExecute(string url)
		{
			try
			{
				ProcessStartInfo info = new ProcessStartInfo(url);
				// Shell execution lets the desktop choose the program for the URL's scheme, such
				// as a browser or a mail client.
				info.UseShellExecute = true;
				Process.Start(info);
			}
			catch (Exception ex)
			{
				Dialogs.Warning("No program on this desktop opens\r\n" + url + "\r\n\r\n" + ex.Message);
			}
		}
	}

	public class Dialogs
	{
		public static void Information(string text)
		{
			MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// May be called from a worker thread: the box is shown on the owner's thread.
		/// </summary>
		public static void Information(Control owner, string text)
		{
			// Information here binds to the one-argument overload; Invoke waits until the box is
			// closed.
			if (owner != null && owner.IsHandleCreated && owner.InvokeRequired)
				owner.Invoke(new StringDelegate(Information), new object[] { text });
			else
				Information(text);
		}

		public static void Warning(string text)
		{
			Warning(text, Application.ProductName);
		}

		public static void Warning(string text, string caption)
		{
			MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public static void Error(string text)
		{
			MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public static DialogResult Confirm(string text)
		{
			return MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
		}
	}

	/// <summary>
	/// A log file of entries: time, type, title and details.
	/// </summary>
	public class TextLog
	{
		public string FileName;

		public TextLog(string fileName)
		{
			FileName = fileName;
		}

		public void Add(string type, string title, string details)
		{
			// Serializes appends from threads that share this instance.
			lock (this)
				File.AppendAllText(FileName, string.Format("[{0}] {1}: {2}\r\n{3}\r\n", DateTime.Now, type, title, details));
		}
	}

	public class BinarySerializer
	{
		public static void Serialize(string fileName, object obj)
		{
			// FileMode.Create empties an existing file before writing.
			using (FileStream stream = new FileStream(fileName, FileMode.Create))
				new BinaryFormatter().Serialize(stream, obj);
		}

		public static object Deserialize(string fileName)
		{
			// Throws when the file is missing; the caller casts the returned object.
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
				return new BinaryFormatter().Deserialize(stream);
		}
	}

	public class TextFile
	{
		public static void SaveToFile(string fileName, string text)
		{
			File.WriteAllText(fileName, text);
		}

		public static string LoadFromFile(string fileName)
		{
			// A missing file reads as empty text rather than throwing.
			return File.Exists(fileName) ? File.ReadAllText(fileName) : string.Empty;
		}

		/// <summary>
		/// Counts lines the way ReadLine does, so "a\r\nb" and "a\r\nb\r\n" both give 2; a missing
		/// file throws.
		/// </summary>
		public static int GetLinesCount(string fileName)
		{
			int count = 0;
			using (StreamReader reader = new StreamReader(fileName))
				while (reader.ReadLine() != null)
					count++;
			return count;
		}
	}

	/// <summary>
	/// The addresses to verify, and where the good and bad ones and the log are written.
	/// </summary>
	public class TextSource
	{
		public string FileNameSource;
		public string FileNameGood;
		public string FileNameBad;
		public string FileNameLog;
	}

	public class EmailTools
	{
		/// <summary>
		/// Anchored, so the whole text must be a single address; the domain needs at least one dot
		/// and must end in two or more letters.
		/// </summary>
		private static Regex email = new Regex(@"^[A-Za-z0-9_%+\-]+(\.[A-Za-z0-9_%+\-]+)*@([A-Za-z0-9\-]+\.)+[A-Za-z]{2,}$");
		/// <summary>
		/// The same pattern without anchors, to pick addresses out of longer text.
		/// </summary>
		private static Regex emails = new Regex(@"[A-Za-z0-9_%+\-]+(\.[A-Za-z0-9_%+\-]+)*@([A-Za-z0-9\-]+\.)+[A-Za-z]{2,}");

		public static bool IsEmail(string text)
		{
			return text != null && email.IsMatch(text);
		}

		public static string GetDomain(string email)
		{
			// The text after the last '@', lower-cased; with no '@', LastIndexOf gives -1, so the
			// whole text comes back lower-cased.
			return email.Substring(email.LastIndexOf('@') + 1).ToLower();
		}

		public static ArrayList FindEmails(string text)
		{
			ArrayList list = new ArrayList();
			foreach (Match match in emails.Matches(text))
				list.Add(match.Value);
			return list;
		}
	}

	[Serializable]
	public class MemField
	{
		public string Name;
		public object Value;

		public MemField(string name, object value)
		{
			Name = name;
			Value = value;
		}
	}

	/// <summary>
	/// Named values of one record; an unknown name gives null.
	/// </summary>
	[Serializable]
	public class MemFields : ArrayList
	{
		/// <summary>
		/// Only stored here.
		/// </summary>
		public string IDFieldName;

		public new MemField this[int index]
		{
			get { return (MemField)base[index]; }
		}

		/// <summary>
		/// A linear search: with duplicate names the first field wins, and an unknown name gives
		/// null.
		/// </summary>
		public MemField this[string name]
		{
			get
			{
				foreach (MemField field in this)
					if (field.Name == name)
						return field;
				return null;
			}
		}

		public void Add(string name, object value)
		{
			base.Add(new MemField(name, value));
		}
	}

	public class ApplicationUpdateData
	{
		public string Url;
		public string FileName;

		public ApplicationUpdateData(string url, string fileName)
		{
			Url = url;
			FileName = fileName;
		}
	}

	/// <summary>
	/// Reads the version that the vendor's update file names and tells the user.
	/// </summary>
	public class ApplicationUpdater
	{
		public static void Update(ApplicationUpdateData data)
		{
			try
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				// Url and FileName are joined with no separator, so Url must end with one.
				doc.LoadXml(new System.Net.WebClient().DownloadString(data.Url + data.FileName));
				string version = doc.DocumentElement.GetAttribute("version");
				// Compares the numeric parts of each Version; a missing or malformed version
				// attribute throws and ends in the warning below.
				if (new Version(version) > new Version(Application.ProductVersion))
					Dialogs.Information("Version " + version + " is available.");
				else
					Dialogs.Information("You have the latest version.");
			}
			catch (Exception ex)
			{
				Dialogs.Warning("Can't check for updates: " + ex.Message);
			}
		}
	}
}
