/*
 * Builds the main window to check its menus and its port configuration dialog. The first test
 * matches the top-level menus. For each View item, whose Tag holds its docked window, it closes
 * the window and reopens it through the item, then exits through the File menu. The second test
 * hands the window's private port to a SerialPortConfig and edits it through the dialog's
 * PropertyGrid.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using Fireball.Docking;
using SerialWizard.Config.UI;
using Xunit;
using static SerialWizard.Tests.TestHelpers;

namespace SerialWizard.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void ClosingADockedWindowUnticksItsViewItemAndTickingBringsItBack()
        {
            MainWindow main = new MainWindow();
            main.Show();
            MenuStrip menu = main.MainMenuStrip;
            Assert.Equal(new[] { "&File", "&View", "&Port", "P&lugins" }, menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
            ToolStripMenuItem view = (ToolStripMenuItem)menu.Items[1];
            // Closing must untick the item and hide the window. Clicking the item must show the
            // same window object again, not a disposed one.
            foreach (ToolStripMenuItem item in view.DropDownItems)
            {
                DockableWindow window = (DockableWindow)item.Tag;
                Assert.True(item.Checked && window.Visible);
                window.Close();
                Assert.False(item.Checked || window.Visible);
                item.PerformClick();
                Assert.True(item.Checked && window.Visible && !window.IsDisposed);
            }

            ToolStripMenuItem file = (ToolStripMenuItem)menu.Items[0];
            // Exit is matched by its text, and clicking it must dispose the main window.
            file.DropDownItems.Cast<ToolStripItem>().Last(i => i.Text == "E&xit").PerformClick();
            Assert.True(main.IsDisposed);
        }

        [Fact]
        public void PortConfigurationGridEditsTheMainWindowsPort()
        {
            using (MainWindow main = new MainWindow())
            using (SerialPortConfig config = new SerialPortConfig())
            {
                SerialPort port = Get<SerialPort>(main, "port_");
                config.Port = port;
                config.Show();
                PropertyGrid grid = config.Controls.OfType<PropertyGrid>().Single();
                // The grid starts at the selected item, so the walk climbs to the root before
                // collecting every property row under it.
                GridItem root = grid.SelectedGridItem;
                while (root.Parent != null)
                {
                    root = root.Parent;
                }
                Dictionary<string, GridItem> items = Properties(root).ToDictionary(i => i.Label);
                // The six port settings must be listed and the three named ones left out.
                foreach (string edited in new[] { "PortName", "BaudRate", "Parity", "DataBits", "StopBits", "Handshake" })
                {
                    Assert.Contains(edited, items.Keys);
                }
                foreach (string unimplemented in new[] { "DiscardNull", "ParityReplace", "ReceivedBytesThreshold" })
                {
                    Assert.DoesNotContain(unimplemented, items.Keys);
                }

                // Values set through the grid's descriptors must land on the port object itself.
                // The port stays closed here, so the name need not exist.
                items["PortName"].PropertyDescriptor.SetValue(grid.SelectedObject, "/tmp/configured");
                items["BaudRate"].PropertyDescriptor.SetValue(grid.SelectedObject, 19200);
                Assert.Equal("/tmp/configured", port.PortName);
                Assert.Equal(19200, port.BaudRate);
            }
        }

        /// <summary>
        /// Flattens the grid tree depth first. Category and other non-property items are dropped,
        /// but their children are kept, and each property comes before its own children.
        /// </summary>
        private static IEnumerable<GridItem> Properties(GridItem item)
        {
            IEnumerable<GridItem> children = item.GridItems.Cast<GridItem>().SelectMany(Properties);
            return item.GridItemType == GridItemType.Property ? children.Prepend(item) : children;
        }
    }
}
