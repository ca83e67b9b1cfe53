/*
 * Connector registered for the native serial connection type descriptor; it builds the embedded
 * serial view. CreateFrame returns null for a result without a connection. Otherwise it creates a
 * serial view model from the engine and connection and wraps it in an EmbeddedAvaloniaView. If
 * either constructor throws, the exception goes to LogSilentError and null is returned.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(NativeSerialConnectionTypeDescriptor), true)]
    public class EmbeddedNativeSerialConnector : EmbeddedConnector
    {
        public EmbeddedNativeSerialConnector(ConnectionEngine engine) : base(engine)
        {
        }

        protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
        {
            // This check runs outside the try block, so result itself must not be null.
            if (result.Connection == null)
            {
                return null;
            }
            
            try
            {
                var vm = new EmbeddedNativeSerialViewModel(engine, result.Connection);
                return new EmbeddedAvaloniaView<EmbeddedNativeSerialViewModel>(engine, result, result.Connection, vm);
            }
            catch (Exception e)
            {
                IServiceExtensions.Instance.LogSilentError(e);
                return null;
            }
        }
    }
}
