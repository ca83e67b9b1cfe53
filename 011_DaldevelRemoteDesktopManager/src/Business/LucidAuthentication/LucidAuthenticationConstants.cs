namespace Daldevel.RemoteDesktopManager.Business.LucidAuthentication
{
    /// <summary>
    /// The sign-in service the Hubs trust: its address (production or staging), the client id this program signs
    /// in as, and the scopes it asks for. The addresses are settings, so a test can point them at this machine.
    /// </summary>
    public static class LucidAuthenticationConstants
    {
        public static string Authority { get; set; } = "https://login.daldevel.example";

        public static string StagingAuthority { get; set; } = "https://login-staging.daldevel.example";

        public static string ClientId { get; set; } = "remote-desktop-manager";

        public static string StagingClientId { get; set; } = "remote-desktop-manager-staging";

        public static readonly string[] Scopes = ["openid", "profile", "email", "offline_access"];

        public static string GetAuthority(bool staging) => staging ? StagingAuthority : Authority;

        public static string GetClientId(bool staging) => staging ? StagingClientId : ClientId;
    }
}
