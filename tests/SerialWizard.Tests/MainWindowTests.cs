using System.Linq;
using System.Windows.Forms;
using Fireball.Docking;
using Xunit;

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
            file.DropDownItems.Cast<ToolStripItem>().Last(i => i.Text == "E&xit").PerformClick();
            Assert.True(main.IsDisposed);
        }
    }
}
