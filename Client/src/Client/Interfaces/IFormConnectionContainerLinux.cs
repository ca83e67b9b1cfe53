namespace Client.Interfaces;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Plugins;

/// <summary>
/// Contract a Linux session window offers to the connection container.
/// </summary>
public interface IFormConnectionContainerLinux : IForm, IFormConnectionContainer
{
    /// <summary>
    /// Indicate if the current user can close.
    /// </summary>
    bool CanClose { get; }
    /// <summary>
    /// Return embedded control if any
    /// </summary>
    IEmbeddedView EmbeddedView { get; }
    /// <summary>
    /// Return true if the session is broadcasting
    /// </summary>
    bool IsBroadcasting { get; set; }
    /// <summary>
    /// Indicate if the session is in recording mode
    /// </summary>
    bool IsRecording { get; set; }
    /// <summary>
    /// Indicate if the current connection is connected.
    /// </summary>
    bool IsConnected { get; }
    /// <summary>
    /// Start time of the connection
    /// </summary>
    new DateTime StartTime { get; }
    /// <summary>
    /// Current window title
    /// </summary>
    string Title { get; }
    /// <summary>
    /// Current form image
    /// </summary>
    Gdk.Pixbuf Image { get; set; }
}
