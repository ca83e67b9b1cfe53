/*
 * Serves as the embedded connector registered for the SQL Server console connection type, building
 * an embedded Avalonia view around a new console view model. Exceptions while building are logged
 * silently and yield a null frame.
 */
namespace Daldevel.RemoteDesktopManager.Business.Connectors;

using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using System.Reflection;

[Obfuscation]
[ConnectorForConnectionTypeDescriptor(typeof(MsSQLServerConsoleConnectionTypeDescriptor), true)]
public class EmbeddedMsSQLServerConsoleConnector : EmbeddedConnector
{
    public EmbeddedMsSQLServerConsoleConnector(ConnectionEngine engine) : base(engine)
    {
    }

    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
        try
        {
            return NewFrame(engine, result);
        }
        catch (Exception e)
        {
            LogManager.LogSilentError(e);
            return null;
        }
    }

    static IEmbeddedView NewFrame(ConnectionEngine engine, EmbeddedConnectionResult connectionResult)
    {
        // The console view model is created with no arguments; the engine, the result and the
        // connection go to the hosting view instead.
        var sqlCommandViewModel = new SQLServerConsoleViewModel();
        
        var frame = new EmbeddedAvaloniaView<SQLServerConsoleViewModel>(engine, connectionResult,
            connectionResult?.Connection, sqlCommandViewModel);

        return frame;
    }
}
