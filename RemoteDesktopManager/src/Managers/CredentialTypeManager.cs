/*
 * Keeps a registry of credential resolver descriptors, filled once by the static constructor, and
 * uses it to turn a connection's credential link into concrete user name, domain, password, OTP
 * and private-key values. Find matches a type and subtype against that registry and returns a
 * descriptor bound to an engine; GetResolver and ResolveCredentials build on it to create and run
 * a resolver. GetCredentialResolved is the central path: it may prompt for or create a credential,
 * sends special link IDs to dedicated resolvers, and otherwise loads the linked entry with rights
 * checks, variable replacement and user overrides before filling a CredentialInfo.
 * PrepareCredentials calls it and writes the values into the fields of the chosen destination,
 * clearing the link there. Other helpers walk overrides and inherited groups to find the effective
 * credential without running a resolver.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Class CredentialTypeManager.
    /// </summary>
    public static class CredentialTypeManager
    {
        /// <summary>
        /// Registry shared by every lookup in this class. The static constructor fills it once, in
        /// registration order, and nothing here removes entries. Find returns the first entry whose
        /// type and subtype match, so a later descriptor with the same pair would never be reached.
        /// </summary>
        private static readonly List<CredentialResolverConnectionTypeDescriptor> descriptors = new List<CredentialResolverConnectionTypeDescriptor>();

        /// <summary>Gets the supported.</summary>
        public static CredentialResolverConnectionTypeDescriptor[] Descriptors => descriptors.ToArray();

        /// <summary>Determines whether the specified connection is supported.</summary>
        /// <param name="connection">The connection.</param>
        public static bool IsSupported(CredentialsConnection connection)
        {
            // The descriptor is looked up from the credential settings' own type and subtype. A
            // missing descriptor short-circuits to false before SupportService is consulted, so an
            // unregistered type is never reported as supported.
            var descriptor = Find(connection.CredentialType, connection.ConnectionSubType);

            return descriptor != null && SupportService.IsSupported(descriptor);
        }

        /// <summary>Determines whether the specified CredentialResolverConnectionType is supported.</summary>
        /// <param name="type">The Type.</param>
        /// <param name="subType"></param>
        public static bool IsSupported(CredentialResolverConnectionType type, string subType)
        {
            // Same check as the overload above, for callers that hold only a type and subtype
            // rather than a credential settings object.
            var descriptor = Find(type, subType);

            return descriptor != null && SupportService.IsSupported(descriptor);
        }


        /// <summary>
        /// Runs once, before the first use of any static member, so the registry is already
        /// populated when Find, IsSupported or Descriptors is first reached.
        /// </summary>
        static CredentialTypeManager()
        {
            Load();
        }

        /// <summary>
        /// Applies the credential entry.
        /// </summary>
        /// <param name="credential">The source.</param>
        /// <param name="currentConnection">The current connection.</param>
        public static void ApplyCredentialEntry(Connection credential, Connection currentConnection)
        {
            // A null target is ignored. The credential argument is dereferenced for its ID below,
            // so callers must pass one.
            if (currentConnection == null) return;

            //We clear current credential to be override all file with a new one
            currentConnection.ClearCredential();

            // An entry with this one fixed ID is not linked: its host user name, domain and
            // password are copied into the target and the link ID is emptied. Any other credential
            // is linked by its ID string instead, and the target's own host values stay as
            // ClearCredential left them.
            if (credential.ID == Guid.Parse("2904ECF2-D3B5-4912-95DC-93F091CA032D"))
            {
                //We copy to avoid broken link
                currentConnection.CredentialConnectionID = string.Empty;

                currentConnection.HostUserName = credential.HostUserName;
                currentConnection.HostDomain = credential.HostDomain;
                currentConnection.HostPassword = credential.HostPassword;
            }
            else
            {
                //We link
                currentConnection.CredentialConnectionID = credential.IDString;
            }
        }

        /// <summary>Browses the dynamic value.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="credential">The credential.</param>
        /// <param name="credentialDynamicValue">The credential dynamic value.</param>
        /// <param name="credentialDynamicDescription"></param>
        /// <returns>CredentialDynamicParameterBrowseResult.</returns>
        public static CredentialDynamicParameterBrowseResult BrowseDynamicValue(Connection connection, Connection credential, string credentialDynamicValue, string credentialDynamicDescription)
        {
            // Find gives null for a null entry or one that is not of the Credential type; then
            // nothing is browsed and null is returned to the caller.
            var descriptor = Find(credential);
            if (descriptor == null) return null;

            // The credential entry's passwords are resolved before the descriptor browses, so the
            // browse runs on the entry after that step.
            ActionManager.ResolvePasswords(credential);

            return descriptor.BrowseDynamicValue(connection, credential, credentialDynamicValue, credentialDynamicDescription);
        }

        /// <summary>Finds a the credential descriptor for the connection.</summary>
        /// <param name="engine"></param>
        /// <param name="connection">The connection.</param>
        /// <returns>CredentialResolverConnectionTypeDescriptor.</returns>
        public static CredentialResolverConnectionTypeDescriptor Find(Connection connection, ConnectionEngine engine = null)
        {
            // Only entries of the Credential connection type map to a descriptor; null or any
            // other type gives null without touching the registry.
            if (connection == null || connection.ConnectionType != ConnectionType.Credential)
                return null;

            // The engine argument is passed through; when it is null the overload below
            // substitutes the current UI engine.
            return Find(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType, engine);
        }

        /// <summary>Finds the specified credential descriptor for the connection type.</summary>
        /// <param name="connectionType">Type of the connection.</param>
        /// <param name="connectionSubType">.</param>
        /// <param name="engine">.</param>
        /// <returns>EntryManager.EntryDescriptorProxy.</returns>
        public static CredentialResolverConnectionTypeDescriptor Find(CredentialResolverConnectionType connectionType, string connectionSubType, ConnectionEngine engine = null)
        {
            // With no engine given, the current UI engine is used. Whichever engine ends up here
            // is set on the descriptor that is returned.
            if (engine == null)
            {
                engine = EngineCurrencyManager.CurrentUIEngine;
            }

            foreach (var tmp in descriptors)
            {
                // Subtypes are compared with null and empty treated as equal and case ignored.
                // Example: an entry subtype of null matches a descriptor with an empty subtype,
                // and "abc" matches "ABC"; the type itself must be equal.
                if (tmp.ConnectionType == connectionType && StringUtils.NullToEmpty(tmp.SubType).Equals(StringUtils.NullToEmpty(connectionSubType), StringComparison.OrdinalIgnoreCase))
                {
                    // The registered entry is not handed out itself; the caller receives what
                    // NewInstance yields, and Engine is set on that object rather than on the list
                    // entry.
                    var descriptor = (CredentialResolverConnectionTypeDescriptor)tmp.NewInstance();
                    descriptor.Engine = engine;

                    return descriptor;
                }
            }

            // No matching type and subtype pair gives null, which the callers in this class treat
            // as unsupported, unresolvable or empty.
            return null;
        }

        /// <summary>
        /// Gets the connection string.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>DataConnectionString.</returns>
        public static DataConnectionString GetConnectionString(Connection connection)
        {
            // Null entries and entries that are not of the Credential type have no connection
            // string; otherwise the credential settings build it.
            if (connection == null) return null;
            if (connection.ConnectionType != ConnectionType.Credential) return null;

            return connection.Credentials.ToConnectionString();
        }

        /// <summary>Gets the credential resolved.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="credentialConnectionID">The credential connection i d.</param>
        /// <param name="destination"></param>
        /// <param name="credentialResolveMode"></param>
        /// <param name="resolveParameters"></param>
        /// <param name="openConnectionParameters"></param>
        /// <param name="credentialsResult"></param>
        /// <returns>CredentialInfo.</returns>
        public static CredentialInfo GetCredentialResolved(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, CredentialResolveMode credentialResolveMode = CredentialResolveMode.Resolve, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null, CredentialsResult credentialsResult = null)
        {
            // A null connection or an empty link ID returns null at once, before any prompt,
            // lookup or change to the connection.
            if (connection == null)
            {
                return null;
            }

            if (String.IsNullOrEmpty(credentialConnectionID))
            {
                return null;
            }

            // A default parameter object is created so later code can read Mode and attach
            // PamOpenParameters without checking for null. A caller that passed null never sees
            // what is attached to it.
            if (openConnectionParameters == null)
            {
                openConnectionParameters = new OpenConnectionParameter();
            }

            // Holds a credential that was chosen in a list or created during prompting. When it is
            // set, its ID replaces the incoming link ID before the resolver switch.
            Connection credential = null;

            // Starts as the incoming ID; it changes only when a credential was chosen or created
            // below.
            string credentialConnectionIDResolved = credentialConnectionID;

            // A linked personal credential counts as personal for the prompt check below, and also
            // sends prompting into the private vault search handling instead of the group lookup.
            bool isLinkedUserVaultWithEmptyCredentials = credentialConnectionID == ConnectionGuid.CredLinkedPersonalCredentials;

            bool promptForUserVaultSearch;

            // Pairs the connection with its engine; its role, data source and default engine are
            // used for the main vault search, the rights checks and the lookup of a linked entry.
            var connectionAndEngine = EngineCurrencyManager.EngineOrDefault(connection);

            // Personal credentials, linked or not, need a prompt only while the personal ID for
            // this destination is still the empty GUID string. VPN, gateway and data entries keep
            // their own personal ID; every other destination reads the entry-level one.
            switch (destination)
            {
                case CredentialRepositoryDestination.VPN:
                    promptForUserVaultSearch = (credentialConnectionID == ConnectionGuid.CredPersonalCredentials || isLinkedUserVaultWithEmptyCredentials) && connection.VPN.PersonalConnectionID == GuidExtensions.EmptyGuidString;
                    break;
                case CredentialRepositoryDestination.Gateway:
                    promptForUserVaultSearch = (credentialConnectionID == ConnectionGuid.CredPersonalCredentials || isLinkedUserVaultWithEmptyCredentials) && connection.RDP.GatewayPersonalConnectionID == GuidExtensions.EmptyGuidString;
                    break;
                case CredentialRepositoryDestination.DataEntry:
                    promptForUserVaultSearch = (credentialConnectionID == ConnectionGuid.CredPersonalCredentials || isLinkedUserVaultWithEmptyCredentials) && connection.DataEntry.PersonalConnectionID == GuidExtensions.EmptyGuidString;
                    break;
                default:
                    promptForUserVaultSearch = (credentialConnectionID == ConnectionGuid.CredPersonalCredentials || isLinkedUserVaultWithEmptyCredentials) && connection.PersonalConnectionID == GuidExtensions.EmptyGuidString;
                    break;
            }

            // Prompting starts when the link is the empty GUID string, except for the ZeroTrust
            // destination that PrepareCredentialsDomainOnly passes, or when a personal ID is still
            // missing. Since && binds tighter than ||, ZeroTrust exempts only the empty-GUID case;
            // a missing personal ID still prompts there.
            if (credentialConnectionID == GuidExtensions.EmptyGuidString && destination != CredentialRepositoryDestination.ZeroTrust || promptForUserVaultSearch)
            {

                // The group narrows the selection list. It stays empty for linked personal
                // credentials and for destinations the switch does not name, such as SendKey or
                // Telnet, so those pass an empty group to the search.
                var credentialConnectionGroup = "";

                if (!isLinkedUserVaultWithEmptyCredentials)
                {
                    switch (destination)
                    {
                        // Connection and IGEL share the entry-level group; every other destination
                        // named here reads the group stored on its own settings block.
                        case CredentialRepositoryDestination.Connection:
                        case CredentialRepositoryDestination.IGEL:
                            credentialConnectionGroup = connection.CredentialConnectionGroup;
                            break;
                        case CredentialRepositoryDestination.VPN:
                            credentialConnectionGroup = connection.VPN.CredentialConnectionGroup;
                            break;
                        case CredentialRepositoryDestination.Gateway:
                            credentialConnectionGroup = connection.RDP.GatewayCredentialConnectionGroup;
                            break;
                        case CredentialRepositoryDestination.DataEntry:
                            credentialConnectionGroup = connection.DataEntry.CredentialConnectionGroup;
                            break;
                        case CredentialRepositoryDestination.Tools:
                            credentialConnectionGroup = connection.Tools.CredentialConnectionGroup;
                            break;
                    }
                }
                else
                {
                    //Handle private vault
                    if (!String.IsNullOrEmpty(connection.CredentialPrivateVaultSearchString) && OptionManager.Options.EmptyUserVaultSearchPromptForCredentials != EmptyUserVaultSearchPromptForCredentials.IgnoreConnectionOpen)
                    {
                        // This private vault branch runs only with a search string set and the
                        // option not set to IgnoreConnectionOpen. In None mode no dialog can be
                        // shown, so the entry's link is cleared instead.
                        if (credentialResolveMode != CredentialResolveMode.None)
                        {
                            // The option decides which dialog is shown. A declined dialog throws
                            // UserCancelConnectionException, which stops the open rather than
                            // returning null.
                            switch (OptionManager.Options.EmptyUserVaultSearchPromptForCredentials)
                            {
                                // Yes only breaks out of the switch, so control reaches the normal
                                // selection list below with credential still null; any other
                                // answer cancels.
                                case EmptyUserVaultSearchPromptForCredentials.PromptAskYesToSearchForWithoutSearch:
                                    {
                                        var dialogResult = UIManager.ShowYesNoQuestionMessage(String.Format(MsgResources.UnableToFindThePrivateVaultCredentialXDoYouWantToSelectAnotherCredential, connection.CredentialPrivateVaultSearchString));

                                        if (dialogResult == DialogResult.Yes)
                                        {
                                            break;
                                        }

                                        throw new UserCancelConnectionException();
                                    }
                                case EmptyUserVaultSearchPromptForCredentials.PromptAskWithSearchCreateOrSelectWithoutSearch:
                                    {
                                        // Yes creates a credential named after the search string;
                                        // No leaves credential null so the selection list is shown
                                        // next; any other result, such as Cancel or closing the
                                        // box, cancels the open.
                                        var dialogResult = UIService.ShowYesNoCancelMessage(ImageResources.GetSvgLargeImage(SvgNames.Credentials, ImagePaletteType.Light), string.Format(MsgResources.UnableToFindThePrivateVaultCredentialXDoYouWantToCreateOrSelectACredential, connection.CredentialPrivateVaultSearchString), UIResources.butCreateMissingCredential, UIResources.butSelectAnotherCredential);

                                        if (dialogResult != DialogResult.Yes && dialogResult != DialogResult.No)
                                        {
                                            throw new UserCancelConnectionException();
                                        }

                                        if (dialogResult == DialogResult.Yes)
                                        {
                                            // The new entry carries the searched name, the
                                            // Credential type and the private vault's repository
                                            // ID, and is flagged private.
                                            credential = new Connection
                                            {
                                                Name = connection.CredentialPrivateVaultSearchString,
                                                ConnectionType = ConnectionType.Credential,
                                                RepositoryID = EngineCurrencyManager.PrivateVaultEngine.RepositoryID,
                                                IsPrivate = true
                                            };
                                            // Added to the store at once; its IDString then
                                            // becomes the resolved link ID, so the switch below
                                            // treats it as a linked entry.
                                            ActionManager.AddConnection(credential, false, true);
                                        }

                                        break;
                                    }

                                case EmptyUserVaultSearchPromptForCredentials.PromptAskWithSearchCreteOrDoNotCreateNew:
                                    {
                                        // Only Yes goes on to create the credential; any other
                                        // answer cancels the open.
                                        var dialogResult = UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.UnableToFindThePrivateVaultCredentialXDoYouWantToCreateANewCredential, connection.CredentialPrivateVaultSearchString));

                                        if (dialogResult != DialogResult.Yes)
                                        {
                                            throw new UserCancelConnectionException();
                                        }

                                        credential = new Connection
                                        {
                                            Name = connection.CredentialPrivateVaultSearchString,
                                            ConnectionType = ConnectionType.Credential,
                                            RepositoryID = EngineCurrencyManager.PrivateVaultEngine.RepositoryID,
                                            IsPrivate = true
                                        };

                                        ActionManager.AddConnection(credential, false, true);

                                        break;
                                    }
                            }
                        }
                        else
                        {
                            // No dialog is possible in None mode, so the entry's link is cleared.
                            // The local credentialConnectionID keeps its old value for the rest of
                            // this call.
                            connection.CredentialConnectionID = string.Empty;
                        }

                    }
                }

                //Normal resolving
                if (openConnectionParameters.Mode == OpenConnectionMode.CredentialUserVaultSearch)
                {
                    // User vault search mode always shows the list, replacing any credential
                    // created above. A private entry lists from the private vault with the main
                    // vault hidden; any other entry lists from the data source engine with the
                    // user vault hidden.
                    credential = SelectCredentialsFromList(connection.GetNameExpanded(), credentialConnectionGroup, connection.IsPrivate, false, connection, connection.IsPrivate, !connection.IsPrivate);
                }
                else if (openConnectionParameters.Mode == OpenConnectionMode.CredentialMainVaultSearch)
                {
                    // Main vault search resolves from a folder rather than a single entry. With no
                    // group, credentials are extracted from the root connection, in Resolve mode
                    // only when the role can execute that root; the method returns that result
                    // directly.
                    if (string.IsNullOrEmpty(credentialConnectionGroup))
                    {
                        return ConnectionManager.ExtractCredentials(connectionAndEngine.RootConnection, true, ToCredentialResolveMode(connectionAndEngine.Role.CanExecute(connectionAndEngine.RootConnection)), false, new CredentialResolveParameters { InheritingConnection = connection });
                    }

                    // An unknown group name returns null, so nothing is resolved. A found group is
                    // extracted the same way, with the execute right checked on the group.
                    var group = connectionAndEngine.FindConnectionGroup(credentialConnectionGroup, true);
                    if (group == null)
                    {
                        return null;
                    }
                    return ConnectionManager.ExtractCredentials(group, true, ToCredentialResolveMode(EngineCurrencyManager.EngineOrDefault(connection).Role.CanExecute(group)), false, new CredentialResolveParameters { InheritingConnection = connection });
                }
                else if (credential == null)
                {
                    // Reached only when no credential was created above. In None mode the link is
                    // cleared instead of showing a list.
                    if (credentialResolveMode != CredentialResolveMode.None)
                    {
                        bool dataSourceAllowCredentialRepositoryInPrivateVault = ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault;

                        // An entry counts as private when it, or its legacy parent, is private.
                        bool connectionOrParentAreInPrivateVault = connection.IsPrivate || connection.IsChildLegacy && connection.ParentLegacy.IsPrivate;

                        bool credentialIsPersonalCredentials = credentialConnectionID == ConnectionGuid.CredPersonalCredentials;

                        // The list is offered unless a private entry sits in a data source that
                        // forbids credential repositories in the private vault; personal
                        // credentials are exempt. Example: private entry, setting off, link not
                        // personal credentials, so the link is cleared and no list appears.
                        if (dataSourceAllowCredentialRepositoryInPrivateVault || !connectionOrParentAreInPrivateVault || credentialIsPersonalCredentials)
                        {
                            // promptForUserVaultSearch picks the private vault as the source, and
                            // the linked-personal flag narrows the list to data entries of the
                            // SecondaryCredential type.
                            credential = SelectCredentialsFromList(connection.GetNameExpanded(), credentialConnectionGroup, promptForUserVaultSearch, isLinkedUserVaultWithEmptyCredentials, connection);
                        }
                        else
                        {
                            connection.CredentialConnectionID = string.Empty;
                        }
                    }
                    else
                    {
                        // clear the empty guid so that the Personal Credentials 
                        // credential selection box be empty
                        connection.CredentialConnectionID = string.Empty;
                    }
                }
            }

            if (credential != null)
            {
                // A chosen or created credential replaces the incoming ID, so the switch below
                // sees that entry's ID instead of a special link GUID.
                credentialConnectionIDResolved = credential.IDString;
            }

            // Guards the case where the chosen credential has an empty ID string; nothing is
            // resolved then.
            if (String.IsNullOrEmpty(credentialConnectionIDResolved))
            {
                return null;
            }

            CredentialResolver resolver = null;
            // Filled in steps: some cases set fields directly, and a non-null resolver overwrites
            // them at the end.
            CredentialInfo result = new CredentialInfo();

            if (connectionAndEngine.DataSource.IsBrarovan)
            {
                connectionAndEngine.DataSource.ResolvePasswords(credential);
            }

            // Copy permission starts as allowed; only the linked-entry path below narrows it from
            // its security checks.
            bool resolvedCanCopy = true;
            // Set only for a linked entry; when a CredentialsResult is requested, it is cloned
            // into that result in place of the owner.
            Connection connectionUsed = null;

            // Special link IDs are matched on the upper-cased ID, so these cases are reached only
            // for ConnectionGuid constants that are themselves upper case; any other ID falls to
            // default and is looked up as an entry.
            switch (credentialConnectionIDResolved.ToUpper())
            {
                case ConnectionGuid.CredDefault:
                {
                    // Embedded credentials are round-tripped through a string with the owner's
                    // variables replaced, and the reloaded settings are assigned back onto the
                    // connection itself, so the expanded values stay on it after this call.
                    string json = SerializationManager.SaveObjectToString(connection.Credentials);
                    json = VariableManager.ReplaceVariables(json, connection, 0, true);
                    connection.Credentials = SerializationManager.LoadObjectFromString<CredentialsConnection>(json, resolveSensitive: false);

                    // These fields are set before resolving, so they remain in the result when
                    // ResolveCredentials returns null.
                    result.UserName = connection.Credentials.UserName;
                    result.Domain = connection.Credentials.Domain;
                    result.AssociatedEmail = connection.MetaInformation.AssociatedEmail;
                    result.UPN = connection.MetaInformation.UPN;

                    // Always runs in Resolve mode, whatever mode the caller passed in.
                    resolver = ResolveCredentials(connection, connection, destination, CredentialResolveMode.Resolve, true, resolveParameters, openConnectionParameters);

                    break;
                }
                // Each special link gets its own resolver over the owner's credential settings,
                // executed with the owner as both the credential and the owner entry; its return
                // value is not checked.
                case ConnectionGuid.CredMyPersonalCredential:
                    resolver = new CredentialMyPersonalCredentialResolver(connection.Credentials);
                    resolver.CredentialResolveMode = credentialResolveMode;
                    resolver.Execute(connection, connection, destination, connectionAndEngine, resolveParameters);
                    break;
                case ConnectionGuid.CredPersonalCredentials:
                    resolver = new CredentialPersonalCredentialResolver(connection.Credentials);
                    resolver.CredentialResolveMode = credentialResolveMode;
                    resolver.Execute(connection, connection, destination, connectionAndEngine, resolveParameters);
                    break;
                // The None resolver is not given the caller's resolve mode, unlike the other
                // special links.
                case ConnectionGuid.CredNone:
                    resolver = new CredentialNoneResolver(connection.Credentials);
                    resolver.Execute(connection, connection, destination, connectionAndEngine, resolveParameters);
                    break;
                case ConnectionGuid.CredLinkedInherit:
                    {
                        // An inherited mode of None is reported as Folder; the value is used only
                        // in the log message.
                        var inheritedMode = connection.CredentialInheritedMode == CredentialInheritedMode.None ? CredentialInheritedMode.Folder : connection.CredentialInheritedMode;

                        LogManager.LogConnectionInformation(new LogConnectionInformationInfo(connection, ConnectionManager.DataSourceID, connection.RepositoryID, String.Format(BusinessResources.LogMessage_InheritsCredentialFromX, LocalizationManager.GetEnumText(inheritedMode))), true);
                        resolver = new CredentialInheritedResolver(connection.Credentials);
                        resolver.CredentialResolveMode = credentialResolveMode;
                        // Only the inherit resolver receives the open parameters.
                        resolver.Execute(connection, connection, destination, connectionAndEngine, resolveParameters, openConnectionParameters);
                        break;
                    }
                case ConnectionGuid.CredLinkedParent:
                    resolver = new CredentialParentResolver(connection.Credentials);
                    resolver.CredentialResolveMode = credentialResolveMode;
                    resolver.Execute(connection, connection, destination, connectionAndEngine, resolveParameters);
                    break;
                // Linked personal credentials use the same resolver type as plain personal
                // credentials.
                case ConnectionGuid.CredLinkedPersonalCredentials:
                    resolver = new CredentialPersonalCredentialResolver(connection.Credentials);
                    resolver.CredentialResolveMode = credentialResolveMode;
                    resolver.Execute(connection, connection, destination, connectionAndEngine, resolveParameters);
                    break;
                case ConnectionGuid.CredPAM:
                    resolver = new CredentialPAMCredentialResolver(connection.Credentials);
                    resolver.CredentialResolveMode = credentialResolveMode;
                    resolver.Execute(connection, connection, destination, connectionAndEngine, resolveParameters);
                    break;
                case ConnectionGuid.CredMyPrivilegedAccount:
                    resolver = new CredentialMyPrivilegedAccountResolver(connection.Credentials);
                    resolver.CredentialResolveMode = credentialResolveMode;
                    resolver.Execute(connection, connection, destination, connectionAndEngine, resolveParameters);
                    break;
                default:

                    // Any other ID names a stored entry: it is looked up in the default engine and
                    // cloned, and a missing entry yields null through the ?. operator.
                    connectionUsed = connectionAndEngine.DefaultEngine.FindConnection(credentialConnectionIDResolved)?.Clone(true, true);

                    // The engine is taken from the found entry and may differ from the owner's
                    // engine; its role and security decide the rights checks below.
                    var credentialAndEngine = EngineCurrencyManager.EngineOrDefault(connectionUsed);

                    if (connectionUsed == null)
                    {
                        //Custom username and password for a user
                        if (credential == null || credential.Name != "Custom")
                        {
                            return null;
                        }

                        result.UserName = credential.Credentials.UserName;
                        result.Domain = credential.Credentials.Domain;
                        result.Password = credential.Credentials.Password;
                        result.AssociatedEmail = credential.MetaInformation.AssociatedEmail;
                        result.UPN = credential.MetaInformation.UPN;
                    }
                    else
                    {
                        // Refused only when all hold: the mode is neither ExportForImport nor
                        // CreateCredentialEntry, the role cannot execute the entry, the user
                        // cannot view its password, and no temporary access is granted. Any one of
                        // those passing lets resolution continue.
                        if (openConnectionParameters.Mode != OpenConnectionMode.ExportForImport && 
                            openConnectionParameters.Mode != OpenConnectionMode.CreateCredentialEntry && 
                            !credentialAndEngine.Role.CanExecute(connectionUsed) && 
                            !credentialAndEngine.Security.CanViewPassword(connectionUsed, false) &&
                            TemporaryAccessManager.ValidateTemporaryAccess(connectionUsed, SecurityRoleRight.CanViewPassword, false, true, false, connectionAndEngine) != TemporaryAccessResult.Granted)
                        {
                            // The refusal is shown as a tray tooltip rather than a dialog, and the
                            // method returns null.
                            TrayNotifierManager.ShowStatusToolTip(ApplicationManager.Descriptor.ApplicationName, string.Format(MsgResources.UnableToResolveCredentialXYouDoNotHaveTheRequiredRights, connectionUsed.GetNameFormatted()), ImageResources.GetSvgLargeImage(SvgNames.Credentials, ImagePaletteType.Light11));
                            return null;
                        }
                        // A private owner, or one whose legacy parent is private, may draw only
                        // from a private credential unless the data source allows credential
                        // repositories in the private vault.
                        if (connection.IsPrivate || (connection.IsChildLegacy && connection.ParentLegacy.IsPrivate))
                        {
                            if (!ConnectionManager.DataSourceSettings.AllowCredentialRepositoryInPrivateVault)
                            {
                                if (!connectionUsed.IsPrivate || (connectionUsed.IsChildLegacy && !connectionUsed.ParentLegacy.IsPrivate))
                                {
                                    return null;
                                }
                            }
                        }

                        // Copy permission comes from the credential engine's security for the
                        // entry; the override branches below may replace it.
                        resolvedCanCopy = credentialAndEngine.Security.CanCopyPassword(connectionUsed);

                        DataEntryConnectionTypeService.TouchCredentialUsed(connectionUsed, connection, destination);

                        // Makes sure an inheriting connection is set, so the linked entry's
                        // variables expand from the owner unless the caller named another
                        // inheriting connection.
                        resolveParameters = resolveParameters ?? new CredentialResolveParameters();
                        resolveParameters.InheritingConnection = resolveParameters.InheritingConnection ?? connection;

                        // A SecondaryCredential entry takes its user name and domain from its data
                        // entry fields and runs its resolver with a null owner, unlike the other
                        // paths.
                        if (connectionUsed.ConnectionType == ConnectionType.SecondaryCredential)
                        {
                            result.UserName = connectionUsed.DataEntry.UserName;
                            result.Domain = connectionUsed.DataEntry.Domain;

                            result.AssociatedEmail = connectionUsed.MetaInformation.AssociatedEmail;
                            result.UPN = connectionUsed.MetaInformation.UPN;

                            resolver = new DataEntryCredentialResolver(connectionUsed.Credentials);

                            resolver.Execute(null, connectionUsed, destination, connectionAndEngine, resolveParameters);
                        }
                        else
                        {
                            // All the variable of the credential user/password/domain will take the value of the host of the caller if there is no information in the personal vault
                            connectionUsed.SerializationMode = SerializationMode.Variable;
                            // Round-tripping through a string lets ReplaceVariables reach every
                            // serialized field at once; the reloaded object then replaces
                            // connectionUsed for the rest of this case.
                            string json = SerializationManager.SaveObjectToString(connectionUsed);
                            json = VariableManager.ReplaceVariables(json, resolveParameters?.InheritingConnection ?? connection);

                            connectionUsed = SerializationManager.LoadObjectFromString<Connection>(json, resolveSensitive: false);

                            // A user override for the credential entry wins over its stored
                            // values. It may carry a whole credential entry, or only link fields
                            // and plain values.
                            BaseConnectionOverride connectionAndCredentialOverride = credentialAndEngine.Context.UserOverride.GetConnectionOverride(connectionUsed, OverrideMode.Credential);

                            if (connectionAndCredentialOverride != null)
                            {
                                if (connectionAndCredentialOverride.CredentialsConnection != null)
                                {
                                    result.UserName = connectionAndCredentialOverride.CredentialsConnection.Credentials.UserName;
                                    result.Domain = connectionAndCredentialOverride.CredentialsConnection.Credentials.Domain;

                                    result.AssociatedEmail = connectionAndCredentialOverride.CredentialsConnection.MetaInformation.AssociatedEmail;
                                    result.UPN = connectionAndCredentialOverride.CredentialsConnection.MetaInformation.UPN;

                                    // for unattended and connection, the credential connection credential option
                                    // can be both chosen (prompt for password & prompt for credential)
                                    if ((!connectionAndCredentialOverride.CredentialsConnection.Credentials.PromptForPassword && !connectionUsed.Credentials.PromptForCredential) || credentialResolveMode != CredentialResolveMode.None)
                                    {
                                        // In None mode a credential that would prompt is skipped,
                                        // so the result keeps only the user name, domain and
                                        // contact fields set just above.
                                        resolver = ResolveCredentials(connectionAndCredentialOverride.CredentialsConnection, connection, destination, credentialResolveMode, true, resolveParameters, openConnectionParameters);

                                        // Copy permission is taken from the override's own
                                        // credential entry and its engine, not from the linked
                                        // one.
                                        resolvedCanCopy = EngineCurrencyManager.EngineOrDefault(connectionAndCredentialOverride.CredentialsConnection).Security.CanCopyPassword(connectionAndCredentialOverride.CredentialsConnection);
                                    }
                                }
                                else
                                {
                                    // Builds a temporary credential entry from the override's link
                                    // fields and values, so it can go through Prepare and
                                    // ResolveCredentials like a stored entry.
                                    Connection tmp = ConnectionManager.CreateConnectionInstance(ConnectionType.Credential, false, true, credentialAndEngine);
                                    tmp.CredentialConnectionID = connectionAndCredentialOverride.CredentialConnectionID;
                                    tmp.CredentialConnectionGroup = connectionAndCredentialOverride.CredentialConnectionGroup;
                                    tmp.CredentialDynamicDescription = connectionAndCredentialOverride.CredentialDynamicDescription;
                                    tmp.CredentialDynamicValue = connectionAndCredentialOverride.CredentialDynamicValue;
                                    tmp.PersonalConnectionID = connectionAndCredentialOverride.PersonalCredentialConnectionID;
                                    tmp.PamCredentialID = connectionAndCredentialOverride.PamCredentialId;
                                    tmp.PamCredentialVaultID = connectionAndCredentialOverride.PamCredentialVaultId;
                                    tmp.PamCredentialName = connectionAndCredentialOverride.PamCredentialName;
                                    tmp.Credentials = connectionAndCredentialOverride.Credentials.Clone();

                                    // use overriden username/domain/password if not set in credential
                                    if (String.IsNullOrEmpty(tmp.Credentials.UserName)) tmp.Credentials.UserName = connectionAndCredentialOverride.UserName;
                                    // Example: an override credential with an empty domain but an
                                    // override Domain of "CORP" ends up with "CORP"; a non-empty
                                    // credential value is kept.
                                    if (String.IsNullOrEmpty(tmp.Credentials.Domain)) tmp.Credentials.Domain = connectionAndCredentialOverride.Domain;
                                    if (String.IsNullOrEmpty(tmp.Credentials.Password)) tmp.Credentials.Password = connectionAndCredentialOverride.Password;

                                    tmp.AllowPasswordVariable = connectionUsed.AllowPasswordVariable;

                                    // prompt not done in unattended
                                    if (credentialResolveMode != CredentialResolveMode.None)
                                    {
                                        // Prepare runs only outside None mode, always with Resolve
                                        // mode, and with a flag that is true only when the
                                        // override holds a link ID.
                                        tmp = ConnectionManager.Prepare(tmp, true, false, false, true, true, !String.IsNullOrEmpty(tmp.CredentialConnectionID), CredentialResolveMode.Resolve, resolveParameters);
                                    }

                                    result.UserName = tmp.Credentials.UserName;
                                    result.Domain = tmp.Credentials.Domain;
                                    result.AssociatedEmail = tmp.MetaInformation.AssociatedEmail;
                                    result.UPN = tmp.MetaInformation.UPN;

                                    // OTP settings from the temporary entry are copied in the
                                    // forms the From helpers give; a resolver's OTP info, when
                                    // present, overwrites them below and adds the code.
                                    OTPInfo futureOtp = tmp.HostOTP;

                                    result.OTPAccountName = futureOtp.QRCodeAccountName;
                                    result.OTPApplicationName = futureOtp.QRCodeApplicationName;
                                    result.OTPKey = futureOtp.Key;
                                    result.OTPTimeStep = futureOtp.TimeStep;
                                    result.OTPCodeSize = OtpHelper.FromOTPCodeSize(futureOtp.CodeSize);
                                    result.OTPHashAlgorithm = OtpHelper.FromOTPHashAlgorithm(futureOtp.HashAlgorithm);

                                    // for unattended and connection, the credential connection credential option
                                    // can be both chosen (prompt for password & prompt for credential)
                                    if ((!tmp.Credentials.PromptForPassword && !connectionUsed.Credentials.PromptForCredential) || credentialResolveMode != CredentialResolveMode.None)
                                    {
                                        resolver = ResolveCredentials(tmp, connection, destination, credentialResolveMode, true, resolveParameters, openConnectionParameters);

                                        // Copy permission is checked on the temporary entry using
                                        // the linked entry's engine.
                                        resolvedCanCopy = EngineCurrencyManager.EngineOrDefault(connectionUsed).Security.CanCopyPassword(tmp);
                                    }
                                }
                            }
                            else
                            {
                                // No override: the values come straight from the linked entry
                                // after variable replacement.
                                result.UserName = connectionUsed.Credentials.UserName;
                                result.Domain = connectionUsed.Credentials.Domain;

                                result.AssociatedEmail = connectionUsed.MetaInformation.AssociatedEmail;
                                result.UPN = connectionUsed.MetaInformation.UPN;

                                // for unattended and connection, the credential connection credential option
                                // can be both chosen (prompt for password & prompt for credential)
                                if ((!connectionUsed.Credentials.PromptForPassword && !connectionUsed.Credentials.PromptForCredential) || credentialResolveMode != CredentialResolveMode.None)
                                {
                                    // Only this path passes the owner's engine to
                                    // ResolveCredentials; the other calls here leave it null, so
                                    // ResolveCredentials falls back to the current UI engine.
                                    resolver = ResolveCredentials(connectionUsed, connection, destination, credentialResolveMode, true, resolveParameters, openConnectionParameters, engine: connectionAndEngine);
                                }
                            }
                        }
                    }

                    break;
            }

            // A resolver that exists overwrites user name, domain and password even when they were
            // set above, and even with null or empty values.
            if (resolver != null)
            {
                result.UserName = resolver.UserName;
                result.Domain = resolver.Domain;
                result.Password = resolver.Password;
                result.Description = resolver.Description;
                result.AssociatedEmail = resolver.AssociatedEmail;
                result.IsCertificate = resolver.IsCertificate;
                result.UPN = resolver.UPN;

                // Private key fields are copied only when the resolver produced key data;
                // otherwise they keep their defaults.
                if (resolver.DataPrivateKey != null)
                {
                    result.PrivateKeyConnectionID = resolver.DataPrivateKey.PrivateKeyConnectionID;
                    result.PrivateKeyFileName = resolver.DataPrivateKey.PrivateKeyFileName;
                    result.PrivateKeyData = resolver.DataPrivateKey.PrivateKeyData;
                    result.PrivateKeyOverridePassword = resolver.DataPrivateKey.PrivateKeyOverridePassword;
                    result.PrivateKeyOverrideUsername = resolver.DataPrivateKey.PrivateKeyOverrideUsername;
                    result.PrivateKeyOverrideDomain = resolver.DataPrivateKey.PrivateKeyOverrideDomain;
                    result.PrivateKeyPassPhrase = resolver.DataPrivateKey.PrivateKeyPassPhrase;
                    result.PrivateKeyPromptForPassPhrase = resolver.DataPrivateKey.PrivateKeyPromptForPassPhrase;
                    result.PrivateKeyType = (int)resolver.DataPrivateKey.PrivateKeyType;
                }


                // View, use and insecure flags come from the resolver; PrepareCredentials refuses
                // to continue when CanUsePassword is false.
                result.CanUseInsecure = resolver.CanUseInsecure;
                result.CanViewPassword = resolver.CanViewPassword;
                result.CanUsePassword = resolver.CanUsePassword;
                // Copy permission comes from the checks above, not from the resolver.
                result.CanCopyPassword = resolvedCanCopy;

                if (resolver.OTPInfo != null)
                {
                    result.OTPCode = resolver.OTPInfo.Code;
                    result.OTPKey = resolver.OTPInfo.Key;
                    result.OTPAccountName = resolver.OTPInfo.QRCodeAccountName;
                    result.OTPApplicationName = resolver.OTPInfo.QRCodeApplicationName;
                    result.OTPTimeStep = resolver.OTPInfo.TimeStep;
                    // Code size and hash algorithm are converted to the int and string forms
                    // CredentialInfo holds.
                    result.OTPCodeSize = OtpHelper.GetIntFromOTPCodeSize(resolver.OTPInfo.CodeSize);
                    result.OTPHashAlgorithm = OtpHelper.GetStringFromOTPHashAlgorithm(resolver.OTPInfo.HashAlgorithm);
                }

                if (credentialsResult != null)
                {
                    // Hands back the linked entry, or the owner when there is none, cloned, with
                    // the resolver's prompt parameters cleared on that clone.
                    var credentialsConnection = connectionUsed?.Clone(true, true) ?? connection.Clone(true, true);
                    resolver.ClearPromptParameters(credentialsConnection.Credentials);
                    credentialsResult.CredentialsConnection = credentialsConnection;
                }

                // A PAM account from the resolver is passed on through the open parameters,
                // creating the PAM parameter object when needed. A caller that passed no open
                // parameters never sees this, since the object was created locally.
                if (resolver.PAMAccountID.HasValue)
                {
                    Guid accountID = resolver.PAMAccountID!.Value;

                    openConnectionParameters.PamOpenParameters ??= new PamOpenParameters();
                    openConnectionParameters.PamOpenParameters.AccountID = accountID;
                    openConnectionParameters.PamOpenParameters.FolderID = resolver.PAMFolderID;
                    openConnectionParameters.PamOpenParameters.DataSource = resolver.PAMDataSource;
                }
            }

            // A case that produced no resolver still returns the result with whatever fields were
            // set directly, which may be none.
            return result;
        }

        /// <summary>Gets the default action.</summary>
        /// <param name="connection">The connection.</param>
        /// <returns>``2.</returns>
        public static OpenConnectionMode GetDefaultAction(Connection connection)
        {
            // No connection means Skip.
            if (connection == null)
            {
                return OpenConnectionMode.Skip;
            }

            DefaultEntryAction action = connection.Credentials.DefaultAction;

            // Inherit defers to the global option; an option also left at Inherit, or running as
            // the launcher, gives Connect directly.
            if (action == DefaultEntryAction.Inherit)
            {
                action = OptionManager.Options.DefaultCredentialEntryAction;

                if (action == DefaultEntryAction.Inherit || LauncherManager.IsLauncher)
                {
                    return OpenConnectionMode.Connect;
                }
            }

            // The action goes through the fixed mapping below, where Connect becomes Skip and Show
            // becomes Connect.
            return GetOpenConnectionMode(action);
        }

        /// <summary>Gets the inherited credential.</summary>
        /// <param name="childConnection">The child connection.</param>
        /// <param name="inheritedGroups"></param>
        /// <param name="skipOverride"></param>
        /// <param name="engine"></param>
        /// <returns>Connection.</returns>
        public static Connection GetInheritedCredentialConnection(Connection childConnection, Connection[] inheritedGroups = null, bool skipOverride = false, ConnectionEngine engine = null)
        {
            if (childConnection == null)
            {
                return null;
            }

            // Lookups use the child's own engine unless one is given.
            if (engine == null)
            {
                engine = EngineCurrencyManager.FromConnection(childConnection);
            }

            string credentialConnectionId;

            // An override flagged OverrideCredential on the child wins outright: its credential ID
            // is looked up and returned, found or not, without reading the child's link.
            if (!skipOverride)
            {
                BaseConnectionOverride connectionOverride = ConnectionManager.DataSource.Context.UserOverride.GetConnectionOverride(childConnection, OverrideMode.Credential);

                if (connectionOverride is { OverrideCredential: true })
                {
                    return engine.FindConnection(connectionOverride.CredentialConnectionID);
                }
            }

            credentialConnectionId = childConnection.CredentialConnectionID;

            // SecondaryCredential entries take their link from the data entry settings instead of
            // the entry-level one.
            if (childConnection.ConnectionType == ConnectionType.SecondaryCredential)
            {
                credentialConnectionId = childConnection.DataEntry.CredentialConnectionID;
            }

            // A direct link ends the search: it is looked up and the entry, or null, is returned
            // without walking groups.
            if (credentialConnectionId != ConnectionGuid.CredLinkedInherit)
            {
                return engine.FindConnection(credentialConnectionId);
            }

            
            if (inheritedGroups == null)
            {
                // Callers may pass the groups; otherwise they are computed from the child.
                inheritedGroups = GroupConnectionTypeManager.GetInheritedGroups(childConnection);
            }

            // Groups are walked from the last index down, and the first group with an override or
            // a non-inherit link decides. Example: groups [A, B, C] with C inheriting and B linked
            // to X returns X without reading A. Null slots are skipped.
            for (int i = inheritedGroups.Length - 1; i > -1; i--)
            {
                Connection tmp = inheritedGroups[i];

                if (tmp != null)
                {
                    if (!skipOverride)
                    {
                        BaseConnectionOverride connectionOverride = ConnectionManager.DataSource.Context.UserOverride.GetConnectionOverride(tmp, OverrideMode.Credential);
                        // Any override on a group counts here, unlike the child check above, which
                        // needs OverrideCredential.
                        if (connectionOverride != null)
                        {

                            return engine.FindConnection(connectionOverride.CredentialConnectionID);
                        }
                    }

                    if (tmp.CredentialConnectionID != ConnectionGuid.CredLinkedInherit)
                    {
                        // A group with an empty link stops the walk with null rather than going on
                        // to earlier groups.
                        if (String.IsNullOrEmpty(tmp.CredentialConnectionID))
                        {
                            return null;
                        }

                        return engine.FindConnection(tmp.CredentialConnectionID);
                    }

                }
            }

            // Reached when every group inherits or is null.
            return null;
        }

        /// <summary>Gets the linked credential.</summary>
        /// <param name="owner">The connection.</param>
        /// <param name="promptForUserVaultSearch">.</param>
        /// <returns>Connection.</returns>
        public static Connection GetLinkedCredentialConnection(Connection owner, bool promptForUserVaultSearch = false)
        {
            // owner must be non-null; its link ID, search string and personal ID are read up
            // front.
            string credentialConnectionID = owner.CredentialConnectionID;
            string credentialPrivateVaultSearchString = owner.CredentialPrivateVaultSearchString;
            string userWorkspaceCredentialConnectionID = owner.PersonalConnectionID;

            if (credentialConnectionID == ConnectionGuid.CredLinkedPersonalCredentials)
            {
                var credentialPrivateVaultString = credentialPrivateVaultSearchString ?? owner.CredentialPrivateVaultSearchString;
                // The search string is expanded with the owner's variables before the private
                // vault is searched for credential entries only.
                credentialPrivateVaultString = VariableManager.ReplaceVariables(credentialPrivateVaultString, owner);

                var searchStringResult = PrivateConnectionManager.FindConnectionIDByName(new PrivateVaultSearchParameter()
                {
                    SearchString = credentialPrivateVaultString,
                    ConnectionTypes = new ConnectionType[] {ConnectionType.Credential}
                });
                // The found ID replaces the personal ID only when the search gives one;
                // promptForUserVaultSearch is passed to GetConnectionID.
                var selectedCredentialID = searchStringResult?.GetConnectionID(promptForUserVaultSearch);

                if (selectedCredentialID != null)
                {
                    userWorkspaceCredentialConnectionID = selectedCredentialID;
                }
            }

            // Personal links look up the personal ID, possibly replaced above; two links are built
            // from templates; None and Default give null; anything else is looked up as an entry
            // ID. IDs are compared here without upper-casing, unlike GetCredentialResolved.
            switch (credentialConnectionID)
            {
                case ConnectionGuid.CredPersonalCredentials:
                    return EngineCurrencyManager.DataSourceEngine.FindConnection(userWorkspaceCredentialConnectionID);

                case ConnectionGuid.CredMyPersonalCredential:
                    return TemplateManager.CreateMyPersonalCredentials(false);

                case ConnectionGuid.CredLinkedInherit:
                    return GetInheritedCredentialConnection(owner);

                case ConnectionGuid.CredLinkedPersonalCredentials:
                    return EngineCurrencyManager.DataSourceEngine.FindConnection(userWorkspaceCredentialConnectionID);

                case ConnectionGuid.CredMyPrivilegedAccount:
                    return TemplateManager.CreateMyPrivilegedAccount(false);

                case ConnectionGuid.CredNone:
                    //Always resolved
                    return null;

                case ConnectionGuid.CredDefault:
                    //Always resolved
                    return null;

                default:
                    return EngineCurrencyManager.DataSourceEngine.FindConnection(credentialConnectionID);
            }
        }

        /// <summary>
        /// Gets the private key.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <returns>DataPrivateKey.</returns>
        public static DataPrivateKey GetPrivateKey(Connection connection)
        {
            // Null entries and entries that are not of the Credential type have no private key.
            if (connection == null) return null;
            if (connection.ConnectionType != ConnectionType.Credential) return null;

            return connection.Credentials.ToPrivateKey();
        }

        /// <summary>Gets the credentials.</summary>
        /// <param name="childConnection">The child connection.</param>
        /// <param name="dataEntryConnectionType">Type of the data entry connection.</param>
        /// <returns>CredentialInfo.</returns>
        public static CredentialInfo GetProcessedCredentials(Connection childConnection, DataEntryConnectionType dataEntryConnectionType = DataEntryConnectionType.Inherit)
        {
            // A null child gives null; past this point the method returns a CredentialInfo,
            // possibly empty.
            if (childConnection == null)
            {
                return null;
            }

            // Returned empty whenever the credential found has no descriptor or is not of the
            // Standard category, so callers then get blank values rather than null.
            CredentialInfo finalResult = new CredentialInfo();

            Connection credential;
            // The child's own credential override is checked first, through the data source
            // context rather than an engine.
            BaseConnectionOverride futureConnectionOverride = ConnectionManager.DataSource.Context.UserOverride.GetConnectionOverride(childConnection, OverrideMode.Credential);

            // With OverrideCredential set, the override's personal ID is preferred over its
            // credential ID. A found entry supplies its host values; otherwise the override's own
            // user name, domain and password are used.
            if (futureConnectionOverride is { OverrideCredential: true })
            {
                if (!String.IsNullOrEmpty(futureConnectionOverride.PersonalCredentialConnectionID))
                {
                    credential = EngineCurrencyManager.DataSourceEngine.FindConnection(futureConnectionOverride.PersonalCredentialConnectionID);
                }
                else
                {
                    credential = EngineCurrencyManager.DataSourceEngine.FindConnection(futureConnectionOverride.CredentialConnectionID);
                }

                if (credential != null)
                {
                    CredentialResolverConnectionTypeDescriptor descriptor = Find(credential.Credentials.CredentialType, credential.Credentials.ConnectionSubType);

                    if (descriptor == null || descriptor.Category != CredentialCategory.Standard)
                    {
                        return finalResult;
                    }

                    finalResult.UserName = ConnectionTypeManager.GetHostUserName(credential);
                    finalResult.Domain = ConnectionTypeManager.GetHostDomain(credential);
                    finalResult.Password = ConnectionTypeManager.GetHostPassword(credential);

                    return finalResult;
                }
                else
                {
                    finalResult.UserName = futureConnectionOverride.UserName;
                    finalResult.Domain = futureConnectionOverride.Domain;
                    finalResult.Password = futureConnectionOverride.Password;

                    return finalResult;
                }
            }


            // The link to follow depends on the entry type: data entries pick the send-keys link
            // or the regular one by dataEntryConnectionType, and a credential entry uses an empty
            // link, so its own values are read when no entry matches that ID.
            string credentialConnectionId = childConnection.CredentialConnectionID;

            if (childConnection.ConnectionType == ConnectionType.SecondaryCredential)
            {
                if (dataEntryConnectionType == DataEntryConnectionType.SendKeys)
                {
                    credentialConnectionId = childConnection.DataEntry.SendKeyCredentialConnectionID;
                }
                else
                {
                    credentialConnectionId = childConnection.DataEntry.CredentialConnectionID;
                }
            }
            else if (childConnection.ConnectionType == ConnectionType.Credential)
            {
                credentialConnectionId = String.Empty;
            }

            // If not inherited we should be able to resolve the credential
            if (credentialConnectionId != ConnectionGuid.CredLinkedInherit)
            {
                // A direct link is looked up in the data source engine; when found, its host
                // values are used, subject to its descriptor's category.
                credential = EngineCurrencyManager.DataSourceEngine.FindConnection(credentialConnectionId);

                if (credential != null)
                {
                    CredentialResolverConnectionTypeDescriptor descriptor = Find(credential.Credentials.CredentialType, credential.Credentials.ConnectionSubType);

                    if (descriptor == null || descriptor.Category != CredentialCategory.Standard)
                    {
                        return finalResult;
                    }

                    finalResult.UserName = ConnectionTypeManager.GetHostUserName(credential);
                    finalResult.Domain = ConnectionTypeManager.GetHostDomain(credential);
                    finalResult.Password = ConnectionTypeManager.GetHostPassword(credential);

                    return finalResult;
                }
                else
                {
                    // If none api will be called with the user entries if the dynamic value is empty
                    CredentialResolverConnectionTypeDescriptor descriptor = Find(childConnection.Credentials.CredentialType, childConnection.Credentials.ConnectionSubType);

                    // With no entry for the link, the child's own host values are used, subject to
                    // the child's own descriptor.
                    if (descriptor == null || descriptor.Category != CredentialCategory.Standard)
                    {
                        return finalResult;
                    }

                    finalResult.UserName = ConnectionTypeManager.GetHostUserName(childConnection);
                    finalResult.Domain = ConnectionTypeManager.GetHostDomain(childConnection);
                    finalResult.Password = ConnectionTypeManager.GetHostPassword(childConnection);

                    return finalResult;
                }
            }

            // Inheriting: groups are walked from the last index down. For each group an override,
            // then a private vault search string, then its link are checked, and the first that
            // applies ends the walk.
            var groups = GroupConnectionTypeManager.GetInheritedGroups(childConnection);

            for (int i = groups.Length - 1; i > -1; i--)
            {
                Connection tmp = groups[i];

                if (tmp != null)
                {
                    // Any override counts here, not only OverrideCredential, and its personal ID
                    // is not consulted, unlike the child check above.
                    futureConnectionOverride = ConnectionManager.DataSource.Context.UserOverride.GetConnectionOverride(tmp, OverrideMode.Credential);

                    if (futureConnectionOverride != null)
                    {

                        credential = EngineCurrencyManager.DataSourceEngine.FindConnection(futureConnectionOverride.CredentialConnectionID);

                        if (credential != null)
                        {
                            CredentialResolverConnectionTypeDescriptor descriptor = Find(credential.Credentials.CredentialType, credential.Credentials.ConnectionSubType);

                            if (descriptor == null || descriptor.Category != CredentialCategory.Standard)
                            {
                                return finalResult;
                            }

                            finalResult.UserName = ConnectionTypeManager.GetHostUserName(credential);
                            finalResult.Domain = ConnectionTypeManager.GetHostDomain(credential);
                            finalResult.Password = ConnectionTypeManager.GetHostPassword(credential);

                            return finalResult;
                        }
                        else
                        {
                            finalResult.UserName = futureConnectionOverride.UserName;
                            finalResult.Domain = futureConnectionOverride.Domain;
                            finalResult.Password = futureConnectionOverride.Password;

                            return finalResult;
                        }
                    }

                    // A group with a search string returns only that string for the caller to
                    // search; no user name or password is filled.
                    if (!String.IsNullOrEmpty(tmp.CredentialPrivateVaultSearchString))
                    {
                        finalResult.UserVaultCredentialSearchString = tmp.CredentialPrivateVaultSearchString;

                        return finalResult;
                    }

                    // An empty group link means the group's own host values; a link to an entry
                    // that is not found is passed over and the walk goes on.
                    if (tmp.CredentialConnectionID != ConnectionGuid.CredLinkedInherit)
                    {
                        if (String.IsNullOrEmpty(tmp.CredentialConnectionID))
                        {
                            finalResult.UserName = ConnectionTypeManager.GetHostUserName(tmp);
                            finalResult.Domain = ConnectionTypeManager.GetHostDomain(tmp);
                            finalResult.Password = ConnectionTypeManager.GetHostPassword(tmp);

                            return finalResult;
                        }

                        credential = EngineCurrencyManager.DataSourceEngine.FindConnection(tmp.CredentialConnectionID);

                        if (credential != null)
                        {
                            CredentialResolverConnectionTypeDescriptor descriptor = Find(credential.Credentials.CredentialType, credential.Credentials.ConnectionSubType);

                            if (descriptor == null || descriptor.Category != CredentialCategory.Standard)
                            {
                                return finalResult;
                            }

                            finalResult.UserName = ConnectionTypeManager.GetHostUserName(credential);
                            finalResult.Domain = ConnectionTypeManager.GetHostDomain(credential);
                            finalResult.Password = ConnectionTypeManager.GetHostPassword(credential);

                            return finalResult;
                        }
                    }
                }
            }


            {
                // If none api will be called with the user entries if the dynamic value is empty
                CredentialResolverConnectionTypeDescriptor descriptor = Find(childConnection.Credentials.CredentialType, childConnection.Credentials.ConnectionSubType);

                // When the walk finds nothing, the child's own values are used, as in the
                // direct-link case.
                if (descriptor == null || descriptor.Category != CredentialCategory.Standard)
                {
                    return finalResult;
                }

                finalResult.UserName = ConnectionTypeManager.GetHostUserName(childConnection);
                finalResult.Domain = ConnectionTypeManager.GetHostDomain(childConnection);
                finalResult.Password = ConnectionTypeManager.GetHostPassword(childConnection);

                return finalResult;
            }
        }

        /// <summary>Creates a new credential resolver connection.</summary>
        /// <param name="credentialConnection">The credential connection.</param>
        /// <returns>Connections.Types.Credentials.CredentialResolverConnectionType.</returns>
        public static CredentialResolver GetResolver(CredentialsConnection credentialConnection)
        {
            // A null settings object or an unregistered type gives null, which ResolveCredentials
            // treats as nothing to resolve.
            if (credentialConnection == null)
            {
                return null;
            }

            CredentialResolverConnectionTypeDescriptor descriptor = Find(credentialConnection.CredentialType, credentialConnection.ConnectionSubType);
            if (descriptor == null)
            {
                return null;
            }

            // The resolver is created over the result of Clone rather than the caller's object.
            credentialConnection = credentialConnection.Clone();

            return descriptor.CreateResolver(credentialConnection);
        }

        /// <summary>Gets the type ID.</summary>
        /// <param name="connectionType">Type of the connection.</param>
        /// <param name="connectionSubType">.</param>
        /// <returns>System.String.</returns>
        public static string GetTypeID(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            // Default becomes "Cred" plus the enum name, i.e. "CredDefault". Other types give the
            // enum name, with the subtype appended when there is one: type X with subtype "Y"
            // gives "XY", and with no subtype just "X".
            if (connectionType == CredentialResolverConnectionType.Default)
            {
                return "Cred" + connectionType;
            }

            if (String.IsNullOrEmpty(connectionSubType))
            {
                return connectionType.ToString();
            }

            return connectionType + connectionSubType;
        }

        /// <summary>
        /// Determines whether the specified resolve is resolving.
        /// </summary>
        /// <param name="resolve">The resolve.</param>
        /// <returns>bool.</returns>
        public static bool IsResolving(CredentialResolveMode resolve)
        {
            // Both Resolve and ResolveAny count as resolving; None and any other mode do not.
            return resolve == CredentialResolveMode.Resolve || resolve == CredentialResolveMode.ResolveAny;
        }

        /// <summary>Prepares the credentials.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="credentialConnectionID">The credential connection i d.</param>
        /// <param name="destination"></param>
        /// <param name="privateVaultSearchString"></param>
        /// <param name="credentialResolveMode"></param>
        /// <param name="resolveParameters"></param>
        /// <param name="openConnectionParameters"></param>
        /// <param name="credentialsResult"></param>
        /// <returns>System.Boolean.</returns>
        public static bool PrepareCredentials(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination, string privateVaultSearchString = null, CredentialResolveMode credentialResolveMode = CredentialResolveMode.Resolve, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null, CredentialsResult credentialsResult = null)
        {
            // A null connection gives false without resolving anything.
            if (connection == null)
            {
                return false;
            }

            // Linked personal credentials are searched by name first. The chosen ID is stored in
            // the personal slot for the destination, which GetCredentialResolved's prompt check
            // then reads.
            if (credentialConnectionID == ConnectionGuid.CredLinkedPersonalCredentials)
            {
                // An explicit search string wins over the entry's own, and the entry's variables
                // are expanded into it.
                var credentialPrivateVaultString = privateVaultSearchString ?? connection.CredentialPrivateVaultSearchString;
                credentialPrivateVaultString = VariableManager.ReplaceVariables(credentialPrivateVaultString, connection);

                var searchStringResult = PrivateConnectionManager.FindConnectionIDByName(new PrivateVaultSearchParameter()
                {
                    SearchString = credentialPrivateVaultString,
                    ConnectionTypes = new[] { ConnectionType.Credential }
                });
                
                // GetConnectionID receives true unless the mode is None.
                var selectedCredentialID = searchStringResult?.GetConnectionID(credentialResolveMode != CredentialResolveMode.None);

                // User cancelation
                if (selectedCredentialID == null)
                {
                    // A null search result is logged before cancelling; either way, no ID cancels
                    // the open.
                    if (searchStringResult == null)
                        LogManager.LogDebug("PrepareCredentials: searchStringResult is null", DebugLevel.Critical);
                    throw new UserCancelConnectionException();
                }

                if (destination == CredentialRepositoryDestination.VPN)
                {
                    connection.VPN.PersonalConnectionID = selectedCredentialID;
                }
                else if (destination == CredentialRepositoryDestination.Gateway)
                {
                    connection.RDP.GatewayPersonalConnectionID = selectedCredentialID;
                }
                else if (destination == CredentialRepositoryDestination.DataEntry)
                {
                    connection.DataEntry.PersonalConnectionID = selectedCredentialID;
                }
                else
                {
                    connection.PersonalConnectionID = selectedCredentialID;
                }
            }


            // Resolution receives the link ID as given, not the selected ID; the selection reaches
            // it only through the personal slot set above.
            var result = GetCredentialResolved(connection, credentialConnectionID, destination, credentialResolveMode, resolveParameters, openConnectionParameters, credentialsResult);
            if (result == null)
            {
                // Null means nothing could be resolved; false is returned without writing any
                // destination fields.
                return false;
            }

            // A resolved credential the user may not use shows a message and then cancels the
            // open.
            if (!result.CanUsePassword)
            {
                UIService.ShowMessage(MsgResources.UnableToResolveCredentialYouDoNotHaveTheRequiredRights);

                throw new UserCancelConnectionException();
            }

            // An inheriting user name format is replaced by the one on the credential entry found
            // for the link. Personal links read the entry-level personal ID in the private vault,
            // whatever the destination; None and Default find no entry, so the format stays
            // Inherit.
            if (connection.UserNameFormat == ConnectionUserNameFormat.Inherit)
            {
                Connection credential = null;

                switch (credentialConnectionID)
                {
                    case ConnectionGuid.CredPersonalCredentials:
                        credential = EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.PersonalConnectionID);
                        break;
                    case ConnectionGuid.CredMyPersonalCredential:
                        credential = TemplateService.CreateMyPersonalCredentials(false);
                        break;
                    case ConnectionGuid.CredMyPrivilegedAccount:
                        credential = TemplateService.CreateMyPrivilegedAccount(false);
                        break;
                    case ConnectionGuid.CredLinkedInherit:
                        credential = GetInheritedCredentialConnection(connection);
                        break;
                    case ConnectionGuid.CredLinkedPersonalCredentials:
                        credential = EngineCurrencyManager.PrivateVaultEngine.FindConnection(connection.PersonalConnectionID);
                        break;
                    case ConnectionGuid.CredNone:
                        //Always resolved
                        break;
                    case ConnectionGuid.CredDefault:
                        //Always resolved
                        break;
                    default:
                        credential = EngineCurrencyManager.DataSourceEngine.FindConnection(credentialConnectionID);
                        break;
                }

                if (credential != null)
                    connection.UserNameFormat = credential.UserNameFormat;
            }

            // The private key is copied back onto the entry in three cases: an inherited link, an
            // empty-GUID link on a group type, and a PAM account entry. Within the parentheses &&
            // binds before ||.
            if (credentialConnectionID == ConnectionGuid.CredLinkedInherit || (credentialConnectionID == GuidExtensions.EmptyGuidString && ConnectionDefinitionManager.IsGroupType(connection) || connection.ConnectionType == ConnectionType.PamAccount))
            {
                DataPrivateKey key = new DataPrivateKey();
                key.PrivateKeyConnectionID = result.PrivateKeyConnectionID;
                key.PrivateKeyFileName = result.PrivateKeyFileName;
                key.PrivateKeyData = result.PrivateKeyData;
                key.PrivateKeyOverridePassword = result.PrivateKeyOverridePassword;
                key.PrivateKeyOverrideUsername = result.PrivateKeyOverrideUsername;
                key.PrivateKeyOverrideDomain = result.PrivateKeyOverrideDomain;
                key.PrivateKeyPassPhrase = result.PrivateKeyPassPhrase;
                key.PrivateKeyPromptForPassPhrase = result.PrivateKeyPromptForPassPhrase;
                key.PrivateKeyType = (PrivateKeyType)result.PrivateKeyType;

                // A key equal to a fresh DataPrivateKey counts as no key, and nothing is written.
                if (!DataPrivateKey.IsEqual(key, new DataPrivateKey()))
                {
                    //Copy private key and override to the linked of connection credential link inherit
                    ConnectionTypeManager.Find(connection).SetPrivateKey(connection, key);

                    // Override user name, domain and password from the key fill only the result
                    // values that are empty. Example: UserName "" and override "admin" gives
                    // "admin"; UserName "bob" stays "bob".
                    if (!String.IsNullOrEmpty(result.PrivateKeyOverrideUsername) && String.IsNullOrEmpty(result.UserName))
                    {
                        result.UserName = result.PrivateKeyOverrideUsername;
                    }

                    if (!String.IsNullOrEmpty(result.PrivateKeyOverrideDomain) && String.IsNullOrEmpty(result.Domain))
                    {
                        result.Domain = result.PrivateKeyOverrideDomain;
                    }

                    if (!String.IsNullOrEmpty(result.PrivateKeyOverridePassword) && String.IsNullOrEmpty(result.Password))
                    {
                        result.Password = result.PrivateKeyOverridePassword;
                    }
                }
            }

            // These flags only tighten: a false result is copied onto the entry, while a true
            // result leaves the entry's value as it was.
            if (!result.CanUseInsecure)
            {
                connection.Credentials.CanUseInsecure = false;
            }

            if (!result.CanCopyPassword)
            {
                connection.Credentials.CanCopyPassword = false;
            }

            // Values land in the destination's own fields, and for most destinations its link,
            // personal ID and dynamic value are cleared, so the prepared entry carries the
            // credentials directly. Destinations not listed, such as IGEL or ZeroTrust, are
            // resolved but nothing is written.
            switch (destination)
            {
                case CredentialRepositoryDestination.Connection:
                {
                    connection.CredentialConnectionID = string.Empty;
                    connection.PersonalConnectionID = string.Empty;
                    connection.CredentialDynamicValue = string.Empty;
                    connection.HostUserName = result.UserName;
                    connection.HostDomain = result.Domain;
                    connection.HostPassword = result.Password;
                    connection.MetaInformation.AssociatedEmail = result.AssociatedEmail;
                    connection.MetaInformation.UPN = result.UPN;
                    // OTP values are converted back with the To helpers; the resolved OTP info is
                    // set only when the entry generates OTP and has a key.
                    connection.HostOTP = new OTPInfo()
                    {
                        Key = result.OTPKey,
                        CodeSize = OtpHelper.ToOTPCodeSize(result.OTPCodeSize),
                        HashAlgorithm = OtpHelper.ToOTPHashAlgorithm(result.OTPHashAlgorithm),
                        QRCodeAccountName = result.OTPAccountName,
                        QRCodeApplicationName = result.OTPApplicationName,
                        TimeStep = result.OTPTimeStep,
                    };
                    if (connection.OTP.SourceMode == CredentialSourceMode.OTPGenerate && !String.IsNullOrEmpty(connection.OTP.Key))
                    {
                        connection.OTP.ResolvedOTPInfo = connection.HostOTP;
                    }

                    break;
                }
                case CredentialRepositoryDestination.VPN:
                {
                    // VPN values go through the VPN type descriptor; with no descriptor for the
                    // application and subtype, nothing is written and the links stay.
                    VPNTypeDescriptor descriptor = VPNService.Find(connection.VPN.Application, connection.VPN.ApplicationSubType);
                    if (descriptor != null)
                    {
                        connection.VPN.VPNCredentialConnectionID = string.Empty;
                        connection.VPN.PersonalConnectionID = string.Empty;
                        connection.VPN.CredentialDynamicValue = string.Empty;
                        descriptor.SetUserName(connection, result.UserName);
                        descriptor.SetDomain(connection, result.Domain);
                        descriptor.SetPassword(connection, result.Password);
                    }

                    break;
                }
                case CredentialRepositoryDestination.Gateway:
                {
                    connection.RDP.GatewayCredentialConnectionID = string.Empty;
                    // The gateway also clears its private vault search string.
                    connection.RDP.GatewayPrivateVaultSearchString = string.Empty;
                    connection.RDP.GatewayPersonalConnectionID = string.Empty;
                    connection.RDP.GatewayCredentialDynamicValue = string.Empty;
                    connection.RDP.GatewayUserName = result.UserName;
                    connection.RDP.GatewayDomain = result.Domain;
                    connection.RDP.GatewayPassword = result.Password;
                    break;
                }
                case CredentialRepositoryDestination.Tools:
                {
                    connection.Tools.CredentialConnectionID = string.Empty;
                    connection.Tools.PersonalConnectionID = string.Empty;
                    connection.Tools.CredentialDynamicValue = string.Empty;
                    connection.Tools.UserName = result.UserName;
                    connection.Tools.Domain = result.Domain;
                    connection.Tools.Password = result.Password;
                    break;
                }
                case CredentialRepositoryDestination.DataEntry:
                {
                    // Data entries may have several types; each matching type gets the values, and
                    // only WebLogin clears the link ID.
                    if (connection.DataEntry.HasType(DataEntryConnectionType.Inherit))
                    {
                        connection.DataEntry.UserName = result.UserName;
                        connection.DataEntry.Domain = result.Domain;
                        connection.DataEntry.Password = result.Password;
                    }

                    if (connection.DataEntry.HasType(DataEntryConnectionType.WebLogin))
                    {
                        connection.DataEntry.CredentialConnectionID = string.Empty;
                        connection.DataEntry.WebUserName = result.UserName;
                        connection.DataEntry.WebDomain = result.Domain;
                        connection.DataEntry.WebPassword = result.Password;
                    }

                    connection.MetaInformation.AssociatedEmail = result.AssociatedEmail;
                    connection.MetaInformation.UPN = result.UPN;

                    break;
                }
                case CredentialRepositoryDestination.SendKey:
                {
                    // Send keys take only the user name and password, and only when the entry has
                    // that type.
                    if (connection.DataEntry.HasType(DataEntryConnectionType.SendKeys))
                    {
                        connection.DataEntry.ApplicationSendKeyUsername = result.UserName;
                        connection.DataEntry.ApplicationSendKeyPassword = result.Password;
                    }

                    break;
                }
                case CredentialRepositoryDestination.Telnet:
                {
                    // Telnet writes the proxy user name, domain and password.
                    connection.Putty.ProxyUserName = result.UserName;
                    connection.Putty.ProxyDomain = result.Domain;
                    connection.Putty.ProxyPassword = result.Password;
                    break;
                }
                case CredentialRepositoryDestination.AzureBastion:
                {
                    // Only the user name is used, as the login hint.
                    connection.AzureBastion.LoginHint = result.UserName;
                    break;
                }
            }

            return true;
        }

        /// <summary>Prepares the credentials domain only.</summary>
        /// <param name="connection">The connection.</param>
        /// <param name="credentialConnectionID">The credential connection i d.</param>
        /// <param name="destination"></param>
        public static void PrepareCredentialsDomainOnly(Connection connection, string credentialConnectionID, CredentialRepositoryDestination destination)
        {
            // Acts only when the link names a stored entry of the Credential type whose credential
            // type is Default, as found in the data source engine.
            if (!IsDefaultCredentialEntry(credentialConnectionID))
            {
                return;
            }

            // The ZeroTrust destination skips the empty-GUID prompt in GetCredentialResolved; the
            // caller's destination is used only to place the domain.
            var result = GetCredentialResolved(connection, credentialConnectionID, CredentialRepositoryDestination.ZeroTrust);
            if (result == null)
            {
                return;
            }

            // Only the domain is written; destinations not listed are left unchanged.
            switch (destination)
            {
                case CredentialRepositoryDestination.Connection:
                    connection.HostDomain = result.Domain;
                    break;
                case CredentialRepositoryDestination.VPN:
                {
                    VPNTypeDescriptor descriptor = VPNService.Find(connection.VPN.Application, connection.VPN.ApplicationSubType);
                    if (descriptor != null)
                        descriptor.SetDomain(connection, result.Domain);
                }
                    break;
                case CredentialRepositoryDestination.Gateway:
                    connection.RDP.GatewayDomain = result.Domain;
                    break;
                case CredentialRepositoryDestination.DataEntry:
                    connection.DataEntry.Domain = result.Domain;
                    break;
            }
        }

        /// <summary>Resolves the credentials.</summary>
        /// <param name="connectionCredential">The connection.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="destination"></param>
        /// <param name="credentialResolveMode"></param>
        /// <param name="resolveSensitive"></param>
        /// <param name="resolveParameters"></param>
        /// <param name="openConnectionParameters"></param>
        /// <param name="engine"></param>
        /// <returns>ConnectionCredentialType.</returns>
        public static CredentialResolver ResolveCredentials(Connection connectionCredential, Connection owner, CredentialRepositoryDestination destination, CredentialResolveMode credentialResolveMode, bool resolveSensitive, CredentialResolveParameters resolveParameters = null, OpenConnectionParameter openConnectionParameters = null, ConnectionEngine engine = null)
        {
            // A null entry, an unregistered type or a failed Execute all give null.
            if (connectionCredential == null)
            {
                return null;
            }

            CredentialsConnection cred = connectionCredential.Credentials;

            // The resolver is created over the result of Clone, while cred still points at the
            // entry's own settings for ClearPromptParameters.
            CredentialResolver resolver = GetResolver(cred);

            if (resolver == null)
            {
                return null;
            }

            resolver.CredentialResolveMode = credentialResolveMode;

            // When a dynamic value is injected, prompt parameters are cleared, and with
            // DontResolveDynamicPromptForOTP set only time-based OTP credentials go on. Without
            // injection, that flag stops resolution for every type.
            if (resolver.InjectDynamicValue(connectionCredential, owner, destination))
            {
                resolver.ClearPromptParameters(cred);

                if (resolveParameters != null)
                {
                    if (resolveParameters.DontResolveDynamicPromptForOTP && connectionCredential.Credentials.CredentialType != CredentialResolverConnectionType.TimeBasedOneTimePassword)
                    {
                        return null;
                    }
                }
            }
            else if (resolveParameters != null)
            {
                if (resolveParameters.DontResolveDynamicPromptForOTP)
                {
                    return null;
                }
            }

            //If linked to an other connection we perform variable replacement
            cred = VariableManager.ResolveLinkedOwnerVariables(cred, owner);

            // The replaced settings are stored back on the entry, so the password step and Execute
            // read them from it.
            connectionCredential.Credentials = cred;

            engine ??= EngineCurrencyManager.CurrentUIEngine;

            // Sensitive values are resolved only when asked and when the engine's data source
            // requires it.
            if (resolveSensitive && engine.DataSource.MustResolveSensitiveProperties)
            {
                ActionManager.ResolvePasswords(connectionCredential, openConnectionParameters);
            }

            // A failed Execute gives null; callers then keep whatever values they set themselves.
            if (!resolver.Execute(connectionCredential, owner, destination, engine, resolveParameters))
            {
                return null;
            }

            // A credential that forbids password variables turns them off on the owner too; an
            // allowing one never turns them back on.
            if (!connectionCredential.AllowPasswordVariable && owner != null)
            {
                owner.AllowPasswordVariable = false;
            }

            return resolver;
        }

        /// <summary>
        /// Sets the connection string.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="connectionString">The connection string.</param>
        public static void SetConnectionString(Connection connection, DataConnectionString connectionString)
        {
            // Ignored for null entries and entries that are not of the Credential type.
            if (connection == null) return;
            if (connection.ConnectionType != ConnectionType.Credential) return;

            connection.Credentials.SetConnectionString(connectionString);
        }

        /// <summary>
        /// Sets the private key.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="privateKey">The private key.</param>
        public static void SetPrivateKey(Connection connection, DataPrivateKey privateKey)
        {
            // Ignored for null entries and entries that are not of the Credential type.
            if (connection == null) return;
            if (connection.ConnectionType != ConnectionType.Credential) return;

            connection.Credentials.SetPrivateKey(privateKey);
        }

        /// <summary>Support credential dynamic value.</summary>
        /// <param name="connection">The connection.</param>
        /// <returns>System.Boolean.</returns>
        public static bool SupportCredentialDynamicValue(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            // Find handles only Credential-type entries, so other types report false.
            CredentialResolverConnectionTypeDescriptor descriptor = Find(connection);

            if (descriptor == null)
            {
                return false;
            }

            return descriptor.SupportCredentialDynamicValue(connection);
        }

        /// <summary>Support credential dynamic value.</summary>
        /// <param name="credentialConnectionId">The credential connection ID.</param>
        /// <param name="isPrivateVault"></param>
        /// <returns>System.Boolean.</returns>
        public static bool SupportCredentialDynamicValue(string credentialConnectionId, bool isPrivateVault = false)
        {
            // Without a data source engine nothing is looked up; the private vault engine is used
            // only when asked.
            if (EngineCurrencyManager.DataSourceEngine == null)
            {
                return false;
            }

            Connection connection = isPrivateVault ? EngineCurrencyManager.PrivateVaultEngine.FindConnection(credentialConnectionId) : EngineCurrencyManager.DataSourceEngine.FindConnection(credentialConnectionId);

            if (connection == null)
            {
                return false;
            }

            CredentialResolverConnectionTypeDescriptor descriptor = Find(connection);

            if (descriptor == null)
            {
                return false;
            }

            return descriptor.SupportCredentialDynamicValue(connection);
        }

        /// <summary>
        /// Password history is reported for exactly four credential types; every other type gives
        /// false.
        /// </summary>
        public static bool SupportPasswordHistory(CredentialResolverConnectionType credentialType)
        {
            switch (credentialType)
            {
                case CredentialResolverConnectionType.Default:
                case CredentialResolverConnectionType.TimeBasedOneTimePassword:
                case CredentialResolverConnectionType.ITPortal:
                case CredentialResolverConnectionType.PleasantPasswordserver:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// FromPrivateKey always supports a key; the two types in the next group do only in the
        /// private key credential mode, and the type after them only with its own private key
        /// setting.
        /// </summary>
        public static bool SupportPrivateKey(Connection connection)
        {
            if (connection == null)
            {
                return false;
            }

            switch (connection.Credentials.CredentialType)
            {
                case CredentialResolverConnectionType.FromPrivateKey:
                    return true;
                case CredentialResolverConnectionType.SecretServer:
                case CredentialResolverConnectionType.CyberArk:
                    return connection.Credentials.SecretServerCredentialMode == SecretServerCredentialMode.UsePrivateKeyCredential;
                case CredentialResolverConnectionType.Keeper:
                    return connection.Credentials.KeeperPrivateKeyType == KeeperPrivateKeyType.UsePrivateKeyCredential;
            }

            return false;
        }

        /// <summary>
        /// To the credential resolve mode.
        /// </summary>
        /// <param name="resolve">if set to <c>true</c> [resolve].</param>
        public static CredentialResolveMode ToCredentialResolveMode(bool resolve)
        {
            // Used by the main vault search to turn an execute right into Resolve or None.
            return resolve ? CredentialResolveMode.Resolve : CredentialResolveMode.None;
        }

        /// <summary>
        /// Connect maps to Skip and Show maps to Connect; any action not listed, including Inherit,
        /// gives ConnectResolve.
        /// </summary>
        private static OpenConnectionMode GetOpenConnectionMode(DefaultEntryAction action)
        {
            switch (action)
            {
                case DefaultEntryAction.ConnectResolve:
                    return OpenConnectionMode.ConnectResolve;
                case DefaultEntryAction.ConnectResolveAny:
                    return OpenConnectionMode.ConnectResolveAny;
                case DefaultEntryAction.Connect:
                    return OpenConnectionMode.Skip;
                case DefaultEntryAction.Prompt:
                    return OpenConnectionMode.Prompt;
                case DefaultEntryAction.Show:
                    return OpenConnectionMode.Connect;
                case DefaultEntryAction.ShowResolve:
                    return OpenConnectionMode.ShowResolve;
                default:
                    return OpenConnectionMode.ConnectResolve;
            }
        }

        /// <summary>
        /// True only for a stored entry of the Credential type whose credential type is Default; a
        /// null entry or any other type gives false.
        /// </summary>
        private static bool IsDefaultCredentialEntry(string credentialConnectionId)
        {
            var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(credentialConnectionId);
            if (connection == null || connection.ConnectionType != ConnectionType.Credential)
            {
                return false;
            }

            return connection.Credentials.CredentialType == CredentialResolverConnectionType.Default;
        }

        /// <summary>
        /// Built-in descriptors are added before the rest, which sets Find's precedence if two
        /// share a type and subtype.
        /// </summary>
        private static void Load()
        {
            LoadDefaultDescriptors();
            LoadRemoteDesktopManagerDescriptors();
        }

        /// <summary>
        /// Builds the candidate list, drops sealed entries, shows the picker, and turns no choice
        /// into a cancel.
        /// </summary>
        private static Connection SelectCredentialsFromList(string connectionName, string groupName, bool promptFromPrivateVault, bool isPrivateVaultSearch, Connection connectionToOpen, bool hideMainVault = false, bool hideUserVault = false)
        {
            Connection[] list;

            if (promptFromPrivateVault)
            {
                // Private vault search lists only SecondaryCredential data entries in the group,
                // or in any group when the name is empty; the plain private vault branch lists
                // credential entries and login data entries in the group.
                if (isPrivateVaultSearch)
                {
                    list = EngineCurrencyManager.PrivateVaultEngine.CredentialsAndCredentialDataEntries.Where(c => (c.Groups.Contains(groupName) || String.IsNullOrEmpty(groupName)) && c.ConnectionType == ConnectionType.SecondaryCredential).ToArray();
                }
                else
                {
                    list = EngineCurrencyManager.PrivateVaultEngine.FindConnectionsInGroup(groupName).Where(c => c.ConnectionType == ConnectionType.Credential || c.ConnectionType == ConnectionType.SecondaryCredential && c.DataEntry.HasType(DataEntryConnectionType.Login)).ToArray();
                }
            }
            else
            {
                // The private vault is used only when the main vault is hidden and the user vault
                // is not; otherwise the data source engine.
                var engine = hideMainVault && !hideUserVault ? EngineCurrencyManager.PrivateVaultEngine : EngineCurrencyManager.DataSourceEngine;
                list = engine.FindConnectionsInGroup(groupName).Where(c => c.ConnectionType == ConnectionType.Credential || c.ConnectionType == ConnectionType.SecondaryCredential && c.DataEntry.HasType(DataEntryConnectionType.Login)).ToArray();
            }

            // Sealed entries are never offered.
            list = list?.Where((c) => c.SealState != SealState.Sealed).ToArray();

            Connection result = ShowCredentialList(list, connectionName, groupName, isPrivateVaultSearch, promptFromPrivateVault, connectionToOpen, hideMainVault, hideUserVault);

            // Closing the picker without a choice cancels the open through
            // UserCancelConnectionException.
            if (result == null)
            {
                throw new UserCancelConnectionException();
            }

            return result;
        }

        /// <summary>
        /// The credential source modes the editors offer before their own checks: every mode, less those
        /// CreateCredentialSourceModeDefaultExclusion leaves out.
        /// </summary>
        public static List<CredentialSourceMode> CreateCredentialSourceModeDefault(bool allowEmbedded = true)
        {
            // Example: with embedded allowed and personal credentials supported, every mode is
            // returned except the five that are always excluded.
            var exclusion = CreateCredentialSourceModeDefaultExclusion(allowEmbedded);
            return Enum.GetValues<CredentialSourceMode>().Where(m => !exclusion.Contains(m)).ToList();
        }

        public static List<CredentialSourceMode> CreateCredentialSourceModeDefaultExclusion(bool allowEmbedded = true)
        {
            BaseConnectionDataSource dataSource = ConnectionManager.DataSource;
            List<CredentialSourceMode> list = new List<CredentialSourceMode>();

            // Embedded is excluded when the caller disallows it, the data source does not support
            // it, or the settings forbid it; with no data source only the caller and the settings
            // decide.
            if (!allowEmbedded ||
                (dataSource != null && !dataSource.SupportEmbeddedCredentials || !ConnectionManager.DataSourceSettings.AllowEmbeddedCredentialSourceMode))
            {
                list.Add(CredentialSourceMode.Embedded);
            }

            // With no data source, the personal and privileged modes stay allowed.
            if (dataSource != null && !dataSource.SupportMyPersonalCredentials)
            {
                list.Add(CredentialSourceMode.MyPersonalCredential);
                list.Add(CredentialSourceMode.MyPrivilegedAccount);
            }

            // These five modes are always excluded.
            list.Add(CredentialSourceMode.Inherit);
            list.Add(CredentialSourceMode.SendKeys);
            list.Add(CredentialSourceMode.OTPGenerate);
            list.Add(CredentialSourceMode.ZeroTrustSharedWith);
            list.Add(CredentialSourceMode.ZeroTrustSharedBy);
            return list;
        }

        private static void LoadDefaultDescriptors()
        {
            descriptors.Add(new DefaultCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new WindowsVaultCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new ConnectionStringCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new PrivateKeyCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new OTPCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new PasswordListResolverConnectionTypeDescriptor());
            descriptors.Add(new SecretCodeCredentialResolverConnectionTypeDescriptor());
        }

        private static void LoadRemoteDesktopManagerDescriptors()
        {
            // Registered after the defaults; registration order sets Find's precedence.
            descriptors.Add(new ApiKeyCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new AppleKeychainCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new AzureKeyVaultCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new CyberArkAimCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new CyberArkCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new DashlaneCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new DaldevelHubCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new DaldevelHubPersonalLegacyCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new DPSCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new BRAROVANPamCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new FirefoxCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new GoogleChromeCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new KeePassCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new KasperskyCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new KeeperCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new LastPassCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new PassPortalCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new PasswordSafeCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new PasswordstateCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new PleasantPasswordServerCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new PMProCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new OnePasswordCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new SecretServerRestCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new TeamPassCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new TrueKeyCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new ZohoVaultCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new BitwardenCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new RSASecurIDCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new ITPortalCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new HashiCorpVaultCredentialResolverConnectionTypeDescriptor());
            descriptors.Add(new BeyondTrustPasswordSafeCredentialResolverConnectionTypeDescriptor());
        }

        private static Connection ShowCredentialList(Connection[] connections, string connectionName, string group, bool isPrivateVaultSearch, bool promptFromPrivateVault, Connection connectionToOpen, bool hideMainVault = false, bool hideUserVault = false)
        {
            Connection result = null;

            // The picker is shown through ThreadManager.Invoke; the lambda stores its choice in
            // result, which is read after Invoke.
            ThreadManager.Invoke(() =>
            {
                result = UIService.ShowSelectCredentialsFromList(connections, group, promptFromPrivateVault, isPrivateVaultSearch);
            });

            return result;
        }
    }
}
