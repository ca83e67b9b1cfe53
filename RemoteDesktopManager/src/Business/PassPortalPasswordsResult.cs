/*
 * Password list result: the Passwords array with a Response flag and Message.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class PassPortalPasswordsResult
    {
        public string Message { get; set; }
        public PassPortalPassword[] Passwords { get; set; }
        public bool Response { get; set; }
    }
}
