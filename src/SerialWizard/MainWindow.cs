/*
 * Runs a serial terminal: it loads the port's settings at start, sends the commands activated in
 * the Commands window, and on a 50 ms timer moves received bytes into the hex dump and on to the
 * parser chosen from the Plugins menu. The port, the timer, the parser and the frame view are
 * shared by the menu and timer handlers: OpenPort starts the timer and ClosePort stops it, and
 * choosing a parser clears the dump and the frames. Closing first offers to save changed commands,
 * and once closed, the port is closed and its settings are written.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;

using Fireball.Docking;

using SerialWizard.Config.UI;
using SerialWizard.Configuration;
using SerialWizard.Docking;
using SerialWizard.Frames;
using SerialWizard.FrameView;
using SerialWizard.InputStream;

namespace SerialWizard
{
    /// <summary>
    /// The main window: the menus, the colour swatches and the docking area holding the Commands,
    /// Data and Frames windows.
    /// </summary>
    public class MainWindow : Form
    {
        /// <summary>
        /// Description and pattern alternate, separated by '|'; the Open and Save dialogs share
        /// this filter.
        /// </summary>
        private const string COMMAND_FILES = "Command files (*.txt)|*.txt|All files (*.*)|*.*";

        private DockPanel dockPanel_ = new DockPanel();
        private InputWindow inputWindow_;
        private DumpWindow dumpWindow_ = new DumpWindow();
        private FrameList frameList_;
        private FrameViewAsTreeView frameView_;
        private IFrameParser parser_;
        private SerialPort port_;
        /// <summary>
        /// A Windows Forms timer, so each tick runs on the UI thread and can touch the hex control
        /// and the parser like any other handler.
        /// </summary>
        private Timer receiveTimer_ = new Timer();

        public MainWindow()
        {
            Text = "Serial Wizard";
            ClientSize = new Size(1100, 660);
            // Settings are loaded before the menus are built, so port_ is set before any handler
            // can run.
            port_ = LoadSettings(SettingsFile);

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem file = new ToolStripMenuItem(Strings.Menu_File);
            file.DropDownItems.Add("&Open commands...", null, delegate { OpenCommands(); });
            file.DropDownItems.Add("&Save commands...", null, delegate { SaveCommands(); });
            file.DropDownItems.Add(Strings.Menu_File_Exit, null, delegate { Close(); });

            ToolStripMenuItem view = new ToolStripMenuItem("&View");
            ToolStripMenuItem commandsItem = (ToolStripMenuItem)view.DropDownItems.Add("&Commands");
            ToolStripMenuItem dataItem = (ToolStripMenuItem)view.DropDownItems.Add("&Data");
            ToolStripMenuItem framesItem = (ToolStripMenuItem)view.DropDownItems.Add("&Frames");

            ToolStripMenuItem port = new ToolStripMenuItem("&Port");
            port.DropDownItems.Add("&Configure...", null, delegate { ConfigurePort(); });
            port.DropDownItems.Add("&Open", null, delegate { OpenPort(); });
            port.DropDownItems.Add("&Close", null, delegate { ClosePort(); });

            ToolStripMenuItem plugins = new ToolStripMenuItem("P&lugins");
            menu.Items.AddRange(new ToolStripItem[] { file, view, port, plugins });

            inputWindow_ = new InputWindow("Commands", commandsItem);
            inputWindow_.ItemActivated += new InputWindow.ItemActivatedEventHandler(InputWindow_ItemActivated);
            frameList_ = new FrameList("Frames", framesItem);
            // The Data window is given no menu item, so its item is cleared here.
            dumpWindow_.FormClosing += delegate { dataItem.Checked = false; };

            // Docking is laid out from the last added control back: the menu takes the top edge
            // first, the swatch strip, a ToolStrip docked at the top by default, goes below it,
            // and the Fill panel gets what is left; in another order the strips would cover part
            // of the panel.
            dockPanel_.Dock = DockStyle.Fill;
            Controls.Add(dockPanel_);
            Controls.Add(CreateSwatches());
            Controls.Add(menu);
            MainMenuStrip = menu;
            ShowWindow(commandsItem, inputWindow_);
            ShowWindow(dataItem, dumpWindow_);
            ShowWindow(framesItem, frameList_);

            // Built after the Frames and Data windows, whose tree and hex control it is given, and
            // before the plug-ins load, since LoadPlugins is handed it.
            frameView_ = new FrameViewAsTreeView(frameList_.Frames, dumpWindow_.HexControl);
            string pluginPath = Path.Combine(Application.StartupPath, "plugins");
            // Without a plugins folder next to the program, the Plugins menu stays empty and
            // parser_ stays null, so received bytes only reach the dump.
            if (Directory.Exists(pluginPath))
            {
                Plugins.LoadPlugins(pluginPath, plugins, frameView_, new EventHandler(PluginItem_Click));
            }

            // Bytes arriving between two ticks are read together in the next one; the timer only
            // starts once OpenPort has opened the port.
            receiveTimer_.Interval = 50;
            receiveTimer_.Tick += new EventHandler(ReceiveTimer_Tick);
        }

        private static string SettingsFile
        {
            // The per-user application-data folder, so each user keeps their own port settings.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SerialWizard.xml"); }
        }

        /// <summary>
        /// Restores the port's settings; a missing file gives a port with the defaults.
        /// </summary>
        internal static SerialPort LoadSettings(string fileName)
        {
            ApplicationState state = CreateState();
            state.AddType(typeof(SerialPort));
            SerialPort port = new SerialPort();
            // When TryRestore fails, the new SerialPort with its default settings is returned.
            if (state.TryRestore(fileName))
            {
                // Index 0 is the port SaveSettings adds, the only value it stores.
                state.GetValue(0, out port);
            }
            return port;
        }

        internal static void SaveSettings(SerialPort port, string fileName)
        {
            ApplicationState state = CreateState();
            state.Add(port);
            // For a bare name such as "s.xml", GetDirectoryName alone gives an empty string, which
            // CreateDirectory rejects; GetFullPath first turns it into the current folder.
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            state.Persist(fileName);
        }

        private static ApplicationState CreateState()
        {
            ApplicationState state = new ApplicationState();
            // Load and save both build their state here, so both go through the same
            // SerialPortMapping.
            state.AddMapping(typeof(SerialPort), typeof(SerialPortMapping));
            return state;
        }

        /// <summary>
        /// Colour swatches to drag onto a frame node, which paints its bytes.
        /// </summary>
        private ToolStrip CreateSwatches()
        {
            ToolStrip swatches = new ToolStrip();
            swatches.Items.Add(new ToolStripLabel("Drag a colour onto a frame:"));
            foreach (Color color in new Color[] { Color.LightGreen, Color.LightSkyBlue, Color.Pink, Color.Orange })
            {
                Bitmap image = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.Clear(color);
                }
                // A copy made on each pass, so each swatch's delegate drags its own colour
                // whatever the compiler's rule for capturing the foreach variable.
                Color dragged = color;
                ToolStripItem swatch = swatches.Items.Add(image);
                // The drag carries the Color itself as its data, offered as a copy.
                swatch.MouseDown += delegate { swatches.DoDragDrop(dragged, DragDropEffects.Copy); };
            }
            return swatches;
        }

        /// <summary>
        /// Shows the window in the docking area; its View item then shows or closes it.
        /// </summary>
        private void ShowWindow(ToolStripMenuItem item, DockableWindow window)
        {
            // The shared click handler finds the window through the item's Tag; Checked tracks
            // whether it is shown.
            item.Tag = window;
            item.Checked = true;
            item.Click += new EventHandler(ViewItem_Click);
            window.Show(dockPanel_);
        }

        private void ViewItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            DockableWindow window = (DockableWindow)item.Tag;
            // Closing leaves the item checked here: the Data window's FormClosing handler set in
            // the constructor clears it, and a cancelled close keeps the window and the check as
            // they were.
            if (item.Checked)
            {
                window.Close();
            }
            else
            {
                window.Show(dockPanel_);
                item.Checked = true;
            }
        }

        private void ConfigurePort()
        {
            using (SerialPortConfig config = new SerialPortConfig())
            {
                config.Port = port_;
                // ShowDialog blocks until the dialog closes; the port's settings reach the file
                // only when the main window closes.
                config.ShowDialog(this);
            }
        }

        private void OpenPort()
        {
            try
            {
                port_.Open();
                // Drops whatever the driver buffered before the port was opened, so the dump
                // starts with bytes that arrive from now on.
                port_.DiscardInBuffer();
                receiveTimer_.Start();
            }
            catch (Exception ex)
            {
                // Any failure, such as a busy port or opening a port that is already open, is only
                // reported, and the timer is not started.
                MessageBox.Show(this, ex.Message, "Open " + port_.PortName);
            }
        }

        private void ClosePort()
        {
            // The timer stops first so that no tick reads the port while it closes;
            // SerialPort.Close has no effect on a port that is not open, so OnFormClosed can call
            // this whatever the port's state.
            receiveTimer_.Stop();
            port_.Close();
        }

        /// <summary>
        /// Appends the bytes received since the last tick to the hex dump and hands them to the
        /// active parser.
        /// </summary>
        private void ReceiveTimer_Tick(object sender, EventArgs e)
        {
            // A port that is not open counts as no bytes, since BytesToRead throws on a closed
            // SerialPort.
            int count = port_.IsOpen ? port_.BytesToRead : 0;
            if (count > 0)
            {
                byte[] data = new byte[count];
                // Read can return fewer bytes than asked: with 10 waiting and 7 read, the array is
                // cut to 7, so only real bytes reach the dump and the parser.
                Array.Resize(ref data, port_.Read(data, 0, count));
                dumpWindow_.HexControl.Append(data);
                // Null until a parser is chosen from the Plugins menu.
                if (parser_ != null)
                {
                    parser_.Parse(data);
                }
            }
        }

        /// <summary>
        /// Sends the command's bytes; a command with errors is not sent and its messages are shown.
        /// </summary>
        internal void InputWindow_ItemActivated(object sender, ItemActivatedEventArgs e)
        {
            // A new parser for each command, so its Results hold only this command's messages.
            InputStreamParser parser = new InputStreamParser();
            byte[] data = parser.Parse(e.Data);
            if (data == null)
            {
                StringBuilder message = new StringBuilder();
                foreach (InputStreamParser.ParserResult result in parser.Results)
                {
                    message.AppendLine(result.Description);
                }
                // A failed parse with no messages is dropped without a message box.
                if (message.Length > 0)
                {
                    MessageBox.Show(this, message.ToString(), "Command not sent");
                }
            }
            else if (!port_.IsOpen)
            {
                MessageBox.Show(this, "The port is closed: open it from the Port menu.", "Command not sent");
            }
            else
            {
                port_.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// Makes the clicked parser, or the parser of the clicked flavor, the active one; the dump
        /// and the frames start again, so that the frames' offsets are those of the dump.
        /// </summary>
        private void PluginItem_Click(object sender, EventArgs e)
        {
            ToolStripItem item = (ToolStripItem)sender;
            // A parser's item holds the parser; a flavor's item holds the flavor, and its parent
            // item, OwnerItem, holds the parser.
            parser_ = item.Tag as IFrameParser;
            if (parser_ == null)
            {
                parser_ = (IFrameParser)item.OwnerItem.Tag;
                ((ISupportFrameFlavor)parser_).Flavor = (IFrameFlavor)item.Tag;
            }
            dumpWindow_.HexControl.Clear();
            frameView_.Reset();
        }

        /// <summary>
        /// Offers to save changed commands; false when the user cancels.
        /// </summary>
        private bool OfferToSave()
        {
            if (inputWindow_.Dirty)
            {
                // No falls through and goes on without saving; Yes goes on only if the file was
                // saved, and a cancelled Save dialog counts as Cancel.
                switch (MessageBox.Show(this, "Save the changed commands?", Text, MessageBoxButtons.YesNoCancel))
                {
                    case DialogResult.Yes:
                        return SaveCommands();
                    case DialogResult.Cancel:
                        return false;
                }
            }
            return true;
        }

        private bool SaveCommands()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = COMMAND_FILES;
                // Cancelling the dialog saves nothing and returns false.
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return false;
                }
                inputWindow_.SaveToFile(dialog.FileName);
                return true;
            }
        }

        private void OpenCommands()
        {
            // Once the user cancels the offer to save, no file dialog is shown and the commands
            // stay as they are.
            if (OfferToSave())
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Filter = COMMAND_FILES;
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        inputWindow_.LoadFromFile(dialog.FileName);
                    }
                }
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Set before the base call so that FormClosing subscribers see the cancel too.
            e.Cancel = !OfferToSave();
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Closes the port and saves its settings.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Runs only when OnFormClosing let the close through; the port is closed before its
            // settings are written.
            ClosePort();
            SaveSettings(port_, SettingsFile);
            base.OnFormClosed(e);
        }
    }
}
