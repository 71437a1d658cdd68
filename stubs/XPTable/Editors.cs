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
		private Table table_;
		private Cell cell_;
		private CellPos pos_ = CellPos.None;

		public Control Control { get; set; }
		public Cell EditingCell { get { return cell_; } }
		public Table EditingTable { get { return table_; } }

		protected abstract void SetEditLocation(Rectangle cellRect);
		protected abstract void SetEditValue();
		protected abstract void SetCellValue();

		public virtual void StartEditing()
		{
			if (table_ == null || Control == null)
				return;

			if (Control.Parent != table_)
			{
				Control.Visible = false;
				table_.Controls.Add(Control);
			}
			SetEditLocation(table_.CellRect(pos_));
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
			if (table_ != null)
			{
				SetCellValue();
				End(true);
			}
		}

		public virtual void CancelEditing()
		{
			if (table_ != null)
				End(false);
		}

		internal void Begin(Table table, Cell cell, CellPos pos)
		{
			table_ = table;
			cell_ = cell;
			pos_ = pos;
		}

		private void End(bool stored)
		{
			Table t = table_;
			Cell c = cell_;
			table_ = null;
			cell_ = null;
			t.EditEnded(this, c, pos_, stored);
		}
	}

	// The editor of a text column that has none: Return or leaving stores, Escape cancels.
	internal class TextCellEditor : CellEditor
	{
		private readonly TextBox textBox_ = new TextBox();

		public TextCellEditor()
		{
			textBox_.AutoSize = false;
			textBox_.BorderStyle = BorderStyle.FixedSingle;
			textBox_.KeyDown += new KeyEventHandler(OnKeyDown);
			textBox_.LostFocus += new EventHandler(OnLostFocus);
			Control = textBox_;
		}

		public override void StartEditing()
		{
			base.StartEditing();
			textBox_.SelectAll();
			textBox_.Focus();
		}

		protected override void SetEditLocation(Rectangle cellRect)
		{
			textBox_.Bounds = new Rectangle(cellRect.X, cellRect.Y, cellRect.Width - 1, cellRect.Height - 1);
		}

		protected override void SetEditValue()
		{
			textBox_.Text = EditingCell.Text;
		}

		protected override void SetCellValue()
		{
			EditingCell.Text = textBox_.Text;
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
