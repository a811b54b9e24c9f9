// Stand-in for the SourceGrid2 grid control, which no package registry serves: a small grid
// written from EmailListBox's calls. It draws the cells with their text and back colours, the
// header row and the selected row, and raises CellGotFocus when a cell is clicked.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using SourceGrid2.Cells.Real;

namespace SourceGrid2
{
	public enum ContextMenuStyle { None }
	public enum FocusStyle { None }
	public enum GridSpecialKeys { Default }
	public enum GridSelectionMode { Cell, Row }

	public struct Position
	{
		public int Row, Column;
		public Position(int row, int column) { Row = row; Column = column; }
	}

	public class PositionCancelEventArgs : System.ComponentModel.CancelEventArgs
	{
		public Position Position;
		public PositionCancelEventArgs(Position position) { Position = position; }
	}

	public delegate void PositionCancelEventHandler(object sender, PositionCancelEventArgs e);

	public class RowInfo
	{
		public int Height = 18;
		public int Index;
	}

	public class ColumnInfo
	{
		public int Width = 80;
	}

	public class RowInfoCollection
	{
		internal ArrayList rows = new ArrayList();
		private Grid grid;
		internal RowInfoCollection(Grid grid) { this.grid = grid; }

		public int Count { get { return rows.Count; } }

		public RowInfo this[int index] { get { return (RowInfo)((object[])rows[index])[0]; } }

		public void Insert(int index)
		{
			rows.Insert(index, new object[] { new RowInfo(), new Cell[grid.ColumnsCount] });
			grid.Changed();
		}

		public void RemoveRange(int index, int count)
		{
			rows.RemoveRange(index, count);
			grid.Changed();
		}
	}

	public class ColumnInfoCollection
	{
		internal ArrayList columns = new ArrayList();
		public int Count { get { return columns.Count; } }
		public ColumnInfo this[int index] { get { return (ColumnInfo)columns[index]; } }
	}

	public class Selection
	{
		/// <summary>
		/// Not read here: a click always selects the whole row, whereas SourceGrid2 selects a
		/// single cell in Cell mode.
		/// </summary>
		public GridSelectionMode SelectionMode = GridSelectionMode.Row;
		internal int row = -1;
		private Grid grid;
		internal Selection(Grid grid) { this.grid = grid; }

		public RowInfo[] SelectedRows
		{
			get { return row > 0 && row < grid.Rows.Count ? new RowInfo[] { grid.Rows[row] } : new RowInfo[0]; }
		}
	}

	public class Grid : UserControl
	{
		/// <summary>
		/// Only FixedRows is read here, to ignore clicks on header rows. The rest are only stored
		/// and change nothing, unlike in SourceGrid2.
		/// </summary>
		public int AutoSizeMinHeight, AutoSizeMinWidth, FixedRows, FixedColumns;
		public bool AutoStretchColumnsToFitWidth, AutoStretchRowsToFitHeight, CustomSort, GridToolTipActive;
		public ContextMenuStyle ContextMenuStyle;
		public FocusStyle FocusStyle;
		public GridSpecialKeys SpecialKeys;
		public RowInfoCollection Rows;
		public ColumnInfoCollection Columns = new ColumnInfoCollection();
		public Selection Selection;
		public event PositionCancelEventHandler CellGotFocus;

		public Grid()
		{
			Rows = new RowInfoCollection(this);
			Selection = new Selection(this);
			DoubleBuffered = true;
		}

		public int ColumnsCount
		{
			get { return Columns.Count; }
			set
			{
				while (Columns.Count < value) Columns.columns.Add(new ColumnInfo());
				while (Columns.Count > value) Columns.columns.RemoveAt(Columns.Count - 1);
				foreach (object[] row in Rows.rows)
				{
					Cell[] cells = new Cell[value];
					Array.Copy((Cell[])row[1], cells, Math.Min(value, ((Cell[])row[1]).Length));
					row[1] = cells;
				}
				Changed();
			}
		}

		public Cell this[int row, int column]
		{
			get { return ((Cell[])((object[])Rows.rows[row])[1])[column]; }
			set { ((Cell[])((object[])Rows.rows[row])[1])[column] = value; value.grid = this; Invalidate(); }
		}

		internal void Changed()
		{
			for (int i = 0; i < Rows.Count; i++)
				Rows[i].Index = i;
			Invalidate();
		}

		public void AutoSizeColumn(int column, int minWidth)
		{
			int width = minWidth;
			using (Graphics g = CreateGraphics())
				for (int i = 0; i < Rows.Count; i++)
					if (this[i, column] != null)
						width = Math.Max(width, (int)g.MeasureString(Convert.ToString(this[i, column].Value), Font).Width + 8);
			Columns[column].Width = width;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int y = 0;
			for (int r = 0; r < Rows.Count && y < ClientSize.Height; r++)
			{
				int x = 0;
				for (int c = 0; c < Columns.Count; c++)
				{
					Rectangle rect = new Rectangle(x, y, Columns[c].Width, Rows[r].Height);
					Cell cell = this[r, c];
					bool header = cell is RowHeader || cell is SourceGrid2.Cells.Real.ColumnHeader;
					Color back = header ? SystemColors.Control : (cell == null ? BackColor : cell.BackColor);
					if (r == Selection.row && !header) back = ControlPaint.Dark(back, 0.05f);
					using (Brush brush = new SolidBrush(back))
						e.Graphics.FillRectangle(brush, rect);
					e.Graphics.DrawRectangle(header ? SystemPens.ControlDark : SystemPens.ControlLight, rect);
					if (cell != null)
						TextRenderer.DrawText(e.Graphics, Convert.ToString(cell.Value), Font, rect, ForeColor,
							TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
					x += Columns[c].Width;
				}
				y += Rows[r].Height;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Position position = HitTest(e.Location);
			if (position.Row < FixedRows || position.Column < 0) return;
			Selection.row = position.Row;
			Invalidate();
			if (CellGotFocus != null)
				CellGotFocus(this, new PositionCancelEventArgs(position));
		}

		public Position HitTest(Point point)
		{
			int row = -1, column = -1, y = 0, x = 0;
			for (int r = 0; r < Rows.Count; y += Rows[r].Height, r++)
				if (point.Y >= y && point.Y < y + Rows[r].Height) row = r;
			for (int c = 0; c < Columns.Count; x += Columns[c].Width, c++)
				if (point.X >= x && point.X < x + Columns[c].Width) column = c;
			return new Position(row, column);
		}
	}
}

namespace SourceGrid2.Cells
{
	public interface ICell
	{
		object Value { get; set; }
	}
}

namespace SourceGrid2.Cells.Virtual
{
	public class CellVirtual
	{
		public SourceGrid2.DataModels.EditorTextBox DataModel;
		public SourceGrid2.VisualModels.Common VisualModel;
	}
}

namespace SourceGrid2.Cells.Real
{
	public class Cell : SourceGrid2.Cells.Virtual.CellVirtual, SourceGrid2.Cells.ICell
	{
		internal Grid grid;
		private object value;
		private Color backColor = Color.White;
		public object Tag;

		public Cell(object value, Type type) { this.value = value; }

		public object Value
		{
			get { return value; }
			set { this.value = value; if (grid != null) grid.Invalidate(); }
		}

		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; if (grid != null) grid.Invalidate(); }
		}
	}

	public class RowHeader : Cell
	{
		public RowHeader(object value) : base(value, typeof(string)) {}
	}

	public class ColumnHeader : Cell
	{
		public ColumnHeader(object value) : base(value, typeof(string)) {}
	}
}

namespace SourceGrid2.DataModels
{
	public class EditorTextBox
	{
		public bool EnableEdit = true;
		public EditorTextBox(Type type) {}
	}
}

namespace SourceGrid2.VisualModels
{
	public class Common
	{
	}
}
