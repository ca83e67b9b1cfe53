/*
 * Resolves credentials from a personal connection that the owner references by ID. Execute picks
 * the ID field that matches the destination and looks the connection up in the data source. It
 * then either resolves it as a data entry or delegates to the credential type manager. The
 * delegated result's fields, including OTP, PAM and permission flags, are copied into this
 * resolver. HasPromptForCredentials looks the personal connection up in the private vault instead
 * and asks whether its host type prompts.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialPersonalCredentialResolver : CredentialResolver
    {
        public CredentialPersonalCredentialResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, CredentialResolveMode.ConnectAs)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner,
            CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            Connection personal;

            // The destination picks the ID field. For example, Gateway reads
            // owner.RDP.GatewayPersonalConnectionID and VPN reads owner.VPN.PersonalConnectionID.
            // Any other destination, such as Owning, falls back to owner.PersonalConnectionID.
            if (destination == CredentialRepositoryDestination.Gateway)
            {
                personal = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.RDP.GatewayPersonalConnectionID);
            }
            else if (destination == CredentialRepositoryDestination.VPN)
            {
                personal = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.VPN.PersonalConnectionID);
            }
            else if (destination == CredentialRepositoryDestination.Tools)
            {
                personal = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.Tools.PersonalConnectionID);
            }
            else if (destination == CredentialRepositoryDestination.DataEntry)
            {
                personal = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.DataEntry.PersonalConnectionID);
            }
            else
            {
                personal = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.PersonalConnectionID);
            }


            // A missing personal connection counts as success, and this resolver's credential
            // fields are left as they were.
            if (personal == null)
            {
                return true;
            }

            // Everything below works on the clone rather than on the instance returned by
            // FindConnection.
            personal = personal.Clone(true, true);

            // A data entry personal connection goes to ResolveDataEntry, and the credential type
            // manager is bypassed.
            if (personal.ConnectionType == ConnectionType.DataEntry)
            {
                return this.ResolveDataEntry(personal);
            }

            // The owner and destination are passed through unchanged. A null resolver means
            // resolution failed, so Execute reports false.
            CredentialResolver cred = CredentialTypeManager.ResolveCredentials(personal,
                owner, destination, CredentialResolveMode, true);

            if (cred == null)
            {
                return false;
            }

            this.UserName = cred.UserName;
            this.Domain = cred.Domain;
            this.Password = cred.Password;
            this.AssociatedEmail = cred.AssociatedEmail;
            this.UPN = cred.UPN;

            // OTPInfo is replaced only when the resolved value is present and not empty. A null or
            // empty result keeps the current OTPInfo.
            if (cred.OTPInfo?.IsEmpty() == false)
            {
                this.OTPInfo = cred.OTPInfo;

            }

            this.PAMAccountID = cred.PAMAccountID;
            this.PAMFolderID = cred.PAMFolderID;
            this.PAMDataSource = cred.PAMDataSource;
            this.CanUseInsecure = cred.CanUseInsecure;
            this.CanViewPassword = cred.CanViewPassword;
            this.CanUsePassword = cred.CanUsePassword;

            return true;
        }

        /// <summary>
        /// Unlike Execute, the lookup searches the private vault. It also distinguishes only data
        /// entry connections, so gateway, VPN and tools IDs are never consulted here.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            Connection personal;

            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                personal = EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.DataEntry.PersonalConnectionID);
            }
            else
            {
                personal = EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.PersonalConnectionID);
            }

            // An unresolved personal connection is treated as not prompting.
            if (personal == null)
            {
                return false;
            }

            return ConnectionTypeManager.GetHostHasPromptForCredentials(personal);
        }
    }
}
