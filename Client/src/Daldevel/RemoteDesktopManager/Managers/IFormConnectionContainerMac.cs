/*
 * Describes a window that hosts connections. It exposes its embedded views, its connection engine
 * and its title variants. It also carries a bookmark, a group tab, an image, and flags for
 * connection, processing, recording, broadcasting and read-only state. NotifyPinnedClose lets
 * callers tell a pinned container that it is closing.
 */
using System.Collections.Generic;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public interface IFormConnectionContainerMac : IFormMac, IFormConnectionContainer
    {
        int Bookmark { get; set; }

        bool CanClose { get; }

        string CustomTitle { get; set; }

        IEmbeddedView EmbeddedView { get; }

        IEnumerable<IEmbeddedView> EmbeddedViews { get; }

        ConnectionEngine Engine { get; }

        string GroupTab { get; set; }

        Image Image { get; set; }

        bool IsBroadcasting { get; set; }

        bool IsConnected { get; set; }

        bool IsProcessing { get; set; }

        bool IsRecording { get; set; }

        bool ReadOnly { get; set; }

        string StandardTitle { get; set; }

        string Title { get; set; }

        void NotifyPinnedClose();
    }
}
