// A stand-in for the XPTable library, written for SerialWizard from its callers.

using System.Drawing;
using System.Windows.Forms;

using XPTable.Events;
using XPTable.Models;

namespace XPTable.Renderers
{
	/// <summary>
	/// Paints the cells of a column; the base paints the background, highlighted when the row
	/// is selected.
	/// </summary>
	public abstract class CellRenderer
	{
		/// <summary>
		/// The rectangle of the cell being painted.
		/// </summary>
		protected Rectangle ClientRectangle { get; private set; }

		protected virtual void OnPaint(PaintCellEventArgs e)
		{
			using (Brush brush = new SolidBrush(e.Selected ? SystemColors.Highlight : e.Table.BackColor))
			{
				e.Graphics.FillRectangle(brush, e.CellRect);
			}
		}

		internal void Paint(PaintCellEventArgs e)
		{
			ClientRectangle = e.CellRect;
			OnPaint(e);
		}

		internal static TextFormatFlags TextFlags(ColumnAlignment alignment)
		{
			TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine |
				TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
			if (alignment == ColumnAlignment.Center)
				return flags | TextFormatFlags.HorizontalCenter;
			return alignment == ColumnAlignment.Right ? flags | TextFormatFlags.Right : flags;
		}
	}

	/// <summary>
	/// Paints columns without a renderer: the cell's image, then its text.
	/// </summary>
	internal class DefaultCellRenderer : CellRenderer
	{
		internal static readonly DefaultCellRenderer Instance = new DefaultCellRenderer();

		protected override void OnPaint(PaintCellEventArgs e)
		{
			base.OnPaint(e);
			Rectangle rect = e.CellRect;
			Image image = e.Cell == null ? null : e.Cell.Image;
			if (image != null)
			{
				int x = e.Alignment == ColumnAlignment.Center ? rect.X + (rect.Width - image.Width) / 2 :
					e.Alignment == ColumnAlignment.Right ? rect.Right - image.Width - 2 : rect.X + 2;
				e.Graphics.DrawImage(image, x, rect.Y + (rect.Height - image.Height) / 2, image.Width, image.Height);
			}
			if (e.Cell != null && !string.IsNullOrEmpty(e.Cell.Text))
			{
				Color color = e.Selected ? SystemColors.HighlightText : e.Table.ForeColor;
				TextRenderer.DrawText(e.Graphics, e.Cell.Text, e.Table.Font, Rectangle.Inflate(rect, -2, 0), color,
					TextFlags(e.Alignment));
			}
			if (e.Focused)
				ControlPaint.DrawFocusRectangle(e.Graphics, ClientRectangle);
		}
	}
}
