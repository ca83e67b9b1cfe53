using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Menus;
using Gtk;

namespace Client.Interfaces
{
    /// <summary>
    /// Contract for a session view that lives inside a container and can be detached into its own
    /// widget and attached again later.
    /// </summary>
    public interface IEmbeddedView : IBaseEmbeddedView
    {
        /// <summary>
        /// <see cref="EmbeddedView"/> is able to be closed.
        /// </summary>
        bool CanClose { get; }

        /// <summary>
        /// <see cref="EmbeddedView"/> can have its live display changable at runtime.
        /// </summary>
        bool CanLiveDisplay { get; }

        /// <summary>
        /// <see cref="EmbeddedView"/> can sent portions of its clipboard to remote system.
        /// </summary>
        bool CanTypeClipboard { get; }

        /// <summary>
        /// Connection where the <see cref="EmbeddedView"/> has been created.
        /// </summary>
        Connection Connection { get; }

        /// <summary>
        /// <see cref="EmbeddedView"/> handled connection result.
        /// </summary>
        EmbeddedConnectionResult ConnectionResult { get; }

        /// <summary>
        /// If <see cref="IEmbeddedView"/> is attached to a container <see cref="IFormConnectionContainer"/> is specified for usage
        /// </summary>
        IFormConnectionContainer EmbeddedContainer { get; set; }

        /// <summary>
        /// Height of <see cref="EmbeddedView"/>.
        /// </summary>
        int Height { get; }

        /// <summary>
        /// Is <see cref="EmbeddedView"/> requesting detach.
        /// </summary>
        bool IsDetachRequested { get; }

        /// <summary>
        /// Title of <see cref="EmbeddedView"/>.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// CustomTooltip of <see cref="EmbeddedView"/> .
        /// </summary>
        string CustomTooltip { get; }

        /// <summary>
        /// Width of <see cref="EmbeddedView"/>.
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Attach <see cref="EmbeddedView"/> to <see cref="EmbeddedContainer"/> again.
        /// </summary>
        void Attach();
        
        /// <summary>
        /// Close <see cref="EmbeddedView"/>.
        /// </summary>
        void Close();

        /// <summary>
        /// Connect to <see cref="EmbeddedView"/>'s <see cref="Connection"/>.
        /// </summary>
        bool Connect();

        /// <summary>
        /// Detach <see cref="EmbeddedView"/> from <see cref="EmbeddedContainer"/>
        /// </summary>
        Widget Detach();

        /// <summary>
        /// Disconnect from <see cref="EmbeddedView"/>'s <see cref="Connection"/>.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Dispatch inputs provided by lib_sendinginput to the remote connection
        /// </summary>
        /// <param name="inputs"></param>
        void DispatchInput(INPUT[] inputs);

        /// <summary>
        /// Execute a special command on embedded connection <see cref="EmbeddedView"/>.
        /// </summary>
        void ExecuteSpecialCommand(string name);

        /// <summary>
        /// Focus the <see cref="EmbeddedView"/>.
        /// </summary>
        void FocusContent();

        /// <summary>
        /// Check if <see cref="EmbeddedView"/> has focus.
        /// </summary>
        bool IsContentFocused();

        /// <summary>
        /// Request the <see cref="EmbeddedView"/> menu.
        /// </summary>
        EmbeddedMenu GetEmbeddedMenu();

        /// <summary>
        /// Request the specific commands related to <see cref="EmbeddedView"/>.
        /// </summary>
        MenuItem[] GetSpecialCommands();

        /// <summary>
        /// Generate the thumbnail of <see cref="EmbeddedView"/>.
        /// </summary>
        ThumbnailInfo GetThumbnail(int width, int height);

        /// <summary>
        /// Reconnect to <see cref="EmbeddedView"/>.
        /// </summary>
        void Reconnect();

        /// <summary>
        /// Request detach.
        /// </summary>
        void RequestDetach();

        /// <summary>
        /// Setup <see cref="EmbeddedView"/> with specified connection data.
        /// </summary>
        /// <param name="connection">Connection data.</param>
        /// <param name="mode">Choosen connection mode.</param>
        bool Setup(Connection connection, OpenConnectionMode mode);

        /// <summary>
        /// Terminate <see cref="EmbeddedView"/>.
        /// </summary>
        void Terminate();
    }
}
