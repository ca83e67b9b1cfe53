namespace Daldevel.RemoteDesktopManager.Business.LucidAuthentication
{
    /// <summary>
    /// The sign-in service the Hubs trust: its address (production or staging), the client id this program signs
    /// in as, and the scopes it asks for. The addresses are settings: the environment variables RDM_SIGN_IN_URL and
    /// RDM_SIGN_IN_STAGING_URL, where a run sets them, point them elsewhere (this machine's stubs/HubServer).
    /// </summary>
    public static class LucidAuthenticationConstants
    {
        public static string Authority { get; set; } = Environment.GetEnvironmentVariable("RDM_SIGN_IN_URL") ?? "https://login.daldevel.example";

        public static string StagingAuthority { get; set; } = Environment.GetEnvironmentVariable("RDM_SIGN_IN_STAGING_URL") ?? "https://login-staging.daldevel.example";

        public static string ClientId { get; set; } = "remote-desktop-manager";

        public static string StagingClientId { get; set; } = "remote-desktop-manager-staging";

        public static readonly string[] Scopes = ["openid", "profile", "email", "offline_access"];

        public static string GetAuthority(bool staging) => staging ? StagingAuthority : Authority;

        public static string GetClientId(bool staging) => staging ? StagingClientId : ClientId;
    }
}
