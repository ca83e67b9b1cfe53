/*
 * Builds the embedded SMB view: when the connection result carries a connection, CreateFrame wraps
 * a file explorer view model in an Avalonia view, and that view model is given SMB behaviors
 * created from the same engine and connection. Both the view and the behaviors receive the same
 * connection object.
 */
using Client;
using Client.Interfaces;
using Client.Managers;
using Client.Messages;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Daldevel.RemoteDesktopManager.Business.Connectors;

/// <summary>
/// The same descriptor type is registered twice, once without and once with the boolean flag.
/// </summary>
[ConnectorForConnectionTypeDescriptor(typeof(SMBConnectionTypeDescriptor))]
[ConnectorForConnectionTypeDescriptor(typeof(SMBConnectionTypeDescriptor), true)]
public class EmbeddedSMBConnector : EmbeddedConnector
{
    public EmbeddedSMBConnector(ConnectionEngine engine) : base(engine)
    {
    }

    /// <summary>
    /// With no connection, no view is built and null is returned.
    /// </summary>
    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult connectionResult)
    {
        // connectionResult itself is dereferenced without a check, so callers must pass a non-null
        // result.
        if (connectionResult.Connection != null)
        {
            // The engine argument is not used here; the Engine property is passed instead.
            return new EmbeddedAvaloniaView<EmbeddedFileExplorerViewModel>(Engine, connectionResult, connectionResult.Connection, new EmbeddedFileExplorerViewModel(Engine, connectionResult.Connection, new SMBBehaviors(Engine, connectionResult.Connection)));
        }
        else
        {
            return null;
        }
    }
}
