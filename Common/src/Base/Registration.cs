/*
 * Keeps the product's registration in the current user's registry and confirms it with the
 * vendor's server over HTTPS. When a key is stored, the constructor loads the name and key and
 * asks the server at once, so constructing may wait up to the request timeout. Register stores the
 * new values first and then asks again. Only a reply equal to "REGISTERED " followed by the key
 * counts; any other reply or failure leaves the program in trial. RegistrationDlg shows the state
 * through Bind and calls Register from its button.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Common
{
	/// <summary>
	/// The product's registration: the name and key the user entered are kept under the registry
	/// key; only the vendor's registration server can confirm a key and end the trial.
	/// </summary>
	public class Registration
	{
		public string UserName = string.Empty;
		public string ProductKey = string.Empty;
		private string site, code, product, registryKey;
		/// <summary>
		/// Set only from Confirm's result; it stays false until a key is confirmed.
		/// </summary>
		private bool confirmed;

		public Registration(string site, string code, string product, string registryKey)
		{
			this.site = site;
			this.code = code;
			this.product = product;
			this.registryKey = registryKey;
			try
			{
				// OpenSubKey returns null when the key was never written, and both values then
				// stay empty.
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryKey))
					if (key != null)
					{
						UserName = Convert.ToString(key.GetValue("UserName", string.Empty));
						ProductKey = Convert.ToString(key.GetValue("ProductKey", string.Empty));
					}
			}
			catch {}
			// Without a stored key there is nothing to confirm, and the program starts in trial.
			if (ProductKey.Length > 0)
				confirmed = Confirm();
		}

		public bool IsTrial
		{
			get { return !confirmed; }
		}

		/// <summary>
		/// Keeps the name and key and asks the server; false when it does not confirm the key.
		/// </summary>
		public bool Register(string userName, string productKey)
		{
			UserName = userName;
			ProductKey = productKey;
			// Written before confirming, so a rejected key is still kept and is sent again at the
			// next start.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryKey))
			{
				key.SetValue("UserName", userName);
				key.SetValue("ProductKey", productKey);
			}
			confirmed = Confirm();
			return confirmed;
		}

		private bool Confirm()
		{
			try
			{
				// Name and key are escaped because they are user input that may hold '&', '=' or
				// spaces.
				string url = string.Format("https://www.{0}/register.php?code={1}&product={2}&name={3}&key={4}", site, code, product,
					Uri.EscapeDataString(UserName), Uri.EscapeDataString(ProductKey));
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				// 10 000 ms; the call blocks its caller, which is the UI thread when it is reached
				// from the dialog.
				request.Timeout = 10000;
				using (WebResponse response = request.GetResponse())
				using (System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream()))
					return reader.ReadToEnd().Trim() == "REGISTERED " + ProductKey;
			}
			catch
			{
				// A network error, a timeout or an error status makes GetResponse throw, and each
				// of these counts as unconfirmed.
				return false;
			}
		}
	}
}

namespace AppCommon
{
	using Common;

	public class RegistrationDlg : DialogBase
	{
		private Label labelStatus = new Label();
		private TextBox textBoxName = new TextBox();
		private TextBox textBoxKey = new TextBox();
		private Button buttonRegister = new Button();
		private Button buttonClose = new Button();
		private Registration registration;

		public RegistrationDlg()
		{
			Text = "Registration";
			ClientSize = new Size(360, 150);
			Label labelName = new Label(), labelKey = new Label();
			labelStatus.SetBounds(10, 10, 340, 18);
			labelName.Text = "Name";
			labelName.SetBounds(10, 42, 80, 18);
			textBoxName.SetBounds(100, 40, 250, 20);
			labelKey.Text = "Key";
			labelKey.SetBounds(10, 72, 80, 18);
			textBoxKey.SetBounds(100, 70, 250, 20);
			buttonRegister.Text = "Register";
			buttonRegister.SetBounds(180, 110, 80, 26);
			buttonRegister.Click += new EventHandler(buttonRegister_Click);
			buttonClose.Text = "Close";
			buttonClose.DialogResult = DialogResult.Cancel;
			buttonClose.SetBounds(270, 110, 80, 26);
			buttonClose.Click += new EventHandler(buttonClose_Click);
			Controls.AddRange(new Control[] { labelStatus, labelName, textBoxName, labelKey, textBoxKey, buttonRegister, buttonClose });
			CancelButton = buttonClose;
		}

		/// <summary>
		/// Called again after every registration attempt, so the status label follows the latest
		/// result.
		/// </summary>
		public void Bind(Registration registration)
		{
			this.registration = registration;
			textBoxName.Text = registration.UserName;
			textBoxKey.Text = registration.ProductKey;
			labelStatus.Text = registration.IsTrial ? "Trial version: please register." : "Registered to " + registration.UserName;
		}

		public void Open(Registration registration)
		{
			Bind(registration);
			ShowDialog();
		}

		private void buttonRegister_Click(object sender, EventArgs e)
		{
			// Only the key is required; an empty name is passed on as it is.
			if (textBoxKey.Text.Trim().Length == 0)
			{
				Dialogs.Warning("Please, enter the registration key!");
				return;
			}
			// The dialog is unresponsive while the server is asked.
			if (registration.Register(textBoxName.Text.Trim(), textBoxKey.Text.Trim()))
				Dialogs.Information("Thank you for registering!");
			else
				Dialogs.Warning("The registration server could not confirm the key. The program stays in trial mode.");
			// Reloads the fields and the status label from the registration's new state.
			Bind(registration);
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
