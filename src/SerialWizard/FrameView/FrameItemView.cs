using System.Windows.Forms;

using SerialWizard.Frames;

using HexControl;

namespace SerialWizard.FrameView
{
    /// <summary>
    /// A node of the frame tree; below the root, its Tag is the range of its bytes in the hex control.
    /// </summary>
    class FrameItemView : IFrameItemView
    {
        /// <summary>
        /// The root node, which has no bytes of its own.
        /// </summary>
        public FrameItemView( TreeNode node )
        {
            this.node = node;
        }
        /// <summary>
        /// A child of the view's current item, starting at offset and holding no bytes yet.
        /// </summary>
        public FrameItemView( IFrameView view, string label, int offset, HexControl.HexControl hexControl )
        {
            node = view.Current.Node.Nodes.Add( label );
            range = hexControl.AddRange( offset, 0 );
            node.Tag = range;
        }
        public void Increase( int count )
        {
            if( range != null )
                range.Length += count;
        }
        public TreeNode Node
        {
            get { return node; }
        }

        private TreeNode node;
        private IRange range;
    }
}
