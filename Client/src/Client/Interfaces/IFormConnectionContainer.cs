using Daldevel.RemoteDesktopManager.Forms;
using Gdk;
using System;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Client.Interfaces
{
    /// <summary>
    /// Hosts one IEmbeddedView and exposes its connection, recording and broadcast state as flags.
    /// </summary>
    public interface IFormConnectionContainer : IForm
    {
        
        #region Property

        /// <summary>
        /// Gets a value indicating whether this instance is closable.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is closeable; otherwise, <c>false</c>.
        /// </value>
        bool CanClose { get; }

        /// <summary>
        /// Gets the embedded view.
        /// </summary>
        /// <value>
        /// The embedded view.
        /// </value>
        IEmbeddedView EmbeddedView { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is broadcasting.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is broadcasting; otherwise, <c>false</c>.
        /// </value>
        bool IsBroadcasting { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is recording.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is recording; otherwise, <c>false</c>.
        /// </value>
        bool IsRecording { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        bool IsConnected { get; }

        /// <summary>
        /// Gets the start time.
        /// </summary>
        /// <value>
        /// The start time.
        /// </value>
        DateTime StartTime { get; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        string Title { get; }

        /// <summary>
        /// Settable, so the host can replace the image shown for this container.
        /// </summary>
        Pixbuf Image { get; set; }

        #endregion
    }


}
