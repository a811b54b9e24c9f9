/*
 * Shows a modal window tracking a verification run: SendingManager counters, a progress bar, and a
 * grid of SMTPTask rows. Open stores the manager and task list, then calls ShowDialog. Load
 * subscribes to DirectMailer and Conveyer events and Closing unsubscribes. The handlers route
 * their work through Invoke so it runs on the dialog's thread. Message and thread-count events
 * rebuild the grid at most once per second and otherwise only update counters, while Finished
 * always rebuilds. Stop closes the dialog with OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using Common;
using Engine;
using Engine.SMTP;

namespace Verifier {
/// <summary>
/// window accumulating information about send status
/// </summary>
// ===========================================================
public class SMTPProgressDlg : Common.DialogBase {
    
    public DataGrid dataGrid;
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.DataGridTextBoxColumn DGTBColumnRecipient;
	private System.Windows.Forms.DataGridTextBoxColumn DGTBStatus;
	private System.Windows.Forms.DataGridTableStyle DGTSStatus;
	private System.Windows.Forms.DataGridTextBoxColumn DGTBCRecipient;
	private System.Windows.Forms.DataGridTextBoxColumn DGTBCStatus;
	private System.Windows.Forms.Label label3;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Label LabelTotal;
	private System.Windows.Forms.Label LabelErr;
	private System.Windows.Forms.Label LabelSucc;
	public System.Windows.Forms.Button buttonStop;
	private System.Windows.Forms.Label label2;
	private System.Windows.Forms.DataGridTextBoxColumn DGTBCTaskID;
	private System.Windows.Forms.Label LabelProcessed;
	private ImageList ImageList;
	private System.Windows.Forms.Label label5;
	private ProgressBar progressBar;

	/// <summary>
	/// Enumerated by Refresh_ under its lock, so writers that take the same lock wait for the
	/// rebuild.
	/// </summary>
	SMTPTasks Tasks;
	SendingManager SendMgr;
	
	// EVENTS DECLARATIONS
	private EventHandler IdleEventHandler;

	public SMTPProgressDlg() {
		InitializeComponent();
	}

	// =========================================================
	protected override void Dispose( bool disposing ) 
	// =========================================================
	{
		if( disposing ) {
			if(components != null) {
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
	// =========================================================
	private void InitializeComponent()
	// =========================================================
	{
		this.components = new System.ComponentModel.Container();
		System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SMTPProgressDlg));
		this.dataGrid = new System.Windows.Forms.DataGrid();
		this.DGTSStatus = new System.Windows.Forms.DataGridTableStyle();
		this.DGTBCTaskID = new System.Windows.Forms.DataGridTextBoxColumn();
		this.DGTBCRecipient = new System.Windows.Forms.DataGridTextBoxColumn();
		this.DGTBCStatus = new System.Windows.Forms.DataGridTextBoxColumn();
		this.progressBar = new System.Windows.Forms.ProgressBar();
		this.buttonStop = new System.Windows.Forms.Button();
		this.ImageList = new System.Windows.Forms.ImageList(this.components);
		this.LabelProcessed = new System.Windows.Forms.Label();
		this.LabelTotal = new System.Windows.Forms.Label();
		this.LabelErr = new System.Windows.Forms.Label();
		this.LabelSucc = new System.Windows.Forms.Label();
		this.label1 = new System.Windows.Forms.Label();
		this.label3 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.DGTBColumnRecipient = new System.Windows.Forms.DataGridTextBoxColumn();
		this.DGTBStatus = new System.Windows.Forms.DataGridTextBoxColumn();
		this.label5 = new System.Windows.Forms.Label();
		((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
		this.SuspendLayout();
		// 
		// dataGrid
		// 
		this.dataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
		this.dataGrid.CaptionVisible = false;
		this.dataGrid.DataMember = "";
		this.dataGrid.GridLineStyle = System.Windows.Forms.DataGridLineStyle.None;
		this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
		this.dataGrid.Location = new System.Drawing.Point(4, 21);
		this.dataGrid.Name = "dataGrid";
		this.dataGrid.ReadOnly = true;
		this.dataGrid.RowHeaderWidth = 16;
		this.dataGrid.Size = new System.Drawing.Size(424, 232);
		this.dataGrid.TabIndex = 3;
		this.dataGrid.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																							 this.DGTSStatus});
		this.dataGrid.CurrentCellChanged += new System.EventHandler(this.DGProgress_CurrentCellChanged);
		// 
		// DGTSStatus
		// 
		this.DGTSStatus.DataGrid = this.dataGrid;
		this.DGTSStatus.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																									 this.DGTBCTaskID,
																									 this.DGTBCRecipient,
																									 this.DGTBCStatus});
		this.DGTSStatus.HeaderForeColor = System.Drawing.SystemColors.ControlText;
		this.DGTSStatus.MappingName = "Status";
        this.DGTBCTaskID.Format = "";
        this.DGTBCTaskID.FormatInfo = null;
        this.DGTBCTaskID.HeaderText = "#";
        this.DGTBCTaskID.MappingName = "TaskID";
        this.DGTBCTaskID.Width = 40;
        this.DGTBCRecipient.Format = "";
        this.DGTBCRecipient.FormatInfo = null;
        this.DGTBCRecipient.HeaderText = "Email Address";
        this.DGTBCRecipient.MappingName = "Recipient";
        this.DGTBCRecipient.Width = 200;
        this.DGTBCStatus.Format = "";
        this.DGTBCStatus.FormatInfo = null;
        this.DGTBCStatus.HeaderText = "Status";
        this.DGTBCStatus.MappingName = "Status";
        this.DGTBCStatus.Width = 140;
        // 
        // progressBar
		// 
		this.progressBar.Location = new System.Drawing.Point(5, 4);
		this.progressBar.Name = "progressBar";
		this.progressBar.Size = new System.Drawing.Size(423, 16);
		this.progressBar.TabIndex = 15;
		// 
		// buttonStop
		// 
		this.buttonStop.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
		this.buttonStop.ImageIndex = 0;
		this.buttonStop.ImageList = this.ImageList;
		this.buttonStop.Location = new System.Drawing.Point(501, 230);
		this.buttonStop.Name = "buttonStop";
		this.buttonStop.Size = new System.Drawing.Size(75, 24);
		this.buttonStop.TabIndex = 12;
		this.buttonStop.Text = "Stop";
		this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
		// 
		// ImageList
		// 
		this.ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
		this.ImageList.ImageSize = new System.Drawing.Size(16, 16);
		this.ImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList.ImageStream")));
		this.ImageList.TransparentColor = System.Drawing.Color.Transparent;
		// 
		// LabelProcessed
		// 
		this.LabelProcessed.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.LabelProcessed.Location = new System.Drawing.Point(515, 21);
		this.LabelProcessed.Name = "LabelProcessed";
		this.LabelProcessed.Size = new System.Drawing.Size(62, 16);
		this.LabelProcessed.TabIndex = 6;
		this.LabelProcessed.Text = "0";
		this.LabelProcessed.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// LabelTotal
		// 
		this.LabelTotal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.LabelTotal.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
		this.LabelTotal.Location = new System.Drawing.Point(515, 4);
		this.LabelTotal.Name = "LabelTotal";
		this.LabelTotal.Size = new System.Drawing.Size(62, 16);
		this.LabelTotal.TabIndex = 8;
		this.LabelTotal.Text = "1000000";
		this.LabelTotal.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// LabelErr
		// 
		this.LabelErr.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.LabelErr.Location = new System.Drawing.Point(515, 53);
		this.LabelErr.Name = "LabelErr";
		this.LabelErr.Size = new System.Drawing.Size(62, 16);
		this.LabelErr.TabIndex = 7;
		this.LabelErr.Text = "0";
		this.LabelErr.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// LabelSucc
		// 
		this.LabelSucc.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.LabelSucc.Location = new System.Drawing.Point(515, 37);
		this.LabelSucc.Name = "LabelSucc";
		this.LabelSucc.Size = new System.Drawing.Size(62, 16);
		this.LabelSucc.TabIndex = 5;
		this.LabelSucc.Text = "0";
		this.LabelSucc.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// label1
		// 
		this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.label1.Location = new System.Drawing.Point(433, 37);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(82, 16);
		this.label1.TabIndex = 0;
		this.label1.Text = "Good";
		this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// label3
		// 
		this.label3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.label3.Location = new System.Drawing.Point(433, 53);
		this.label3.Name = "label3";
		this.label3.Size = new System.Drawing.Size(82, 16);
		this.label3.TabIndex = 2;
		this.label3.Text = "Bad";
		this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// label2
		// 
		this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.label2.ForeColor = System.Drawing.SystemColors.WindowText;
		this.label2.Location = new System.Drawing.Point(433, 21);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(82, 16);
		this.label2.TabIndex = 1;
		this.label2.Text = "Processed";
		this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        // 
        // DGTBColumnRecipient
        // 
        this.DGTBColumnRecipient.Format = "";
        this.DGTBColumnRecipient.FormatInfo = null;
        this.DGTBColumnRecipient.HeaderText = "Recipient";
        this.DGTBColumnRecipient.MappingName = "Recipient";
        this.DGTBColumnRecipient.NullText = "";
        this.DGTBColumnRecipient.Width = 75;
        // 
        // DGTBStatus
		// 
        this.DGTBStatus.Format = "";
        this.DGTBStatus.FormatInfo = null;
        this.DGTBStatus.HeaderText = "Status";
        this.DGTBStatus.MappingName = "Status";
        this.DGTBStatus.Width = 250;
        // 
        // label5
		// 
		this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.label5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
		this.label5.ForeColor = System.Drawing.SystemColors.WindowText;
		this.label5.Location = new System.Drawing.Point(433, 4);
		this.label5.Name = "label5";
		this.label5.Size = new System.Drawing.Size(82, 16);
		this.label5.TabIndex = 9;
		this.label5.Text = "Total";
		this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// SMTPProgressDlg
		// 
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
		this.ClientSize = new System.Drawing.Size(581, 258);
		this.Controls.Add(this.dataGrid);
		this.Controls.Add(this.progressBar);
		this.Controls.Add(this.buttonStop);
		this.Controls.Add(this.label3);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.label5);
		this.Controls.Add(this.LabelErr);
		this.Controls.Add(this.LabelTotal);
		this.Controls.Add(this.LabelSucc);
		this.Controls.Add(this.LabelProcessed);
		this.Controls.Add(this.label1);
		this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
		this.Name = "SMTPProgressDlg";
		this.Text = "Progress";
		this.Closing += new System.ComponentModel.CancelEventHandler(this.ProgressForm_Closing);
		this.Load += new System.EventHandler(this.SMTPProgressDlg_Load);
		((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
		this.ResumeLayout(false);

	}
	#endregion

	public DialogResult Open(SendingManager SendMgr, SMTPTasks tasks) {
		this.SendMgr = SendMgr;
		Tasks = tasks;
		this.progressBar.Maximum = SendMgr.CountTotal;
		progressBar.Value = 0;
		buttonStop.Enabled = true;

		SetStatistics();
		
		return ShowDialog();
	}

	void SetStatistics() {
		LabelTotal.Text = SendMgr.CountTotal.ToString();
		LabelProcessed.Text = SendMgr.CountProcessed.ToString();
		LabelSucc.Text = SendMgr.CountOK.ToString();
		LabelErr.Text = SendMgr.CountFailed.ToString();
		
		// Processed can exceed the maximum (e.g. total 100, processed 101). The bar is then left
		// as is, because ProgressBar.Value throws outside its range.
		if (SendMgr.CountProcessed <= this.progressBar.Maximum)
			progressBar.Value = SendMgr.CountProcessed;
	}

	void SMTPProgressDlg_Load(object sender, EventArgs e) {
		AppGlobals.DirectMailer.MessageSent += new SMTPTaskEvent(OnMessageSent);
		AppGlobals.DirectMailer.ThreadCountChanged += new VoidDelegate(OnThreadCountChanged);

		AppGlobals.Conveyer.Finished += new VoidDelegate(OnFinished);
	}

	void ProgressForm_Closing(object sender, CancelEventArgs e) {
		dataGrid.DataSource = null;
		// Removal with a fresh delegate works because delegates compare equal by target and
		// method.
		AppGlobals.DirectMailer.MessageSent -= new SMTPTaskEvent(OnMessageSent);
		AppGlobals.DirectMailer.ThreadCountChanged -= new VoidDelegate(OnThreadCountChanged);
		AppGlobals.Conveyer.Finished -= new VoidDelegate(OnFinished);
	}

	void OnMessageSent(SMTPTask smtpTask) {
		this.Invoke(new VoidDelegate(RefreshWithDelay));
	}
	void OnThreadCountChanged() {
		this.Invoke(new VoidDelegate(RefreshWithDelay));
	}
	void OnFinished() {
		Invoke(new VoidDelegate(Refresh_));
	}
    
	/// <summary>
	/// With the last refresh at 0.0 s, an event at 0.6 s only updates counters and one at 1.2 s
	/// rebuilds the grid.
	/// </summary>
	TimeSpan RefreshInterval = new TimeSpan(0, 0, 1);
	DateTime LastRefreshTime = DateTime.Now;

	void RefreshWithDelay() {
		try {
			if (DateTime.Now > LastRefreshTime.Add(RefreshInterval)) {
				LastRefreshTime = DateTime.Now;
				Refresh_();
			} else {
				SetStatistics();
			}
		} catch (Exception ex) {
			ExMgr.Alert(ex);
		}
	}

    //
    // reload DataTable
    //
    void Refresh_()
    {
	    try {
			lock (Tasks) {
				if (Tasks.Count > 0) {
					// Stop stays enabled only while tasks remain in the list.
					buttonStop.Enabled = true;
				} else {
					buttonStop.Enabled = false;
				}

				SetStatistics();

				// The name "Status" matches the DGTSStatus mapping, so that column style applies.
				// Log has no column style and is not displayed.
				DataTable dataTable = new DataTable("Status");
				dataTable.Columns.Add("TaskID", typeof(string));
				dataTable.Columns.Add("Recipient", typeof(string));
				dataTable.Columns.Add("Status", typeof(string));
				dataTable.Columns.Add("Log", typeof(string));
				foreach (SMTPTask task in Tasks) {
					dataTable.Rows.Add(new object[] {task.ID, task.Rcpt, task.Status, task.Log});
				}

				DataTable olddt = (DataTable)dataGrid.DataSource;
				if (dataTable != null) {
					dataGrid.SetDataBinding(dataTable, "");
					// The old table is disposed only after the grid is bound to the new one.
					if (olddt != null) olddt.Dispose();
				}
			}
		} catch (Exception ex) {
			ExMgr.Alert(ex);
		}
	}

	void DGProgress_CurrentCellChanged(object sender, EventArgs e) {
	}

	void buttonHide_Click(object sender, EventArgs e) {
		this.DialogResult = DialogResult.Cancel;
		Close();
	}

	void buttonStop_Click(object sender, EventArgs e) {
		this.DialogResult = DialogResult.OK;
		Close();
	}
}
}
