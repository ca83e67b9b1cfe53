using System.Globalization;
using System.Resources;

namespace Daldevel.RemoteDesktopManager.Properties
{
    /// <summary>
    /// Strongly-typed access to StaticResources.resx: product and brand names that are not translated. The texts are not part of this source,
    /// so each entry's value is its own name.
    /// </summary>
    public class StaticResources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ??= new ResourceManager("Daldevel.RemoteDesktopManager.Properties.StaticResources", typeof(StaticResources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string AsbruConnectionManager => ResourceManager.GetString(nameof(AsbruConnectionManager), Culture);
        public static string Azure => ResourceManager.GetString(nameof(Azure), Culture);
        public static string AzureKeyVault => ResourceManager.GetString(nameof(AzureKeyVault), Culture);
        public static string BeyondTrustPasswordSafe => ResourceManager.GetString(nameof(BeyondTrustPasswordSafe), Culture);
        public static string BitLocker => ResourceManager.GetString(nameof(BitLocker), Culture);
        public static string Bitwarden => ResourceManager.GetString(nameof(Bitwarden), Culture);
        public static string Box => ResourceManager.GetString(nameof(Box), Culture);
        public static string BRAROVAN => ResourceManager.GetString(nameof(BRAROVAN), Culture);
        public static string Centrify => ResourceManager.GetString(nameof(Centrify), Culture);
        public static string CiscoSecureClient => ResourceManager.GetString(nameof(CiscoSecureClient), Culture);
        public static string Confluence => ResourceManager.GetString(nameof(Confluence), Culture);
        public static string CoRD => ResourceManager.GetString(nameof(CoRD), Culture);
        public static string CyberArk => ResourceManager.GetString(nameof(CyberArk), Culture);
        public static string CyberArkAim => ResourceManager.GetString(nameof(CyberArkAim), Culture);
        public static string CyberArkPSMServer => ResourceManager.GetString(nameof(CyberArkPSMServer), Culture);
        public static string CyberArkPVWA => ResourceManager.GetString(nameof(CyberArkPVWA), Culture);
        public static string Cytenia => ResourceManager.GetString(nameof(Cytenia), Culture);
        public static string DaldevelBackup => ResourceManager.GetString(nameof(DaldevelBackup), Culture);
        public static string DaldevelGateway => ResourceManager.GetString(nameof(DaldevelGateway), Culture);
        public static string DaldevelHubPAM => ResourceManager.GetString(nameof(DaldevelHubPAM), Culture);
        public static string DaldevelOnlineBackup => ResourceManager.GetString(nameof(DaldevelOnlineBackup), Culture);
        public static string DaldevelOnlineDrive => ResourceManager.GetString(nameof(DaldevelOnlineDrive), Culture);
        public static string DaldevelPasswordServerPAM => ResourceManager.GetString(nameof(DaldevelPasswordServerPAM), Culture);
        public static string DaldevelSend => ResourceManager.GetString(nameof(DaldevelSend), Culture);
        public static string DaldevelWebLoginBrowserExtensions => ResourceManager.GetString(nameof(DaldevelWebLoginBrowserExtensions), Culture);
        public static string Dashlane => ResourceManager.GetString(nameof(Dashlane), Culture);
        public static string DropBox => ResourceManager.GetString(nameof(DropBox), Culture);
        public static string DropBoxPasswords => ResourceManager.GetString(nameof(DropBoxPasswords), Culture);
        public static string GoogleDrive => ResourceManager.GetString(nameof(GoogleDrive), Culture);
        public static string HashiCorpVault => ResourceManager.GetString(nameof(HashiCorpVault), Culture);
        public static string HubBusiness => ResourceManager.GetString(nameof(HubBusiness), Culture);
        public static string HubPersonal => ResourceManager.GetString(nameof(HubPersonal), Culture);
        public static string IP => ResourceManager.GetString(nameof(IP), Culture);
        public static string KasperskyPasswordManager => ResourceManager.GetString(nameof(KasperskyPasswordManager), Culture);
        public static string KeePass => ResourceManager.GetString(nameof(KeePass), Culture);
        public static string Keeper => ResourceManager.GetString(nameof(Keeper), Culture);
        public static string Lansweeper => ResourceManager.GetString(nameof(Lansweeper), Culture);
        public static string LastPass => ResourceManager.GetString(nameof(LastPass), Culture);
        public static string Linux => ResourceManager.GetString(nameof(Linux), Culture);
        public static string MAC => ResourceManager.GetString(nameof(MAC), Culture);
        public static string MacOS => ResourceManager.GetString(nameof(MacOS), Culture);
        public static string MatesoPasswordSafe => ResourceManager.GetString(nameof(MatesoPasswordSafe), Culture);
        public static string OneDrive => ResourceManager.GetString(nameof(OneDrive), Culture);
        public static string OneIdentitySafeguard => ResourceManager.GetString(nameof(OneIdentitySafeguard), Culture);
        public static string OnePassword => ResourceManager.GetString(nameof(OnePassword), Culture);
        public static string OTP => ResourceManager.GetString(nameof(OTP), Culture);
        public static string PAM => ResourceManager.GetString(nameof(PAM), Culture);
        public static string PassPortalAccount => ResourceManager.GetString(nameof(PassPortalAccount), Culture);
        public static string PasswordDepot => ResourceManager.GetString(nameof(PasswordDepot), Culture);
        public static string Passwordstate => ResourceManager.GetString(nameof(Passwordstate), Culture);
        public static string Ping => ResourceManager.GetString(nameof(Ping), Culture);
        public static string PleasantPasswordServer => ResourceManager.GetString(nameof(PleasantPasswordServer), Culture);
        public static string PMProManager => ResourceManager.GetString(nameof(PMProManager), Culture);
        public static string ProtonPass => ResourceManager.GetString(nameof(ProtonPass), Culture);
        public static string Psono => ResourceManager.GetString(nameof(Psono), Culture);
        public static string Putty => ResourceManager.GetString(nameof(Putty), Culture);
        public static string RDCMan => ResourceManager.GetString(nameof(RDCMan), Culture);
        public static string RDM => ResourceManager.GetString(nameof(RDM), Culture);
        public static string RDP => ResourceManager.GetString(nameof(RDP), Culture);
        public static string Remmina => ResourceManager.GetString(nameof(Remmina), Culture);
        public static string RemoteDesktop => ResourceManager.GetString(nameof(RemoteDesktop), Culture);
        public static string RemoteDesktopManager => ResourceManager.GetString(nameof(RemoteDesktopManager), Culture);
        public static string RoboForm => ResourceManager.GetString(nameof(RoboForm), Culture);
        public static string RoyalTS => ResourceManager.GetString(nameof(RoyalTS), Culture);
        public static string RSASecurID => ResourceManager.GetString(nameof(RSASecurID), Culture);
        public static string SecretServer => ResourceManager.GetString(nameof(SecretServer), Culture);
        public static string ServiceNow => ResourceManager.GetString(nameof(ServiceNow), Culture);
        public static string SMS => ResourceManager.GetString(nameof(SMS), Culture);
        public static string SQLServer => ResourceManager.GetString(nameof(SQLServer), Culture);
        public static string SSPI => ResourceManager.GetString(nameof(SSPI), Culture);
        public static string Tailscale => ResourceManager.GetString(nameof(Tailscale), Culture);
        public static string TeamPass => ResourceManager.GetString(nameof(TeamPass), Culture);
        public static string Url => ResourceManager.GetString(nameof(Url), Culture);
        public static string VisionAppRemoteDesktop => ResourceManager.GetString(nameof(VisionAppRemoteDesktop), Culture);
        public static string VPN => ResourceManager.GetString(nameof(VPN), Culture);
        public static string Windows => ResourceManager.GetString(nameof(Windows), Culture);
    }
}
