/*
 * A Windows Forms user control that shows a paged window of rows from a DynTable in a SourceGrid2
 * grid, with a log text box below it. Bind stores the table and field mappings, sizes the page
 * from the grid height, builds the header row and loads the first page. The scroll bar value is a
 * 1-based row position: each scroll or button event sets it and calls LoadData, which fetches
 * pgsize rows and reuses, creates or trims grid rows. Each row's header cell keeps its DataRow in
 * Tag, which GetSelectedItems, Update and the focus handler read back.
 */
#region

using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;

using SourceGrid2.DataModels;
using SourceGrid2.VisualModels;
using SourceGrid2;
using SourceGrid2.Cells;
using SourceGrid2.Cells.Real;
using SourceGrid2.Cells.Virtual;

#endregion

namespace Common
{
	public class EmailListBox : UserControl
	{
		private Panel panelRight;
		private IContainer components;
		private ImageList imageList;
		public Button buttonLast;
		public Button buttonPrevious;
		public VScrollBar vScrollBar;
		public Button buttonNext;
		public Button buttonFirst;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		public DynTable table;
		private FieldMappings maps;

		/// <summary>
		/// IDField and EmailField are both set from the "Email" mapping in Bind.
		/// </summary>
		public string IDField;
		public string EmailField;
		public string StatusField;
		private string FileName;

		public delegate Color delegateGetColor(int code);
		/// <summary>
		/// Maps a status code to a row background colour; when it is null, rows take whatever
		/// RowColor already holds.
		/// </summary>
		public delegateGetColor GetColor;

		public TableViewInfo tableViewInfo;

		private SourceGrid2.VisualModels.Common VisualModel;
		private SourceGrid2.DataModels.EditorTextBox DataModel;
		private SourceGrid2.Grid grid;
		private Panel panel;

		private object value;
		private Cell cell;
		/// <summary>
		/// row holds the last grid row LoadData filled, so LoadData can trim the rows below it.
		/// </summary>
		private int row, column;
		/// <summary>
		/// 0 while unbound and 1 once Bind succeeds; listView_Resize does nothing at 0 and reloads
		/// at 1.
		/// </summary>
		private int state = 0;

		/// <summary>
		/// Rows per page, computed by CalcPageSize from the grid height.
		/// </summary>
		public int pgsize = 1;
		private MemFields fields;
		private RichTextBox richTextBoxLog;
		/// <summary>
		/// Shared by SetRow and UpdateRow with SetCell, and kept between rows, so a row with no
		/// colour lookup repeats the previous row's colour.
		/// </summary>
		private Color RowColor = Color.White;
		private Splitter splitter1;

		/// <summary>
		/// Makes a nested Resize call return at once while listView_Resize is still running.
		/// </summary>
		private bool ResizeFlag = false;

		public EmailListBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			components = new Container();
			ResourceManager resources = new System.Resources.ResourceManager(typeof(EmailListBox));
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.panelRight = new System.Windows.Forms.Panel();
			this.buttonNext = new System.Windows.Forms.Button();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.buttonPrevious = new System.Windows.Forms.Button();
			this.vScrollBar = new System.Windows.Forms.VScrollBar();
			this.buttonFirst = new System.Windows.Forms.Button();
			this.buttonLast = new System.Windows.Forms.Button();
			this.grid = new SourceGrid2.Grid();
			this.panel = new System.Windows.Forms.Panel();
			this.richTextBoxLog = new System.Windows.Forms.RichTextBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panelRight.SuspendLayout();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// columnHeader1
			// 
			this.columnHeader1.Width = 384;
			// 
			// panelRight
			// 
			this.panelRight.Controls.Add(this.buttonNext);
			this.panelRight.Controls.Add(this.buttonPrevious);
			this.panelRight.Controls.Add(this.vScrollBar);
			this.panelRight.Controls.Add(this.buttonFirst);
			this.panelRight.Controls.Add(this.buttonLast);
			this.panelRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelRight.Location = new System.Drawing.Point(392, 0);
			this.panelRight.Name = "panelRight";
			this.panelRight.Size = new System.Drawing.Size(18, 219);
			this.panelRight.TabIndex = 1;
			// 
			// buttonNext
			// 
			this.buttonNext.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonNext.Enabled = false;
			this.buttonNext.ImageIndex = 2;
			this.buttonNext.ImageList = this.imageList;
			this.buttonNext.Location = new System.Drawing.Point(0, 187);
			this.buttonNext.Name = "buttonNext";
			this.buttonNext.Size = new System.Drawing.Size(18, 16);
			this.buttonNext.TabIndex = 39;
			this.buttonNext.TabStop = false;
			this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// buttonPrevious
			// 
			this.buttonPrevious.Dock = System.Windows.Forms.DockStyle.Top;
			this.buttonPrevious.Enabled = false;
			this.buttonPrevious.ImageIndex = 1;
			this.buttonPrevious.ImageList = this.imageList;
			this.buttonPrevious.Location = new System.Drawing.Point(0, 16);
			this.buttonPrevious.Name = "buttonPrevious";
			this.buttonPrevious.Size = new System.Drawing.Size(18, 16);
			this.buttonPrevious.TabIndex = 37;
			this.buttonPrevious.TabStop = false;
			this.buttonPrevious.Click += new System.EventHandler(this.buttonPrevious_Click);
			// 
			// vScrollBar
			// 
			this.vScrollBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.vScrollBar.Enabled = false;
			this.vScrollBar.Location = new System.Drawing.Point(0, 16);
			this.vScrollBar.Maximum = 999999;
			this.vScrollBar.Name = "vScrollBar";
			this.vScrollBar.Size = new System.Drawing.Size(18, 187);
			this.vScrollBar.TabIndex = 36;
			this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
			// 
			// buttonFirst
			// 
			this.buttonFirst.Dock = System.Windows.Forms.DockStyle.Top;
			this.buttonFirst.Enabled = false;
			this.buttonFirst.ImageIndex = 0;
			this.buttonFirst.ImageList = this.imageList;
			this.buttonFirst.Location = new System.Drawing.Point(0, 0);
			this.buttonFirst.Name = "buttonFirst";
			this.buttonFirst.Size = new System.Drawing.Size(18, 16);
			this.buttonFirst.TabIndex = 35;
			this.buttonFirst.TabStop = false;
			this.buttonFirst.Click += new System.EventHandler(this.buttonFirst_Click);
			// 
			// buttonLast
			// 
			this.buttonLast.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.buttonLast.Enabled = false;
			this.buttonLast.ImageIndex = 3;
			this.buttonLast.ImageList = this.imageList;
			this.buttonLast.Location = new System.Drawing.Point(0, 203);
			this.buttonLast.Name = "buttonLast";
			this.buttonLast.Size = new System.Drawing.Size(18, 16);
			this.buttonLast.TabIndex = 38;
			this.buttonLast.TabStop = false;
			this.buttonLast.Click += new System.EventHandler(this.buttonLast_Click);
			// 
			// grid
			// 
			this.grid.AutoSizeMinHeight = 10;
			this.grid.AutoSizeMinWidth = 10;
			this.grid.AutoStretchColumnsToFitWidth = false;
			this.grid.AutoStretchRowsToFitHeight = false;
			this.grid.BackColor = System.Drawing.SystemColors.Window;
			this.grid.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.grid.ContextMenuStyle = SourceGrid2.ContextMenuStyle.None;
			this.grid.CustomSort = true;
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.FocusStyle = SourceGrid2.FocusStyle.None;
			this.grid.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.grid.GridToolTipActive = true;
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.Name = "grid";
			this.grid.SpecialKeys = SourceGrid2.GridSpecialKeys.Default;
			this.grid.Size = new System.Drawing.Size(392, 219);
			this.grid.TabIndex = 2;
			this.grid.Resize += new System.EventHandler(this.listView_Resize);
			this.grid.CellGotFocus += new SourceGrid2.PositionCancelEventHandler(this.grid_CellGotFocus);
			// 
			// panel
			// 
			this.panel.Controls.Add(this.grid);
			this.panel.Controls.Add(this.panelRight);
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.Location = new System.Drawing.Point(0, 0);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(410, 219);
			this.panel.TabIndex = 3;
			// 
			// richTextBoxLog
			// 
			this.richTextBoxLog.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.richTextBoxLog.Location = new System.Drawing.Point(0, 222);
			this.richTextBoxLog.Name = "richTextBoxLog";
			this.richTextBoxLog.Size = new System.Drawing.Size(410, 114);
			this.richTextBoxLog.TabIndex = 4;
			this.richTextBoxLog.Text = "";
			this.richTextBoxLog.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.richTextBoxLog_LinkClicked);
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 219);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(410, 3);
			this.splitter1.TabIndex = 5;
			this.splitter1.TabStop = false;
			// 
			// EmailListBox
			// 
			this.Controls.Add(this.panel);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.richTextBoxLog);
			this.Name = "EmailListBox";
			this.Size = new System.Drawing.Size(410, 336);
			this.Resize += new System.EventHandler(this.EmailListBox_Resize);
			this.panelRight.ResumeLayout(false);
			this.panel.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		public bool LogVisible
		{
			get  { return this.richTextBoxLog.Visible; }
			set  { this.richTextBoxLog.Visible = value; }
		}

		public void Bind(DynTable table, TableViewInfo tableViewInfo, FieldMappings maps)
		{
			this.maps = maps;
			this.table = table;
			IDField = maps["Email"].TableField;
			EmailField = maps["Email"].TableField;
			StatusField = maps["Code"].TableField;

			if(grid.Rows.Count > 0)
				grid.Rows.RemoveRange(0, grid.Rows.Count);

			// If the grid has no height or the table is empty, Bind stops here and leaves the
			// controls disabled and state unchanged.
			if (!CalcPageSize())
				return;

			state = 1;

			grid.Enabled = true;
			buttonLast.Enabled = true;
			buttonFirst.Enabled = true;
			buttonPrevious.Enabled = true;
			buttonNext.Enabled = true;
			vScrollBar.Enabled = true;

			// Only visible columns are kept, and grid column i+1 shows tableViewInfo[i] because
			// column 0 is the row header.
			this.tableViewInfo = tableViewInfo.GetVisibleColumns();

			grid.FixedRows = 1;
			grid.FixedColumns = 1;
			grid.Selection.SelectionMode = GridSelectionMode.Row;

			InitColumns();
			LoadData();

			// Columns are sized after LoadData, so auto-size measures the loaded cell text.
			grid.Columns[0].Width = 16;
			for (int i=1; i<grid.Columns.Count; i++)
				grid.AutoSizeColumn(i, grid.AutoSizeMinWidth);
		}

		public void Unbind()
		{
			if(table != null && table.State == DynTable.STATE.OPEN)
				table.Close();

			if(grid.Rows.Count > 0)
				grid.Rows.RemoveRange(0, grid.Rows.Count);

			grid.Enabled = false;
			buttonLast.Enabled = false;
			buttonFirst.Enabled = false;
			buttonPrevious.Enabled = false;
			buttonNext.Enabled = false;
			vScrollBar.Enabled = false;
			vScrollBar.Minimum = 0;
			vScrollBar.Maximum = 0;
			vScrollBar.Value = 0;

			state = 0;
		}

		public ArrayList GetSelectedItems()
		{
			// Each selected row's DataRow is copied column by column into its own MemFields,
			// giving one list entry per selected row.
			ArrayList fields = new ArrayList();
		
			for (int i=0; i<grid.Selection.SelectedRows.Length; i++)
			{
				DataRow data_row = (DataRow)grid[grid.Selection.SelectedRows[i].Index, 0].Tag;
				MemFields fields2 = new MemFields();
				foreach (DataColumn data_column in data_row.Table.Columns)
					fields2.Add(data_column.ColumnName, data_row[data_column]);
				fields.Add(fields2);
			}

			return fields;
		}

		private void InitColumns()
		{
			this.VisualModel =  new SourceGrid2.VisualModels.Common();
			this.DataModel = new SourceGrid2.DataModels.EditorTextBox( typeof( string ) );
			this.DataModel.EnableEdit = false;

			// One extra column holds the row headers.
			grid.ColumnsCount = tableViewInfo.Count + 1;
			grid.Rows.Insert(0);

			// First row

			grid[0,0] = new SourceGrid2.Cells.Real.RowHeader("");

			for(int i=0; i < tableViewInfo.Count; i++)
				grid[0,i+1] = new SourceGrid2.Cells.Real.ColumnHeader(tableViewInfo[i].Caption);

			grid.Rows[0].Height = grid.Font.Height + 6;
		}

		public bool LoadData()
		{
			if (table.Count == 0)
			{
				if (grid.Rows.Count > 1)
					grid.Rows.RemoveRange(1, grid.Rows.Count-1);

				vScrollBar.Minimum = 0;
				vScrollBar.Maximum = 0;
				vScrollBar.Value = 0;

				return false;
			}

			// Move to requested position.
			table.Move(vScrollBar.Value-1);
			// The scroll value is 1-based and the table position 0-based: a value of 1 with pgsize
			// 10 reads table rows 0 to 9 into grid rows 1 to 10.
			DataTable data = table.GetDataTable(vScrollBar.Value-1, pgsize);

			for (int i=0; i<data.Rows.Count; i++)
			{
				try
				{
					row = i+1;

					// Grid rows from an earlier page are reused, and new ones are made only when
					// this page is longer.
					if (row >= grid.Rows.Count)
						CreateRow(row);

					SetRow(row, data.Rows[i]);
				}
				catch (Exception e)
				{
					ExMgr.Alert(e);
				}
			}

			try
			{
				// Removes leftover grid rows below the last filled one, for example when the last
				// page is shorter than the one before it.
				if (row+1 < grid.Rows.Count && grid.Rows.Count > 1)
					grid.Rows.RemoveRange(row+1, grid.Rows.Count-row-1);
			}
			catch (Exception e)
			{
				ExMgr.Alert(e);
			}

			return true;
		}


		private void CreateRow(int row)
		{
			grid.Rows.Insert(row);

			// Set row header
			grid[row,0] = new SourceGrid2.Cells.Real.RowHeader("");

			for (int i=0; i<tableViewInfo.Count; i++)
			{
				column = i+1;
				CreateCell(row, column);
			}

			grid.Rows[row].Height = grid.Font.Height + 2;
		}

		private void CreateCell(int row, int column)
		{
			Cell cell = new Cell("",typeof(string));
			cell.DataModel = this.DataModel;
			cell.VisualModel = this.VisualModel;
			grid[row, column] = cell;
		}

		private void SetRow(int row, DataRow data_row)
		{
			if (GetColor != null)
			{
				try
				{
					// If the status value cannot be converted or GetColor throws, the row falls
					// back to white.
					int code = Convert.ToInt32(data_row[StatusField]);
					RowColor = GetColor(code);
				}
				catch
				{
					RowColor = Color.White;
				}
			}

			// The DataRow kept here is what later lookups by row read.
			grid[row, 0].Tag = data_row;
			for (int i=0; i<tableViewInfo.Count; i++)
				SetCell((Cell)grid[row, i+1], data_row[tableViewInfo[i].Name]);
		}

		private void SetCell(Cell cell, object value)
		{
			// A null value leaves the cell's earlier text and colour as they were.
			if (value == null)
				return;

			cell.Value = value.ToString();
			cell.BackColor = RowColor;

		}

		public void Add(MemFields fields)
		{
		}

		public void Update(MemFields newFields)
		{
			// Rows are matched by plain string equality on EmailField, and only the rows now on
			// the grid page are searched.
			string email = newFields["Email"].Value.ToString();


			for (int i=1; i<grid.Rows.Count; i++)
			{
				//get the email of the current row

				string rowEmail = ((DataRow)grid[i,0].Tag)[EmailField].ToString();

				if ( rowEmail == email )
				{
					UpdateRow(i,newFields);
					break;	//una vez actualizado el row salimos porque el email debe ser unico y no hace falta recorrer mas
				}
			}
		}

		private void UpdateRow(int row, MemFields fields)
		{
			MemField code;
			
			if (GetColor != null)
			{
				code = fields["Code"];

				// With no "Code" field, RowColor keeps its previous value.
				if ( code != null ) 
					RowColor = GetColor( Convert.ToInt32(code.Value) );
			}

			//update the row's DataRow with new data

			DataRow row_fields = (DataRow)grid[row, 0].Tag;

			// Only fields whose mapping names a column in the DataRow are written, and null values
			// are stored as DBNull.
			for ( int i = 0; i < fields.Count; i++ )
			{
				FieldMapping mp = maps[fields[i].Name];
				
				if ( mp != null && row_fields.Table.Columns.Contains(mp.TableField) )
					row_fields[mp.TableField] = fields[i].Value == null ? DBNull.Value : fields[i].Value;
			}

			//update cells

			for (int i=0; i<tableViewInfo.Count; i++)
			{
				Cell cell = (Cell)grid[row, i+1];
				FieldMapping mp = maps.GetByTableField(tableViewInfo[i].Name);

				if ( mp != null )
				{
					MemField field = fields[mp.Name];

					// Cells whose field is missing or null keep their text, but every cell still
					// gets RowColor.
					if ( field != null && field.Value != null )
						cell.Value = field.Value.ToString();	//force update
						
				}

				cell.BackColor = RowColor;
			}
		}


		public void Delete()
		{
		}

		public bool IsSelected() 
		{
			return true;
		}

		private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			LoadData();
		}

		private void buttonFirst_Click(object sender, EventArgs e)
		{
			vScrollBar.Value = vScrollBar.Minimum;
			LoadData();
		}

		private void buttonLast_Click(object sender, EventArgs e)
		{
			vScrollBar.Value = vScrollBar.Maximum;
			LoadData();
		}

		private void buttonPrevious_Click(object sender, EventArgs e)
		{
			if (vScrollBar.Value > vScrollBar.Minimum)
			{
				vScrollBar.Value--;
				LoadData();
			}
		}

		private void buttonNext_Click(object sender, EventArgs e)
		{
			if (vScrollBar.Value < vScrollBar.Maximum)
			{
				vScrollBar.Value++;
				LoadData();
			}
		}

		public bool CalcPageSize()
		{
			if (grid.ClientSize.Height <= 0)
				return false;

			// determine page size
			pgsize = (grid.ClientSize.Height-21) / (grid.Font.Height + 2) - 1;

			if (table.Count < 1)
				return false;

			vScrollBar.Minimum = 1;
			// The maximum is the first row of the last full page: with 100 rows and pgsize 12 it
			// is 89, which shows rows 89 to 100.
			if (table.Count-pgsize+1 > 0)
				vScrollBar.Maximum = table.Count-pgsize + 1;
			else
				vScrollBar.Maximum = 1;

			return true;  
		}

		public void listView_Resize(object sender, EventArgs e)
		{
			if ( this.ResizeFlag )
				return;
			
			this.ResizeFlag = true;

			lock (this)
			{
				if (state == 0)
				{
					this.ResizeFlag = false;
					return;
				}

				// Need to get minimum value, so iterate to first page.
				for (int i=0; i<pgsize-1; i++)
					if (!table.BOF)
						table.MovePrevious();

				// The page size and scroll range are recomputed for the new height before the page
				// is reloaded.
				CalcPageSize();

				if (state == 1)
					LoadData();

			}

			this.ResizeFlag = false;
		}


		private void grid_CellGotFocus(object sender, SourceGrid2.PositionCancelEventArgs e)//Logs
		{	string log = Convert.ToString( ((System.Data.DataRow)grid[e.Position.Row,0].Tag)[maps["Log"].TableField] );
		
			if ( log == null )
				return;

			this.richTextBoxLog.Text = log;
		}

		private void EmailListBox_Resize(object sender, EventArgs e)
		{
			// Keeps the log box at a third of the control's height.
			richTextBoxLog.Size = new Size( richTextBoxLog.Width, this.Size.Height / 3 );
		}

		private void richTextBoxLog_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			Tools.ShellExecute(e.LinkText);
		}
	}
}
