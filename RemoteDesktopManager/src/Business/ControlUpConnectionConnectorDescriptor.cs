/*
 * Declares a descriptor that adds no members, keeping all ConnectionConnectorDescriptor behavior
 * unchanged.
 */
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ControlUpConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
    }
}
