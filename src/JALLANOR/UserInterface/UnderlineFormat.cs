namespace JALLANOR.UserInterface
{
  /// <summary>
  /// Specifies the style of underlining.
  /// </summary>
  public enum UnderlineStyle
  {
    /// <summary>
    /// No underlining
    /// </summary>
    None = 0,

    /// <summary>
    /// A standard single underline
    /// </summary>
    Normal,

    /// <summary>
    /// An single underline, under each word only
    /// </summary>
    Word,

    /// <summary>
    /// A double underline
    /// </summary>
    Double,

    /// <summary>
    /// A dotted underline
    /// </summary>
    Dotted,

    /// <summary>
    /// A dashed underline
    /// </summary>
    Dash,

    /// <summary>
    /// An alternating dash and dot underline
    /// </summary>
    DashDot,

    /// <summary>
    /// An alternating dash, followed by two dots underline
    /// </summary>
    DashDotDot,

    /// <summary>
    /// A wave underline
    /// </summary>
    Wave,

    /// <summary>
    /// A thick single underline
    /// </summary>
    Thick,

    /// <summary>
    /// A hair (very fine) line underline
    /// </summary>
    HairLine,

    /// <summary>
    /// A double wave underline
    /// </summary>
    DoubleWave,

    /// <summary>
    /// A thick wave underline
    /// </summary>
    HeavyWave,

    /// <summary>
    /// A dotted underline with long dashes
    /// </summary>
    LongDash,

    /// <summary>
    /// A thick-dash underline
    /// </summary>
    ThickDash,

    /// <summary>
    /// A thick alternating dash and dot underline
    /// </summary>
    ThickDashDot,

    /// <summary>
    /// A thick alternating dash, followed by two-dots underline
    /// </summary>
    ThickDashDotDot,

    /// <summary>
    /// An underline made of thick dots
    /// </summary>
    ThickDotted,

    /// <summary>
    /// An underline made of thick dots and long dashes
    /// </summary>
    ThickLongDash,
  }


  /// <summary>
  /// A set of values that define the Color to be used when underlining.
  /// </summary>
  public enum UnderlineColor
  {
    /// <summary>
    /// Black
    /// </summary>
    Black = 0x00,

    /// <summary>
    /// Blue
    /// </summary>
    Blue = 0x10,

    /// <summary>
    /// Cyan
    /// </summary>
    Cyan = 0x20,

    /// <summary>
    /// LimeGreen
    /// </summary>
    LimeGreen =	0x30,
		
    /// <summary>
    /// Magenta
    /// </summary>
    Magenta =	0x40,

    /// <summary>
    /// Red
    /// </summary>
    Red = 0x50,

    /// <summary>
    /// Yellow
    /// </summary>
    Yellow = 0x60,

    /// <summary>
    /// White
    /// </summary>
    White	= 0x70,

    /// <summary>
    /// DarkBlue
    /// </summary>
    DarkBlue = 0x80,	

    /// <summary>
    /// DarkCyan
    /// </summary>
    DarkCyan = 0x90,	

    /// <summary>
    /// Green
    /// </summary>
    Green	= 0xa0,

    /// <summary>
    /// DarkMagenta
    /// </summary>
    DarkMagenta = 0xb0,

    /// <summary>
    /// Brown
    /// </summary>
    Brown	= 0xc0,

    /// <summary>
    /// OliveGreen
    /// </summary>
    OliveGreen	= 0xd0,

    /// <summary>
    /// DarkGray
    /// </summary>
    DarkGray = 0xe0,

    /// <summary>
    /// Gray
    /// </summary>
    Gray	= 0xf0
  }
}
