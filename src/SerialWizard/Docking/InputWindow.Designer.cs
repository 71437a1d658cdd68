namespace SerialWizard.Docking
{
    partial class InputWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputWindow));
            this.lvCommands = new XPTable.Models.Table();
            this.tableModel1 = new XPTable.Models.TableModel();
            this.ilCommands = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.lvCommands)).BeginInit();
            this.SuspendLayout();
            // 
            // lvCommands
            // 
            this.lvCommands.CustomEditKey = System.Windows.Forms.Keys.F2;
            this.lvCommands.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvCommands.EditStartAction = (XPTable.Editors.EditStartAction)3;
            this.lvCommands.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lvCommands.GridLines = XPTable.Models.GridLines.Rows;
            this.lvCommands.HeaderFont = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lvCommands.Location = new System.Drawing.Point(0, 0);
            this.lvCommands.Name = "lvCommands";
            this.lvCommands.Size = new System.Drawing.Size(591, 376);
            this.lvCommands.TabIndex = 1;
            // 
            // ilCommands
            // 
            this.ilCommands.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilCommands.ImageStream")));
            this.ilCommands.TransparentColor = System.Drawing.Color.Transparent;
            this.ilCommands.Images.SetKeyName(0, "help_index.ico");
            // 
            // InputWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(591, 376);
            this.Controls.Add(this.lvCommands);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "InputWindow";
            this.TabText = "Commands";
            this.Text = "InputWindow";
            ((System.ComponentModel.ISupportInitialize)(this.lvCommands)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private XPTable.Models.Table lvCommands;
        private XPTable.Models.TableModel tableModel1;
        private System.Windows.Forms.ImageList ilCommands;
    }
}
