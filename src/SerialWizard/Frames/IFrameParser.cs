using System;

namespace SerialWizard.Frames
{
  /// <summary>
  /// A frame parser of a plug-in: it builds the frames of the received bytes through the view it
  /// was initialized with.
  /// </summary>
  public interface IFrameParser
  {
    String Name { get; }

    void Initialize(IFrameView view);

    /// <summary>
    /// Takes the next block of received bytes; a frame may continue in a later block.
    /// </summary>
    void Parse(Byte[] data);
  }
}
