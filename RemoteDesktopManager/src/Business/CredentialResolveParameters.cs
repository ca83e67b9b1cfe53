namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a credential resolution runs for: the entry that inherits or asks for the credential, the linked
    /// credential, the mode and destination, and the PAM context it is opened in.
    /// </summary>
    public class CredentialResolveParameters
    {
        public CredentialResolveParameters()
        {
        }

        public CredentialResolveParameters(Connection connection, CredentialRepositoryDestination destination = CredentialRepositoryDestination.All)
        {
            InheritingConnection = connection;
            Destination = destination;
        }

        public PamAvailableApplicationContext ApplicationContext { get; set; }

        public string CredentialConnectionID { get; set; }

        public CredentialResolveMode CredentialResolveMode { get; set; }

        public CredentialRepositoryDestination Destination { get; set; } = CredentialRepositoryDestination.All;

        public bool DontResolveDynamicPromptForOTP { get; set; }

        public Connection InheritingConnection { get; set; }
    }
}
