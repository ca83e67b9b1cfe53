/*
 * Listing request for one remote path that collects ListItem entries. SetPath retargets the same
 * request and clears earlier results.
 */
using System.Collections.Generic;

namespace Daldevel.Protocols.Core
{
    internal class TransferList : Transfer
    {
        public string destPath;
        public bool isShowHidden;
        public bool isDirectory = false;
        public readonly List<ListItem> listItems = new List<ListItem>();

        public TransferList(string item, bool forceDirectory = false)
        {
            destPath = item.RemoveSlashTerminator(true, out isDirectory);
            // forceDirectory can only turn isDirectory on, never off.
            isDirectory |= forceDirectory;
        }

        public void SetPath(string item, bool isDirectory)
        {
            // Whatever the slash terminator says is ignored here. The caller's isDirectory decides
            // instead.
            destPath = item.RemoveSlashTerminator(true, out _);
            this.isDirectory = isDirectory;
            listItems.Clear();
        }
    }
}
