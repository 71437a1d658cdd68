/*
 * Drives the command list of InputWindow through its private XPTable, reached by reflection. The
 * tests cover loading and saving command files, the error check run when an edit is committed, and
 * what Return, Insert, Delete and a double-click do. xUnit builds a new instance per test, so each
 * test gets a fresh window. Rows are read back as "command|description" strings.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using JALLANOR.UserInterface;
using SerialWizard.Docking;
using XPTable.Models;
using Xunit;
using static SerialWizard.Tests.TestHelpers;

namespace SerialWizard.Tests
{
    public class InputWindowTests
    {
        private InputWindow window_ = new InputWindow("Commands", null);
        private Table table_;

        public InputWindowTests()
        {
            table_ = Get<Table>(window_, "lvCommands");
        }

        /// <summary>
        /// Calls the table's protected key handler directly, so the key acts on whichever cell is
        /// focused without the window ever being shown.
        /// </summary>
        private void Key(Keys key)
        {
            Call(table_, "OnKeyDown", new KeyEventArgs(key));
        }

        private List<string> Rows()
        {
            List<string> rows = new List<string>();
            for (int i = 0; i < table_.RowCount; i++)
            {
                rows.Add(table_.TableModel.Rows[i].Cells[0].Text + "|" + table_.TableModel.Rows[i].Cells[1].Text);
            }
            return rows;
        }

        [Fact]
        public void SavedCommandsLoadBackWithTheirDescriptions()
        {
            string file = Path.GetTempFileName();
            // Five lines give four rows. The blank line is skipped, and ';' splits the command
            // from its description. A line with two unescaped separators keeps only its command.
            // '\;' stands for a literal ';' in either part.
            File.WriteAllLines(file, new[] { "41 42;first", "\"AB\"", "", "01;two;three", "41 \\;x;a\\;b" });
            window_.LoadFromFile(file);
            Assert.Equal(new[] { "41 42|first", "\"AB\"|", "01|", "41 ;x|a;b" }, Rows());

            // Saving and loading again must give the same rows, so the escapes written on save
            // must survive the round trip. A fresh load must leave the window not dirty.
            window_.SaveToFile(file);
            window_.LoadFromFile(file);
            File.Delete(file);
            Assert.Equal(new[] { "41 42|first", "\"AB\"|", "01|", "41 ;x|a;b" }, Rows());
            Assert.False(window_.Dirty);
        }

        [Fact]
        public void TheCheckAddsADetailsCellWithTheMessagesUntilTheCommandIsMended()
        {
            table_.EditCell(0, 0);
            RichTextBoxCellEditor editor = (RichTextBoxCellEditor)table_.ColumnModel.Columns[0].Editor;
            Row row = table_.TableModel.Rows[0];

            // Committing with Return runs the parser. An error adds a third cell with an icon and
            // stores the messages in the row's Tag, here the missing close of the LRC.
            editor.Editor.Text = "\"AB\"<01";
            Call(window_, "commandEditor_KeyDown", editor.Editor, new KeyEventArgs(Keys.Return));
            Assert.Equal(3, row.Cells.Count);
            Assert.NotNull(row.Cells[2].Image);
            Assert.Contains("EndLRC", (string)row.Tag);

            // Once the command parses, the extra cell is removed and the Tag is reset to an empty
            // string.
            editor.Editor.Text = "\"AB\"<01>";
            Call(window_, "commandEditor_KeyDown", editor.Editor, new KeyEventArgs(Keys.Return));
            Assert.Equal(2, row.Cells.Count);
            Assert.Equal("", row.Tag);
        }

        [Fact]
        public void ReturnSendsInsertAddsARowToEditAndDeleteLeavesOneBlankRow()
        {
            List<string> sent = new List<string>();
            // Return on the command cell, Return on the description cell and a double-click on the
            // first row each send the command text, so three sends are expected.
            window_.ItemActivated += delegate(object sender, ItemActivatedEventArgs e) { sent.Add(e.Data); };
            table_.TableModel.Rows[0].Cells[0].Text = "41";
            table_.FocusedCell = new CellPos(0, 0);
            Key(Keys.Return);
            table_.TableModel.Rows[0].Cells[1].Text = "first";
            table_.FocusedCell = new CellPos(0, 1);
            Key(Keys.Return);
            Call(table_, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 2, 350, (int)Call(table_, "RowTop", 0) + 2, 0));
            Assert.Equal(new[] { "41", "41", "41" }, sent);

            // Insert adds a row and opens that new row, index 1, for editing.
            Key(Keys.Insert);
            Assert.Equal(2, table_.RowCount);
            Assert.Equal(1, table_.EditingCell.Row);
            table_.CancelEditing();

            // Deleting both rows still leaves one blank row, and the deletions mark the window
            // dirty. Return on that blank row sends nothing, so the count stays at three.
            Key(Keys.Delete);
            table_.FocusedCell = new CellPos(0, 0);
            Key(Keys.Delete);
            Assert.Equal(new[] { "|" }, Rows());
            Assert.True(window_.Dirty);
            Key(Keys.Return);
            Assert.Equal(3, sent.Count);
        }
    }
}
