/*
 * Checks the registration dialog and the separate registration program by driving their windows
 * through Modal callbacks. The first test walks the dialog through an empty key and then a key the
 * server does not confirm. It then reopens the registration store to show that the key was kept
 * but the trial is still on. The second test starts the program twice and checks that the second
 * start is refused.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AppCommon;
using Verifier;
using Xunit;

namespace Tests
{
	public class RegistrationTests
	{
		[Fact]
		public void AKeyTheServerDoesNotConfirmLeavesTheTrial()
		{
			Common.Registration registration = new Common.Registration("vendor-site.example", "EV", "verifier", AppGlobals.HKEY + " Test");
			string seen = "";
			// Counts the Register presses. Each later step waits until the previous message box
			// has been answered, so that seen already holds its text.
			int step = 0;
			using (new Modal(form =>
			{
				if (!(form is RegistrationDlg))
				{
					seen += Modal.Text(form);
					return Modal.Press(form, "OK");
				}
				TextBox key = Modal.Find<TextBox>(form, t => t.TabIndex == 4);
				if (step == 0) { key.Text = ""; step = Modal.Press(form, "Register") ? 1 : 0; }
				else if (step == 1 && seen.Length > 0) { key.Text = "EV-1234-5678"; step = Modal.Press(form, "Register") ? 2 : 1; }
				else if (step == 2 && seen.Contains("trial mode")) return Modal.Press(form, "Close");
				return false;
			}))
				new RegistrationDlg().Open(registration);
			Assert.Contains("Please, enter the registration key!", seen);
			Assert.Contains("The registration server could not confirm the key. The program stays in trial mode.", seen);

			Assert.True(registration.IsTrial);
			Common.Registration again = new Common.Registration("vendor-site.example", "EV", "verifier", AppGlobals.HKEY + " Test");
			Assert.Equal("EV-1234-5678", again.ProductKey);
			Assert.True(again.IsTrial);
		}

		[Fact]
		public void TheRegistrationProgramShowsTheDialogOnce()
		{
			MethodInfo main = typeof(Registration.main).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
			string second = null, status = null;
			using (new Modal(form =>
			{
				status = Modal.Text(form);
				// The second start runs on its own thread while the first program's window is
				// open, so that its message box is answered by a Modal on that thread.
				Thread thread = new Thread(delegate()
				{
					using (Modal answer = new Modal("OK"))
					{
						main.Invoke(null, null);
						second = answer.All;
					}
				});
				thread.Start();
				thread.Join();
				form.Close();
				return true;
			}))
				main.Invoke(null, null);
			Assert.Contains("Application is already running!", second);
			Assert.Contains("Trial version", status);
		}
	}
}
