/*
 * Adds nothing of its own; every member is inherited from ConnectionConnectorDescriptor.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class AwsConsoleConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
    }
}
