using System.Windows.Forms;

namespace SerialWizard.Frames
{
  /// <summary>
  /// One frame or part of a frame.
  /// </summary>
  public interface IFrameItemView
  {
    /// <summary>
    /// Takes count more bytes into the item.
    /// </summary>
    void Increase(int count);

    /// <summary>
    /// The item's node, under which its parts are added.
    /// </summary>
    TreeNode Node { get; }
  }
}
