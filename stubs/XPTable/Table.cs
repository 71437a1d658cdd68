// A stand-in for the XPTable library, written for SerialWizard from its callers.

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using XPTable.Editors;
using XPTable.Events;
using XPTable.Renderers;

namespace XPTable.Models
{
	/// <summary>
	/// Rows under a fixed header, one selected, cells painted by their column's renderer.
	/// </summary>
	public class Table : ScrollableControl, ISupportInitialize
	{
		private ColumnModel columnModel_;
		private TableModel tableModel_;
		private Font headerFont_;
		private GridLines gridLines_;
		private CellPos focused_ = CellPos.None;
		private int selected_ = -1;
		private CellEditor editor_;
		private CellPos editing_ = CellPos.None;
		// The cell pressed by a single click, until the button is released.
		private CellPos pressed_ = CellPos.None;
		private bool editOnRelease_;
		private readonly Timer editTimer_ = new Timer();
		private static readonly Keys[] InputKeys = { Keys.Up, Keys.Down, Keys.Left, Keys.Right, Keys.Return,
			Keys.Delete, Keys.Insert, Keys.F2 };

		public Table()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.Selectable |
				ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			BackColor = SystemColors.Window;
			AutoScroll = true;
			EditStartAction = EditStartAction.CustomKey;
			editTimer_.Tick += new EventHandler(EditTimerTick);
		}

		public event CellMouseEventHandler CellClick;
		public event CellMouseEventHandler CellDoubleClick;
		public event CellKeyEventHandler CellKeyDown;
		public event CellEditEventHandler EditingStopped;

		public ColumnModel ColumnModel
		{
			get { return columnModel_; }
			set { columnModel_ = value; ModelChanged(); }
		}

		public TableModel TableModel
		{
			get { return tableModel_; }
			set
			{
				CancelEditing();
				if (tableModel_ != null)
					tableModel_.Table = null;
				tableModel_ = value;
				if (value != null)
					value.Table = this;
				ModelChanged();
			}
		}

		public int RowCount { get { return tableModel_ == null ? 0 : tableModel_.Rows.Count; } }

		/// <summary>
		/// At most one index comes back, because this stub keeps a single selected row, unlike
		/// XPTable, which can select several rows when MultiSelect is set.
		/// </summary>
		public int[] SelectedIndicies { get { return selected_ < 0 ? new int[0] : new int[] { selected_ }; } }

		public Row[] SelectedItems { get { return selected_ < 0 ? new Row[0] : new[] { tableModel_.Rows[selected_] }; } }

		// Setting it also selects the row and scrolls it into view.
		public CellPos FocusedCell
		{
			get { return focused_; }
			set
			{
				editTimer_.Stop();
				focused_ = value;
				selected_ = value.Row >= 0 && value.Row < RowCount ? value.Row : -1;
				int top = RowTop(Math.Max(0, selected_));
				int dy = top < HeaderHeight ? top - HeaderHeight : Math.Max(0, Math.Min(top - HeaderHeight,
					top + RowHeight - ClientSize.Height));
				if (selected_ >= 0 && dy != 0)
					AutoScrollPosition = new Point(-AutoScrollPosition.X, dy - AutoScrollPosition.Y);
				Invalidate();
			}
		}

		public CellPos EditingCell { get { return editing_; } }

		public Keys CustomEditKey { get; set; }

		public EditStartAction EditStartAction { get; set; }

		public GridLines GridLines
		{
			get { return gridLines_; }
			set { gridLines_ = value; Invalidate(); }
		}

		public Font HeaderFont
		{
			get { return headerFont_ ?? Font; }
			set { headerFont_ = value; ModelChanged(); }
		}

		private int RowHeight { get { return tableModel_ == null ? 18 : tableModel_.RowHeight; } }

		private int HeaderHeight { get { return HeaderFont.Height + 6; } }

		private int ColumnCount { get { return columnModel_ == null ? 0 : columnModel_.Columns.Count; } }

		public void EditCell(int row, int column)
		{
			StopEditing();
			Cell cell = CellAt(new CellPos(row, column));
			CellEditor cellEditor = cell == null ? null :
				columnModel_.Columns[column].Editor ?? columnModel_.Columns[column].DefaultEditor;
			if (cellEditor != null)
			{
				FocusedCell = editing_ = new CellPos(row, column);
				editor_ = cellEditor;
				cellEditor.Begin(this, cell, editing_);
				cellEditor.StartEditing();
			}
		}

		public void StopEditing()
		{
			if (editor_ != null)
				editor_.StopEditing();
		}

		public void CancelEditing()
		{
			if (editor_ != null)
				editor_.CancelEditing();
		}

		/// <summary>
		/// Both calls do nothing in this stub, so every model change during initialisation still
		/// repaints at once, unlike XPTable, which marks the table as initialising from BeginInit
		/// until EndInit.
		/// </summary>
		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
		}

		// Editing is over before the editor hides (moving the focus) and EditingStopped is raised,
		// so re-entrant calls do nothing.
		internal void EditEnded(CellEditor ended, Cell cell, CellPos pos, bool stored)
		{
			if (ended != editor_)
				return;

			editor_ = null;
			editing_ = CellPos.None;
			if (ended.Control != null)
			{
				if (ended.Control.ContainsFocus)
					Focus();
				ended.Control.Visible = false;
			}
			Invalidate();
			if (stored && EditingStopped != null)
				EditingStopped(this, new CellEditEventArgs(cell, pos.Row));
		}

		// In client coordinates, grid lines included.
		internal Rectangle CellRect(CellPos pos)
		{
			return new Rectangle(ColumnLeft(pos.Column), RowTop(pos.Row), columnModel_.Columns[pos.Column].Width,
				RowHeight);
		}

		internal void ModelChanged()
		{
			int count = RowCount;
			if (editing_.Row >= count)
				CancelEditing();
			if (focused_.Row >= count)
				focused_ = count > 0 ? new CellPos(count - 1, focused_.Column) : CellPos.None;
			selected_ = Math.Min(selected_, count - 1);
			AutoScrollMinSize = new Size(ColumnLeft(ColumnCount), HeaderHeight + count * RowHeight);
			Invalidate();
		}

		private int RowTop(int row)
		{
			return HeaderHeight + row * RowHeight + AutoScrollPosition.Y;
		}

		private int ColumnLeft(int column)
		{
			return columnModel_ == null ? 0 : AutoScrollPosition.X + columnModel_.Left(column);
		}

		private CellPos HitTest(Point pt)
		{
			int row = pt.Y < HeaderHeight ? -1 : (pt.Y - RowTop(0)) / RowHeight;
			for (int column = 0; row < RowCount && column < ColumnCount; column++)
			{
				if (pt.X < ColumnLeft(column + 1))
					return new CellPos(row, column);
			}
			return CellPos.None;
		}

		private Cell CellAt(CellPos pos)
		{
			if (pos.Row < 0 || pos.Row >= RowCount || pos.Column < 0 || pos.Column >= ColumnCount)
				return null;
			CellCollection cells = tableModel_.Rows[pos.Row].Cells;
			return pos.Column < cells.Count ? cells[pos.Column] : null;
		}

		private void RaiseMouse(CellMouseEventHandler handler, CellPos pos)
		{
			if (handler != null)
				handler(this, new CellMouseEventArgs(CellAt(pos), pos.Row, pos.Column, this));
		}

		private void EditTimerTick(object sender, EventArgs e)
		{
			editTimer_.Stop();
			if (editor_ == null)
				EditCell(focused_.Row, focused_.Column);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			StopEditing();
			editTimer_.Stop();
			pressed_ = HitTest(e.Location);
			if (pressed_.Row < 0)
				return;

			// Mono reports the second press of a double click as a mouse down with Clicks == 2.
			editOnRelease_ = e.Clicks == 1 && e.Button == MouseButtons.Left && pressed_.Same(focused_) &&
				(EditStartAction & EditStartAction.SingleClick) != 0;
			FocusedCell = pressed_;
			if (e.Clicks > 1)
			{
				RaiseMouse(CellDoubleClick, pressed_);
				pressed_ = CellPos.None;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			CellPos pos = pressed_;
			pressed_ = CellPos.None;
			if (pos.Row >= 0 && HitTest(e.Location).Same(pos))
			{
				RaiseMouse(CellClick, pos);

				// The edit waits out the double-click time, so that a double click cancels it.
				if (editOnRelease_ && editor_ == null && pos.Same(focused_))
				{
					editTimer_.Interval = SystemInformation.DoubleClickTime;
					editTimer_.Start();
				}
			}
		}

		protected override void OnScroll(ScrollEventArgs se)
		{
			base.OnScroll(se);
			Invalidate();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			Invalidate();
		}

		protected override bool IsInputKey(Keys keyData)
		{
			Keys key = keyData & Keys.KeyCode;
			return Array.IndexOf(InputKeys, key) >= 0 || key == CustomEditKey || base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			editTimer_.Stop();
			Cell cell = CellAt(focused_);
			if (editor_ == null && cell != null && CellKeyDown != null)
				CellKeyDown(this, new CellKeyEventArgs(e.KeyCode, cell, focused_.Row));
			if (editor_ != null || RowCount == 0)
				return;

			if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
			{
				int row = focused_.Row + (e.KeyCode == Keys.Up ? -1 : 1);
				FocusedCell = new CellPos(Math.Max(0, Math.Min(RowCount - 1, row)), Math.Max(0, focused_.Column));
			}
			else if (e.KeyCode == CustomEditKey && (EditStartAction & EditStartAction.CustomKey) != 0)
				EditCell(focused_.Row, focused_.Column);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			int header = HeaderHeight;
			int right = ColumnLeft(ColumnCount) - 1;
			int bottom = Math.Min(RowTop(RowCount), ClientSize.Height) - 1;

			GraphicsState state = g.Save();
			g.IntersectClip(new Rectangle(0, header, ClientSize.Width, ClientSize.Height));
			for (int row = (header - RowTop(0)) / RowHeight; row < RowCount && RowTop(row) < bottom; row++)
			{
				for (int column = 0; column < ColumnCount; column++)
				{
					CellPos pos = new CellPos(row, column);
					Rectangle rect = CellRect(pos);
					Column col = columnModel_.Columns[column];
					if (!rect.IntersectsWith(e.ClipRectangle))
						continue;
					GraphicsState cellState = g.Save();
					g.IntersectClip(rect);
					(col.Renderer ?? DefaultCellRenderer.Instance).Paint(new PaintCellEventArgs(g, CellAt(pos), rect,
						pos.Same(focused_), row == selected_, this, col.Alignment));
					g.Restore(cellState);
				}
				if ((gridLines_ & GridLines.Rows) != 0)
					g.DrawLine(SystemPens.ControlDark, ColumnLeft(0), RowTop(row + 1) - 1, right, RowTop(row + 1) - 1);
			}
			for (int column = 1; (gridLines_ & GridLines.Columns) != 0 && column <= ColumnCount; column++)
				g.DrawLine(SystemPens.ControlDark, ColumnLeft(column) - 1, header, ColumnLeft(column) - 1, bottom);
			g.Restore(state);

			g.FillRectangle(SystemBrushes.Control, 0, 0, ClientSize.Width, header);
			for (int column = 0; column < ColumnCount; column++)
			{
				Column col = columnModel_.Columns[column];
				Rectangle rect = new Rectangle(ColumnLeft(column) + 3, 0, col.Width - 6, header);
				TextRenderer.DrawText(g, col.Text, HeaderFont, rect, SystemColors.ControlText,
					CellRenderer.TextFlags(col.Alignment));
				g.DrawLine(SystemPens.ControlDark, rect.Right + 2, 2, rect.Right + 2, header - 3);
			}
			g.DrawLine(SystemPens.ControlDark, 0, header - 1, ClientSize.Width, header - 1);
		}
	}
}
