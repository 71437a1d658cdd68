/*
 * Shows a parsed frame as a tree of nested items and links tree checks and selection to
 * highlighted ranges in a hex control. Items form a stack. AddItem creates an item at the current
 * byte offset and pushes it as the new current item, UpdateItem adds bytes to the current item and
 * advances the offset, and FinishItem pops the innermost item and adds a count to it. Reset
 * empties the tree and the stack, then pushes a root "Frames" node, so callers nest their AddItem
 * and FinishItem calls inside it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SerialWizard.Frames;

using HexControl;

namespace SerialWizard.FrameView
{
    class FrameViewAsTreeView : IFrameView
    {
        public FrameViewAsTreeView( TreeView framesView, HexControl.HexControl hexControl )
        {
            this.hexControl = hexControl;
            framesView.AfterCheck += new TreeViewEventHandler( AfterFrameCheck );
            framesView.AfterSelect += new TreeViewEventHandler( AfterFrameSelect );
            framesView.BeforeSelect += new TreeViewCancelEventHandler( BeforeFrameSelect );
            // framesView must be assigned before Reset, which clears and repopulates its nodes.
            this.framesView = framesView;
            this.Reset();
        }
        public IFrameItemView AddItem( string label )
        {
            IFrameItemView frameView = new FrameItemView( this, label, offset, hexControl );
            this.Push( frameView );
            return frameView;
        }
        public void FinishItem( int count )
        {
            IFrameItemView frameView = this.Pop();
            // FinishItem does not move the offset; only UpdateItem does. Once the root has also
            // been popped the stack is empty, and a further FinishItem throws because Stack.Pop
            // throws on an empty stack.
            frameView.Increase( count );
        }
        public void UpdateItem( int count )
        {
            IFrameItemView frameView = this.GetCurrent();
            frameView.Increase( count );
            offset += count;
        }
        public System.Windows.Forms.ImageList Icons
        {
            get
            {
                throw new Exception( "The method or operation is not implemented." );
            }
            set
            {
                throw new Exception( "The method or operation is not implemented." );
            }
        }
        public SerialWizard.Frames.IFrameItemView Current
        {
            get { return this.GetCurrent(); }
        }

        public void Reset()
        {
            if( items != null )
                items.Clear();
            framesView.Nodes.Clear();
            this.Push( new FrameItemView( framesView.Nodes.Add( "Frames" ) ) );
            offset = 0;
        }

        private void Push( IFrameItemView itemView )
        {
            if( items == null )
                items = new Stack<IFrameItemView>();
            items.Push( itemView );
        }
        private IFrameItemView Pop()
        {
            return items == null ? null : items.Pop();
        }
        private IFrameItemView GetCurrent()
        {
            return items != null && items.Count > 0 ? items.Peek() : null;
        }

        private void AfterFrameCheck( object sender, TreeViewEventArgs e )
        {
            IRange range = e.Node.Tag as IRange;
            if( range != null )
            {
                // A checked node keeps its range highlighted even when it is not selected.
                range.Enabled = e.Node.IsSelected || e.Node.Checked;
                hexControl.Invalidate();
            }
        }

        private void AfterFrameSelect( object sender, TreeViewEventArgs e )
        {
            IRange range = e.Node.Tag as IRange;
            if( range != null )
            {
                range.Enabled = e.Node.IsSelected;
                hexControl.Invalidate();
            }
        }
        private void BeforeFrameSelect( object sender, TreeViewCancelEventArgs e )
        {
            // This runs before the selection moves. The node losing selection keeps its range
            // highlighted only if it is checked, and AfterFrameSelect then enables the range of
            // the newly selected node.
            TreeNode selectedNode = e.Node.TreeView.SelectedNode;
            if( selectedNode != null )
            {
                IRange range = selectedNode.Tag as IRange;
                if( range != null )
                {
                    range.Enabled = selectedNode.Checked;
                }
            }
        }

        private Stack<IFrameItemView> items;
        private int offset;
        private HexControl.HexControl hexControl;
        private TreeView framesView;
    }
}
