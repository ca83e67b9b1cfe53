using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Interfaces
{
    /// <summary>
    /// A session shown inside a container; Detach hands its widget out and Attach brings it back.
    /// </summary>
    public interface IEmbeddedView : IBaseEmbeddedView
    {
        bool CanClose { get; }

        bool CanLiveDisplay { get; }
        
        /// <summary>
        /// Gets a value indicating whether the clipboard can be typed.
        /// </summary>
        /// <value><c>true</c> if the clipboard can be typed; otherwise, <c>false</c>.</value>
        bool CanTypeClipboard { get; }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <value>The connection.</value>
        Connection Connection { get; }

        /// <summary>
        /// Gets the connection result.
        /// </summary>
        /// <value>The connection result.</value>
        EmbeddedConnectionResult ConnectionResult { get; }
        ConnectionEngine Engine { get; }

        /// <summary>
        /// Gets or sets the embedded container.
        /// </summary>
        /// <value>The embedded container.</value>
        IFormConnectionContainer EmbeddedContainer { get; set; }
        
        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <value>The height.</value>
        int Height { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is detach requested.
        /// </summary>
        /// <value><c>true</c> if this instance is detach requested; otherwise, <c>false</c>.</value>
        bool IsDetachRequested { get; }

        string Title { get; }

        string CustomTooltip { get; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <value>The width.</value>
        int Width { get; }

        /// <summary>
        /// Attaches this instance.
        /// </summary>
        void Attach();

        /// <summary>
        /// Closes this session.
        /// </summary>
        void Close();

        /// <summary>
        /// Connect to this session.
        /// </summary>
        bool Connect();

        /// <summary>
        /// Detaches this instance.
        /// </summary>
        Gtk.Widget Detach();

        /// <summary>
        /// A separate operation from Close and Terminate; each is its own member.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Forwards a batch of input events to the session as one array.
        /// </summary>
        void DispatchInput(INPUT[] inputs);

        /// <summary>
        /// Runs one special command, chosen by name.
        /// </summary>
        void ExecuteSpecialCommand(string name);

        /// <summary>
        /// Focuses the displayed content (not the child widget)
        /// </summary>
        void FocusContent();

        /// <summary>
        /// Reports focus on the displayed content rather than the child widget, matching
        /// FocusContent.
        /// </summary>
        bool IsContentFocused();

        /// <summary>
        /// Gets the embedded menu.
        /// </summary>
        /// <returns>Gets the embedded menu.</returns>
        Gtk.Menu GetEmbeddedMenu();

        /// <summary>
        /// Gets the special commands.
        /// </summary>
        Gtk.MenuItem[] GetSpecialCommands();

        /// <summary>
        /// Gets the thumbnail.
        /// </summary>
        /// <returns>The thumbnail.</returns>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        ThumbnailInfo GetThumbnail(int width, int height);

        /// <summary>
        /// Reconnects this session.
        /// </summary>
        void Reconnect();

        /// <summary>
        /// Only asks for a detach, which IsDetachRequested reports; Detach is what returns the
        /// widget.
        /// </summary>
        void RequestDetach();

        /// <summary>
        /// Setups the specified rdm connections.
        /// </summary>
        /// <param name="engine">Rdm connections.</param>
        /// <param name="connection">Connection.</param>
        /// <param name="mode">Mode.</param>
        bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode);

        /// <summary>
        /// Terminates this session.
        /// </summary>
        void Terminate();
    }
}
