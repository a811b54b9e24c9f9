/*
 * Shows the bound DomainRules in a ListView and lets the user add, edit and delete rules through
 * the toolbar or a double-click. Bind fills the rows in rule order. Each change keeps row i and
 * rule i in step, since Edit and Remove apply the selected row index directly to the rules list.
 * Each change is written to the rules file.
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
	/// Control that lists and edits the domain rules.
	/// </summary>
	public class DomainRulesBox : System.Windows.Forms.UserControl
	{
		#region Private Data Members

		private System.Windows.Forms.ToolBarButton toolBarButtonNew;
		private System.Windows.Forms.ToolBarButton toolBarButtonEdit;
		private System.Windows.Forms.ToolBarButton toolBarButtonDelete;

		public System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ColumnHeader columnHeaderMask;
		private System.Windows.Forms.ColumnHeader columnHeadeAction;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolBar toolBar;
		private System.ComponentModel.IContainer components;

		private DomainRules DomainRules;
		private DomainRuleDlg DomainRuleDlg;

		#endregion

		#region Public Methods

		public DomainRulesBox()
		{
			InitializeComponent();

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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DomainRulesBox));
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.toolBarButtonNew = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonEdit = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonDelete = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.listView = new System.Windows.Forms.ListView();
			this.columnHeaderMask = new System.Windows.Forms.ColumnHeader();
			this.columnHeadeAction = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// toolBar
			// 
			this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar.AutoSize = false;
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.toolBarButtonNew,
																					   this.toolBarButtonEdit,
																					   this.toolBarButtonDelete});
			this.toolBar.Divider = false;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageList;
			this.toolBar.Location = new System.Drawing.Point(0, 0);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(436, 38);
			this.toolBar.TabIndex = 9;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// toolBarButtonNew
			// 
			this.toolBarButtonNew.ImageIndex = 0;
			this.toolBarButtonNew.Text = "New";
			// 
			// toolBarButtonEdit
			// 
			this.toolBarButtonEdit.ImageIndex = 1;
			this.toolBarButtonEdit.Text = "Edit";
			// 
			// toolBarButtonDelete
			// 
			this.toolBarButtonDelete.ImageIndex = 2;
			this.toolBarButtonDelete.Text = "Delete";
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// listView
			// 
			this.listView.AutoArrange = false;
			this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnHeaderMask,
																					   this.columnHeadeAction});
			this.listView.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.listView.FullRowSelect = true;
			this.listView.HideSelection = false;
			this.listView.Location = new System.Drawing.Point(0, 38);
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.Size = new System.Drawing.Size(436, 258);
			this.listView.TabIndex = 10;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
			// 
			// columnHeaderMask
			// 
			this.columnHeaderMask.Text = "Domain";
			this.columnHeaderMask.Width = 209;
			// 
			// columnHeadeAction
			// 
			this.columnHeadeAction.Text = "Action";
			this.columnHeadeAction.Width = 222;
			// 
			// DomainRulesBox
			// 
			this.Controls.Add(this.listView);
			this.Controls.Add(this.toolBar);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.Name = "DomainRulesBox";
			this.Size = new System.Drawing.Size(436, 296);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Tag keeps the rule object on the row; the two subitems hold the domain and the action
		/// name.
		/// </summary>
		private ListViewItem GetItem(DomainRule domainRule)
		{
			ListViewItem item = new ListViewItem(new string[]{string.Empty, string.Empty});
			SetListViewItem(item, domainRule);
			
			item.Tag = domainRule;
			
			return item;
		}

		private void SetListViewItem(ListViewItem item, DomainRule domainRule)
		{
			item.SubItems[0].Text = domainRule.Domain;
			item.SubItems[1].Text = domainRule.ActionName;
		}

		public void Bind(DomainRules domainRules)
		{
			// Stores the list by reference, so later Add, Edit and Remove change the caller's
			// DomainRules object.
			DomainRules = domainRules;
			listView.Items.Clear();

			for (int i=0; i<DomainRules.Count; i++)
				listView.Items.Add(GetItem(DomainRules[i]));
			
			if (listView.Items.Count>0)
				listView.Items[0].Selected = true;
		}

		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (e.Button == toolBarButtonNew) Add();
			else if (e.Button == toolBarButtonEdit) Edit();
			else if (e.Button == toolBarButtonDelete) Remove();
		}

		public void Add()
		{
			DomainRule domainRule = new DomainRule();

			DomainRuleDlg = new DomainRuleDlg(domainRule);

			// The dialog writes into a new rule; on Cancel that rule is dropped and nothing is
			// stored.
			if (DomainRuleDlg.ShowDialog() == DialogResult.OK)
			{
				DomainRules.Add(domainRule);
				DomainRules.Serialize();

				listView.Items.Add(GetItem(domainRule));
				listView.Items[listView.Items.Count-1].Selected = true;
			}

			DomainRuleDlg.Dispose();
		}

		public void Edit()
		{
			try
			{
				if (listView.SelectedIndices.Count < 1) return;
				int index = listView.SelectedIndices[0];
				if (index < 0) return;

				// The dialog edits a copy, so Cancel leaves the stored rule unchanged; on OK the
				// copy replaces the stored rule at the same index.
				DomainRule domainRule = DomainRules[index].Clone();

				DomainRuleDlg = new DomainRuleDlg(domainRule);

				if (DomainRuleDlg.ShowDialog() == DialogResult.OK)
				{
					// The indexer setter doesn't write the file, hence the Serialize call below.
					DomainRules[index] = domainRule;
					SetListViewItem(listView.Items[index], DomainRules[index]);
					DomainRules.Serialize();
				}
				DomainRuleDlg.Dispose();
			}
			catch (Exception ex)
			{
				ExMgr.Alert(ex);
			}
		}

		public void Remove()
		{
			try
			{
				if (listView.SelectedIndices.Count < 1) return;

				if (Common.Dialogs.Confirm("Are you shure?") != DialogResult.OK) return;

				int index = listView.SelectedIndices[0];
				if (index < 0) return;

				// Row and rule are removed at the same index to keep them aligned.
				listView.Items.RemoveAt(index);
				DomainRules.RemoveAt(index);

				DomainRules.Serialize();

				if (listView.Items.Count == 0) return;
				// Selects the row before the removed one, so removing row 3 selects row 2;
				// removing row 0 selects the new first row.
				if (index == 0)
					listView.Items[0].Selected = true;
				else 
					listView.Items[index-1].Selected = true;

			}
			catch (Exception ex)
			{
				ExMgr.Alert(ex);
			}
		}

		#endregion

		private void listView_DoubleClick(object sender, EventArgs e)
		{
			Edit();
		}
	}
}
