namespace SerialWizard.Config.UI
{
    partial class SerialPortConfig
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
            System.Windows.Forms.Button cmdCancel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SerialPortConfig));
            this.pgSerialPort = new System.Windows.Forms.PropertyGrid();
            this.cmdOK = new System.Windows.Forms.Button();
            cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pgSerialPort
            // 
            this.pgSerialPort.Location = new System.Drawing.Point(12, 12);
            this.pgSerialPort.Name = "pgSerialPort";
            this.pgSerialPort.Size = new System.Drawing.Size(208, 302);
            this.pgSerialPort.TabIndex = 0;
            // 
            // cmdOK
            // 
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(240, 12);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(74, 23);
            this.cmdOK.TabIndex = 1;
            this.cmdOK.Text = "OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            // 
            // cmdCancel
            // 
            cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cmdCancel.Location = new System.Drawing.Point(240, 41);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new System.Drawing.Size(74, 23);
            cmdCancel.TabIndex = 2;
            cmdCancel.Text = "Cancel";
            cmdCancel.UseVisualStyleBackColor = true;
            // 
            // SerialPortConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(326, 321);
            this.Controls.Add(cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.pgSerialPort);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SerialPortConfig";
            this.Text = "Serial Port Configuration";
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.PropertyGrid pgSerialPort;
        private System.Windows.Forms.Button cmdOK;
    }
}
