using System.IO.Ports;
using System.Windows.Forms;

namespace SerialWizard.Config.UI
{
    public partial class SerialPortConfig : Form
    {
        public SerialPortConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only; the property grid edits the given port object directly.
        /// </summary>
        public SerialPort Port { set { pgSerialPort.SelectedObject = value; } }
    }
}
