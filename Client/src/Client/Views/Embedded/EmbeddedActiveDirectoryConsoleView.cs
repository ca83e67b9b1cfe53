/*
 * Hosts the Active Directory console in an Avalonia-based embedded view built from a connection
 * result.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.CynoNor;

namespace Client.Views.Embedded;

public class EmbeddedActiveDirectoryConsoleView : BaseEmbeddedAvaloniaView
{
    public EmbeddedActiveDirectoryConsoleView(EmbeddedConnectionResult result) : base(result)
    {
    }
    
    /// <summary>
    /// Creates the view model first so the connection can be set on it, then lets the base Setup
    /// load the engine.
    /// </summary>
    public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
    {
        InitializeViewModel<ActiveDirectoryConsoleViewModel>();
        avaloniaViewModel!.Connection = connection;
        return base.Setup(engine, connection, mode);
    }
}
