/*
 * Builds the embedded RDP view. CreateFrame delegates to NewFrame, which fills in the entry's
 * screen size from the global options when it is left at default and then picks the engine. COM
 * failures produce a message naming the missing client, other failures are logged silently, and
 * both yield no view.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using System.Runtime.InteropServices;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.FreeRDP;
using Client;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(RDPConnectionTypeDescriptor), true)]
    // ReSharper disable once ClassNeverInstantiated.Global
    public class EmbeddedRemoteDesktopConnector : EmbeddedConnector
    {
        private static RDPVersion internalRdpVersion;

        public EmbeddedRemoteDesktopConnector()
        {
        }

        static EmbeddedRemoteDesktopConnector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
        {            
            try
            {
                return NewFrame(connectionResult, internalRdpVersion);
            }
            catch (COMException e)
            {
                // A COMException is logged and then reported with the missing-client message; any
                // other exception is only logged silently. Both paths return no view.
                LogManager.LogError(e);

                MsgBox.ShowMessage(MsgResources.UnableToFindMicrosoftRemoteDesktopClientActiveX);
                return null;
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
                return null;
            }
        }

        private static IEmbeddedView NewFrame(EmbeddedConnectionResult connectionResult, RDPVersion rdpVersion)
        {
            bool useLegacy;

            // A default screen size is replaced on the connection object itself, so later reads of
            // that connection see the global value. Custom width and height are copied only when
            // that global size is Custom.
            if (connectionResult.Connection.ScreenSize == ScreenSize.Default)
            {
                connectionResult.Connection.ScreenSize = OptionManager.Options.RDPDisplaySize;

                if (OptionManager.Options.RDPDisplaySize == ScreenSize.Custom)
                {
                    connectionResult.Connection.RDP.CustomWidth = OptionManager.Options.RDPCustomWidth;
                    connectionResult.Connection.RDP.CustomHeight = OptionManager.Options.RDPCustomHeight;
                }
            }

            RDPConnection rdp = connectionResult?.Connection?.RDP;
            
            // A per-entry engine choice wins over the global option. Only an explicit Yes picks
            // the legacy engine at either level; its view and FreeRDP client are another version's,
            // not in this build, so it opens in the API engine's view too.
            if (rdp != null && rdp.UseLegacyRDPEngineMac != DefaultBoolean.Default)
                useLegacy = rdp.UseLegacyRDPEngineMac == DefaultBoolean.Yes;
            else
                useLegacy = OptionManager.Options.UseLegacyRDPEngine == DefaultBoolean.Yes;

            if (useLegacy)
                return new EmbeddedFreeRDPAPIViewController(connectionResult);
            else
                return new EmbeddedFreeRDPAPIViewController(connectionResult);
        }
    }
}
