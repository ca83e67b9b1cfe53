/*
 * Declares no members of its own and relies entirely on ConnectionConnectorDescriptor.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class XWindowConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
    }
}
