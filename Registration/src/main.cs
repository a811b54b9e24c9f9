/*
 * Shows the registration dialog, bound to the verifier's registration data, unless another
 * instance is already running.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using AppCommon;
using EmailVerifierComponent;

namespace Registration
{
	public class main
	{
		/// <summary>
		/// Held in a static field so the named mutex stays referenced for as long as the dialog
		/// runs.
		/// </summary>
		private static Mutex mutex;

		[STAThread]
		static void Main() 
		{
			bool createdNew;

			// createdNew comes back false when another process has already created a mutex with
			// this name.
			mutex = new Mutex(true, "Live Email Verifier Component", out createdNew);
			createdNew = createdNew && Common.Tools.FirstInstance("Live Email Verifier Component");
			if (!createdNew) 
			{
				MessageBox.Show("Application is already running!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);

				return;
			}

			EmailVerifier em = new EmailVerifier();

			RegistrationDlg dlg = new RegistrationDlg();
			
			dlg.StartPosition = FormStartPosition.CenterScreen;

			dlg.Bind(EmailVerifier.Registration);

			Application.Run(dlg);	
		}
	}
}
