/*
 * Starts and shuts down a Windows Forms application. Main installs error-report and exception
 * handlers, allows one running instance through a named mutex plus a second instance check, and
 * shows a wait dialog. Start then fills the static fields of AppGlobals with loaded settings, data
 * files and services before the main form runs. Stop runs after the message loop ends or an error
 * is shown. It saves settings and stops the mailer. Folders and FileNames build paths under the
 * startup folder in static constructors.
 */
using System;
using System.Windows.Forms;

namespace Verifier
{
	public class AppGlobals
	{
		/// <summary>
		/// Shared services assigned in Start; other code reads them through these static fields, so
		/// they stay null until Start reaches each assignment.
		/// </summary>
		public static Settings Settings;
		public static DomainRules DomainRules;
		public static Engine.SMTP.DirectMailer DirectMailer;
		public static Engine.DNS.DnsResolver DnsResolver;
		public static Conveyer Conveyer;
		public static Common.TextLog Log;
		public static Common.ApplicationUpdateData ApplicationUpdateData;
		public static Common.SendingResults SendingResults;
		public static Common.Databases Databases;
		public static Common.DBSources DBSources;

		public static Common.Registration Registration;

		/// <summary>
		/// Registry key path handed both to Registration and to the web report sender.
		/// </summary>
		public static string HKEY = "SOFTWARE\\Sample Vendor Inc\\Live Email Verifier";
		public static string HomePage   = "http://www.vendor-site.example/email_verifier.html";
		public static string HelpPage   = "http://www.vendor-site.example/help/email_verifier/index.html";
		public static string FAQPage    = "http://www.vendor-site.example/help/email_verifier/faq.html";
		public static string BuyNowPage = "http://www.vendor-site.example/order/order.html";
		public static string SupportEmail = "mailto:support@vendor-site.example";

		public static int TrialLimit = 50;
		public static SimpleSource SimpleSource = new SimpleSource();

		public static WaitDlg  waitDlg;
		public static MainForm MainForm;
		public static Common.MainErrorDlg MainErrorDlg;
		public static SettingsDlg settingsDlg = new SettingsDlg();
		public static System.Threading.Thread MainThread;


		/// <summary>
		/// Imports the C runtime's _fpreset, which reinitializes the floating-point package.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("msvcr70.dll", EntryPoint = "_fpreset", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
		public static extern int _fpreset();

		/// <summary>
		/// Kept in a static field so the mutex stays referenced while Main runs.
		/// </summary>
		private static System.Threading.Mutex mutex;
		[STAThread]
		static void Main()
		{
			// Set up before anything else so that failures during startup already reach the error
			// dialog and report handlers.
			MainErrorDlg = new Common.MainErrorDlg();
			Common.MainErrorDlg.handlerSendWebBugReport += new Common.ExMgr.DelegateSendWebBugReport(Common.WebReports.SendWebBugReport);
			Common.ExMgr.handlerSendAlertReport        = new Common.ExMgr.DelegateSendWebBugReport(Common.WebReports.SendWebBugReport);
			Common.ExMgr.handlerSendErrorReport        = new Common.ExMgr.DelegateSendWebBugReport(Common.WebReports.SendWebBugReport);

			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Common.ExMgr.OnThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Common.ExMgr.OnUnhandledException);

			try
			{
				System.Threading.Thread.CurrentThread.Name = "Main";
				MainThread = System.Threading.Thread.CurrentThread;

				bool bIsNew; 
				// bIsNew is false when another process already created a mutex of this name;
				// Common.Tools.FirstInstance must also agree before startup continues.
				mutex = new System.Threading.Mutex(true, "Live Email Verifier", out bIsNew);
				bIsNew = bIsNew && Common.Tools.FirstInstance("Live Email Verifier");
				if (!bIsNew)
				{
					MessageBox.Show("Application is already running!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					// Returning inside the try skips Stop, so nothing is saved for a second
					// instance.
					return;
				}
								
				waitDlg = new WaitDlg();
				waitDlg.Show();
				// Lets the wait dialog paint before the slower loading in Start begins.
				Application.DoEvents();

				Registration = new Common.Registration("vendor-site.example", "EV", "verifier",  HKEY);

				// Runs before MainForm is constructed, so the globals are assigned by then.
				Start();

				MainForm = new MainForm();
				Common.StaticCommon.MainForm = MainForm;
				Application.Run(MainForm);
			}
			catch (System.Exception ex)
			{
				MainErrorDlg.Open(ex);
			}
			// Reached both after Application.Run returns and after an exception has been shown.
			Stop();
		}

		public static void Start()
		{
			Common.WebReports.StartSendReports(HKEY, Registration.ProductKey, "verifier", Application.ProductVersion);
			AppCommon.Exceptions.AppExMgr.Init();
			// Settings must load before the DNS override below reads SMTPSettings.
			Settings     = Settings.Load(FileNames.Settings);
			DomainRules  = DomainRules.Deserialize(FileNames.DomainRules);
			Log          = new Common.TextLog(FileNames.Log);
			Databases    = Common.Databases.Deserialize(FileNames.Databases);
			DBSources    = Common.DBSources.Deserialize(FileNames.DBSources);
			ApplicationUpdateData = new Common.ApplicationUpdateData(
				"http://www.vendor-site.example/upgrade/emailverifier/", "update.xml");
			SendingResults = new Common.SendingResults();
			DnsResolver    = new Engine.DNS.DnsResolver();
			// When DNS servers are not taken from the TCP/IP configuration, the resolver's static
			// server list is replaced with the primary and secondary servers from settings.
			if (!Settings.SMTPSettings.DnsFromTcpIp)
				Engine.DNS.DnsResolver.DnsServers = new string[2]{Settings.SMTPSettings.PrimaryDNS, Settings.SMTPSettings.SecondaryDNS};

			DirectMailer = new Engine.SMTP.DirectMailer();
			Conveyer     = new Conveyer();
			Common.StaticCommon.SendingResults = SendingResults;
		}
		public static void Stop()
		{
			try
			{
				// Null checks cover a Start that threw before these fields were assigned; errors
				// here go to Alert rather than the main error dialog.
				if(Settings != null)
					Settings.Save();  // save current settings to INI file

				if(DirectMailer!=null)
					DirectMailer.Stop();
			}
			catch(System.Exception ex)
			{
				Common.ExMgr.Alert(ex);
			}
		}

		/// <summary>
		/// Returns true whatever happens in the dialog.
		/// </summary>
		public static bool Register()
		{
			AppCommon.RegistrationDlg regDlg = new AppCommon.RegistrationDlg();
			regDlg.Open(Registration);
			regDlg.Close();
			return true;
		}
	}

	public class Folders
	{
		public static string CommonProgramFiles;
		public static string Data;
		public static string Temp;

		/// <summary>
		/// Runs on first use of Folders, creating the Data and Temp directories if they are
		/// missing.
		/// </summary>
		static Folders()
		{
			Data   = Application.StartupPath + "\\Data";
			Temp   = Application.StartupPath + "\\Temp";

			CommonProgramFiles = System.Environment.GetFolderPath (System.Environment.SpecialFolder.CommonProgramFiles);

			if(!System.IO.Directory.Exists(Data))
				System.IO.Directory.CreateDirectory(Data);
			if(!System.IO.Directory.Exists(Temp))
				System.IO.Directory.CreateDirectory(Temp);
		}
	}

	public class FileNames
	{
		public static string Settings;
		public static string DomainRules;
		public static string Help;
		public static string Log;
		public static string Databases;
		public static string DBSources;
		
		/// <summary>
		/// Help sits directly in the startup folder; every other file lies under Data.
		/// </summary>
		static FileNames()
		{
			Settings      = Application.StartupPath + "\\Data\\Settings.ini";
			DomainRules   = Application.StartupPath + "\\Data\\DomainRules.bin";
			Help          = Application.StartupPath + "\\Help.chm";
			Log           = Application.StartupPath + "\\Data\\Log.txt";
			Databases     = Application.StartupPath + "\\Data\\Databases.bin";
			DBSources     = Application.StartupPath + "\\Data\\DBSources.bin";
		}
	}
}
