/*
 * A user control that lists the configured DBSource entries and shows the selected entry's table
 * in an embedded EmailListBox. Bind must run first because it supplies the Databases and DBSources
 * collections that every other member reads. The position of each list item always matches the
 * same position in DBSources: Bind fills them in order, Add appends to both, and Edit and Remove
 * use one index for both. Every change is saved with DBSources.Serialize. Selecting a row calls
 * RefreshView, which rebinds the email box. The toolbar's Start and Stop drive the shared
 * AppGlobals.Conveyer.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Verifier;

#endregion

namespace Common
{
    public class ListsBox : UserControl
    {
        private ColumnHeader columnHeaderBDSourse;
        private IContainer components;
        /// <summary>
        /// The source last added, edited, renamed or shown by RefreshView.
        /// </summary>
        public DBSource DBSource;

        private DBSources DBSources;
        private Databases Databases;

        private DBSourceWizard DBSourceWizard;
        public EmailListBox emailBox;
        private ImageList imageList;
        public ListView listView;
        private Panel panel;
        private Splitter splitter1;
        private Splitter splitter2;
        private Splitter splitter3;
        private Splitter splitter4;
        /// <summary>
        /// Rebuilt on each RefreshView to list the columns the email box shows.
        /// </summary>
        private TableViewInfo TableViewInfo;
        public ToolBar toolBar;
        private ToolBarButton toolBarButton1;
        private ToolBarButton toolBarButton4;
        private ToolBarButton toolBarButton5;
        private ToolBarButton toolBarButtonAdd;
        private ToolBarButton toolBarButtonClear;
        private ToolBarButton toolBarButtonExport;
        private ToolBarButton toolBarButtonImport;
        private ToolBarButton toolBarButtonRemove;
        private ToolBarButton toolBarButtonRename;
        private ToolBarButton toolBarButtonStart;
        private ToolBarButton toolBarButtonStatistics;
        private ToolBarButton toolBarButtonStop;
        private ColumnHeader columnHeader1;

        public ListsBox()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the child controls are disposed by the
            // base class.
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ListsBox));
            this.toolBar = new System.Windows.Forms.ToolBar();
            this.toolBarButtonAdd = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonRename = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonRemove = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonImport = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonExport = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton4 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonStart = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonStop = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonClear = new System.Windows.Forms.ToolBarButton();
            this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
            this.toolBarButtonStatistics = new System.Windows.Forms.ToolBarButton();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.listView = new System.Windows.Forms.ListView();
            this.columnHeaderBDSourse = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.emailBox = new EmailListBox();
            this.panel = new System.Windows.Forms.Panel();
            this.splitter3 = new System.Windows.Forms.Splitter();
            this.splitter4 = new System.Windows.Forms.Splitter();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolBar
            // 
            this.toolBar.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.toolBar.AutoSize = false;
            this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
                                                                                                                    this.toolBarButtonAdd,
                                                                                                                    this.toolBarButtonRename,
                                                                                                                    this.toolBarButtonRemove,
                                                                                                                    this.toolBarButton1,
                                                                                                                    this.toolBarButtonImport,
                                                                                                                    this.toolBarButtonExport,
                                                                                                                    this.toolBarButton4,
                                                                                                                    this.toolBarButtonStart,
                                                                                                                    this.toolBarButtonStop,
                                                                                                                    this.toolBarButtonClear,
                                                                                                                    this.toolBarButton5,
                                                                                                                    this.toolBarButtonStatistics});
            this.toolBar.DropDownArrows = true;
            this.toolBar.ImageList = this.imageList;
            this.toolBar.Location = new System.Drawing.Point(0, 0);
            this.toolBar.Name = "toolBar";
            this.toolBar.ShowToolTips = true;
            this.toolBar.Size = new System.Drawing.Size(736, 38);
            this.toolBar.TabIndex = 5;
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
            // 
            // toolBarButtonAdd
            // 
            this.toolBarButtonAdd.ImageIndex = 0;
            this.toolBarButtonAdd.Tag = "Add";
            this.toolBarButtonAdd.Text = "New";
            this.toolBarButtonAdd.ToolTipText = "Create new list";
            // 
            // toolBarButtonRename
            // 
            this.toolBarButtonRename.ImageIndex = 1;
            this.toolBarButtonRename.Text = "Rename";
            // 
            // toolBarButtonRemove
            // 
            this.toolBarButtonRemove.ImageIndex = 2;
            this.toolBarButtonRemove.Tag = "Remove";
            this.toolBarButtonRemove.Text = "Remove";
            this.toolBarButtonRemove.ToolTipText = "Remove selected list";
            // 
            // toolBarButton1
            // 
            this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonImport
            // 
            this.toolBarButtonImport.Text = "Import";
            // 
            // toolBarButtonExport
            // 
            this.toolBarButtonExport.Text = "Export";
            // 
            // toolBarButton4
            // 
            this.toolBarButton4.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonStart
            // 
            this.toolBarButtonStart.ImageIndex = 4;
            this.toolBarButtonStart.Text = "Start";
            // 
            // toolBarButtonStop
            // 
            this.toolBarButtonStop.ImageIndex = 5;
            this.toolBarButtonStop.Text = "Stop";
            // 
            // toolBarButtonClear
            // 
            this.toolBarButtonClear.ImageIndex = 6;
            this.toolBarButtonClear.Text = "Clear";
            this.toolBarButtonClear.ToolTipText = "Clear verifying results";
            // 
            // toolBarButton5
            // 
            this.toolBarButton5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // toolBarButtonStatistics
            // 
            this.toolBarButtonStatistics.ImageIndex = 3;
            this.toolBarButtonStatistics.Text = "Statistics";
            this.toolBarButtonStatistics.ToolTipText = "Email Addresses Statistics (New, Good, Bad)";
            // 
            // imageList
            // 
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer) (resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // listView
            // 
            this.listView.AutoArrange = false;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                                                                                                                     this.columnHeaderBDSourse,
                                                                                                                     this.columnHeader1});
            this.listView.Dock = System.Windows.Forms.DockStyle.Top;
            this.listView.FullRowSelect = true;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(733, 220);
            this.listView.TabIndex = 6;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.DoubleClick += new System.EventHandler(this.listView_DoubleClick);
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listViewName_SelectedIndexChanged);
            // 
            // columnHeaderBDSourse
            // 
            this.columnHeaderBDSourse.Text = "Name";
            this.columnHeaderBDSourse.Width = 295;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Count";
            this.columnHeader1.Width = 131;
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter2.Location = new System.Drawing.Point(0, 258);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(733, 3);
            this.splitter2.TabIndex = 9;
            this.splitter2.TabStop = false;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(733, 38);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 474);
            this.splitter1.TabIndex = 10;
            this.splitter1.TabStop = false;
            // 
            // emailBox
            // 
            this.emailBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.emailBox.Location = new System.Drawing.Point(0, 261);
            this.emailBox.LogVisible = true;
            this.emailBox.Name = "emailBox";
            this.emailBox.Size = new System.Drawing.Size(733, 248);
            this.emailBox.TabIndex = 11;
            // 
            // panel
            // 
            this.panel.Controls.Add(this.splitter3);
            this.panel.Controls.Add(this.listView);
            this.panel.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel.Location = new System.Drawing.Point(0, 38);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(733, 220);
            this.panel.TabIndex = 12;
            // 
            // splitter3
            // 
            this.splitter3.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter3.Location = new System.Drawing.Point(730, 0);
            this.splitter3.Name = "splitter3";
            this.splitter3.Size = new System.Drawing.Size(3, 220);
            this.splitter3.TabIndex = 9;
            this.splitter3.TabStop = false;
            // 
            // splitter4
            // 
            this.splitter4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter4.Location = new System.Drawing.Point(0, 509);
            this.splitter4.Name = "splitter4";
            this.splitter4.Size = new System.Drawing.Size(733, 3);
            this.splitter4.TabIndex = 13;
            this.splitter4.TabStop = false;
            // 
            // ListsBox
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel);
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.emailBox);
            this.Controls.Add(this.splitter4);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.toolBar);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte) (204)));
            this.Name = "ListsBox";
            this.Size = new System.Drawing.Size(736, 512);
            this.Resize += new System.EventHandler(this.DBSourceBox_Resize);
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// The first cell is DBSource.Name, which RefreshView later uses to look the source up
        /// again. The Tag keeps the object itself with the row.
        /// </summary>
        private ListViewItem GetListViewItem(DBSource DBSource)
        {
            var listItem = new ListViewItem(new[] {DBSource.Name, DBSource.Database.Name,DBSource.Database.StatusName});
            listItem.Tag = DBSource;
            return listItem;
        }

        private ListViewItem GetListViewFieldMappingItem(
            FieldMapping fieldMapping)
        {
            var listItem = new ListViewItem(new[] { fieldMapping.Name, fieldMapping.TableField });
            listItem.Tag = fieldMapping;
            return listItem;
        }


        #region Bind, Add, Remove, Edit

        /// <summary>
        /// Existing rows are not cleared, so rows are added in DBSources order on top of any rows
        /// already there.
        /// </summary>
        public void Bind(Databases Databases, DBSources DBSources)
        {
            this.DBSources = DBSources;
            this.Databases = Databases;

            for (int i = 0; i < this.DBSources.Count; i++)
            {
                listView.Items.Add(GetListViewItem(this.DBSources[i]));
            }
            // Selecting the first row raises SelectedIndexChanged, so the email box shows the
            // first source straight after binding.
            if (listView.Items.Count > 0)
            {
                listView.Items[0].Selected = true;
                listView.Select();
            }

        }

        public void Add()
        {
            try
            {
                // The flag is set before the wizard is built, so the new wizard starts in create
                // mode.
                DBSourceWizard.createDBSource = true;
                var DBSource = new DBSource();
                DBSourceWizard = new DBSourceWizard(Databases, DBSource);
                // The new DBSource is stored and saved only when the wizard returns OK. On cancel,
                // nothing is added.
                if (DBSourceWizard.New() == DialogResult.OK)
                {
                    listView.Items.Add(GetListViewItem(DBSource));
                    DBSources.Add(DBSource);
                    DBSources.Serialize();
                    // The row is selected after DBSources.Add so that the RefreshView this
                    // selection triggers can find the new source by its name.
                    listView.Items[listView.Items.Count - 1].Selected = true;
                    this.DBSource = DBSource;
                }
                DBSourceWizard.Close();
            }
            catch (Exception ex)
            {
                ExMgr.Error(ex);
            }
        }
        
        private void Edit()
        {
            try
            {
                // With MultiSelect off, at most one index is selected. An empty selection makes
                // this a no-op.
                if (listView.SelectedIndices.Count < 1) return;
                int index = listView.SelectedIndices[0];
                if (index < 0) return;

                // Create mode is chosen only when the selected source's database has status
                // Destroyed. Any other status opens the wizard in edit mode.
                if (DBSources[index].Database.Status == DatabaseStatusEnum.Destroyed)
                {
                    DBSourceWizard.createDBSource = true;
                }
                else
                {
                    DBSourceWizard.createDBSource = false;
                }

                // The wizard works on a clone, so a cancelled edit leaves the stored entry
                // unchanged. On OK, the clone replaces the stored entry at the same index in both
                // DBSources and the list.
                var DBSource = DBSources[index].Clone();
                DBSourceWizard = new DBSourceWizard(Databases, DBSource);
                if (DBSourceWizard.Edit() == DialogResult.OK)
                {
                    DBSources[index] = DBSource;
                    listView.Items[index] = GetListViewItem(DBSource);
                    listView.Items[index].Selected = true;
                    DBSources.Serialize();
                    this.DBSource = DBSource;
                }
                DBSourceWizard.Close();
            }
            catch (Exception ex)
            {
                ExMgr.Error(ex);
            }
        }

        private void Rename()
        {
            try
            {
                if (listView.SelectedIndices.Count < 1) return;
                int index = listView.SelectedIndices[0];
                if (index < 0) return;
                // The dialog gets a clone together with the full collection. On OK, only the Name
                // of the stored entry is changed.
                DBSource = DBSources[index].Clone();
                var dlg = new RenameDBSourceDlg();
                if (dlg.Open(DBSource, DBSources) == DialogResult.OK)
                {
                    DBSources[index].Name = dlg.DBSourceNewName;
                    listView.Items[index] = GetListViewItem(DBSources[index]);
                    listView.Items[index].Selected = true;
                    DBSources.Serialize();
                }
                dlg.Close();
            }
            catch (Exception ex)
            {
                ExMgr.Error(ex);
            }
        }

        private void Remove()
        {
            try
            {
                if (listView.SelectedIndices.Count < 1) return;
                // The confirmation comes before the index is read. If the user declines, nothing
                // is removed or saved.
                if (Dialogs.Confirm("Are you shure?") != DialogResult.OK)
                    return;
                int index = listView.SelectedIndices[0];
                if (index < 0) return;
                // The same index is removed from the list and from DBSources to keep them aligned.
                listView.Items.RemoveAt(index);
                DBSources.RemoveAt(index);
                DBSources.Serialize();
                // The previous row gets the selection, or the new first row if the first was
                // removed. For example, removing index 2 selects index 1, and removing index 0
                // selects the new item 0. When no rows remain, the email box is unbound, since no
                // selection change will refresh it.
                if (listView.Items.Count > 0)
                {
                    if (index == 0)
                        listView.Items[0].Selected = true;
                    else
                        listView.Items[index - 1].Selected = true;
                }
                else
                    emailBox.Unbind();
            }
            catch (Exception ex)
            {
                ExMgr.Error(ex);
            }
        }

        #endregion

        #region Event handlers

        private void toolBar_ButtonClick(
            object sender,
            ToolBarButtonClickEventArgs e)
        {
            // Buttons are matched by reference, not by Tag or Text.
            if (e.Button == toolBarButtonAdd) Add();
            else if (e.Button == toolBarButtonRemove) Remove();
            else if (e.Button == toolBarButtonRename) Rename();
            else if (e.Button == toolBarButtonStatistics) Statistics();
            else if (e.Button == toolBarButtonStart) Start();
            else if (e.Button == toolBarButtonStop) Stop();
        }

        public void Start()
        {
            // If the conveyer thread is still running, the call returns and does not start a
            // second run.
            if (AppGlobals.Conveyer.thread != null && AppGlobals.Conveyer.thread.IsAlive)
                return;

            // The run reads from the shared AppGlobals.SimpleSource text files, not from the
            // selected list.
            var source = new RecipientsSource();
            source.Type = RecipientsSourceType.Text;
            source.TextSource = AppGlobals.SimpleSource;
            
            AppGlobals.Conveyer.source = source;

            // If the connection check fails, the method returns before any handler is attached or
            // button state is changed.
            if (!AppGlobals.Conveyer.CheckConnection())
                return;

            // Removing the handler before adding it keeps OnStop attached only once across
            // repeated starts.
            AppGlobals.Conveyer.Finished -= OnStop;
            AppGlobals.Conveyer.Finished += OnStop;
            AppGlobals.Conveyer.Start();

            toolBarButtonStart.Enabled = false;
            toolBarButtonStop.Enabled = true;
            if (!AppGlobals.Settings.DisableVisibility)
            {
                AppGlobals.MainForm.ShowProgressDlg();
            }
        }

        public void Stop()
        {
            AppGlobals.Conveyer.Stop();
        }

        /// <summary>
        /// Restores the toolbar and reloads the selected table so the view shows the results of the
        /// finished run.
        /// </summary>
        public void OnStop()
        {
            toolBarButtonStart.Enabled = true;
            toolBarButtonStop.Enabled = false;
            RefreshView();
        }
        
        public void RefreshView()
        {
            if (listView.SelectedIndices.Count < 1) return;
            try
            {
                // The source is looked up by its displayed name, not by row index.
                string name = listView.SelectedItems[0].Text;
                DBSource = DBSources[name];
                // Sources whose database is Destroyed are skipped, and the email box keeps its
                // previous binding.
                if (DBSource.Database.Status == DatabaseStatusEnum.Destroyed)
                    return;

                DynTable table = DBSource.GetTable();


                TableViewInfo = new TableViewInfo();
                for(int i = 0; i < DBSource.FieldMappings.Count; i++)
                {
                    // The Log mapping and mappings with an empty TableField are left out of the
                    // visible columns. All mappings are still passed to Bind.
                    if (DBSource.FieldMappings[i].Name != "Log" &&
                        DBSource.FieldMappings[i].TableField.Length > 0)
                    {
                        TableViewInfo.Add(new ColumnViewInfo(
                            DBSource.FieldMappings[i].TableField,
                            true));
                    }
                }

                emailBox.Bind(
                    table,
                    TableViewInfo,
                    DBSource.FieldMappings);
            }
            catch (Exception ex)
            {
                // Here errors go through ExMgr.Alert, while the other actions use ExMgr.Error.
                ExMgr.Alert(ex);
            }
        }

        private void Statistics()
        {
            try
            {
                if (listView.SelectedIndices.Count < 1) return;
                int i = listView.SelectedIndices[0];
                if (i < 0) return;

                var dlg = new DBSourceStatistics();
                dlg.Open(DBSources[i]);
            }
            catch (Exception ex)
            {
                ExMgr.Error(ex);
            }
        }

        private void listViewName_SelectedIndexChanged(
            object sender,
            EventArgs e)
        {
            RefreshView();
        }

        private void listView_DoubleClick(object sender, EventArgs e)
        {
            Edit();
        }
        #endregion
        
        
        /// <summary>
        /// The email box is kept at two thirds of the control's height. For example, with a height
        /// of 512, (2*512)/3 = 1024/3, which is 341 by integer division.
        /// </summary>
        private void DBSourceBox_Resize(object sender, EventArgs e)
        {
            emailBox.Size = new Size(Width, (2*Height)/3);
        }
        
    }
}
