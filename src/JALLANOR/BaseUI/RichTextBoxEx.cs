namespace JALLANOR.BaseUI
{
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using JALLANOR.UserInterface;
	using JALLANOR.Win32;

	/// <summary>
	/// A RichTextBox whose caret can be hidden and whose text can be underlined in a style and colour.
	/// </summary>
	public class RichTextBoxEx : RichTextBox
	{
		public bool ShowCaret
		{
			set { NativeMethods.ShowCaret(this, value); }
		}

		/// <summary>
		/// Selects the span and underlines it.
		/// </summary>
		public void UnderlineText(int start, int length, UnderlineStyle style, UnderlineColor color)
		{
			Select(start, length);
			NativeMethods.SetSelectionUnderlineStyle(new HandleRef(this, Handle), style);
			NativeMethods.SetSelectionUnderlineColor(new HandleRef(this, Handle), color);
		}
	}
}
