/*
 * Credential list result: the Credentials array with a Response flag and Message.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class PassPortalCredentialTypeResult
    {
        public PassPortalCredential[] Credentials { get; set; }
        public string Message { get; set; }
        public bool Response { get; set; }
    }
}
