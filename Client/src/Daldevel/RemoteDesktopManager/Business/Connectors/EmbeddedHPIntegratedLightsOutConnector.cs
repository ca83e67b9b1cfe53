/*
 * Connector registered for the HP Integrated Lights-Out connection type descriptor; it creates the
 * embedded session view. CreateFrame returns null when the result has no connection. It also
 * returns null when building the view throws, after passing the exception to LogSilentError.
 * NewFrame builds a fresh session view model and wraps it, with the engine, result and connection,
 * in an EmbeddedAvaloniaView.
 */
using System;
using System.Reflection;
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
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(HPIntegratedLightsOutConnectionTypeDescriptor), true)]
    [Obfuscation]
    public class EmbeddedHPIntegratedLightsOutConnector : EmbeddedConnector
    {
        public EmbeddedHPIntegratedLightsOutConnector(ConnectionEngine engine) : base(engine)
        {
        }

        protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
        {
            try
            {
                if (result.Connection == null)
                {
                    return null;
                }
                
                return NewFrame(engine, result);
            }
            catch (Exception e)
            {
                IServiceExtensions.Instance.LogSilentError(e);
                return null;
            }
        }

        /// <summary>
        /// The view model takes no arguments; the connection reaches the view only through the
        /// EmbeddedAvaloniaView constructor.
        /// </summary>
        private static IEmbeddedView NewFrame(ConnectionEngine engine, EmbeddedConnectionResult connectionResult)
        {
            var vm = new HPIntegratedLightsOutSessionViewModel();
            return new EmbeddedAvaloniaView<HPIntegratedLightsOutSessionViewModel>(engine, connectionResult, connectionResult?.Connection, vm);
        }
    }
}
