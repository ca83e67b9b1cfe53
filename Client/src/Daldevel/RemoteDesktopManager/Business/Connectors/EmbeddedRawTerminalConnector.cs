/*
 * Binds raw connections to an embedded terminal view, which CreateFrame builds straight from the
 * connection result, turning any construction failure into a logged null frame.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Client;
using Client.Connectors;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(RawConnectionTypeDescriptor), true)]
    public class EmbeddedRawTerminalConnector : EmbeddedConnector
    {
        public EmbeddedRawTerminalConnector(ConnectionEngine engine) : base(engine) { }

        protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
        {
            // The result is passed on unchecked; any exception from the view constructor, null
            // input included, is logged and yields no frame.
            try
            {
                // Unlike the serial and iLO connectors, no view model is built and neither the
                // engine nor the connection is passed separately; the view receives only the
                // result.
                return new EmbeddedRawTerminalView(result);
            }
            catch (Exception e)
            {
                IServiceExtensions.Instance.LogSilentError(e);
                return null;
            }
        }
    }
}
