/*
 * Declares one operation that turns a byte array into a string.
 */
using System;

namespace SerialWizard.Docking
{
  public interface IDetailExtension
  {
    String Process(Byte[] data);
  }
}
