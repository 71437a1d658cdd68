/*
 * Edits a table cell's text in a single-line, borderless RichTextBoxEx hosted in a panel. Text is
 * copied from the cell when editing begins and back to it when editing ends. StartEditing attaches
 * key and focus handlers, and StopEditing or CancelEditing detaches them: Enter or losing focus
 * asks the table to stop editing, and Escape asks it to cancel. On stop, the panel is rendered
 * into a bitmap kept in the cell's Tag, and RichTextBoxCellRenderer draws that bitmap.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using XPTable.Editors;
using XPTable.Models;
using XPTable.Win32;
using JALLANOR.BaseUI;

namespace JALLANOR.UserInterface
{
	class RichTextBoxCellEditor : CellEditor
	{
		public RichTextBoxCellEditor()
		{
            RichTextBoxEx textBox = new RichTextBoxEx();
			textBox.Multiline = false;
			textBox.AutoSize = false;
			textBox.Dock = DockStyle.Fill;
			textBox.BorderStyle = BorderStyle.None;

			Panel panel = new Panel();
			panel.Controls.Add( textBox );

			// The panel, not the text box, is the editor's Control. Editor finds the text box as
			// the panel's first child, so it must stay at index 0.
			base.Control = panel;
		}

		protected override void SetEditLocation( Rectangle cellRect )
		{
			Control.Location = cellRect.Location;
			Control.Size = new Size( cellRect.Width - 1 , cellRect.Height - 1 );
		}

		protected override void SetEditValue()
		{
			Editor.Text = EditingCell.Text;
		}

		protected override void SetCellValue()
		{
			EditingCell.Text = Editor.Text;
		}

		public override void StartEditing()
		{
			Editor.KeyPress += new KeyPressEventHandler( OnKeyPress );
			Editor.LostFocus += new EventHandler( OnLostFocus );

			base.StartEditing();

			Editor.Focus();
		}
		public override void StopEditing()
		{
			Bitmap bitmap = new Bitmap( Control.Size.Width, Control.Size.Height );
			using( Graphics gr = Graphics.FromImage( bitmap ) )
			{
                // The caret is hidden only while rendering, so it is not captured in the snapshot.
                Editor.ShowCaret = false;
                JALLANOR.Win32.NativeMethods.RenderControlTo(Control, gr);
                Editor.ShowCaret = true;
				// The cell's previous snapshot is no longer drawn, so its handle is released.
				Bitmap previous = EditingCell.Tag as Bitmap;
				if( previous != null )
					previous.Dispose();
				EditingCell.Tag = bitmap;
			}

			// Removing a newly created delegate works because delegates compare by target and
			// method, so these lines undo the subscriptions made in StartEditing.
			Editor.KeyPress -= new KeyPressEventHandler( OnKeyPress );
			Editor.LostFocus -= new EventHandler( OnLostFocus );

			base.StopEditing();
		}

		public override void CancelEditing()
		{
			Editor.KeyPress -= new KeyPressEventHandler( OnKeyPress );
			Editor.LostFocus -= new EventHandler( OnLostFocus );

			base.CancelEditing();
		}

        public RichTextBoxEx Editor
		{
			get
			{
                return Control.Controls[0] as RichTextBoxEx;
			}
		}

		protected virtual void OnKeyPress( object sender, KeyPressEventArgs e )
		{
            if (e.KeyChar == AsciiChars.CarriageReturn)
            {
                if (EditingTable != null)
                    EditingTable.StopEditing();
            }
            else if (e.KeyChar == AsciiChars.Escape)
            {
                if (EditingTable != null)
                    EditingTable.CancelEditing();
            }
		}

		protected virtual void OnLostFocus( object sender, EventArgs e )
		{
			if( EditingTable != null )
				EditingTable.StopEditing();
		}
	}
}
