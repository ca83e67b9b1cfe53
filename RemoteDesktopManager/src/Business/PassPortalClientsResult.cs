/*
 * Client list result: the Clients array with a Response flag and Message.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class PassPortalClientsResult
    {
        public PassPortalClient[] Clients { get; set; }
        public string Message { get; set; }
        public bool Response { get; set; }
    }
}
