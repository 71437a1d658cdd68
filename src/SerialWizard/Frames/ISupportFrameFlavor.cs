using System;

namespace SerialWizard.Frames
{
  /// <summary>
  /// A variant of a parser's frame format.
  /// </summary>
  public interface IFrameFlavor
  {
    String Name { get; }
  }

  /// <summary>
  /// A parser whose frames come in several flavors; the program sets the one chosen.
  /// </summary>
  public interface ISupportFrameFlavor
  {
    IFrameFlavor[] AvaliableFlavors { get; }

    IFrameFlavor Flavor { set; }
  }
}
