// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: what a file explorer tab
// (EmbeddedFileExplorerViewModel) asks of the protocol it browses. Written from its callers.
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.CynoNor
{
    public abstract class FileExplorerBehaviors
    {
        /// <summary>
        /// The names in a folder ("a/b", "" for the top); false, with the message to show, when it can't be listed.
        /// </summary>
        public abstract bool TryList(string path, out IReadOnlyList<string> names, out string errorMessage);

        public abstract void Disconnect();
    }
}
