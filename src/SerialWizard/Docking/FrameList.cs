/*
 * Lists frames in a dockable window as a tree with checkboxes, seeded by the designer with a fixed
 * four-node tree. Callers reach the tree through Frames. Dropping a Color onto a node gives that
 * node's range a new solid background brush. The menu item passed to the constructor is kept in
 * Tag, and its check mark is flipped when the window closes, so the item tracks whether the window
 * is shown.
 */
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using Fireball.Docking;
using HexControl;

namespace SerialWizard.Docking
{
	/// <summary>
	/// Dockable window listing the parsed frames.
	/// </summary>
	public class FrameList : Fireball.Docking.DockableWindow
    {
        #region Fields

        private TreeView tvFrames;
        private ImageList imgTreeView;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Initializion

        /// <summary>
        /// Tag is assigned after InitializeComponent and holds the menu item that OnClosing
        /// toggles.
        /// </summary>
        public FrameList(string title, ToolStripMenuItem item)
        {
            Text = title;
            InitializeComponent();
            Tag = item;
        }

        #endregion

        #region Properties

        public TreeView Frames
        {
            get { return tvFrames; }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Copy is offered only for a colour while the pointer is over a node; other data and empty
        /// space reject the drop.
        /// </summary>
        void tvFrames_DragOver(object sender, DragEventArgs e)
        {
            // Drag coordinates arrive in screen space, so they are converted to tree client space
            // before the hit test.
            var node = tvFrames.GetNodeAt(tvFrames.PointToClient(new Point(e.X, e.Y)));
            e.Effect = node == null || !e.Data.GetDataPresent(typeof(Color)) ? DragDropEffects.None
                : DragDropEffects.Copy;
        }

        void tvFrames_DragDrop(object sender, DragEventArgs e)
        {
            // DragOver lets only a Color be dropped, so the unboxing cast holds.
            var color = (Color)e.Data.GetData(typeof(Color));
            // The drop point is hit-tested again; a drop that lands between nodes does nothing.
            var node = tvFrames.GetNodeAt(tvFrames.PointToClient(new Point(e.X, e.Y)));
            if (null != node)
            {
                // Only nodes whose Tag is an IRange can be recoloured; any other node ignores the
                // drop.
                var range = node.Tag as IRange;
                if (null != range)
                {
                    // Each drop creates a new brush that replaces the range's current background.
                    range.BackGround = new SolidBrush(color);
                }
            }
        }
        #endregion

        protected override void OnClosing(CancelEventArgs e)
        {
            
            var menu = Tag as ToolStripMenuItem;
            if (null != menu)
            {
                // The check mark is inverted rather than cleared, so it matches only if the item
                // was checked while the window was open.
                menu.Checked = !menu.Checked;
            }
            base.OnClosing(e);
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Node1");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Node3");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Node2", new System.Windows.Forms.TreeNode[] {
            treeNode2});
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Node0", new System.Windows.Forms.TreeNode[] {
            treeNode1,
            treeNode3});
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrameList));
            this.tvFrames = new System.Windows.Forms.TreeView();
            this.imgTreeView = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // tvFrames
            // 
            this.tvFrames.AllowDrop = true;
            this.tvFrames.CheckBoxes = true;
            this.tvFrames.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvFrames.ImageIndex = 0;
            this.tvFrames.ImageList = this.imgTreeView;
            this.tvFrames.Indent = 27;
            this.tvFrames.ItemHeight = 24;
            this.tvFrames.Location = new System.Drawing.Point(0, 0);
            this.tvFrames.Name = "tvFrames";
            treeNode1.Name = "Node1";
            treeNode1.Text = "Node1";
            treeNode2.Name = "Node3";
            treeNode2.Text = "Node3";
            treeNode3.Name = "Node2";
            treeNode3.Text = "Node2";
            treeNode4.Name = "Node0";
            treeNode4.Text = "Node0";
            this.tvFrames.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode4});
            this.tvFrames.SelectedImageIndex = 0;
            this.tvFrames.Size = new System.Drawing.Size(420, 388);
            this.tvFrames.TabIndex = 0;
            this.tvFrames.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvFrames_DragDrop);
            this.tvFrames.DragOver += new System.Windows.Forms.DragEventHandler(this.tvFrames_DragOver);
            // 
            // imgTreeView
            // 
            this.imgTreeView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgTreeView.ImageStream")));
            this.imgTreeView.TransparentColor = System.Drawing.Color.Transparent;
            this.imgTreeView.Images.SetKeyName(0, "Table 1.ico");
            this.imgTreeView.Images.SetKeyName(1, "Notes.ico");
            this.imgTreeView.Images.SetKeyName(2, "help_index.ico");
            this.imgTreeView.Images.SetKeyName(3, "View Doc.ico");
            this.imgTreeView.Images.SetKeyName(4, "Floppy Disk Black.ico");
            this.imgTreeView.Images.SetKeyName(5, "up.ico");
            this.imgTreeView.Images.SetKeyName(6, "down.ico");
            // 
            // FrameList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(420, 388);
            this.Controls.Add(this.tvFrames);
            this.DoubleBuffered = true;
            this.Name = "FrameList";
            this.ResumeLayout(false);

        }
        #endregion
	}
}
