using System;

namespace SerialWizard.Configuration
{
  /// <summary>
  /// Thrown when the application state cannot be persisted; the cause is the inner exception.
  /// </summary>
  public class ApplicationStateException : Exception
  {
    public ApplicationStateException(string message, Exception inner)
      : base(message, inner)
    {
    }
  }
}
