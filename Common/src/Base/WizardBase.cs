using System;
using System.Drawing;
using System.Windows.Forms;

namespace Common
{
	public delegate void VoidDelegate();
	public delegate void StringDelegate(string text);

	/// <summary>
	/// Base of every dialog: a fixed, centred form.
	/// </summary>
	public class DialogBase : Form
	{
		public DialogBase()
		{
			this.Font = new Font("Tahoma", 8.25F);
			this.StartPosition = FormStartPosition.CenterParent;
			this.ShowInTaskbar = false;
		}
	}

	/// <summary>
	/// Open and Activate enter a tab; Next, and Prev or Back, come from the buttons.
	/// </summary>
	public enum ActionType { Open, Next, Prev, Activate = Open, Back = Prev }

	public enum WizardMode { New, Edit }

	/// <summary>
	/// Steps through the wizard's tabs by their text. A step entered while the wizard is shown
	/// runs after the current action has finished, so one click moves one step.
	/// </summary>
	public class TabsHelper
	{
		public string curTabName = string.Empty;
		private WizardBase wizard;
		private TabControl tabControl;
		private bool going;

		public TabsHelper(WizardBase wizard, TabControl tabControl, Panel panel)
		{
			this.wizard = wizard;
			this.tabControl = tabControl;
			tabControl.Selecting += new TabControlCancelEventHandler(tabControl_Selecting);
		}

		public void Go(string tabName)
		{
			if (wizard.IsHandleCreated && wizard.Visible)
				wizard.BeginInvoke(new StringDelegate(Enter), new object[] { tabName });
			else
				Enter(tabName);
		}

		private void Enter(string tabName)
		{
			foreach (TabPage page in tabControl.TabPages)
				if (page.Text == tabName)
				{
					curTabName = tabName;
					going = true;
					tabControl.SelectedTab = page;
					going = false;
					wizard.DoAction(ActionType.Open);
					return;
				}
		}

		private void tabControl_Selecting(object sender, TabControlCancelEventArgs e)
		{
			// Only the wizard's buttons change the step.
			if (!going && e.TabPage != null && e.TabPage.Text != curTabName)
				e.Cancel = true;
		}
	}

	/// <summary>
	/// A wizard: a step title and description on top, the tabs of the steps, Prev, Next and
	/// Cancel below.
	/// </summary>
	public abstract class WizardBase : DialogBase
	{
		public const string NextText = "Next >";
		public const string FinishText = "Finish";

		protected TabControl tabControl = new TabControl();
		protected Panel panel = new Panel();
		protected Panel panelButtons = new Panel();
		protected Panel panelTop = new Panel();
		protected Label labelStep = new Label();
		protected Label labelDescription = new Label();
		protected Button buttonNext = new Button();
		protected Button buttonPrev = new Button();
		protected Button buttonCancel = new Button();
		protected TabsHelper tabsHelper;
		protected WizardMode mode = WizardMode.New;

		protected WizardBase()
		{
			labelStep.Font = new Font("Tahoma", 8.25F, FontStyle.Bold);
			labelStep.SetBounds(8, 6, 400, 18);
			labelDescription.SetBounds(16, 26, 400, 18);
			panelTop.Height = 48;
			panelTop.Dock = DockStyle.Top;
			panelTop.BackColor = SystemColors.Window;
			panelTop.Controls.Add(labelStep);
			panelTop.Controls.Add(labelDescription);

			tabControl.Dock = DockStyle.Fill;
			panel.Dock = DockStyle.Fill;
			panel.Controls.Add(tabControl);

			buttonPrev.Text = "< Back";
			buttonPrev.SetBounds(170, 10, 76, 26);
			buttonNext.Text = NextText;
			buttonNext.SetBounds(250, 10, 76, 26);
			buttonCancel.Text = "Cancel";
			buttonCancel.SetBounds(334, 10, 76, 26);
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonPrev.Click += new EventHandler(buttonPrev_Click);
			buttonNext.Click += new EventHandler(buttonNext_Click);
			panelButtons.Height = 46;
			panelButtons.Dock = DockStyle.Bottom;
			panelButtons.Controls.AddRange(new Control[] { buttonPrev, buttonNext, buttonCancel });

			Controls.Add(panel);
			Controls.Add(panelButtons);
			Controls.Add(panelTop);
			CancelButton = buttonCancel;
			ClientSize = new Size(416, 393);
		}

		public void Go(string tabName)
		{
			tabsHelper.Go(tabName);
		}

		internal void DoAction(ActionType actionType)
		{
			Do(actionType);
		}

		private void buttonPrev_Click(object sender, EventArgs e)
		{
			DoAction(ActionType.Prev);
		}

		private void buttonNext_Click(object sender, EventArgs e)
		{
			DoAction(ActionType.Next);
		}

		protected abstract void Do(ActionType actionType);
	}
}
