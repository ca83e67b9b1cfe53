/*
 * Declares a connector descriptor type that adds no members to its base.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class TN3270ConnectionConnectorDescriptor : ConnectionConnectorDescriptor
    {
    }
}
