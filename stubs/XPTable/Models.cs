// A stand-in for the XPTable library, written for SerialWizard from its callers.

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

using XPTable.Editors;
using XPTable.Renderers;

namespace XPTable.Models
{
	public enum ColumnAlignment
	{
		Left,
		Center,
		Right
	}

	public enum GridLines
	{
		None = 0,
		Columns = 1,
		Rows = 2,
		Both = Columns | Rows
	}

	public struct CellPos
	{
		internal static readonly CellPos None = new CellPos(-1, -1);

		public CellPos(int row, int column)
		{
			Row = row;
			Column = column;
		}

		public int Row { get; }
		public int Column { get; }

		internal bool Same(CellPos other)
		{
			return Row == other.Row && Column == other.Column;
		}
	}

	public abstract class Column
	{
		protected Column(string text, int width)
		{
			Text = text;
			Width = width;
		}

		public string Text { get; set; }
		public int Width { get; set; }
		public CellEditor Editor { get; set; }
		public CellRenderer Renderer { get; set; }
		public bool Sortable { get; set; }
		public ColumnAlignment Alignment { get; set; }

		internal virtual CellEditor DefaultEditor { get { return null; } }
	}

	public class TextColumn : Column
	{
		private CellEditor textEditor_;

		public TextColumn(string text, int width) : base(text, width)
		{
		}

		internal override CellEditor DefaultEditor
		{
			get { return textEditor_ ?? (textEditor_ = new TextCellEditor()); }
		}
	}

	public class ImageColumn : Column
	{
		public ImageColumn(string text) : base(text, 24)
		{
		}
	}

	public class ColumnModel
	{
		public ColumnModel(Column[] columns)
		{
			// The columns are copied into a read-only list, so none can be added after
			// construction, unlike XPTable, whose ColumnModel.Columns collection accepts added
			// columns.
			Columns = new ReadOnlyCollection<Column>((Column[])columns.Clone());
		}

		public ReadOnlyCollection<Column> Columns { get; }

		internal int Left(int column)
		{
			int x = 0;
			for (int i = 0; i < column; i++)
				x += Columns[i].Width;
			return x;
		}
	}

	// Each change to the rows, cells or text repaints the table showing the model.
	public class TableModel
	{
		private int rowHeight_ = 18;

		internal Table Table;

		public TableModel()
		{
			Rows = new RowCollection(this);
		}

		public RowCollection Rows { get; }

		public int RowHeight
		{
			get { return rowHeight_; }
			set { rowHeight_ = Math.Max(1, value); Changed(); }
		}

		internal void Changed()
		{
			if (Table != null)
				Table.ModelChanged();
		}
	}

	public class RowCollection
	{
		private readonly List<Row> rows_ = new List<Row>();
		private readonly TableModel owner_;

		internal RowCollection(TableModel owner)
		{
			owner_ = owner;
		}

		public Row this[int index] { get { return rows_[index]; } }
		public int Count { get { return rows_.Count; } }

		public int Add(Row row)
		{
			row.Model = owner_;
			rows_.Add(row);
			owner_.Changed();
			return rows_.Count - 1;
		}

		public void Remove(Row row)
		{
			rows_.Remove(row);
			owner_.Changed();
		}

		public void Clear()
		{
			rows_.Clear();
			owner_.Changed();
		}
	}

	public class Row
	{
		internal TableModel Model;

		public Row(Cell[] cells)
		{
			Cells = new CellCollection(this);
			foreach (Cell cell in cells)
				Cells.Add(cell);
		}

		public CellCollection Cells { get; }
		public object Tag { get; set; }

		internal void Changed()
		{
			if (Model != null)
				Model.Changed();
		}
	}

	public class CellCollection
	{
		private readonly List<Cell> cells_ = new List<Cell>();
		private readonly Row owner_;

		internal CellCollection(Row owner)
		{
			owner_ = owner;
		}

		public Cell this[int index] { get { return cells_[index]; } }
		public int Count { get { return cells_.Count; } }

		public void Add(Cell cell)
		{
			cell.Owner = owner_;
			cells_.Add(cell);
			owner_.Changed();
		}

		public void RemoveAt(int index)
		{
			cells_.RemoveAt(index);
			owner_.Changed();
		}
	}

	public class Cell
	{
		private string text_;

		internal Row Owner;

		public Cell(string text) : this(text, null)
		{
		}

		public Cell(string text, Image image)
		{
			text_ = text;
			Image = image;
		}

		public string Text
		{
			get { return text_; }
			set
			{
				text_ = value;
				if (Owner != null)
					Owner.Changed();
			}
		}

		public object Tag { get; set; }
		public Image Image { get; }
	}
}
