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
			Sortable = true;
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
		private CellEditor textEditor;

		public TextColumn(string text, int width) : base(text, width)
		{
		}

		internal override CellEditor DefaultEditor
		{
			get { return textEditor ?? (textEditor = new TextCellEditor()); }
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
		private int rowHeight = 18;

		internal Table Table;

		public TableModel()
		{
			Rows = new RowCollection(this);
		}

		public RowCollection Rows { get; }

		public int RowHeight
		{
			get { return rowHeight; }
			set { rowHeight = Math.Max(1, value); Changed(); }
		}

		internal void Changed()
		{
			if (Table != null)
				Table.ModelChanged();
		}
	}

	public class RowCollection
	{
		private readonly List<Row> rows = new List<Row>();
		private readonly TableModel owner;

		internal RowCollection(TableModel owner)
		{
			this.owner = owner;
		}

		public Row this[int index] { get { return rows[index]; } }
		public int Count { get { return rows.Count; } }

		public int Add(Row row)
		{
			row.Model = owner;
			rows.Add(row);
			owner.Changed();
			return rows.Count - 1;
		}

		public void Remove(Row row)
		{
			rows.Remove(row);
			owner.Changed();
		}

		public void Clear()
		{
			rows.Clear();
			owner.Changed();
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
		private readonly List<Cell> cells = new List<Cell>();
		private readonly Row owner;

		internal CellCollection(Row owner)
		{
			this.owner = owner;
		}

		public Cell this[int index] { get { return cells[index]; } }
		public int Count { get { return cells.Count; } }

		public void Add(Cell cell)
		{
			cell.Owner = owner;
			cells.Add(cell);
			owner.Changed();
		}

		public void RemoveAt(int index)
		{
			cells.RemoveAt(index);
			owner.Changed();
		}
	}

	public class Cell
	{
		private string text;

		internal Row Owner;

		public Cell(string text) : this(text, null)
		{
		}

		public Cell(string text, Image image)
		{
			this.text = text;
			Image = image;
		}

		public string Text
		{
			get { return text; }
			set
			{
				text = value;
				if (Owner != null)
					Owner.Changed();
			}
		}

		public object Tag { get; set; }
		public Image Image { get; }
	}
}
