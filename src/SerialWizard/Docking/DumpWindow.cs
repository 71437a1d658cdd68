/*
 * Shows data bytes in a dockable tab labelled "Data". The whole tab is filled by a hex view with
 * eight columns and bold yellow monospace text on black. The hex view is created once in
 * InitializeComponent and handed out unchanged through the HexControl property, so callers load
 * and read data directly on it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Fireball.Docking;
using HexControl;

namespace SerialWizard.Docking
{
    public class DumpWindow : DockableWindow
    {
        HexControl.HexControl hexData;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.hexData = new HexControl.HexControl();
            this.SuspendLayout();
            // 
            // hexData
            // 
			hexData.AutoScroll = true;
			hexData.BackColor = Color.Black;
			hexData.Columns = 8;
			hexData.Dock = DockStyle.Fill;
			hexData.Font = new System.Drawing.Font(
				"Courier New",
				11.25F,
				FontStyle.Bold,
				GraphicsUnit.Point,
				((Byte)(0)));
			hexData.ForeColor = Color.FromArgb(255, 255, 128);
			hexData.Location = new System.Drawing.Point(0, 0);
			hexData.Name = "hexData";
            hexData.SelectionColor = Color.Black;
            hexData.SelectionBackground = Color.FromArgb(255, 255, 192);
			hexData.Size = new System.Drawing.Size(523, 411);
			hexData.TabIndex = 0;
            // 
            // DumpWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(523, 411);
            this.Controls.Add(this.hexData);
            this.Name = "DumpWindow";
            this.ResumeLayout(false);
        }
        #endregion

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// TabText and padding are set before InitializeComponent, which then docks the hex view to
        /// fill the padded client area.
        /// </summary>
        public DumpWindow()
        {
            base.TabText = "Data";
            base.Activate();
            this.Padding = new System.Windows.Forms.Padding(1, 2, 1, 1);
            InitializeComponent();
        }

        /// <summary>
        /// Returns the hex view built during construction, so it is never null once the constructor
        /// has returned.
        /// </summary>
        public HexControl.HexControl HexControl
        {
            get { return hexData; }
        }
    }
}
