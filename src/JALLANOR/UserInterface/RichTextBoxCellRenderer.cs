/*
 * Paints a cell by drawing the bitmap snapshot that RichTextBoxCellEditor stores in the cell's
 * Tag, then adds a focus rectangle when the cell is focused and enabled. FillSelectionColor
 * returns a copy of an image with its white pixels replaced by a given color.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using XPTable.Models;
using XPTable.Renderers;
using XPTable.Events;

namespace JALLANOR.UserInterface
{
	class RichTextBoxCellRenderer : CellRenderer
	{
		/// <summary>
		/// Initializes a new instance of the RichTextBoxCellRenderer class.
		/// </summary>
		public RichTextBoxCellRenderer()
		{
		}
		#region Methods

		/// <summary>
		/// Paints a cell with the default appearance
		/// </summary>
		/// <param name="e">A PaintCellEventArgs that contains the 
		/// event data</param>
		protected override void OnPaint( PaintCellEventArgs e )
		{
			base.OnPaint( e );

			if( e.Cell == null )
			{
				return;
			}

			// For a cell with empty text, or a disabled one, only the base painting appears, even
			// if an older snapshot is still in Tag.
			if( e.Cell.Text != null && e.Cell.Text.Length > 0 )
			{
				if( e.Enabled )
				{
                    Bitmap bitmap = e.Cell.Tag as Bitmap;
                    if( bitmap != null )
                    {
                        // The snapshot is drawn at its own size from the cell's top-left corner,
                        // without scaling to fit the cell.
                        e.Graphics.DrawImageUnscaled( bitmap, e.CellRect );
                    }
				}
			}

			if( e.Focused && e.Enabled )
			{
				ControlPaint.DrawFocusRectangle( e.Graphics, this.ClientRectangle );
			}
		}

		private Bitmap FillSelectionColor( Bitmap image, Color color )
		{
            Bitmap result = new Bitmap(image.Width, image.Height);
			ImageAttributes imageAttr = new ImageAttributes();
			ColorMap colorMap = new ColorMap();
			colorMap.OldColor = Color.White;
			colorMap.NewColor = color;
			imageAttr.SetRemapTable( new ColorMap[] { colorMap } );
			using( Graphics gr = Graphics.FromImage( result ) )
				gr.DrawImage( image, new Rectangle( 0, 0, image.Width, image.Height ),
					0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttr );

			return result;
		}
		#endregion
	}
}
