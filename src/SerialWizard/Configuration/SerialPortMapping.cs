/*
 * Exposes six settings of the wrapped SerialPort, held in obj_, as read-write properties that pass
 * straight through to the port; MainWindow registers this type as the mapping ApplicationState
 * uses for SerialPort.
 */
using System.IO.Ports;

namespace SerialWizard.Configuration
{
  /// <summary>
  /// Persists the settings of a SerialPort as properties.
  /// </summary>
  public class SerialPortMapping : StateMappingWrapper<SerialPort>
  {
    public SerialPortMapping()
    {
    }

    public SerialPortMapping(SerialPort port)
      : base(port)
    {
    }

    public string PortName
    {
      get { return obj_.PortName; }
      set { obj_.PortName = value; }
    }

    /// <summary>
    /// SerialPort rejects bad values itself, such as a BaudRate of zero or less, by throwing from
    /// its setter.
    /// </summary>
    public int BaudRate
    {
      get { return obj_.BaudRate; }
      set { obj_.BaudRate = value; }
    }

    public Parity Parity
    {
      get { return obj_.Parity; }
      set { obj_.Parity = value; }
    }

    public int DataBits
    {
      get { return obj_.DataBits; }
      set { obj_.DataBits = value; }
    }

    public StopBits StopBits
    {
      get { return obj_.StopBits; }
      set { obj_.StopBits = value; }
    }

    public Handshake Handshake
    {
      get { return obj_.Handshake; }
      set { obj_.Handshake = value; }
    }
  }
}
