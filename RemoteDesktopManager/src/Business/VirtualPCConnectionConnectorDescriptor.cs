/*
 * An empty subclass of ConnectionConnectorDescriptor; the base class supplies all behaviour.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class VirtualPCConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
    }
}
