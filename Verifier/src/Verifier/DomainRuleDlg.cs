/*
 * Lets the user edit one domain rule, writing the domain and action into the passed object as each
 * control changes rather than on OK. OK closes the dialog only once both fields are filled. Cancel
 * closes it with the edits already applied, so callers pass a fresh rule or a copy.
 */
#region Using directives

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Common;

#endregion

namespace Verifier
{
	/// <summary>
	/// Dialog for editing a domain rule.
	/// </summary>
	public class DomainRuleDlg : DialogBase
	{
		#region Private Data Members

		private TextBox textBoxHost;
		private Label labelHost;
		private ComboBox comboBoxAction;
		private Button buttonCancel;
		private Button buttonOK;
		private Label label1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private DomainRule DomainRule;

		#endregion

		#region Public Methods

		public DomainRuleDlg(DomainRule domainRule)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			DomainRule = domainRule;

			textBoxHost.Text = DomainRule.Domain;

			comboBoxAction.Items.AddRange(DomainRule.ActionNames);
			// A new rule with an empty domain starts with no action selected, so OK requires the
			// user to pick one.
			if (DomainRule.Domain != "")
				comboBoxAction.SelectedIndex = (int)DomainRule.Action;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBoxHost = new System.Windows.Forms.TextBox();
			this.labelHost = new System.Windows.Forms.Label();
			this.comboBoxAction = new System.Windows.Forms.ComboBox();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// textBoxHost
			// 
			this.textBoxHost.Location = new System.Drawing.Point(14, 26);
			this.textBoxHost.Name = "textBoxHost";
			this.textBoxHost.Size = new System.Drawing.Size(204, 21);
			this.textBoxHost.TabIndex = 0;
			this.textBoxHost.Text = "";
			this.textBoxHost.TextChanged += new System.EventHandler(this.textBoxHost_TextChanged);
			// 
			// labelHost
			// 
			this.labelHost.AutoSize = true;
			this.labelHost.Location = new System.Drawing.Point(12, 11);
			this.labelHost.Name = "labelHost";
			this.labelHost.Size = new System.Drawing.Size(42, 17);
			this.labelHost.TabIndex = 1;
			this.labelHost.Text = "Domain";
			// 
			// comboBoxAction
			// 
			this.comboBoxAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAction.Location = new System.Drawing.Point(236, 26);
			this.comboBoxAction.Name = "comboBoxAction";
			this.comboBoxAction.Size = new System.Drawing.Size(206, 21);
			this.comboBoxAction.TabIndex = 2;
			this.comboBoxAction.SelectedIndexChanged += new System.EventHandler(this.comboBoxAction_SelectedIndexChanged);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(228, 60);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 25);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// buttonOK
			// 
			this.buttonOK.Location = new System.Drawing.Point(152, 60);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 25);
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(234, 11);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(35, 17);
			this.label1.TabIndex = 5;
			this.label1.Text = "Action";
			// 
			// DomainRuleDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(454, 96);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.buttonOK,
																		  this.buttonCancel,
																		  this.comboBoxAction,
																		  this.textBoxHost,
																		  this.labelHost,
																		  this.label1});
			this.Name = "DomainRuleDlg";
			this.Text = "Domain Rule";
			this.ResumeLayout(false);

		}

		#endregion

		private void comboBoxAction_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The combo index is cast straight to DomainAction, which relies on ActionNames
			// following the enum's order.
			DomainRule.Action = (DomainAction)comboBoxAction.SelectedIndex;
		}

		private void textBoxHost_TextChanged(object sender, EventArgs e)
		{
			DomainRule.Domain = textBoxHost.Text;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Leaving DialogResult unset keeps the dialog open after the error.
			if (textBoxHost.Text == ""){ Dialogs.Error("Please, enter domain!"); return; }
			if (comboBoxAction.Text == ""){ Dialogs.Error("Please, select action!"); return; }
			DialogResult = DialogResult.OK;
		}
	}
}
