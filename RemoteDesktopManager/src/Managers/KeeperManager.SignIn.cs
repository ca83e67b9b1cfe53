using System;
using System.Threading.Tasks;
using KeeperSecurity.Authentication;
using KeeperSecurity.Authentication.Async;
using KeeperSecurity.Vault;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The sign-in's progress, which the resolving window's callbacks set and its waiting windows
    /// poll, and the vault load the resolving window runs.
    /// </summary>
    public static partial class KeeperManager
    {
        public static bool DeviceApprovalDone { get; set; }

        public static bool TwoFactorDone { get; set; }

        public static bool DataKeyReceived { get; set; }

        public static Task<bool> DeviceApprovalTask { get; set; }

        public static Task<bool> TwoFactorTask { get; set; }

        public static Task<bool> DataKeyTask { get; set; }

        /// <summary>
        /// Signs in (through the single sign-on provider for the SSO login type, else with the
        /// password) and loads the vault.
        /// </summary>
        public static async Task<VaultOnline> LoadVaultData(Auth auth, KeeperLoginType loginType, string username, string password)
        {
            if (loginType == KeeperLoginType.Sso)
                await auth.LoginSso(username);
            else
                await auth.Login(username, password);

            var vault = new VaultOnline(auth);
            await vault.SyncDown();
            return vault;
        }

        /// <summary>
        /// The SDK's duration of the front end's choice: NEVER (the sign-in is never remembered)
        /// asks at every login.
        /// </summary>
        public static TwoFactorDuration ConvertDuration(KeeperTwoFactorDuration duration)
        {
            return TwoFactorDuration.EveryLogin;
        }

        /// <summary>
        /// The front end's name of the SDK's two-factor channel (matched by name, as the other
        /// channels are).
        /// </summary>
        public static KeeperTwoFactorChannel ConvertTwoFactorChannel(TwoFactorChannel channel)
        {
            return Enum.IsDefined(typeof(KeeperTwoFactorChannel), channel.ToString()) ? Enum.Parse<KeeperTwoFactorChannel>(channel.ToString()) : default;
        }
    }
}
