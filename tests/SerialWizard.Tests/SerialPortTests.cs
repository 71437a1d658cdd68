/*
 * Runs the main window against a pseudo-terminal pair made by socat. The program opens end A as
 * its serial port, and the test reads and writes end B. The constructor sets up the pair and opens
 * the port, and Dispose tears both down. The tests check that activated commands reach B and that
 * bytes written to B appear in the dump window. They also check that a bad command or a closed
 * port sends nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading.Tasks;
using SerialWizard.Docking;
using Xunit;
using static SerialWizard.Tests.TestHelpers;

namespace SerialWizard.Tests
{
    /// <summary>
    /// The program on one end of a socat pty pair, the test on the other.
    /// </summary>
    public class SerialPortTests : IDisposable
    {
        /// <summary>
        /// A fresh directory per test instance keeps each run's A and B links apart.
        /// </summary>
        private string dir_ = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private Process socat_;
        private MainWindow main_ = new MainWindow();
        private FileStream other_;

        public SerialPortTests()
        {
            Directory.CreateDirectory(dir_);
            socat_ = Process.Start("socat", string.Format("pty,raw,echo=0,link={0}/A pty,raw,echo=0,link={0}/B", dir_));
            // socat creates the links on its own time, so the test waits up to five seconds for
            // both before naming A as the port.
            Assert.True(PumpUntil(() => File.Exists(dir_ + "/A") && File.Exists(dir_ + "/B"), 5000));
            Get<SerialPort>(main_, "port_").PortName = dir_ + "/A";
            // Opening must raise no message box; any box shown would be dismissed and counted
            // here.
            Assert.Empty(DismissingMessageBoxes(() => Call(main_, "OpenPort")));
            // Unbuffered: a buffered stream would write the bytes it read back out with the next write.
            other_ = new FileStream(dir_ + "/B", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
        }

        public void Dispose()
        {
            // The port is closed before socat is killed, and the directory with its links is
            // removed last.
            Call(main_, "ClosePort");
            main_.Dispose();
            other_.Dispose();
            socat_.Kill();
            Directory.Delete(dir_, true);
        }

        /// <summary>
        /// Reads from B until at least count bytes arrive or a single read outlasts the timeout.
        /// Each read gets the full timeout, and a read may bring more than count bytes, up to 64 at
        /// a time.
        /// </summary>
        private byte[] ReadOther(int count, int milliseconds)
        {
            List<byte> read = new List<byte>();
            byte[] buffer = new byte[64];
            while (read.Count < count)
            {
                Task<int> pending = other_.ReadAsync(buffer, 0, buffer.Length);
                if (!pending.Wait(milliseconds))
                {
                    break;
                }
                for (int i = 0; i < pending.Result; i++)
                {
                    read.Add(buffer[i]);
                }
            }
            return read.ToArray();
        }

        [Fact]
        public void SendsTheActivatedCommandAndDumpsTheReceivedBytes()
        {
            // "AB", then 01 and 02 with their check byte, must reach B as five bytes.
            main_.InputWindow_ItemActivated(null, new ItemActivatedEventArgs("\"AB\"<0102>"));
            Assert.Equal(new byte[] { 0x41, 0x42, 0x01, 0x02, 0x03 }, ReadOther(5, 5000));

            other_.Write(new byte[] { 0x10, 0x20 }, 0, 2);
            other_.Flush();
            // The dump window's hex control keeps the received bytes in its private list. The wait
            // runs the message loop until both bytes are there.
            List<byte> dumped = Get<List<byte>>(Get<DumpWindow>(main_, "dumpWindow_").HexControl, "data_");
            Assert.True(PumpUntil(() => dumped.Count == 2, 5000));
            Assert.Equal(new byte[] { 0x10, 0x20 }, dumped);
        }

        [Fact]
        public void ACommandWithErrorsOrAClosedPortSendsNothingAndTellsTheUser()
        {
            // A parse error and a send on a closed port must each raise exactly one message box,
            // and B must receive nothing within half a second.
            Assert.Single(DismissingMessageBoxes(() =>
                main_.InputWindow_ItemActivated(null, new ItemActivatedEventArgs("\"AB\"<01"))));
            Call(main_, "ClosePort");
            Assert.Single(DismissingMessageBoxes(() =>
                main_.InputWindow_ItemActivated(null, new ItemActivatedEventArgs("41"))));
            Assert.Empty(ReadOther(1, 500));
        }
    }
}
