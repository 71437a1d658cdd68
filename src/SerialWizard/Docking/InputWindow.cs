using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace SerialWizard.Docking
{
	using XPTable.Editors;
	using XPTable.Renderers;
	using XPTable.Models; 
	using XPTable.Events;

	using JALLANOR.BaseUI;
	using JALLANOR.UserInterface;

	using SerialWizard.InputStream;

    /// <summary>
    /// Carries the text of a command being sent to whoever handles ItemActivated.
    /// </summary>
    public class ItemActivatedEventArgs : EventArgs
    {
        private string data_;

        public ItemActivatedEventArgs(string line)
        {
            data_ = line;
        }

        public string Data { get { return data_; } }
    }

	public partial class InputWindow : Fireball.Docking.DockableWindow
    {
        /// <summary>
        /// Set by row deletion and by editing the last row; cleared only on save and load.
        /// </summary>
        private bool dirty_ = false;

        /// <summary>
        /// Tag of a details cell. The same constant string is stored and compared, so
        /// ReferenceEquals finds it.
        /// </summary>
        private const string DETAIL_CELL_SIGNATURE = "DETAIL-CELL";

        private XPTable.Models.ImageColumn detailsColumn;

        public delegate void ItemActivatedEventHandler(Object sender, ItemActivatedEventArgs args);
        public event ItemActivatedEventHandler ItemActivated;

        /// <summary>
        /// Indexed by the numeric value of HotSpotType, so that enum must stay within 0..3.
        /// </summary>
        private readonly JALLANOR.UserInterface.UnderlineColor[] hotSpotColorMapping =
            new UnderlineColor[] { 
                UnderlineColor.Magenta, 
                UnderlineColor.Green, 
                UnderlineColor.Blue, 
                UnderlineColor.Red 
            };

        public event EventHandler ItemUpdated;

        /// <summary>
        /// Creates a new input window.
        /// </summary>
        public InputWindow(string title, ToolStripMenuItem menuItem)
        {
            InitializeComponent();
            // The table starts with one blank row to type into.
            InitializeCommandList();

            this.Text = title;
            // The menu item whose check mark flips when this window closes.
            this.Tag = menuItem;

            SetEvents();
        }

        /// <summary>
        /// Setup the command list view
        /// </summary>
        private void InitializeCommandList()
        {
            XPTable.Models.Column commandColumn = new XPTable.Models.TextColumn("Command", 300);
            RichTextBoxCellEditor rtbCellEditor = new RichTextBoxCellEditor();
            rtbCellEditor.Editor.KeyDown += new KeyEventHandler(commandEditor_KeyDown);

            commandColumn.Editor = rtbCellEditor;
            commandColumn.Renderer = new RichTextBoxCellRenderer();

            XPTable.Models.Column descriptionColumn = new XPTable.Models.TextColumn("Description", 200);
            detailsColumn = new XPTable.Models.ImageColumn("");
            detailsColumn.Sortable = false;
            detailsColumn.Alignment = ColumnAlignment.Center;

            lvCommands.ColumnModel = new XPTable.Models.ColumnModel(new XPTable.Models.Column[] { 
				commandColumn, 
				descriptionColumn, 
				detailsColumn 
			});

            lvCommands.TableModel = new XPTable.Models.TableModel();

            // NOTE: This is a bug in XPTable that requires the use of this hack in code in order 
            // to fix the row height issue after we dynamically change the font size at runtime
            // The designer fixes the row height when changing the font size but omits code to 
            // handle the variable row height issue.
            //

            lvCommands.TableModel.RowHeight = (int)(lvCommands.Font.Size + 10);
            AddEmptyCommand(false);
        }
        
        /// <summary>
        /// Setup event handlers to support the control's functionality.
        /// </summary>
        private void SetEvents()
        {
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(InputWindow_FormClosing);
            lvCommands.EditingStopped += new XPTable.Events.CellEditEventHandler(lvCommands_EditingStopped);
            lvCommands.CellClick += new XPTable.Events.CellMouseEventHandler(lvCommands_CellClick);
            lvCommands.CellKeyDown += new XPTable.Events.CellKeyEventHandler(lvCommands_CellKeyDown);
            lvCommands.CellDoubleClick += new CellMouseEventHandler(lvCommands_CellDoubleClick);
        }
        
        /// <summary>
        /// Clicking the details cell of a row shows the parser messages stored in that row's Tag.
        /// </summary>
        void lvCommands_CellClick(object sender, CellMouseEventArgs e)
        {
            if (object.ReferenceEquals(lvCommands.ColumnModel.Columns[e.Column], detailsColumn))
            {
                MessageBox.Show((string)e.Table.TableModel.Rows[e.Row].Tag);
            }
        }

        /// <summary>
        /// Issue an "ItemActivated" event to the container.
        /// </summary>   
        private void lvCommands_CellDoubleClick(object sender, CellMouseEventArgs e)
        {
            // Column 0 is the command and column 1 the description; either sends the row's command.
            // The details column is excluded, so clicking it only shows the message.
            if (e.Column < 2)
            {
                TrySendCommand(lvCommands.TableModel.Rows[e.Row].Cells[0].Text);
            }
        }

        private void lvCommands_CellKeyDown(object sender, CellKeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Return sends the row's command, Delete removes the row that has the key, and
                // Insert appends a blank row at the end and starts editing it.
                case Keys.Return:
                    TrySendCommand(lvCommands.TableModel.Rows[e.Row].Cells[0].Text);
                    break;

                case Keys.Delete:
                    DeleteCurrentCommand(e.Row);
                    break;

                case Keys.Insert:
                    AddEmptyCommand(true);
                    break;
            }

            return;
        }

        private void AddEmptyCommand(bool startEditing)
        {
            int index = AddRow("", "");
            if (startEditing)
            {
                lvCommands.EditCell(index, 0);
            }

            return;
        }

        private int AddRow(string command, string description)
        {
            RowCollection rows = lvCommands.TableModel.Rows;
            return rows.Add(new XPTable.Models.Row(new Cell[] 
                { new Cell(command), new Cell(description) }));
        }

        /// <summary>
        /// Will send the command if one is selected.
        /// </summary>
        private void TrySendCommand(string data)
        {
            // Sends only with exactly one selected row whose command cell is not empty; the text
            // passed in is what goes out.
            if (lvCommands.SelectedIndicies.Length == 1 &&
				CellHasData(lvCommands.SelectedItems[0].Cells[0]))
            {
                ItemActivated(this, new ItemActivatedEventArgs(data));
            }

            return;
        }

        private bool CellHasData(XPTable.Models.Cell cell)
        {
            return cell != null && cell.Text.Length > 0;
        }

        private void DeleteCurrentCommand(int rowIndex)
        {
            if (lvCommands.SelectedIndicies.Length == 1)
            {
                dirty_ = true;

                RowCollection rows = lvCommands.TableModel.Rows;
                // The table never stays empty: a blank row replaces the last one removed.
                rows.Remove(rows[rowIndex]);

                if (lvCommands.RowCount == 0)
                {
                    AddEmptyCommand(false);
                }

                // Focus stays at the same index, clamped to the new last row. With 3 rows,
                // deleting index 2 focuses index 1.
                rowIndex = Math.Min(lvCommands.RowCount - 1, rowIndex);
                lvCommands.FocusedCell = new CellPos(rowIndex, 0);
            }

            return;
        }

        /// <summary>
        /// Mark the list as changed and notify listeners when the last row was edited.
        /// </summary>
        private void lvCommands_EditingStopped(object sender, XPTable.Events.CellEditEventArgs e)
        {
            // Rows are zero-based, so Row + 1 == RowCount holds only for the last row. Edits to
            // other rows neither mark the list dirty nor raise ItemUpdated.
            if (IsLastCommandIndex(e.Row + 1))
            {
                dirty_ = true;

                if (ItemUpdated != null)
                {
                    // The edited cell is passed as sender.
                    ItemUpdated(e.Cell, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Call the parser if the current string has been terminated.
        /// </summary>
        void commandEditor_KeyDown(object sender, KeyEventArgs e)
        {
            // Parsing runs only when Return is pressed in the command editor, not on every
            // keystroke.
            if (e.KeyCode == Keys.Return)
            {
                RichTextBoxEx rtb = (lvCommands.ColumnModel.Columns[0].Editor as RichTextBoxCellEditor).Editor; 

                InputStreamParser parser = new InputStreamParser();
                parser.Parse(rtb.Text);

                // Underlines are applied in ascending HotSpotType order, so a later type draws
                // over an earlier one on the same span.
                IList<InputStreamParser.TokenHotSpot> results = ConsolidateHotSpots(parser.Results);
                foreach (InputStreamParser.TokenHotSpot hotSpot in results)
                {
                    rtb.UnderlineText(hotSpot.Start, hotSpot.Length, UnderlineStyle.Wave, MapHotSpotTypeToColor(hotSpot.HotSpotType));
                }

                // EditingCell.Row identifies the row under edit; its Tag receives the joined
                // messages.
                UpdateParserDetailsButton(lvCommands.TableModel.Rows[lvCommands.EditingCell.Row], ConsolidateParserMessage(parser.Results));
            }

            return;
        }
        
        private void UpdateParserDetailsButton(XPTable.Models.Row currentRow, string message)
        {
            // The details cell is always the row's last cell. At most one is added, and it is
            // removed once the parser reports nothing.
            currentRow.Tag = message;
            bool parserDetailsCellFound = object.ReferenceEquals(currentRow.Cells[currentRow.Cells.Count - 1].Tag, DETAIL_CELL_SIGNATURE);

            if (message.Length > 0)
            {
                if (!parserDetailsCellFound)
                {
                    Cell parserDetailsCell = new Cell("", ilCommands.Images["help_index.ico"]);
                    parserDetailsCell.Tag = DETAIL_CELL_SIGNATURE;
                    currentRow.Cells.Add(parserDetailsCell);
                }
            }
            else if (parserDetailsCellFound)
            {
                currentRow.Cells.RemoveAt(currentRow.Cells.Count - 1);
            }
        }

        /// <summary>
        /// Consolidate all the descriptions into a single string
        /// </summary>
        private string ConsolidateParserMessage(List<InputStreamParser.ParserResult> results)
        {
            StringBuilder message = new StringBuilder();
            foreach (InputStreamParser.ParserResult result in results)
            {
                // Each description ends with CRLF, so an empty result list yields an empty string
                // and no details cell.
                message.AppendFormat("{0}\r\n", result.Description);
            }

            return message.ToString();
        }

        /// <summary>
        /// Consolidate all hot spots into a single collection
        /// and store the results in order of their hot spot 
        /// type.
        /// </summary>
        private IList<InputStreamParser.TokenHotSpot> ConsolidateHotSpots(IList<InputStreamParser.ParserResult> results)
        {
            List<InputStreamParser.TokenHotSpot> hotSpots = new List<InputStreamParser.TokenHotSpot>();

            foreach (InputStreamParser.ParserResult result in results)
            {
                foreach (InputStreamParser.TokenHotSpot hotSpot in result.HotSpots)
                {
                    hotSpots.Add(hotSpot);
                }
            }

            hotSpots.Sort(
                delegate(InputStreamParser.TokenHotSpot lhs, InputStreamParser.TokenHotSpot rhs)
                {
                    // A plain difference works as a comparer because the type values are small,
                    // non-negative enum values.
                    return (int)lhs.HotSpotType - (int)rhs.HotSpotType;
                });

            return hotSpots;
        }

        /// <summary>
        /// Color mapping
        /// </summary>
        private UnderlineColor MapHotSpotTypeToColor(InputStreamParser.HotSpotType hotSpotType)
        {
            return hotSpotColorMapping[(int)hotSpotType];
        }

        private void InputWindow_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            Form form = sender as Form;
            if (form != null)
            {
                ToolStripMenuItem item = this.Tag as ToolStripMenuItem;

                if (item != null)
                {
                    // Toggles rather than clears, so it relies on the item being checked while the
                    // window is open.
                    item.Checked = !item.Checked;
                }
            }

            return;
        }

        private bool IsLastCommandIndex(int index)
        {
            return index == lvCommands.RowCount;
        }

        public bool Dirty
        {
            get { return dirty_; }
        }

        public void SaveToFile(string fileName)
        {
            dirty_ = false;
            using (System.IO.StreamWriter writer = new System.IO.StreamWriter(System.IO.File.Create(fileName)))
            {
                // Don't save the last row
                // since it is always blank.
                //
                for (int i = 0; i < lvCommands.RowCount; i++)
                {
                    CellCollection collection = lvCommands.TableModel.Rows[i].Cells;

                    if (collection[0].Text.Length > 0)
                    {
                        // One line per row, as "command;description", with a ';' in either
                        // written as "\;". Rows with an empty command are not written.
                        writer.WriteLine(String.Format(
                            "{0};{1}", collection[0].Text.Replace(";", "\\;"),
                            collection[1].Text.Replace(";", "\\;")));
                    }
                }
            }
        }

        public void LoadFromFile(string fileName)
        {
            Activate();
            lvCommands.TableModel.Rows.Clear();

            string line;
            using (System.IO.TextReader reader = System.IO.File.OpenText(fileName))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length > 0)
                    {
                        // Text before the first ';' that is not written "\;" is the command. The
                        // description is kept only when the line holds exactly one such ';'.
                        string[] items = System.Text.RegularExpressions.Regex.Split(line, @"(?<!\\);");
                        int index = AddRow(items[0].Replace("\\;", ";"),
                            (items.Length == 2 ? items[1].Replace("\\;", ";") : ""));
                        lvCommands.EditCell(index, 0);
                        lvCommands.StopEditing();
                    }
                }
            }
            // A file with only blank lines gets one blank row to type into.
            if (lvCommands.RowCount == 0)
            {
                AddEmptyCommand(false);
            }
            // Cleared after the rows are added, as storing each one marks the list changed.
            dirty_ = false;
        }
    }    
}
