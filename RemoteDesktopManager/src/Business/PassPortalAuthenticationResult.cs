/*
 * Authentication result fields: a Response flag and Message, plus the Token, the UserId as a
 * string and the ClientId as an int.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class PassPortalAuthenticationResult
    {
        public int ClientId { get; set; }
        public string Message { get; set; }
        public bool Response { get; set; }
        public string Token { get; set; }
        public string UserId { get; set; }
    }
}
