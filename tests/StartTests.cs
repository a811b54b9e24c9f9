/*
 * Runs the whole program from its Main through reflection and drives it with a timer. It also
 * checks that the user is told when a help link has no program on the desktop to open it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Common;
using Verifier;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		private static void Click(string menuItem)
		{
			App.Field<MenuItem>(AppGlobals.MainForm, menuItem).PerformClick();
		}

		[Fact]
		public void StartsOnceShowsTheListTogglesFromTheTrayAndSavesOnExit()
		{
			App.Init();
			MethodInfo main = typeof(AppGlobals).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
			// Deleting the settings file lets the final assertion prove that exiting writes the
			// file again.
			File.Delete(FileNames.Settings);
			bool toggled = false;
			string secondStart = null;
			// Ticks inside the message loop that Main runs. It waits until the main window is
			// visible, then tries a second start, toggles the window twice through the tray click
			// handler, opens About and exits.
			Timer script = new Timer();
			script.Interval = 200;
			script.Tick += delegate
			{
				MainForm form = AppGlobals.MainForm;
				if (form == null || !form.Visible) return;
				script.Stop();
				System.Threading.Thread second = new System.Threading.Thread(delegate()
				{
					using (Modal answer = new Modal("OK"))
					{
						main.Invoke(null, null);
						secondStart = answer.All;
					}
				});
				second.Start();
				second.Join();
				MethodInfo tray = typeof(MainForm).GetMethod("notifyIcon_Click", BindingFlags.NonPublic | BindingFlags.Instance);
				tray.Invoke(form, new object[] { null, EventArgs.Empty });
				toggled = !form.Visible;
				tray.Invoke(form, new object[] { null, EventArgs.Empty });
				toggled &= form.Visible;
				Click("menuItemAbout");
				Click("menuItemExit");
			};
			using (Modal modal = new Modal("OK"))
			{
				script.Start();
				main.Invoke(null, null);
				script.Dispose();
				Assert.True(AppGlobals.waitDlg.IsDisposed);
				Assert.Contains("Application is already running!", secondStart);
				Assert.Contains("About", modal.All);
				Assert.True(toggled);
				Assert.False(AppGlobals.MainForm.Visible);
				Assert.Contains("[SMTP]", File.ReadAllText(FileNames.Settings));
			}
		}

		[Fact]
		public void HelpLinksGoToTheDesktopOrTheUserIsTold()
		{
			App.Init();
			AppGlobals.MainForm = new MainForm();
			using (Modal modal = new Modal("OK"))
			{
				Click("menuItemFAQ");
				// Pumps messages until a message box has been answered, for at most five seconds.
				Modal.Pump(() => modal.Seen.Count > 0, 5000);
				Assert.Contains("No program on this desktop opens", modal.All);
				Assert.Contains(AppGlobals.FAQPage, modal.All);
			}
			AppGlobals.MainForm.Dispose();
		}
	}
}
