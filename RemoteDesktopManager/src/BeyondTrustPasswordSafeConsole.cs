/*
 * Declares three enums for the BeyondTrust Password Safe console: the status of an access request,
 * the session type, and the connection mode, each numbered implicitly from 0.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Cryptography;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// State of an access request made to the console.
    /// </summary>
    public enum BeyondTrustPasswordSafeConsoleRequestStatus
    {
        /// <summary>
        /// Unknown is 0, so an unset status reads as Unknown.
        /// </summary>
        Unknown,
        NotApproved,
        Approved,
        SessionHasBeenLocked,
        NotFound,
        Released,
        Pending,
        Locked,
        None,
        PasswordExpired,
    }

    public enum BeyondTrustPasswordSafeConsoleSessionType
    {
        Default,
        RDP,
        SSH,
        SSHShellViaPuTTY,
        /// <summary>
        /// Ssh shares the value of SSH, 2.
        /// </summary>
        Ssh = SSH,
    }

    public enum BeyondTrustPasswordSafeConsoleConnectionMode
    {
        Default,
        Proxy,
        Direct,
        UseRDMSettings,
        Credential,
    }
}
