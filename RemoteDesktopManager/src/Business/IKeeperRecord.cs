/*
 * Read view of a Keeper vault record, with credentials, URL, custom fields, OTP data and a
 * settable folder. The domain and the private key come from methods that take a
 * CredentialsConnection.
 */
using KeeperSecurity.Vault;

namespace Daldevel.RemoteDesktopManager.Business
{
    public interface IKeeperRecord
    {
        bool ContainsOTP { get; }
        string[] CustomFields { get; }
        FolderNode Folder { get; set; }
        string Login { get; }
        OTPInfo OTPInfo { get; }
        string Password { get; }
        string Title { get; }
        string Uid { get; }
        string Url { get; }

        string GetDomain(CredentialsConnection credentialsConnection);

        DataPrivateKey GetPrivateKey(CredentialsConnection credentialsConnection);
    }
}
