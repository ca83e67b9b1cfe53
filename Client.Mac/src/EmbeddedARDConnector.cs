/*
 * Registers an embedded connector for both Apple Remote Desktop and VNC connection types, with
 * each connection shown inside an EmbeddedARDViewController.
 */
using System.Windows.Forms;
using Client;
using Client.Connectors;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;

// ReSharper disable PossiblyMistakenUseOfParamsMethod

namespace Daldevel.RemoteDesktopManager
{
    [ConnectorForConnectionTypeDescriptor(typeof(AppleRemoteDesktopConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(VNCConnectionTypeDescriptor), true)]
    public class EmbeddedARDConnector : EmbeddedConnector
    {
        public EmbeddedARDConnector()
        {
        }

        /// <summary>
        /// Called by the base connector with the connection result; this connector uses the same
        /// view controller for both registered types.
        /// </summary>
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedARDViewController(result);
        }
    }
}
