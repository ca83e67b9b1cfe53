/*
 * Event data for renaming a list item: the item and a cancel flag, both fixed when constructed.
 */
using System;

namespace Client
{
    public class RenameListItemEventArgs : EventArgs
    {
        public RenameListItemEventArgs(IListItem listItem, bool cancel)
        {
            ListItem = listItem;
            Cancel = cancel;
        }

        public bool Cancel { get; private set; }
        public IListItem ListItem { get; private set; }
    }
}
