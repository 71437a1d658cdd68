// A stand-in for the XPTable library, written for SerialWizard from its callers.

using System;
using System.Drawing;
using System.Windows.Forms;

using XPTable.Models;

namespace XPTable.Editors
{
	[Flags]
	public enum EditStartAction
	{
		SingleClick = 1,
		CustomKey = 2,
		SingleClickOrCustomKey = SingleClick | CustomKey
	}

	/// <summary>
	/// Edits a cell by hosting Control over it in the table.
	/// </summary>
	public abstract class CellEditor
	{
		private Table table;
		private Cell cell;
		private CellPos pos = CellPos.None;

		public Control Control { get; set; }
		public Cell EditingCell { get { return cell; } }
		public Table EditingTable { get { return table; } }

		protected abstract void SetEditLocation(Rectangle cellRect);
		protected abstract void SetEditValue();
		protected abstract void SetCellValue();

		public virtual void StartEditing()
		{
			if (table == null || Control == null)
				return;

			if (Control.Parent != table)
			{
				Control.Visible = false;
				table.Controls.Add(Control);
			}
			SetEditLocation(table.CellRect(pos));
			SetEditValue();
			Control.Visible = true;
			Control.BringToFront();

			// Painted at once, and sent to the screen by the message loop: a StopEditing that follows
			// may copy the control's pixels.
			Control.Refresh();
			Application.DoEvents();
		}

		public virtual void StopEditing()
		{
			if (table != null)
			{
				SetCellValue();
				End(true);
			}
		}

		public virtual void CancelEditing()
		{
			if (table != null)
				End(false);
		}

		internal void Begin(Table table, Cell cell, CellPos pos)
		{
			this.table = table;
			this.cell = cell;
			this.pos = pos;
		}

		private void End(bool stored)
		{
			Table t = table;
			Cell c = cell;
			table = null;
			cell = null;
			t.EditEnded(this, c, pos, stored);
		}
	}

	// The editor of a text column that has none: Return or leaving stores, Escape cancels.
	internal class TextCellEditor : CellEditor
	{
		private readonly TextBox textBox = new TextBox();

		public TextCellEditor()
		{
			textBox.AutoSize = false;
			textBox.BorderStyle = BorderStyle.FixedSingle;
			textBox.KeyDown += new KeyEventHandler(OnKeyDown);
			textBox.LostFocus += new EventHandler(OnLostFocus);
			Control = textBox;
		}

		public override void StartEditing()
		{
			base.StartEditing();
			textBox.SelectAll();
			textBox.Focus();
		}

		protected override void SetEditLocation(Rectangle cellRect)
		{
			textBox.Bounds = new Rectangle(cellRect.X, cellRect.Y, cellRect.Width - 1, cellRect.Height - 1);
		}

		protected override void SetEditValue()
		{
			textBox.Text = EditingCell.Text;
		}

		protected override void SetCellValue()
		{
			EditingCell.Text = textBox.Text;
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (EditingTable != null && (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape))
			{
				e.Handled = e.SuppressKeyPress = true;
				if (e.KeyCode == Keys.Return)
					EditingTable.StopEditing();
				else
					EditingTable.CancelEditing();
			}
		}

		private void OnLostFocus(object sender, EventArgs e)
		{
			if (EditingTable != null)
				EditingTable.StopEditing();
		}
	}
}

namespace XPTable.Win32
{
	public static class AsciiChars
	{
		public const char CarriageReturn = '\r';
		public const char Escape = (char)27;
	}
}
