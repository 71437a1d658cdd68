namespace JALLANOR.Win32
{
	using System;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;
	using JALLANOR.UserInterface;
  using System.Drawing;

	/// <summary>
	/// Summary description for NativeMethods.
	/// </summary>
	internal sealed class NativeMethods {
    private const int WM_PRINT = 0x0317;
    private const int PRF_CLIENT = 0x00000004;
    private const int PRF_CHILDREN = 0x00000010;
    private const int PRF_NON_CLIENT = 0x00000002;
    /// <summary>
    /// The three flags together ask the window to draw its non-client frame, client area and child
    /// windows.
    /// </summary>
    private const int COMBINED_PRINTFLAGS = PRF_NON_CLIENT | PRF_CLIENT | PRF_CHILDREN;						
    
		[DllImport("user32", CharSet=CharSet.Auto)]
		private static extern int SendMessage(HandleRef hWnd, int msg, int wParam, ref CHARFORMAT lp);
    [DllImport("user32", EntryPoint="SendMessage", CharSet=CharSet.Auto)]
    private static extern int SendMessagePaintTo(HandleRef hWnd, int msg, int wParam, int lParam);
    [DllImport("user32")]
    private static extern bool PrintWindow(
                  HandleRef hwnd,      // Window to copy, Handle to the window that will be copied.
                  IntPtr hdcBlt,       // HDC to print into, Handle to the device context.
                  UInt32 nFlags        // Optional flags, specifies the drawing options. Can be 0 or:
    // 1 = PW_CLIENTONLY,Only the client area of the window is copied to hdcBlt. By default, the entire window is copied.              
    );

    [DllImport("user32", SetLastError=true)]
    private static extern bool HideCaret(HandleRef hwnd);

    [DllImport("user32", SetLastError=true)]
    private static extern bool ShowCaret(HandleRef hwnd);
    
    public static void RenderControlTo(System.Windows.Forms.Control ctrl, System.Drawing.Graphics g)
    {
      IntPtr hdc;

      // GetHdc locks the Graphics object, so ReleaseHdc must follow the native call on every path.
      hdc = g.GetHdc();
      // PW_CLIENTONLY copies only the client area, so borders and scroll bars are left out of the
      // image; the HDC must be released before the Graphics object is used again.
      PrintWindow(new HandleRef(ctrl, ctrl.Handle), hdc, PW_CLIENTONLY);
      g.ReleaseHdc(hdc);
    }

    /// <summary>
    /// Win32 caret calls are not counted by this wrapper; the caller must pair each hide with a
    /// show.
    /// </summary>
    public static void ShowCaret(Control ctrl, bool show)
    {
      if (show)
      {
        ShowCaret(new HandleRef(ctrl, ctrl.Handle));
      }
      else
      {
        HideCaret(new HandleRef(ctrl, ctrl.Handle));
      }
    }


    /// <summary>
    /// Gets the underline style for the selected text in a rich text box
    /// </summary>
    /// <param name="handle">A handle to a control</param>
    /// <returns>The underline style for the control</returns>
    public static JALLANOR.UserInterface.UnderlineStyle GetSelectionUnderlineStyle(HandleRef handle)
    {
      CHARFORMAT fmt = new CHARFORMAT();

      // cbSize must be set before sending, since the control reads it to decide how much of the
      // structure it may fill.
      fmt.cbSize = Marshal.SizeOf(fmt);
      SendMessage(handle, EM_GETCHARFORMAT, SCF_SELECTION, ref fmt);

      // If the selection mixes underline types, the mask bit comes back clear and the style is
      // reported as None.
      if ((fmt.dwMask & CFM_UNDERLINETYPE) == 0)
        return (UnderlineStyle.None);

      // The low nibble of bUnderlineType holds the style and the high nibble the colour; for
      // example 0x52 gives style 2 (Word) and colour 0x50 (Red).
      byte style = (byte) (fmt.bUnderlineType & 0x0f);

      return ((UnderlineStyle) style);
    }

    /// <summary>
    /// Sets the underline style for the selected text in a rich text box.  Leaves the color
    /// as it is.
    /// </summary>
    /// <param name="handle">A handle to a control</param>
    /// <param name="us">The new underline style for the control</param>
    public static void SetSelectionUnderlineStyle(HandleRef handle, JALLANOR.UserInterface.UnderlineStyle us)
    {
      // The colour is read first so that setting the style keeps the existing high nibble.
      UnderlineColor color = GetSelectionUnderlineColor(handle);

      if (us == UnderlineStyle.None)
      {
        // When showing no underline, the Black color must be used
        color = UnderlineColor.Black;
      }

      CHARFORMAT cf = new CHARFORMAT();
      cf.cbSize = Marshal.SizeOf(cf);
      cf.dwMask = CFM_UNDERLINETYPE;
      // Style and colour share one byte, so they are ORed together; Double with Blue gives 0x03 |
      // 0x10 = 0x13.
      cf.bUnderlineType = (byte) ((byte) us | (byte) color);
      SendMessage(handle, EM_SETCHARFORMAT, SCF_SELECTION, ref cf);
    }


    /// <summary>
    /// Gets the underline color for selected text in the rich text box.
    /// </summary>
    /// <param name="handle">Handle to the control</param>
    /// <returns>The underline color</returns>
    public static JALLANOR.UserInterface.UnderlineColor GetSelectionUnderlineColor(HandleRef handle)
    {
      CHARFORMAT fmt = new CHARFORMAT();
      fmt.cbSize = Marshal.SizeOf(fmt);
      SendMessage(handle, EM_GETCHARFORMAT, SCF_SELECTION, ref fmt);

      if ((fmt.dwMask & CFM_UNDERLINETYPE) == 0)
        return (UnderlineColor.Black);

      // Only the high nibble is kept, matching the 0x10 steps of UnderlineColor.
      byte color = (byte) (fmt.bUnderlineType & 0xf0);

      return ((UnderlineColor) color);
    }

    /// <summary>
    /// Sets the underlining color for the selected text in a rich text box, leaving
    /// the presently selected underline style as it is.
    /// </summary>
    /// <param name="handle">The Handle to control</param>
    /// <param name="color">The color to set</param>
    public static void SetSelectionUnderlineColor(HandleRef handle, JALLANOR.UserInterface.UnderlineColor color)
    {
      // The current style is read first so that only the colour nibble changes when the byte is
      // rebuilt.
      JALLANOR.UserInterface.UnderlineStyle us = GetSelectionUnderlineStyle(handle);
      if (us == UnderlineStyle.None)
      {
        // If there is no underline, the color must be Black.
        color = UnderlineColor.Black;
      }

      CHARFORMAT cf = new CHARFORMAT();
      cf.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(cf);
      cf.dwMask = CFM_UNDERLINETYPE;
      cf.bUnderlineType = (byte) ((byte) us | (byte) color);
      SendMessage(handle, EM_SETCHARFORMAT, SCF_SELECTION, ref cf);
    }      
		
		/// <summary>
		/// Field order and sizes must match the native character format layout, because the struct
		/// is passed by reference and sizeOf feeds cbSize.
		/// </summary>
		private struct CHARFORMAT 
		{
      /// <summary>
      /// The size of this particular CHARFORMAT structure, in bytes
      /// </summary>
      public int cbSize;

      public uint dwMask;
      public uint dwEffects;
      public int yHeight;
      public int yOffset;
      public int crTextColor;
      public byte bCharSet;
      public byte bPitchAndFamily;
      
      /// <summary>
      /// A fixed length (32) array that describes the name of the font
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray,SizeConst=32)]
      public char[] szFaceName;
      
      public short wWeight;
      public short sSpacing;
      public int crBackColor;
      public int LCID;
      public uint dwReserved;
      public short sStyle;
      public short wKerning;
      
      /// <summary>
      /// A bitfield that defines both the underline style and color
      /// </summary>
      public byte bUnderlineType;
      public byte bAnimation;
      public byte bRevAuthor;
    }
    
    /// <summary>
    /// Determines which character formatting attributes are in effect.
    /// </summary>
    private const int CFM_UNDERLINETYPE = 0x00800000;

    /// <summary>
    /// Set Character Format
    /// </summary>
    private const int EM_SETCHARFORMAT = 0x0444;

    /// <summary>
    /// Get Character Format
    /// </summary>
    private const int EM_GETCHARFORMAT = 0x043a;

    /// <summary>
    /// Indicates that the current selection should be modified.
    /// </summary>
    private const int SCF_SELECTION = 1;
    private const int PW_CLIENTONLY = 1;

	}

}
