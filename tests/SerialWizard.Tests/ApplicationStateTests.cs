/*
 * Tests ApplicationState, the settings file of MainWindow, and their failure cases. A state that
 * carries a SerialPort-to-SerialPortMapping mapping persists a plain object and a SerialPort to a
 * stream. A fresh state, given the same mapping and the same types in the same order, restores
 * them, reads them back by position and runs the post-processor registered for a type. Other tests
 * check that bad input throws and that a stream failure comes back wrapped in
 * ApplicationStateException. They also cover the save and load round trip of the port settings
 * through a temporary file, and loading from a file that does not exist.
 */
using System;
using System.IO;
using System.IO.Ports;
using SerialWizard.Configuration;
using Xunit;

namespace SerialWizard.Tests
{
    public class ApplicationStateTests
    {
        public class Settings
        {
            public string Name;
            public int Count;
        }

        /// <summary>
        /// Both the saving and the restoring state are built here, so each carries the same
        /// SerialPort mapping.
        /// </summary>
        private static ApplicationState CreateState()
        {
            ApplicationState state = new ApplicationState();
            state.AddMapping(typeof(SerialPort), typeof(SerialPortMapping));
            return state;
        }

        [Fact]
        public void RestoresMappedAndPlainObjectsAndRunsThePostProcessor()
        {
            SerialPort port = new SerialPort("/dev/ttyTEST", 19200, Parity.Even, 7, StopBits.Two);
            ApplicationState saved = CreateState();
            saved.Add(new Settings { Name = "bench", Count = 3 });
            saved.Add(port);
            MemoryStream stream = new MemoryStream();
            saved.Persist(stream);

            ApplicationState restored = CreateState();
            object processed = null, context = new object(), passedContext = null;
            // The delegate records what it is handed, so the test can check that it gets the
            // restored Settings instance and the context object given here.
            restored.AddType(typeof(Settings), context, delegate(object instance, object ctx) { processed = instance; passedContext = ctx; });
            restored.AddType(typeof(SerialPort));
            // Persist left the stream at its end, so it is rewound before Restore reads it.
            stream.Position = 0;
            restored.Restore(stream);

            Settings settings;
            // Index 0 is the Settings, because it was added and registered before the port; index
            // 1 is the port.
            restored.GetValue(0, out settings);
            Assert.Equal("bench", settings.Name);
            Assert.Equal(3, settings.Count);
            Assert.Same(settings, processed);
            Assert.Same(context, passedContext);
            SerialPort back;
            restored.GetValue(1, out back);
            // The five port values are compared as one array, so a mismatch shows them all at
            // once.
            Assert.Equal(new object[] { "/dev/ttyTEST", 19200, Parity.Even, 7, StopBits.Two },
                new object[] { back.PortName, back.BaudRate, back.Parity, back.DataBits, back.StopBits });
        }

        [Fact]
        public void RejectsNullDuplicatesAndIndexesPastTheTypes()
        {
            ApplicationState state = CreateState();
            Settings settings = new Settings();
            state.Add(settings);
            // Only one value was added, so adding null, adding the same instance again and mapping
            // SerialPort a second time must each fail, and index 1 is past the end.
            Assert.Throws<ArgumentException>(() => state.Add(null));
            Assert.Throws<ArgumentException>(() => state.Add(settings));
            Assert.Throws<ArgumentException>(() => state.AddMapping(typeof(SerialPort), typeof(SerialPortMapping)));
            Assert.Throws<IndexOutOfRangeException>(() => state.GetValue(1, typeof(Settings)));
        }

        [Fact]
        public void PersistToAReadOnlyStreamIsWrapped()
        {
            ApplicationState state = CreateState();
            state.Add(new Settings());
            ApplicationStateException ex = Assert.Throws<ApplicationStateException>(
                () => state.Persist(new MemoryStream(new byte[16], false)));
            Assert.NotNull(ex.InnerException);
        }

        [Fact]
        public void TryRestoreOfAMissingFileIsFalseAndTheProgramKeepsTheDefaults()
        {
            // A fresh GUID name in the temp folder gives a file that does not exist.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            Assert.False(CreateState().TryRestore(file));
            // Loading from the missing file must give a port whose baud rate equals that of a
            // newly constructed SerialPort.
            Assert.Equal(new SerialPort().BaudRate, MainWindow.LoadSettings(file).BaudRate);
        }

        [Fact]
        public void ThePortSettingsMakeTheRoundTripThroughTheSettingsFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            SerialPort port = new SerialPort("/dev/ttyX", 4800, Parity.Odd, 7, StopBits.Two);
            port.Handshake = Handshake.RequestToSend;
            MainWindow.SaveSettings(port, file);
            SerialPort back = MainWindow.LoadSettings(file);
            // The file is deleted before the asserts run, so it is not left behind when one of
            // them fails.
            File.Delete(file);
            Assert.Equal(new object[] { "/dev/ttyX", 4800, Parity.Odd, 7, StopBits.Two, Handshake.RequestToSend },
                new object[] { back.PortName, back.BaudRate, back.Parity, back.DataBits, back.StopBits, back.Handshake });
        }
    }
}
