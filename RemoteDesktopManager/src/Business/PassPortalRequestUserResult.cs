/*
 * Plain data holder with a boolean Response flag and four string values: Key, Message, Passphrase
 * and Secret.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class PassPortalRequestUserResult
    {
        public string Key { get; set; }
        public string Message { get; set; }
        public string Passphrase { get; set; }
        public bool Response { get; set; }
        public string Secret { get; set; }

    }
}
