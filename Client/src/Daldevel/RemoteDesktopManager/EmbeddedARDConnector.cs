/*
 * Registers a single embedded connector for both the Apple Remote Desktop and the VNC connection
 * type descriptors, using two attributes. Its only specialization is CreateFrame, which wraps the
 * embedded connection result in an EmbeddedARDViewController.
 */
using Foundation;
using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;


namespace Daldevel.RemoteDesktopManager
{
    [ConnectorForConnectionTypeDescriptorAttribute(typeof(AppleRemoteDesktopConnectionTypeDescriptor), isEmbedded: true)]
    [ConnectorForConnectionTypeDescriptorAttribute(typeof(VNCConnectionTypeDescriptor), isEmbedded: true)]
    public class EmbeddedARDConnector : EmbeddedConnector
    {
        public EmbeddedARDConnector()
            : base()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return new EmbeddedARDViewController(result);
        }
    }
}
