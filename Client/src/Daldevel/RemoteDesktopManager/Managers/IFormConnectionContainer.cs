/*
 * Defines an AppKit connection window: closability, standard, custom and shown titles, a group
 * tab, an image, one embedded view and a collection of embedded views, the backing view, and flags
 * for broadcasting, recording, connection, processing and read-only state, plus a pinned-close
 * notification.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Forms;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public interface IFormConnectionContainer : IFormMac
    {
        bool CanClose { get; }

        string CustomTitle { get; set; }

        IEmbeddedView EmbeddedView { get; }

        IEnumerable<IEmbeddedView> EmbeddedViews { get; }

        string GroupTab { get; set; }

        Drawing.Image Image { get; set; }

        bool IsBroadcasting { get; set; }

        bool IsRecording { get; set; }
        
        bool IsConnected { get; set; }

        bool IsProcessing { get; set; }

        bool ReadOnly { get; set; }

        string StandardTitle { get; set; }

        string Title { get; set; }

        void NotifyPinnedClose();
        
        NSView View { get; }
    }
}
