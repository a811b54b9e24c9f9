/*
 * Lets tests drive Windows Forms code that blocks inside modal dialogs. A Modal starts a forms
 * timer on the calling thread, and its ticks run inside whatever modal loop the code under test
 * enters. On each tick it looks for visible forms that were not open when the Modal was made and
 * hands each one to a callback until the callback reports success. Static helpers read a window's
 * text, find controls, press buttons and pump messages. Parallel test runs are turned off because
 * all tests share the open forms and the global application state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Answers the windows that the code under test opens on this thread, and records what
	/// they said.
	/// </summary>
	public class Modal : IDisposable
	{
		public List<string> Seen = new List<string>();
		private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		/// <summary>
		/// Starts with every form already open at construction, so only windows opened later reach
		/// the callback.
		/// </summary>
		private HashSet<Form> handled = new HashSet<Form>();
		private Dictionary<Form, DateTime> first = new Dictionary<Form, DateTime>();

		/// <param name="act">Gets each new modal window; returns false to look again later.</param>
		public Modal(Func<Form, bool> act)
		{
			foreach (Form form in Application.OpenForms.Cast())
				handled.Add(form);
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
					if (form.Visible && !handled.Contains(form))
					{
						string text = Text(form);
						// Records when a form was first seen. A form the callback keeps refusing
						// is closed after 30 seconds and recorded as Not answered, so a test
						// cannot wait forever.
						if (!first.ContainsKey(form)) first[form] = DateTime.Now;
						if (act(form))
						{
							handled.Add(form);
							Seen.Add(text);
						}
						else if (DateTime.Now - first[form] > TimeSpan.FromSeconds(30))
						{
							handled.Add(form);
							Seen.Add("Not answered: " + text);
							form.BeginInvoke(new MethodInvoker(form.Close));
						}
					}
			};
			timer.Start();
		}

		/// <summary>
		/// Presses the button of that text on every window.
		/// </summary>
		public Modal(string button) : this(form => Press(form, button)) {}

		public void Dispose()
		{
			timer.Dispose();
		}

		public string All { get { return string.Join("\n", Seen); } }

		public static string Text(Control control)
		{
			string text = control.Text;
			// When the control's type has a private msgbox_text field, its value is appended as
			// well, so Seen holds the message itself.
			FieldInfo message = control.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			if (message != null) text += " " + message.GetValue(control);
			foreach (Control child in control.Controls)
				text += " " + Text(child);
			return text;
		}

		public static T Find<T>(Control control, Func<T, bool> match) where T : Control
		{
			if (control is T && match((T)control)) return (T)control;
			foreach (Control child in control.Controls)
			{
				T found = Find(child, match);
				if (found != null) return found;
			}
			return null;
		}

		public static bool Press(Control form, string button)
		{
			Button found = Find<Button>(form, b => b.Text == button);
			if (found == null) return false;
			// The click is posted rather than run directly, so the tick returns first and the
			// modal loop that owns the button handles the click.
			found.BeginInvoke(new MethodInvoker(found.PerformClick));
			return true;
		}

		/// <summary>
		/// Answers a file dialog with the path.
		/// </summary>
		public static Func<Form, bool> FileDialog(string path)
		{
			return form =>
			{
				// A plain drop-down combo box is taken to be the file name field. If there is
				// none, the form is treated as a confirmation and answered with Yes or OK.
				ComboBox name = Find<ComboBox>(form, c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
				if (name == null) return Press(form, "Yes") || Press(form, "OK");
				name.Text = path;
				return Press(form, "Save") || Press(form, "Open");
			};
		}

		/// <summary>
		/// Runs this thread's messages until done, failing after the timeout.
		/// </summary>
		public static void Pump(Func<bool> done, int milliseconds = 30000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (!done())
			{
				if (DateTime.Now > end) throw new TimeoutException();
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}
	}

	static class FormsExtensions
	{
		public static IEnumerable<Form> Cast(this FormCollection forms)
		{
			foreach (Form form in forms) yield return form;
		}
	}
}
