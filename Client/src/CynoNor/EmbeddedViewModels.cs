// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the bases of the view models
// of its embedded sessions and tabs, with the members the native hosts (the embedded Avalonia views and view
// controllers) call. How each session connects is its own: those members are abstract here.
using System;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels
{
    /// <summary>A view model shown in an embedded tab; it asks its host to close the tab through OnClose.</summary>
    public abstract class BaseViewModel
    {
        /// <summary>Set by the host: closes the tab that shows the view model.</summary>
        public Action OnClose { get; set; }

        /// <summary>Called by the host once the tab is closed.</summary>
        public virtual void DidClose()
        {
        }
    }

    /// <summary>An embedded session that the host sets up with the entry and the opening mode.</summary>
    public abstract class BaseEmbeddedConnectionViewModel : BaseConnectionViewModel
    {
        /// <summary>Set by the host: closes the session's tab.</summary>
        public Action RequestClose { get; set; }

        /// <summary>Whether the entry asks for the session to be recorded.</summary>
        public abstract bool RequiresRecording { get; }

        public abstract bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode);

        public abstract string GetTitle();
    }

    /// <summary>A session on an entry, embedded in a native window.</summary>
    public abstract class BaseConnectionViewModel : BaseViewModel, IEngine
    {
        public ConnectionEngine Engine { get; set; }

        public Connection Connection { get; set; }

        /// <summary>The native window that holds the session.</summary>
        public IntPtr ViewWindow { get; set; }

        public void ClearEngine(bool doOnEngineChanged = true)
        {
            Engine = null;
        }

        public void LoadEngine(ConnectionEngine engine)
        {
            Engine = engine;
        }

        public abstract Task ConnectAsync();

        /// <summary>Ends the session.</summary>
        public abstract void Close();
    }
}
