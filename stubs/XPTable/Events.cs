// A stand-in for the XPTable library, written for SerialWizard from its callers.

using System;
using System.Drawing;
using System.Windows.Forms;

using XPTable.Models;

namespace XPTable.Events
{
	public delegate void CellEditEventHandler(object sender, CellEditEventArgs e);
	public delegate void CellMouseEventHandler(object sender, CellMouseEventArgs e);
	public delegate void CellKeyEventHandler(object sender, CellKeyEventArgs e);

	public class CellEditEventArgs : EventArgs
	{
		internal CellEditEventArgs(Cell cell, int row)
		{
			Cell = cell;
			Row = row;
		}

		public Cell Cell { get; }
		public int Row { get; }
	}

	/// <summary>
	/// Cell is null where the row has no cell in that column.
	/// </summary>
	public class CellMouseEventArgs : EventArgs
	{
		internal CellMouseEventArgs(Cell cell, int row, int column, Table table)
		{
			Cell = cell;
			Row = row;
			Column = column;
			Table = table;
		}

		public Cell Cell { get; }
		public int Row { get; }
		public int Column { get; }
		public Table Table { get; }
	}

	public class CellKeyEventArgs : EventArgs
	{
		internal CellKeyEventArgs(Keys keyCode, Cell cell, int row)
		{
			KeyCode = keyCode;
			Cell = cell;
			Row = row;
		}

		public Keys KeyCode { get; }
		public Cell Cell { get; }
		public int Row { get; }
	}

	public class PaintCellEventArgs : EventArgs
	{
		internal PaintCellEventArgs(Graphics graphics, Cell cell, Rectangle cellRect, bool focused,
			bool selected, Table table, ColumnAlignment alignment)
		{
			Graphics = graphics;
			Cell = cell;
			CellRect = cellRect;
			Focused = focused;
			Selected = selected;
			Table = table;
			Alignment = alignment;
		}

		public Graphics Graphics { get; }

		/// <summary>
		/// Null where the row has no cell in this column.
		/// </summary>
		public Cell Cell { get; }
		public Rectangle CellRect { get; }
		/// <summary>
		/// Cells are always enabled here, also while a modal dialog disables the table.
		/// </summary>
		public bool Enabled { get { return true; } }
		public bool Focused { get; }
		internal bool Selected { get; }
		internal Table Table { get; }
		internal ColumnAlignment Alignment { get; }
	}
}
