/*
 * Creates the embedded RDP view, first giving a connection with an unknown screen size the display
 * size from the application options. Any exception while doing so is logged through LogSilentError
 * and turns into a null frame.
 */
using System;
using Client;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [Obfuscation]
    [ConnectorForConnectionTypeDescriptor(typeof(RDPConnectionTypeDescriptor), true)]
    public class EmbeddedRemoteDesktopConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            try
            {
                return NewFrame(result);
            }
            catch (Exception exception)
            {
                // Covers all of NewFrame, including a null Connection, which would throw on its
                // first property access.
                RemoteDesktopManager.Managers.LogManager.LogSilentError(exception, true);
                return null;
            }
        }

        private static IEmbeddedView NewFrame(EmbeddedConnectionResult connectionResult)
        {
            // Only an unset size is replaced; a size already chosen on the connection is kept.
            if (connectionResult.Connection.ScreenSize == ScreenSize.Unknow)
            {
                connectionResult.Connection.ScreenSize = RemoteDesktopManager.Managers.OptionManager.Options.RDPDisplaySize;

                // Custom dimensions are copied only when the default is Custom, e.g. options
                // Custom with 1280 and 800 give the connection Custom and RDP widths 1280 by 800.
                if (RemoteDesktopManager.Managers.OptionManager.Options.RDPDisplaySize == ScreenSize.Custom)
                {
                    connectionResult.Connection.RDP.CustomWidth = RemoteDesktopManager.Managers.OptionManager.Options.RDPCustomWidth;
                    connectionResult.Connection.RDP.CustomHeight = RemoteDesktopManager.Managers.OptionManager.Options.RDPCustomHeight;
                }
            }

            return new EmbeddedRDPView(connectionResult);
        }
    }
}
