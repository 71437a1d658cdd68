using System.Windows.Forms;

namespace SerialWizard.Frames
{
  /// <summary>
  /// Where a parser builds its frames: AddItem opens an item at the current byte, UpdateItem
  /// takes bytes into the innermost open item and FinishItem closes it.
  /// </summary>
  public interface IFrameView
  {
    IFrameItemView AddItem(string label);

    void FinishItem(int count);

    void UpdateItem(int count);

    ImageList Icons { get; set; }

    IFrameItemView Current { get; }

    void Reset();
  }
}
