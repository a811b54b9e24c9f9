using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Common;

namespace Common
{
	/// <summary>
	/// Modal dialog showing the counts of new, good and bad addresses for one source.
	/// </summary>
	public class DBSourceStatistics : DialogBase
	{
		private Common.EmailStatisticsBox emailStatisticsBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		public DBSourceStatistics()
		{
			// Required for Windows Form Designer support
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
					components.Dispose();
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
			this.emailStatisticsBox = new Common.EmailStatisticsBox();
			this.SuspendLayout();
			// 
			// emailStatisticsBox
			// 
			this.emailStatisticsBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.emailStatisticsBox.Location = new System.Drawing.Point(0, 0);
			this.emailStatisticsBox.Name = "emailStatisticsBox";
			this.emailStatisticsBox.SetCheckBoxes = false;
			this.emailStatisticsBox.Size = new System.Drawing.Size(346, 303);
			this.emailStatisticsBox.TabIndex = 0;
			// 
			// DBSourceStatistics
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(346, 303);
			this.Controls.Add(this.emailStatisticsBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DBSourceStatistics";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Statistics";
			this.ResumeLayout(false);

		}
		#endregion

		public void Open(DBSource db)
		{
			// Statistics are loaded first, since statescnt and Count are read from the source
			// right after.
			db.GetDBStatistics();
			emailStatisticsBox.Open(db.statescnt, db.Count);
			this.ShowDialog(); 
		}
	}
}
