/*
 * Event data for renaming a tree node: the edited node and a cancel flag, both fixed when
 * constructed.
 */
using System;

namespace Client
{
    public class RenameNodeEventArgs : EventArgs
    {
        public RenameNodeEventArgs(ITreeListNode editedNode, bool cancel)
        {
            EditedNode = editedNode;
            Cancel = cancel;
        }

        public bool Cancel { get; private set; }
        public ITreeListNode EditedNode { get; private set; }
    }
}
