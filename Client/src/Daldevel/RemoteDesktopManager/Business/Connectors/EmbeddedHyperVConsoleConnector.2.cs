/*
 * Serves as the embedded connector registered for the Hyper-V console connection type, building an
 * embedded Avalonia view over a virtual-machines view model. Exceptions while building are logged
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
using Daldevel.RemoteDesktopManager.Services;
using System.Reflection;

[Obfuscation]
[ConnectorForConnectionTypeDescriptor(typeof(HyperVConsoleConnectionTypeDescriptor), true)]
public class EmbeddedHyperVConsoleConnector : EmbeddedConnector
{
    public EmbeddedHyperVConsoleConnector(ConnectionEngine engine) : base(engine)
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
        // Unlike the other embedded connectors, the result object itself is not handed to the
        // view. Connection is read without a null check for the view argument, so a null result
        // throws here and CreateFrame returns null.
        var frame = new EmbeddedAvaloniaView<HyperVVirtualMachinesViewModel>(engine, connectionResult.Connection, new HyperVVirtualMachinesViewModel(connectionResult?.Connection, engine));
        
        return frame;
    }
}
