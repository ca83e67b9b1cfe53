/*
 * Holds, for each connection kind, the functions that read a host, domain, user name and password
 * from a Business.Connection. Each constructor turns its kind and sub-kind into a NameID through
 * NameIDService and stores the given delegates. The four Get methods then run the matching
 * delegate on a connection, or return an empty string when none was supplied.
 */
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class ConnectionEntryDefinition
    {
        /// <summary>
        /// Reads one string value from a connection; callers supply one of these for each
        /// credential field.
        /// </summary>
        public delegate string GetValueAction(Business.Connection connection);

        /// <summary>
        /// Key built from the connection type plus the sub-type; it is set only in the constructors
        /// and cannot change afterwards.
        /// </summary>
        public string NameID { get; private set; }
        private GetValueAction HostAction { get; set; }
        private GetValueAction HostDomainAction { get; set; }
        private GetValueAction HostPasswordAction { get; set; }
        private GetValueAction HostUserNameAction { get; set; }

        /// <summary>
        /// The four constructors differ only in which enum the first argument uses, and each calls
        /// the matching NameIDService.GetNameID overload. The domain and host readers default to
        /// null, which makes their getters return an empty string.
        /// </summary>
        public ConnectionEntryDefinition(ConnectionType connectionType, string subConnectionType, GetValueAction usernameAction, GetValueAction passwordAction, GetValueAction domainAction = null, GetValueAction hostAction = null)
        {
            NameID = NameIDService.GetNameID(connectionType, subConnectionType);

            this.HostUserNameAction = usernameAction ;
            this.HostPasswordAction = passwordAction;
            this.HostDomainAction = domainAction;
            this.HostAction = hostAction;
        }

        public ConnectionEntryDefinition(DataEntryConnectionType connectionType, string subConnectionType, GetValueAction usernameAction, GetValueAction passwordAction, GetValueAction domainAction = null, GetValueAction hostAction = null)
        {
            NameID = NameIDService.GetNameID(connectionType, subConnectionType);

            this.HostUserNameAction = usernameAction;
            this.HostPasswordAction = passwordAction;
            this.HostDomainAction = domainAction;
            this.HostAction = hostAction;
        }

        public ConnectionEntryDefinition(GroupConnectionType connectionType, string subConnectionType, GetValueAction usernameAction, GetValueAction passwordAction, GetValueAction domainAction = null, GetValueAction hostAction = null)
        {
            NameID = NameIDService.GetNameID(connectionType, subConnectionType);

            this.HostUserNameAction = usernameAction;
            this.HostPasswordAction = passwordAction;
            this.HostDomainAction = domainAction;
            this.HostAction = hostAction;
        }

        public ConnectionEntryDefinition(CredentialResolverConnectionType connectionType, string subConnectionType, GetValueAction usernameAction, GetValueAction passwordAction, GetValueAction domainAction = null, GetValueAction hostAction = null)
        {
            NameID = NameIDService.GetNameID(connectionType, subConnectionType);

            this.HostUserNameAction = usernameAction;
            this.HostPasswordAction = passwordAction;
            this.HostDomainAction = domainAction;
            this.HostAction = hostAction;
        }

        /// <summary>
        /// Each getter returns string.Empty when its delegate is null, and that includes a null
        /// username or password reader passed explicitly. Otherwise the delegate's own result is
        /// returned unchanged.
        /// </summary>
        public string GetHost(Business.Connection connection) => HostAction == null ? string.Empty : HostAction(connection);
        public string GetHostDomain(Business.Connection connection) => HostDomainAction == null ? string.Empty : HostDomainAction(connection);
        public string GetHostPassword(Business.Connection connection) => HostPasswordAction == null ? string.Empty : HostPasswordAction(connection);
        public string GetHostUserName(Business.Connection connection) => HostUserNameAction == null ? string.Empty : HostUserNameAction(connection);
    }
}
