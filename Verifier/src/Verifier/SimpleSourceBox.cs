/*
 * A user control that edits the list of addresses to verify and shows the Good and Bad lists of
 * the last run, each backed by a file named by the bound source. Bind loads all three files, and
 * Import adds addresses found in other files and saves the list. Start saves the list, points the
 * shared conveyer at a text source and starts it. The conveyer's Finished event comes back through
 * OnStop, which moves to the UI thread to reset the buttons and reload the results.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Common;

namespace Verifier
{
	/// <summary>
	/// The main window's list: the addresses to verify, and the good and the bad ones of the
	/// last run, with Start and Stop.
	/// </summary>
	public class SimpleSourceBox : UserControl
	{
		private ToolBar toolBar = new ToolBar();
		private ToolBarButton toolBarButtonStart = new ToolBarButton("Start");
		private ToolBarButton toolBarButtonStop = new ToolBarButton("Stop");
		private TextBox textBoxEmails = new TextBox(), textBoxGood = new TextBox(), textBoxBad = new TextBox();
		/// <summary>
		/// Set by Bind, and needed by every method that loads or saves the list or the results, so
		/// Bind must be called before any of them.
		/// </summary>
		private SimpleSource source;

		public SimpleSourceBox()
		{
			// split puts the address list on the left and the results on the right; results stacks
			// Good above Bad because of its horizontal orientation.
			SplitContainer split = new SplitContainer(), results = new SplitContainer();
			split.Dock = results.Dock = DockStyle.Fill;
			split.Panel1.Controls.Add(Titled("Email Addresses", textBoxEmails));
			results.Orientation = Orientation.Horizontal;
			results.Panel1.Controls.Add(Titled("Good", textBoxGood));
			results.Panel2.Controls.Add(Titled("Bad", textBoxBad));
			split.Panel2.Controls.Add(results);
			textBoxGood.ReadOnly = textBoxBad.ReadOnly = true;
			toolBar.Appearance = ToolBarAppearance.Flat;
			toolBar.TextAlign = ToolBarTextAlign.Right;
			toolBar.Buttons.AddRange(new ToolBarButton[] { toolBarButtonStart, toolBarButtonStop });
			// Stop stays disabled until a run starts; Start and ShowStopped always flip the two
			// buttons together, so only one is enabled at a time.
			toolBarButtonStop.Enabled = false;
			toolBar.ButtonClick += new ToolBarButtonClickEventHandler(toolBar_ButtonClick);
			// The split is added before the toolbar because WinForms docks controls in reverse
			// order of addition: the toolbar takes the top edge first and the split fills what
			// remains.
			Controls.Add(split);
			Controls.Add(toolBar);
		}

		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// Any button other than Start counts as Stop, which is exact while the toolbar holds
			// only these two buttons.
			if (e.Button == toolBarButtonStart) Start(); else Stop();
		}

		private static Control Titled(string title, TextBox textBox)
		{
			Panel panel = new Panel();
			panel.Dock = DockStyle.Fill;
			Label label = new Label();
			label.Text = title;
			label.Dock = DockStyle.Top;
			label.Height = 18;
			textBox.Multiline = true;
			textBox.ScrollBars = ScrollBars.Both;
			// Word wrap is off so each address stays on its own line and long lines use the
			// horizontal scroll bar.
			textBox.WordWrap = false;
			textBox.Dock = DockStyle.Fill;
			panel.Controls.Add(textBox);
			// The label is added after the text box so it docks to the top first and the text box
			// fills the space below it.
			panel.Controls.Add(label);
			return panel;
		}

		public void Bind(SimpleSource source)
		{
			this.source = source;
			textBoxEmails.Text = TextFile.LoadFromFile(source.FileNameSource);
			// The results are reloaded here and again after each run, through ShowStopped.
			RefreshResults();
		}

		public void RefreshResults()
		{
			textBoxGood.Text = TextFile.LoadFromFile(source.FileNameGood);
			textBoxBad.Text = TextFile.LoadFromFile(source.FileNameBad);
		}

		public void OpenFile()
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Filter = Messages.ImportFilesFilter;
			if (dialog.ShowDialog() == DialogResult.OK)
				Import(new string[] { dialog.FileName });
		}

		public void SearchFolder()
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			if (dialog.ShowDialog() == DialogResult.OK)
				Import(Directory.GetFiles(dialog.SelectedPath));
		}

		/// <summary>
		/// Adds the addresses found in the files to the list, and says when there are none.
		/// </summary>
		public void Import(string[] fileNames)
		{
			StringBuilder found = new StringBuilder();
			int count = 0;
			foreach (string fileName in fileNames)
				foreach (string email in EmailTools.FindEmails(File.ReadAllText(fileName, Encoding.GetEncoding(28591))))
				{
					found.Append(email).Append("\r\n");
					count++;
				}
			// With no match, the list and its file are left as they were.
			if (count == 0)
			{
				Dialogs.Information("No email addresses were found.");
				return;
			}
			if (textBoxEmails.Text.Length > 0 && !textBoxEmails.Text.EndsWith("\n"))
				textBoxEmails.AppendText("\r\n");
			textBoxEmails.AppendText(found.ToString());
			// The whole box, old and new lines, is written back to the source file.
			SaveSource();
		}

		private void SaveSource()
		{
			TextFile.SaveToFile(source.FileNameSource, textBoxEmails.Text);
		}

		public void SaveSourceToFile()
		{
			SaveToFile(textBoxEmails.Text);
		}

		public void SaveGoodToFile()
		{
			SaveToFile(textBoxGood.Text);
		}

		public void SaveBadToFile()
		{
			SaveToFile(textBoxBad.Text);
		}

		private void SaveToFile(string text)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Filter = Messages.TextFilesFilter;
			if (dialog.ShowDialog() == DialogResult.OK)
				TextFile.SaveToFile(dialog.FileName, text);
		}

		/// <summary>
		/// Verifies the list, as ListBox.Start does it.
		/// </summary>
		public void Start()
		{
			// While a run is in progress, Start does nothing and shows no message.
			if (AppGlobals.Conveyer.Busy)
				return;
			// Typed edits reach the source file only here and in Import, so the list is saved
			// before the run is set up.
			SaveSource();

			RecipientsSource recipientsSource = new RecipientsSource();
			recipientsSource.Type = RecipientsSourceType.Text;
			recipientsSource.TextSource = AppGlobals.SimpleSource;
			AppGlobals.Conveyer.source = recipientsSource;

			// If the check fails, the method returns with the buttons unchanged, though the
			// conveyer already holds the new source.
			if (!AppGlobals.Conveyer.CheckConnection())
				return;

			// Removing before adding keeps a single OnStop subscription however often Start runs;
			// removing a handler that was never added has no effect.
			AppGlobals.Conveyer.Finished -= new VoidDelegate(OnStop);
			AppGlobals.Conveyer.Finished += new VoidDelegate(OnStop);
			AppGlobals.Conveyer.Start();
			toolBarButtonStart.Enabled = false;
			toolBarButtonStop.Enabled = true;
			if (!AppGlobals.Settings.DisableVisibility)
				AppGlobals.MainForm.ShowProgressDlg();
		}

		public void Stop()
		{
			// Only asks the conveyer to stop; the buttons are reset later, when Finished reaches
			// OnStop.
			AppGlobals.Conveyer.Stop();
		}

		/// <summary>
		/// Comes on the run's thread.
		/// </summary>
		public void OnStop()
		{
			// Invoke runs ShowStopped on the control's UI thread and blocks the run's thread until
			// it returns, because the buttons and text boxes may only be touched from the UI
			// thread.
			Invoke(new VoidDelegate(ShowStopped));
		}

		private void ShowStopped()
		{
			toolBarButtonStart.Enabled = true;
			toolBarButtonStop.Enabled = false;
			// Reloads the Good and Bad files so the boxes show what this run wrote.
			RefreshResults();
		}
	}
}
