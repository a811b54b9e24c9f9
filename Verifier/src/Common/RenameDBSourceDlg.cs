/*
 * Modal dialog that asks for a new DBSource name. Open stores the source collection, fills in the
 * old name and shows the dialog. OK accepts only a name that is non-empty and not already in the
 * collection, and leaves it in DBSourceNewName.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Common;
namespace Common
{
	/// <summary>
	/// Summary description for RenameDBSourceDlg.
	/// </summary>
	public class RenameDBSourceDlg : Common.DialogBase
	{
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button buttonOK;
        private Common.RenameBox renameBox;
        public string DBSourceNewName;
        DBSources dbSources;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public RenameDBSourceDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.button2 = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.renameBox = new Common.RenameBox();
            this.SuspendLayout();
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(184, 94);
            this.button2.Name = "button2";
            this.button2.TabIndex = 5;
            this.button2.Text = "Cancel";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(106, 94);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // renameBox
            // 
            this.renameBox.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.renameBox.Location = new System.Drawing.Point(11, 6);
            this.renameBox.Name = "renameBox";
            this.renameBox.NewName = "";
            this.renameBox.Size = new System.Drawing.Size(250, 82);
            this.renameBox.TabIndex = 6;
            // 
            // RenameDBSourceDlg
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(266, 125);
            this.Controls.Add(this.renameBox);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RenameDBSourceDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Rename";
            this.ResumeLayout(false);

		}
		#endregion

		public DialogResult Open(DBSource dbSource, DBSources dbSources)
		{
			this.dbSources = dbSources;

			// An empty name returns Cancel without showing the dialog. A null name still opens it.
			if(dbSource.Name!=null && dbSource.Name.Length==0)
			{
				return DialogResult.Cancel;
			}
			else
			{
				renameBox.OldName = dbSource.Name;
				return ShowDialog();
			}
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			DBSourceNewName = renameBox.NewName;

			// A name already in use is rejected with a warning, the box is cleared and the dialog
			// stays open.
			if(dbSources.Contains(DBSourceNewName))
			{
				Dialogs.Warning("Can't use a name which is in use", "Attention");
				renameBox.NewName = "";
				return;
			}

			// An empty name also keeps the dialog open, with no message.
			if(DBSourceNewName!=null && DBSourceNewName.Length==0)
				return;

			// Only this path sets DialogResult.OK. The Cancel button returns Cancel through its
			// own DialogResult.
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
