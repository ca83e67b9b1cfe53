namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a search of the private vault looks for: a name (exact, or the start of one), limited to the given entry
    /// types and credential kinds (none means any) and, when an application is given, to VPNs it can link to.
    /// </summary>
    public class PrivateVaultSearchParameter
    {
        public ConnectionType[] ConnectionTypes { get; set; }

        public CredentialResolverConnectionType[] CredentialResolverTypes { get; set; }

        public string SearchString { get; set; }

        public VPNApplication? VPNApplication { get; set; }
    }
}
