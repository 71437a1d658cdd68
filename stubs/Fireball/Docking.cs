// Stand-in for the Fireball docking library, written for this program from its callers: a
// DockPanel lays the shown windows out, each in a pane with a caption (TabText) and a close button.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Fireball.Docking
{
    /// <summary>
    /// A form that is shown as a pane of a DockPanel.
    /// </summary>
    public class DockableWindow : Form
    {
        private Panel pane_;
        private Label caption_;
        private string tabText_;

        public DockableWindow()
        {
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            Dock = DockStyle.Fill;
        }

        /// <summary>
        /// The pane's caption; the window's Text when none is set.
        /// </summary>
        public string TabText
        {
            get { return tabText_ ?? Text; }
            set
            {
                tabText_ = value;
                if (caption_ != null)
                {
                    caption_.Text = value;
                }
            }
        }

        /// <summary>
        /// Shows the window in the panel; a closed window comes back as it was.
        /// </summary>
        public void Show(DockPanel dockPanel)
        {
            if (pane_ == null)
            {
                pane_ = new Panel();
                pane_.Tag = Width;
                caption_ = new Label();
                caption_.Text = TabText;
                caption_.Dock = DockStyle.Top;
                caption_.Height = 20;
                caption_.TextAlign = ContentAlignment.MiddleLeft;
                caption_.BackColor = SystemColors.ActiveCaption;
                caption_.ForeColor = SystemColors.ActiveCaptionText;

                Label close = new Label();
                close.Text = "x";
                close.Dock = DockStyle.Right;
                close.Width = 20;
                close.TextAlign = ContentAlignment.MiddleCenter;
                close.Click += delegate { Close(); };
                caption_.Controls.Add(close);

                pane_.Controls.Add(this);
                pane_.Controls.Add(caption_);
                dockPanel.Controls.Add(pane_);
            }

            pane_.Visible = true;
            Visible = true;
            pane_.Parent.PerformLayout();
        }

        /// <summary>
        /// The pane's close command: the closing events run, and unless one cancels, the pane is
        /// hidden; the window is kept so that Show brings it back.
        /// </summary>
        public new void Close()
        {
            FormClosingEventArgs e = new FormClosingEventArgs(CloseReason.UserClosing, false);
            OnClosing(e);
            if (!e.Cancel)
            {
                OnFormClosing(e);
            }
            if (!e.Cancel && pane_ != null)
            {
                pane_.Visible = false;
                pane_.Parent.PerformLayout();
            }
        }
    }

    /// <summary>
    /// The docking area: the first shown window keeps its width on the left, at most three fifths
    /// of the area; the others share the rest of the width, one above the other.
    /// </summary>
    public class DockPanel : Panel
    {
        protected override void OnLayout(LayoutEventArgs e)
        {
            List<Control> panes = new List<Control>();
            foreach (Control pane in Controls)
            {
                if (pane.Visible)
                {
                    panes.Add(pane);
                }
            }

            int stacked = panes.Count > 1 ? 1 : 0;
            int left = stacked == 1 ? Math.Min((int)panes[0].Tag, ClientSize.Width * 3 / 5) : 0;
            if (stacked == 1)
            {
                panes[0].SetBounds(0, 0, left - 2, ClientSize.Height);
            }
            int height = ClientSize.Height / Math.Max(1, panes.Count - stacked);
            for (int i = stacked; i < panes.Count; i++)
            {
                panes[i].SetBounds(left, (i - stacked) * height, ClientSize.Width - left, height - 2);
            }
            base.OnLayout(e);
        }
    }
}
