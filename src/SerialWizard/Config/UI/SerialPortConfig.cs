/*
 * Dialog that shows a SerialPort's settings in a property grid and is closed by its OK or Cancel
 * button.
 */
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Forms;

namespace SerialWizard.Config.UI
{
    public partial class SerialPortConfig : Form
    {
        static SerialPortConfig()
        {
            TypeDescriptor.AddProvider(new SerialPortDescriptionProvider(), typeof(SerialPort));
        }

        public SerialPortConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only; the grid edits the given port's properties in place.
        /// </summary>
        public SerialPort Port { set { pgSerialPort.SelectedObject = value; } }
    }
}
