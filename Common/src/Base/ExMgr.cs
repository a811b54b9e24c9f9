/*
 * Routes exceptions to a log file, to report handlers and, for errors, to a dialog. Alert and
 * Error both go through Report. Report writes to Log when it is set, then passes the exception
 * text to the matching handler, and swallows any failure so that Report itself never throws. Error
 * then shows MainErrorDlg, marshalled onto the main form's thread when it is called from another
 * thread. OnUnhandledException logs and reports but shows nothing. WebReports posts each report on
 * a background thread, prefixed by the product data that StartSendReports stores, and
 * AppExMgr.Init sets the log file.
 */
using System;
using System.Drawing;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace Common
{
	/// <summary>
	/// Reports errors: each goes to the log and to the report handler; Error also shows it.
	/// </summary>
	public class ExMgr
	{
		/// <summary>
		/// Shared by the alert and error handlers and by the dialog's send event; the argument is
		/// the full report text.
		/// </summary>
		public delegate void DelegateSendWebBugReport(string report);
		private delegate void ErrorDelegate(Exception ex);
		/// <summary>
		/// Left null, alerts are only logged.
		/// </summary>
		public static DelegateSendWebBugReport handlerSendAlertReport;
		/// <summary>
		/// Left null, errors and unhandled exceptions are only logged.
		/// </summary>
		public static DelegateSendWebBugReport handlerSendErrorReport;
		/// <summary>
		/// Left null, nothing is logged; AppExMgr.Init sets it.
		/// </summary>
		public static TextLog Log;

		public static void Alert(Exception ex)
		{
			// Alerts are logged and reported but never shown.
			Report("Alert", ex.Message, ex, handlerSendAlertReport);
		}

		public static void Error(Exception ex)
		{
			Error(ex.Message, ex);
		}

		public static void Error(string message, Exception ex)
		{
			Report("Error", message, ex, handlerSendErrorReport);
			Form main = StaticCommon.MainForm;
			// Invoke is synchronous, so a worker thread waits here until the dialog is closed;
			// without a created handle the dialog opens on the calling thread.
			if (main != null && main.IsHandleCreated && main.InvokeRequired)
				main.Invoke(new ErrorDelegate(ShowError), new object[] { ex });
			else
				ShowError(ex);
		}

		private static void ShowError(Exception ex)
		{
			new MainErrorDlg().Open(ex);
		}

		public static void OnThreadException(object sender, ThreadExceptionEventArgs e)
		{
			Error(e.Exception);
		}

		public static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject need not be an Exception; then the message is empty and
			// Convert.ToString of null gives an empty report.
			Exception ex = e.ExceptionObject as Exception;
			Report("Unhandled", ex == null ? "" : ex.Message, ex, handlerSendErrorReport);
		}

		private static void Report(string type, string message, Exception ex, DelegateSendWebBugReport handler)
		{
			// The catch keeps a failing log or handler from throwing out of the error path itself.
			try
			{
				if (Log != null)
					Log.Add(type, message, Convert.ToString(ex));
				if (handler != null)
					handler(Convert.ToString(ex));
			}
			catch {}
		}
	}

	/// <summary>
	/// Shows an error with its details; Send Report hands them to handlerSendWebBugReport.
	/// </summary>
	public class MainErrorDlg : DialogBase
	{
		/// <summary>
		/// A static event, so a subscriber set once serves every instance of the dialog.
		/// </summary>
		public static event ExMgr.DelegateSendWebBugReport handlerSendWebBugReport;
		private TextBox textBox = new TextBox();
		private Button buttonSend = new Button();
		private Button buttonClose = new Button();

		public MainErrorDlg()
		{
			Text = "Error";
			ClientSize = new Size(460, 260);
			textBox.Multiline = true;
			textBox.ReadOnly = true;
			textBox.ScrollBars = ScrollBars.Vertical;
			textBox.SetBounds(8, 8, 444, 206);
			buttonSend.Text = "Send Report";
			buttonSend.SetBounds(270, 224, 90, 26);
			buttonSend.Click += new EventHandler(buttonSend_Click);
			buttonClose.Text = "Close";
			buttonClose.DialogResult = DialogResult.OK;
			buttonClose.SetBounds(366, 224, 86, 26);
			Controls.AddRange(new Control[] { textBox, buttonSend, buttonClose });
			// Enter and Escape both close the dialog.
			AcceptButton = CancelButton = buttonClose;
		}

		public void Open(Exception ex)
		{
			// The message first, then ToString with the type and stack trace; this whole text is
			// what Send Report hands on.
			textBox.Text = ex.Message + "\r\n\r\n" + ex;
			ShowDialog();
		}

		private void buttonSend_Click(object sender, EventArgs e)
		{
			// The dialog stays open after sending.
			if (handlerSendWebBugReport != null)
				handlerSendWebBugReport(textBox.Text);
		}
	}

	/// <summary>
	/// Sends reports to the vendor's site in the background; a failure is dropped.
	/// </summary>
	public class WebReports
	{
		public static string ReportUrl = "http://www.vendor-site.example/report.php";
		/// <summary>
		/// Shared by all sends; until StartSendReports runs, the body carries only the report
		/// field.
		/// </summary>
		private static string info = string.Empty;
		private string report;

		public static void StartSendReports(string hkey, string productKey, string product, string version)
		{
			// Stored for every later report; product, version and key become form fields ahead of
			// the report.
			info = string.Format("product={0}&version={1}&key={2}", product, version, productKey);
		}

		public static void SendWebBugReport(string report)
		{
			// Each report gets its own instance, so each thread's Send reads its own text.
			WebReports sending = new WebReports();
			sending.report = report;
			Thread thread = new Thread(new ThreadStart(sending.Send));
			// A background thread, so a pending upload does not keep the process alive at exit.
			thread.IsBackground = true;
			thread.Start();
		}

		private void Send()
		{
			try
			{
				WebClient client = new WebClient();
				client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
				// Escaping the report keeps any '&' or '=' in it from splitting the form fields.
				client.UploadString(ReportUrl, info + "&report=" + Uri.EscapeDataString(report));
			}
			catch {}
		}
	}
}

namespace AppCommon.Exceptions
{
	public class AppExMgr
	{
		/// <summary>
		/// Errors are logged to the program's Data/Log.txt.
		/// </summary>
		public static void Init()
		{
			// File.AppendAllText creates the file but not the Data folder; if the folder is
			// missing, every Add fails and Report's catch drops the entry.
			Common.ExMgr.Log = new Common.TextLog(Application.StartupPath + "\\Data\\Log.txt");
		}
	}
}
