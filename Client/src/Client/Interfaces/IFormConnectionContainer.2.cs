using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;

namespace Client.Interfaces
{
    /// <summary>
    /// Form that hosts one embedded view and tracks broadcast and recording state for its tab.
    /// </summary>
    public interface IFormConnectionContainer : IForm
    {
        /// <summary>
        /// The container can be closed
        /// </summary>
        bool CanClose { get; }

        /// <summary>
        /// Reference to embedded view
        /// </summary>
        IEmbeddedView EmbeddedView { get; }

        /// <summary>
        /// The tab container is in broadcast mode
        /// </summary>
        bool IsBroadcasting { get; set; }

        /// <summary>
        /// The tab container is in recording mode
        /// </summary>
        bool IsRecording { get; set; }

        /// <summary>
        /// Is the child connected ?
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// The connection's session start time
        /// </summary>
        DateTime StartTime { get; }

        /// <summary>
        /// The title of the form
        /// </summary>
        string Title { get; }
    }
}
