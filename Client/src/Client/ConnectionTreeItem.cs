/*
 * Represents a tree node that either wraps a given Connection or serves as a header row. The
 * header constructor attaches a new, empty Connection, stores the header name and sets IsHeader to
 * true. The other constructor leaves HeaderName null and IsHeader false. Both setters are private,
 * so a node's header state is fixed once it is constructed.
 */
using Client.Model;
using Daldevel.RemoteDesktopManager.Business;
using Java.Lang;

namespace Client
{
    public class ConnectionTreeItem : GeneralTreeItem
    {
        private string? headerName;
        private bool isHeader;

        public ConnectionTreeItem(string name, Connection entry, GeneralTreeItem parent, string groupString, bool isGroup, bool isSearchRoot = false)
            : base(name, entry, parent, groupString, isGroup, isSearchRoot)
        {
            
        }

        /// <summary>
        /// Header rows still need a non-null entry for the base class, so a blank Connection is
        /// created for each one instead of sharing a real entry.
        /// </summary>
        public ConnectionTreeItem(string name, GeneralTreeItem parent, string groupString, string headerName, bool isGroup, bool isSearchRoot = false)
            : base(name, new Connection(), parent, groupString, isGroup, isSearchRoot)
        {
            HeaderName = headerName;
            IsHeader = true;
        }

        public string? HeaderName
        {
            get
            {
                return headerName;
            }
            private set
            {
                headerName = value;
            }
        }

        public bool IsHeader
        {
            get
            {
                return isHeader;
            }
            private set
            {
                isHeader = value;
            }
        }
    }
}
