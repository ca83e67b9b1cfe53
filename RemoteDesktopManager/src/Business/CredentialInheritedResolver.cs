/*
 * Resolves the credentials a connection inherits from its ancestor groups and stores them on the
 * resolver's own properties (UserName, Domain, Password, DataPrivateKey and the permission flags).
 * Execute and HasPromptForCredentials both get the group chain from
 * GroupConnectionTypeManager.GetInheritedGroups and walk it from the last index down to zero; the
 * first group that has a credential ID, a user name, a password or an override decides the
 * outcome. Execute hands off to CredentialPAMCredentialResolver for one credential ID, copies
 * values stored directly on the group when the ID is empty, and otherwise runs SetPrivateKey and
 * then CredentialTypeManager.PrepareCredentials. HasPromptForCredentials reads
 * CurrentResolverEngine, which Execute sets.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class CredentialInheritedResolver : CredentialResolver
    {
        
        
        /// <summary>
        /// Always passes CredentialResolveMode.ConnectionInitialization to the base resolver;
        /// Execute reuses that mode when it delegates or prepares credentials.
        /// </summary>
        public CredentialInheritedResolver(CredentialsConnection credentialsConnection) : base(credentialsConnection, CredentialResolveMode.ConnectionInitialization)
        {
            
        }

        /// <summary>
        /// Returns true whenever no group supplies credentials, and also after copying credentials
        /// from the first group that does. Only the delegated resolver's result can make it return
        /// false.
        /// </summary>
        public override bool Execute(Connection credConnection, Connection owner, CredentialRepositoryDestination destination, ConnectionEngine engine, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null)
        {
            // Stored so that a later HasPromptForCredentials call can reach the engine context for
            // override checks.
            CurrentResolverEngine = engine;

            // When an RDP owner goes through an RD Gateway, the gateway's inherit mode replaces
            // the owner's CredentialInheritedMode. This writes to the owner object itself, so the
            // change outlasts the call.
            if ((owner.ConnectionType == ConnectionType.RDPConfigured || (owner.ConnectionType == ConnectionType.RDPEmbedded && destination == CredentialRepositoryDestination.Client)) && owner.RDP != null && owner.RDP.GatewayUsageMethod == RDPGatewayUsageMethod.UseRDGateway)
            {
                owner.CredentialInheritedMode = owner.RDP.GatewayCredentialInheritedMode;
            }
            
            bool includeParent = true;
            // Only CurrentConnectionOnly excludes the parent groups. Inherit and any other value
            // keep includeParent true.
            switch (owner.CredentialInheritedMode)
            {
                case CredentialInheritedMode.Inherit:
                    break;
                case CredentialInheritedMode.CurrentConnectionOnly:
                    includeParent = false;
                    break;
            }

            var groups = GroupConnectionTypeManager.GetInheritedGroups(owner, includeParent);

            // Walks from the end of the array back to index 0 and returns at the first qualifying
            // group. For example, with three groups where group 2 is null and group 1 has only a
            // user name, group 1 supplies the credentials and group 0 is never read.
            for (int i = groups.Length - 1; i > -1; i--)
            {
                var group = groups[i];

                if (group != null)
                {                   
                    CredentialInfo cred = GetCredentialInfo(group);

                    // A group qualifies if it names a credential entry, holds a user name or
                    // password of its own, or has a credentials override in the engine context.
                    // Anything else is skipped.
                    if (!string.IsNullOrEmpty(group.CredentialConnectionID) || !string.IsNullOrEmpty(cred.UserName) || !string.IsNullOrEmpty(cred.Password) || ConnectionOverrideManager.HasCredentialsOverride(group, engine.Context))
                    {
                        // A group with this particular credential ID is passed over unless a
                        // credentials override applies to it.
                        if (group.CredentialConnectionID != "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF" || ConnectionOverrideManager.HasCredentialsOverride(group, engine.Context))
                        {
                            Connection cloneGroup = group.Clone();

                            // Overrides are applied to the clone, not to the group from
                            // GetInheritedGroups. The credential info is then read again, so the
                            // values from the override take the place of the ones read at the top
                            // of the loop.
                            if (ConnectionOverrideManager.HasOverride(cloneGroup, engine.Context))
                            {
                                ConnectionOverrideManager.ApplyOverride(cloneGroup, OverrideMode.Credentials, true);

                                cred = GetCredentialInfo(cloneGroup); 
                            }

                            // For this credential ID the whole job goes to
                            // CredentialPAMCredentialResolver with the same mode, parameters and
                            // engine. Its user, domain, password, account, folder, data source and
                            // permission values are copied here, and its return value becomes the
                            // result. AssociatedEmail, UPN and DataPrivateKey are not copied on
                            // this path.
                            if (cloneGroup.CredentialConnectionID == "56EDBCA3-E76A-457B-8F6A-6B78F3D084CE")
                            {
                                CredentialPAMCredentialResolver credPAMCredentialResolver = new CredentialPAMCredentialResolver(cloneGroup.Credentials);
                                credPAMCredentialResolver.CredentialResolveMode = CredentialResolveMode;
                                bool executePAM = credPAMCredentialResolver.Execute(cloneGroup, owner, destination, engine, resolveParameters, null);

                                UserName = credPAMCredentialResolver.UserName;
                                Domain = credPAMCredentialResolver.Domain;
                                Password = credPAMCredentialResolver.Password;
                                PAMAccountID = credPAMCredentialResolver.PAMAccountID;
                                PAMFolderID = credPAMCredentialResolver.PAMFolderID;
                                PAMDataSource = credPAMCredentialResolver.PAMDataSource;
                                CanUseInsecure = credPAMCredentialResolver.CanUseInsecure;
                                CanViewPassword = credPAMCredentialResolver.CanViewPassword;
                                CanUsePassword= credPAMCredentialResolver.CanUsePassword;

                                return executePAM;
                            }
                    
                            // An empty ID means the group passed the check at 48 on its own user
                            // name, password or override. Its values are used as they are, and no
                            // lookup or private-key step takes place.
                            if (string.IsNullOrEmpty(cloneGroup.CredentialConnectionID))
                            {
                                if (cloneGroup.DomainOverrideType == DomainOverrideType.UseGroupDomain)
                                {
                                    cred.Domain = cloneGroup.MetaInformation.Domain;
                                }
                    
                                SetCredentialValues(cred);
                    
                                return true;
                            }

                            // Runs before PrepareCredentials. SetPrivateKey may fill
                            // DataPrivateKey, and SetCredentialValues below only builds a key
                            // while DataPrivateKey is still null, so a key set here wins. For
                            // external credentials it also empties
                            // cloneGroup.CredentialConnectionID before the prepare call.
                            SetPrivateKey(cloneGroup);

                            if (resolveParameters == null)
                            {
                                resolveParameters = new CredentialResolveParameters();
                            }

                            // If the caller passed in a parameter object, this changes that
                            // object, so the caller sees InheritingConnection set to the owner
                            // afterwards.
                            resolveParameters.InheritingConnection = owner;

                            // Always prepares against CredentialRepositoryDestination.Local,
                            // whatever destination Execute was given. The credential info is read
                            // again afterwards so it carries the resolved values.
                            CredentialTypeManager.PrepareCredentials(cloneGroup, cloneGroup.CredentialConnectionID, CredentialRepositoryDestination.Local, cloneGroup.CredentialPrivateVaultSearchString, CredentialResolveMode, resolveParameters);
                            cred = GetCredentialInfo(cloneGroup);

                            // The group's domain is applied after the resolved credentials are
                            // read, so it replaces any domain that PrepareCredentials produced.
                            if (cloneGroup.DomainOverrideType == DomainOverrideType.UseGroupDomain)
                            {
                                cred.Domain = cloneGroup.MetaInformation.Domain;
                            }

                            SetCredentialValues(cred);

                            return true;
                        }
                    }
                }
            }

            // Reached when the array is empty or no group qualifies. The resolver's credential
            // properties then stay as they were before the call.
            return true;
        }

        /// <summary>
        /// Mirrors Execute's group walk but returns the prompt setting of the first qualifying
        /// group instead of resolving credentials. It returns true when none qualify.
        /// </summary>
        public override bool HasPromptForCredentials(Connection connection)
        {
            bool includeParent = true;

            switch (connection.CredentialInheritedMode)
            {
                case CredentialInheritedMode.Inherit:
                    break;
                case CredentialInheritedMode.CurrentConnectionOnly:
                    includeParent = false;
                    break;
            }

            var groups = GroupConnectionTypeManager.GetInheritedGroups(connection, includeParent);

            for (int i = groups.Length - 1; i > -1; i--)
            {
                var group = groups[i];

                if (group != null)
                {
                    // Unlike Execute, this reads GroupDetails.UserName and Password directly and
                    // checks HasOverride instead of HasCredentialsOverride. It never calls
                    // GetCredentialInfo, so no password resolution happens here.
                    if (!string.IsNullOrEmpty(group.CredentialConnectionID) || !string.IsNullOrEmpty(group.GroupDetails.UserName) || !string.IsNullOrEmpty(group.GroupDetails.Password) || ConnectionOverrideManager.HasOverride(group, CurrentResolverEngine.Context))
                    {
                        if (group.CredentialConnectionID != "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF" || ConnectionOverrideManager.HasCredentialsOverride(group, CurrentResolverEngine.Context))
                        {
                            var cloneGroup = group.Clone();

                            // The override check runs on the original group, while the override
                            // itself is applied to the clone that the prompt check receives.
                            if (ConnectionOverrideManager.HasOverride(group, CurrentResolverEngine.Context))
                            {
                                ConnectionOverrideManager.ApplyOverride(cloneGroup, OverrideMode.Credentials, true);
                            }

                            return Kernel.ConnectionTypeService.GetHostHasPromptForCredentials(cloneGroup);
                        }
                            
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a CredentialInfo snapshot from one connection. CanViewPassword and CanUsePassword
        /// are never assigned, so they keep whatever value a new CredentialInfo starts with.
        /// </summary>
        private CredentialInfo GetCredentialInfo(Connection clone)
        {
            CredentialInfo cred = new CredentialInfo();

            // When IsBrarovan is set, passwords are resolved on the passed connection before any
            // field is read, so the password copied below is the resolved one.
            if (DataSourceManager.IsBrarovan)
            {
                EngineCurrencyManager.CurrentUIEngine.DataSource.ResolvePasswords(clone);
            }

            cred.AssociatedEmail = clone.MetaInformation.AssociatedEmail;
            cred.UPN = clone.MetaInformation.UPN;
            cred.PrivateKeyFileName = clone.Credentials.PrivateKeyFileName;
            cred.PrivateKeyData = clone.Credentials.PrivateKeyData;
            cred.PrivateKeyPassPhrase = clone.Credentials.PrivateKeyPassPhrase;
            cred.PrivateKeyPromptForPassPhrase = clone.Credentials.PrivateKeyPromptForPassPhrase;
            cred.PrivateKeyType = (int)clone.Credentials.PrivateKeyType;
            cred.CanUseInsecure = clone.Credentials.CanUseInsecure;

            // Active Directory groups keep their credentials in GroupDetails. The exception is the
            // GroupFilterADUser type, which, like every other connection type, uses the Host
            // fields.
            if (clone.ConnectionType == ConnectionType.ActiveDirectoryGroup && clone.GroupDetails.GroupType !=GroupConnectionType.GroupFilterADUser)
            {
                cred.UserName = clone.GroupDetails.UserName;
                cred.Domain= clone.GroupDetails.Domain;
                cred.Password = clone.GroupDetails.Password;
            }
            else
            {
                cred.UserName = clone.HostUserName;
                cred.Domain = clone.HostDomain;
                cred.Password = clone.HostPassword;
            }

            return cred;
        }

        /// <summary>
        /// Copies a snapshot onto the resolver's properties. A null snapshot leaves every property
        /// unchanged.
        /// </summary>
        private void SetCredentialValues(CredentialInfo info)
        {
            if (info == null)
                return;

            UserName = info.UserName;
            Domain = info.Domain;
            Password = info.Password;
            AssociatedEmail = info.AssociatedEmail;
            UPN = info.UPN;

            // The private key is filled only when none is set yet, so a key produced by
            // SetPrivateKey or by an earlier resolution is kept.
            if (DataPrivateKey == null)
            {
                var privatekey = new DataPrivateKey
                {
                    PrivateKeyFileName = info.PrivateKeyFileName,
                    PrivateKeyData = info.PrivateKeyData,
                    PrivateKeyPassPhrase = info.PrivateKeyPassPhrase,
                    PrivateKeyPromptForPassPhrase = info.PrivateKeyPromptForPassPhrase,
                    PrivateKeyType = (PrivateKeyType)info.PrivateKeyType
                };

                DataPrivateKey = privatekey;
            }

            CanUseInsecure = info.CanUseInsecure;
            CanViewPassword = info.CanViewPassword;
            CanUsePassword = info.CanUsePassword;
        }

        /// <summary>
        /// Picks the connection to draw a private key from, based on CredentialConnectionID. The
        /// method returns without changing anything unless that connection exists and is of type
        /// CredentialPrivateKey.
        /// </summary>
        private void SetPrivateKey(Connection connection)
        {
            Connection personalConnection = null;

            if (connection.CredentialConnectionID == "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC")
            {
                // Personal Vault Search
                string dynamicMatchingName = connection.CredentialPrivateVaultSearchString;
                // Variables in the search string are expanded against this connection before the
                // lookup. If no entry matches, PersonalConnectionID is set to null, and the lookup
                // further down then uses that null ID.
                dynamicMatchingName = VariableManager.ReplaceVariables(dynamicMatchingName, connection, toClipboard: true);

                var privateVaultSearchParameter = new PrivateVaultSearchParameter();
                privateVaultSearchParameter.SearchString = dynamicMatchingName;
                privateVaultSearchParameter.ConnectionTypes =
                    new[] {ConnectionType.CredentialPrivateKey};

                var connectionID = PrivateConnectionManager.FindConnectionIDByName(privateVaultSearchParameter);

                string id = connectionID?.GetConnectionID();
                connection.PersonalConnectionID = id;
            }


            // Two IDs fetch from the private vault by PersonalConnectionID, two create one from
            // TemplateService, and one wraps the connection's own credentials. Two IDs select
            // nothing, and any other ID is looked up in the data source engine.
            switch (connection.CredentialConnectionID)
            {
                case "245A4245-48E7-4DF5-9C4C-11861D8E1F81":
                    personalConnection =  EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.PersonalConnectionID);
                    break;
                case "9F3C3BCF-068A-4927-B996-CA52154CAE3B":
                    personalConnection =  TemplateService.CreateMyPersonalCredentials();
                    break;
                case "0BCD4B51-1E29-4FCF-9B01-15684E1FA033":
                    personalConnection =  TemplateService.CreateMyPrivilegedAccount();
                    break;
                case "0C0C8D0A-CE6D-40E7-84D0-343D488E2DBA":
                    // Builds a throwaway private-key connection from a clone of the connection's
                    // own credentials, so the CredentialType branch below handles it.
                    personalConnection = new Connection { ConnectionType = ConnectionType.CredentialPrivateKey };
                    personalConnection.Credentials = connection.Credentials.Clone();
                    personalConnection.Credentials.CredentialType = CredentialResolverConnectionType.CredentialPrivateKey;

                    break;
                case "88E4BE76-4C5B-4694-AA9C-D53B7E0FE0DC":
                    personalConnection = EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.PersonalConnectionID);
                    break;
                case "B87B29D9-9239-4D7B-86D8-9B53DCD3BA9F":
                    break;
                case "1310CF82-6FAB-4B7A-9EEA-3E2E451CA2CF":
                    break;
                default:
                    personalConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.CredentialConnectionID);
                    break;
            }

            if (personalConnection == null)
                return;


            if (personalConnection.ConnectionType != ConnectionType.CredentialPrivateKey)
                return;

            if (personalConnection.Credentials.CredentialType == CredentialResolverConnectionType.CredentialPrivateKey)
            {
                // Serialising, replacing variables and deserialising applies variable substitution
                // to every serialised field of the key entry in one pass. The result is a new
                // instance, not the stored entry.
                personalConnection = SerializationManager.LoadObjectFromString<Connection>(VariableManager.ReplaceVariables(SerializationManager.SaveObjectToString(personalConnection), connection, 0, true));

                // Do not call SetPrivateKey here, it would loop infinitely for linked credentials.

                var overRide = ConnectionManager.DataSource.Context.UserOverride.GetConnectionOverride(personalConnection, OverrideMode.Credentials);

                // A user credentials override takes precedence over the entry's own key. The
                // override either names a ready connection or supplies the fields needed to build
                // and prepare one.
                if (overRide != null)
                {
                    if (overRide.CredentialsConnection != null)
                    {
                        var dataPrivateKey = overRide.CredentialsConnection.Credentials.ToPrivateKey();
                        DataPrivateKey = dataPrivateKey;
                    }
                    else
                    {
                        // Rebuilds a private-key connection from the override's stored references
                        // so that ConnectionManager.Prepare can resolve them before the key is
                        // extracted.
                        Connection conn = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.CredentialPrivateKey);
                        conn.CredentialConnectionID = overRide.CredentialConnectionID;
                        conn.CredentialConnectionGroup = overRide.CredentialConnectionGroup;
                        conn.CredentialDynamicDescription = overRide.CredentialDynamicDescription;
                        conn.CredentialDynamicValue = overRide.CredentialDynamicValue;
                        conn.PersonalConnectionID = overRide.PersonalCredentialConnectionID;
                        conn.PamCredentialID = overRide.PamCredentialId;
                        conn.PamCredentialVaultID = overRide.PamCredentialVaultId;
                        conn.PamCredentialName = overRide.PamCredentialName;
                        conn.Credentials = overRide.Credentials;

                        var dataPrivateKey = ConnectionManager.Prepare(conn).Credentials.ToPrivateKey();
                        DataPrivateKey = dataPrivateKey;

                    }
                }
                else
                {
                    var dataPrivateKey = personalConnection.Credentials.ToPrivateKey();
                    DataPrivateKey = dataPrivateKey;
                }

                return;
            }

            /* external credential*/

            if (PrivateKeyManager.IsExternalCredential(personalConnection))
            {
                // Resolves the external entry against a clone of the connection with a reset
                // modified ID. The resolved user, domain and password go into the key's override
                // fields next to the key data.
                CredentialInfo info = CredentialTypeManager.GetCredentialResolved(connection.Clone(resetModifiedId:true), personalConnection.IDString, CredentialRepositoryDestination.Local, CredentialResolveMode);

                DataPrivateKey privateKey = new DataPrivateKey();
                privateKey.PrivateKeyOverridePassword = info.Password;
                privateKey.PrivateKeyOverrideUsername = info.UserName;
                privateKey.PrivateKeyOverrideDomain = info.Domain;
                privateKey.PrivateKeyConnectionID = info.PrivateKeyConnectionID;
                privateKey.PrivateKeyFileName = info.PrivateKeyFileName;
                privateKey.PrivateKeyData = info.PrivateKeyData;
                privateKey.PrivateKeyPassPhrase = info.PrivateKeyPassPhrase;
                privateKey.PrivateKeyPromptForPassPhrase = info.PrivateKeyPromptForPassPhrase;
                privateKey.PrivateKeyType = (PrivateKeyType)info.PrivateKeyType;

                DataPrivateKey = privateKey;

                // Clearing the ID makes Execute's following PrepareCredentials call run with an
                // empty credential ID on this connection.
                connection.CredentialConnectionID = string.Empty;
            }

        }
    }
}
