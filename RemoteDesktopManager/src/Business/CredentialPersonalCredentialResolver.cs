/*
 * Resolves credentials for an entry from a separate personal credential entry that it points to by
 * ID. Execute picks which ID to follow from the requested destination and clones the entry it
 * finds. It applies credential overrides when present, hands the clone to
 * CredentialTypeManager.ResolveCredentials, and copies the returned resolver's values into this
 * one, including PAM and permission flags. HasPromptForCredentials looks the entry up in the
 * private vault instead of the data source.
 */
using Daldevel.RemoteDesktopManager.DataSource.DataProvider;
using Daldevel.RemoteDesktopManager.Managers;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialPersonalCredentialResolver : CredentialResolver
    {
        public CredentialPersonalCredentialResolver(CredentialsConnection credentialsConnection)
            : base(credentialsConnection, CredentialResolveMode.DontResolve)
        {
        }

        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination,  ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            Connection myowner;

            // The destination decides where the ID comes from: gateway reads the RDP gateway ID,
            // VPN the VPN settings, and the tool and data entry destinations their own sections.
            // Every other destination uses the entry's top-level PersonalConnectionID.
            if (destination == CredentialRepositoryDestination.GatewayCredential)
			{
                myowner = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.RDP.GatewayPersonalConnectionID);
            }
            else if (destination == CredentialRepositoryDestination.VPNCredential)
            {
                myowner = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.VPN.PersonalConnectionID);
            }
            else if (destination == CredentialRepositoryDestination.ToolEntryPersonalCredential)
            {
                myowner = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.Tools.PersonalConnectionID);
            }
            else if (destination == CredentialRepositoryDestination.DataEntryPersonalCredential)
            {
                myowner = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.DataEntry.PersonalConnectionID);
            }
            else
            {
                myowner = EngineCurrencyManager.DataSourceEngine.FindConnection(owner.PersonalConnectionID);
            }

            // A missing personal entry is not treated as a failure; Execute returns true without
            // setting any credential property here.
            if (myowner == null)
            {
                return true;
            }

            // Later override and preparation steps work on the result of Clone rather than on the
            // entry FindConnection returned.
            myowner = myowner.Clone(true, true);

            // Data entries skip override handling and ResolveCredentials, and ResolveDataEntry
            // supplies the result instead.
            if (myowner.ConnectionType == ConnectionType.DataEntry)
            {
                return this.ResolveDataEntry(myowner);
            }

            // Overrides are looked up against the engine's context. When one exists, it is applied
            // and credentials are prepared again using the entry's credential ID and private vault
            // search string.
            if (ConnectionOverrideManager.HasOverride(myowner, engine.Context, OverrideMode.Credentials))
            {
                ConnectionOverrideManager.ApplyOverride(myowner, OverrideMode.Credentials, true);
                CredentialTypeManager.PrepareCredentials(myowner, myowner.CredentialConnectionID, CredentialRepositoryDestination.ConnectionCredential, myowner.CredentialPrivateVaultSearchString,this.CredentialResolveMode, resolveParameters, openConnectionParameters);
            }

            CredentialResolver c = CredentialTypeManager.ResolveCredentials(myowner, owner, destination, base.CredentialResolveMode, true, null, null);
            // A null resolver from ResolveCredentials makes Execute return false.
            if (c == null)
            {
                return false;
            }

            UserName = c.UserName;
            Domain = c.Domain;
            Password = c.Password;
            AssociatedEmail = c.AssociatedEmail;
            UPN = c.UPN;

            // OTPInfo is replaced only when the resolved one is present and not empty, so any
            // value already held is kept otherwise.
            if (c.OTPInfo?.IsEmpty() == false)
            {
                this.OTPInfo = c.OTPInfo;
            }

            PAMAccountID = c.PAMAccountID;
            PAMFolderID = c.PAMFolderID;
            PAMDataSource = c.PAMDataSource;
			CanUseInsecure = c.CanUseInsecure;
			CanViewPassword = c.CanViewPassword;
            CanUsePassword = c.CanUsePassword;
            return true;
        }

        public override bool HasPromptForCredentials(Connection connection)
        {
            Connection owner;

            // Unlike Execute, this lookup goes through the private vault engine and ignores the
            // gateway, VPN and tool IDs; only data entries use their DataEntry ID.
            if (connection.ConnectionType == ConnectionType.DataEntry)
                owner = EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.DataEntry.PersonalConnectionID);
            else
                owner = EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.PersonalConnectionID);

            if (owner == null)
                return false;

            return ConnectionTypeManager.GetHostHasPromptForCredentials(owner);
        }
    }
}
