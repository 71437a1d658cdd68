/*
 * Tests the loading of parser plugins into a menu, the drag-over check of the frame list and the
 * byte ranges that FrameViewAsTreeView builds. The plugin test copies the LengthFrame plugin into
 * an empty temp folder and checks the menu item, its flavor subitems and the click callback. It
 * then copies this test assembly as Parsers.dll, so that the abstract ParserBase and
 * ConcreteParser declared here are scanned, and expects only the concrete one in the menu. The
 * tree test feeds two frames through AddItem, UpdateItem and FinishItem and reads the IRange kept
 * in each node's Tag.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HexControl;
using SerialWizard.Docking;
using SerialWizard.Frames;
using SerialWizard.FrameView;
using Xunit;
using static SerialWizard.Tests.TestHelpers;

namespace SerialWizard.Tests
{
    /// <summary>
    /// Declared abstract and ahead of ConcreteParser, so the plugin test can check that a loader
    /// scanning this assembly skips it and lists only the concrete parser.
    /// </summary>
    public abstract class ParserBase : IFrameParser
    {
        public abstract string Name { get; }
        public void Initialize(IFrameView view) { }
        public void Parse(byte[] data) { }
    }

    public class ConcreteParser : ParserBase
    {
        public override string Name { get { return "Concrete parser"; } }
    }

    public class FrameTests
    {
        [Fact]
        public void LoadPluginsAddsAnItemPerParserAndASubitemPerFlavor()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string here = Path.GetDirectoryName(typeof(FrameTests).Assembly.Location);
            // The plugin and the HexControl.dll copied beside it go into a folder of their own, so
            // LoadPlugins finds nothing else.
            File.Copy(Path.Combine(here, "LengthFrame.dll"), Path.Combine(dir, "LengthFrame.dll"));
            File.Copy(Path.Combine(here, "HexControl.dll"), Path.Combine(dir, "HexControl.dll"));
            ToolStripMenuItem menu = new ToolStripMenuItem("Plugins");
            int clicks = 0;

            // The callback only counts calls, so the test can tell how many clicks reach it.
            Plugins.LoadPlugins(dir, menu, null, delegate { clicks++; });

            ToolStripMenuItem item = (ToolStripMenuItem)Assert.Single(menu.DropDownItems);
            Assert.Equal("Length-prefixed frames", item.Text);
            Assert.Equal("LengthFrameParser", item.Tag.GetType().Name);
            // One subitem per flavor, in the order of the parser's list.
            Assert.Equal(new[] { "Without LRC", "With LRC" }, new[] { item.DropDownItems[0].Text, item.DropDownItems[1].Text });
            // The subitem's Tag is the very flavor object from the parser's AvaliableFlavors, not
            // a copy.
            Assert.Same(((ISupportFrameFlavor)item.Tag).AvaliableFlavors[1], item.DropDownItems[1].Tag);
            item.DropDownItems[1].PerformClick();
            item.PerformClick();
            // Of the flavor click and the parent click, only one reaches the callback, as the
            // count of 1 shows.
            Assert.Equal(1, clicks);

            string abstractFirst = Path.Combine(dir, "abstract-first");
            Directory.CreateDirectory(abstractFirst);
            File.Copy(typeof(FrameTests).Assembly.Location, Path.Combine(abstractFirst, "Parsers.dll"));
            menu = new ToolStripMenuItem("Plugins");
            Plugins.LoadPlugins(abstractFirst, menu, null, delegate { });
            Assert.Equal("Concrete parser", ((ToolStripItem)Assert.Single(menu.DropDownItems)).Text);
        }

        [Fact]
        public void OnlyAColourCanBeDroppedOnAFrameNode()
        {
            using (FrameList list = new FrameList("Frames", null))
            {
                list.Show();
                TreeNode node = list.Frames.Nodes.Add("Frame");
                // Two pixels inside the node's bounds, turned into screen coordinates because
                // DragEventArgs carries its position in screen coordinates.
                Point over = list.Frames.PointToScreen(new Point(node.Bounds.X + 2, node.Bounds.Y + 2));
                DragEventArgs text = new DragEventArgs(new DataObject("text"), 0, over.X, over.Y, DragDropEffects.All, DragDropEffects.None);
                DragEventArgs colour = new DragEventArgs(new DataObject(Color.Red), 0, over.X, over.Y, DragDropEffects.All, DragDropEffects.None);
                // The handler is called by name through Call, once with text and once with a
                // colour, both over the same node.
                Call(list, "tvFrames_DragOver", list.Frames, text);
                Call(list, "tvFrames_DragOver", list.Frames, colour);
                // Text gets no effect, while a Color may be copied onto the node.
                Assert.Equal(new[] { DragDropEffects.None, DragDropEffects.Copy }, new[] { text.Effect, colour.Effect });
            }
        }

        [Fact]
        public void NestedItemsGetTheRangesOfTheirBytesAndCheckingANodeEnablesIt()
        {
            TreeView tree = new TreeView();
            HexControl.HexControl hex = new HexControl.HexControl();
            tree.CreateControl();
            FrameViewAsTreeView view = new FrameViewAsTreeView(tree, hex);
            // Each pass builds a frame whose Length item is closed after 1 byte and whose Payload
            // item after 2, and the frame itself is closed with 3.
            for (int frame = 0; frame < 2; frame++)
            {
                view.AddItem("Frame");
                view.AddItem("Length");
                view.UpdateItem(1);
                view.FinishItem(0);
                view.AddItem("Payload");
                view.UpdateItem(2);
                view.FinishItem(0);
                view.FinishItem(3);
            }

            // Both frames hang under a single root node named Frames.
            TreeNode root = Assert.Single(tree.Nodes.Cast<TreeNode>());
            Assert.Equal("Frames", root.Text);
            TreeNode second = root.Nodes[1];
            // The first frame covers bytes 0 to 2, so the second starts at 3 and spans 3 bytes:
            // its Length item takes byte 3, and its Payload takes bytes 4 and 5.
            Assert.Equal(new[] { 3, 3, 3, 1, 4, 2 }, new[] {
                ((IRange)second.Tag).Start, ((IRange)second.Tag).Length,
                ((IRange)second.Nodes[0].Tag).Start, ((IRange)second.Nodes[0].Tag).Length,
                ((IRange)second.Nodes[1].Tag).Start, ((IRange)second.Nodes[1].Tag).Length });

            // Checking a node enables its range.
            second.Nodes[1].Checked = true;
            Assert.True(((IRange)second.Nodes[1].Tag).Enabled);
            // Selecting a node enables its range; selecting another node disables it again, while
            // the range of the checked child stays enabled.
            tree.SelectedNode = second;
            Assert.True(((IRange)second.Tag).Enabled);
            tree.SelectedNode = root.Nodes[0];
            Assert.False(((IRange)second.Tag).Enabled);
            Assert.True(((IRange)second.Nodes[1].Tag).Enabled);
        }
    }
}
