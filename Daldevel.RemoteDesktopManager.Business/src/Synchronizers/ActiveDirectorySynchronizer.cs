/*
 * Builds remote desktop connections from computer objects found in an LDAP directory, then decides
 * which connections from earlier runs to delete, move or update in place. The parameterless-sync
 * CreateConnections resolves a domain controller, port, security and base DN for each
 * pipe-separated organizational unit, binds, and searches computers and container objects. It then
 * hands the entries to the second CreateConnections overload, which clones the templates, and one
 * distinctGroups set is shared across all bases. GetConnectionsToDelete holds aside group
 * connections whose only change is their description, and HandleDeletedGroups later moves such a
 * group to "AD Failed Sync" when a replacement exists, so the next delete pass removes it.
 * UpdateNonCriticalFieldsOnMismatch takes description-only differences out of the move, expire and
 * delete lists and turns them into updates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    public class ActiveDirectorySynchronizer : SynchronizerBase
    {
        /// <summary>
        /// Built from the same execution context passed to the constructor; supplies domain
        /// controller discovery, the SSL certificate callback and the online check.
        /// </summary>
        private readonly ActiveDirectoryManager activeDirectoryManager;

        /// <summary>
        /// Every entry is matched on SyncMatchingField.Description. UpdateFields in this class
        /// checks SessionName, Host and ObjectDescription directly; any other handling of these
        /// fields goes through base.UpdateFields.
        /// </summary>
        public override SyncField[] FieldsToSynchronize { get; } =
        {
            new SyncField(SyncConnectionType.ActiveDirectory, SyncFieldName.SessionName,        SyncMatchingField.Description,        true,  false, false),
            new SyncField(SyncConnectionType.ActiveDirectory, SyncFieldName.Host,               SyncMatchingField.Description,        true,  false, false),
            new SyncField(SyncConnectionType.ActiveDirectory, SyncFieldName.MacAddress,         SyncMatchingField.Description,        false, false, false),
            new SyncField(SyncConnectionType.ActiveDirectory, SyncFieldName.ObjectDescription,  SyncMatchingField.Description,        false, true,  locked: false),
        };

        public ActiveDirectorySynchronizer(IActiveDirectorySynchronizerExecutionContext synchronizerExecutionContext) : base(synchronizerExecutionContext, SyncConnectionType.ActiveDirectory)
        {
            // Context is assigned here as well as being passed to the base; members below read it
            // for progress display, saving, variable application and group creation, and most of
            // them tolerate it being null.
            Context = synchronizerExecutionContext;
            activeDirectoryManager = new ActiveDirectoryManager(synchronizerExecutionContext);
        }

        /// <summary>
        /// Each created connection is given the computer's objectGUID, as a string, through
        /// SetBasicSettings, which gives ID matching a key that survives renames.
        /// </summary>
        public override bool SupportIDMatching => true;

        /// <summary>
        /// Looks for the newly synced pair that replaces a group connection held aside for a
        /// description-only change, and returns the first match or (null, null). The code reads
        /// Item2 of each pair for comparison. In Folder duplicate-check mode, candidates outside
        /// the destination group are skipped first. Type and subtype must then match. Groups must
        /// match on name and group path, other connections on description when descriptions are
        /// imported, and the host must always match case-insensitively.
        /// </summary>
        public static (Connection, Connection) FindDeletedConnectionToAdd((Connection, Connection) deletedConnectionPair, List<(Connection, Connection)> newlySyncedConnectionsList, Connection syncConnection, SyncField[] fieldsToSynchronize)
        {
            var duplicateCheck = syncConnection.Sync.DuplicateCheck;
            var destinationGroup = syncConnection.Sync.DestinationGroup;

            var deletedConnection = deletedConnectionPair.Item2;

            foreach (var pair in newlySyncedConnectionsList)
            {
                var newSyncedConnection = pair.Item2;

                // Folder scope example: with destination "AD\Servers", a group candidate in "AD"
                // is kept because the destination starts with it, while a non-group candidate in
                // "AD" is skipped because its group does not start with "AD\Servers".
                if (duplicateCheck == ActiveDirectoryDuplicateCheck.Folder)
                {
                    if (newSyncedConnection.ConnectionType == ConnectionType.Group)
                    {
                        // A group passes when either path is a prefix of the other, so parent
                        // groups above the destination and subgroups below it both count as in
                        // scope.
                        if (!destinationGroup.StartsWith(newSyncedConnection.Group, StringComparison.InvariantCultureIgnoreCase)
                            && !newSyncedConnection.Group.StartsWith(destinationGroup, StringComparison.InvariantCultureIgnoreCase))
                            continue;
                    }
                    else
                    {
                        if (!newSyncedConnection.Group.StartsWith(destinationGroup, StringComparison.InvariantCultureIgnoreCase))
                            continue;
                    }
                }

                if (newSyncedConnection.ConnectionType == deletedConnection.ConnectionType
                    && newSyncedConnection.ConnectionSubType == deletedConnection.ConnectionSubType)
                {
                    if (newSyncedConnection.ConnectionType == ConnectionType.Group)
                    {
                        // For group connections, we do not want to check the description
                        if (!string.Equals(newSyncedConnection.Name, deletedConnection.Name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            continue;
                        }
                        
                        if (!string.Equals(newSyncedConnection.Group, deletedConnection.Group, StringComparison.InvariantCultureIgnoreCase))
                        {
                            continue;
                        }

                    }
                    else
                    {
                        // Item1 of the tuple is the import-description flag; when descriptions are
                        // not imported, a differing description does not stop a match.
                        var importDescription = GetImportDescription(syncConnection, fieldsToSynchronize).Item1;
                        if (importDescription && deletedConnection.Description != newSyncedConnection.Description)
                        {
                            continue;
                        }
                    }

                    // Host equality is the final test for both groups and computers; a group
                    // matched on name and path still needs the same host.
                    if (string.Equals(newSyncedConnection.Host, deletedConnection.Host, StringComparison.InvariantCultureIgnoreCase))
                        return pair;
                }
            }
            
            // Callers test both items for null to detect "no replacement found".
            return (null, null);
        }

        /// <summary>
        /// True only when the connection is a group and some newly synced pair has the same name
        /// and group path (case-insensitive) but a different description. The description is
        /// compared with != and is therefore case-sensitive. Callers use this to hold such groups
        /// aside instead of deleting them, and to avoid cascading deletes or moves to their
        /// children.
        /// </summary>
        public static bool GroupConnectionOnlyChangedNonCriticalField((Connection, Connection) connectionToCheckPair, List<(Connection, Connection)> checkAgainstList)
        {
            var existingConnection = connectionToCheckPair.Item2;
            
            if (existingConnection.ConnectionType != ConnectionType.Group)
                return false;

            foreach (var pair in checkAgainstList)
            {
                var newlySyncedConnection = pair.Item2;
                if (string.Equals(newlySyncedConnection.Name, existingConnection.Name, StringComparison.InvariantCultureIgnoreCase)
                    && string.Equals(newlySyncedConnection.Group, existingConnection.Group, StringComparison.InvariantCultureIgnoreCase)
                    && existingConnection.Description != newlySyncedConnection.Description)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the newly synced pair that matches the existing connection in every checked
        /// respect except a differing description, or (null, null). It applies the same
        /// Folder-scope filter and the same type, subtype, group name and path rules as
        /// FindDeletedConnectionToAdd. A pair is returned only when descriptions are imported and
        /// actually differ, so an identical description yields no update.
        /// </summary>
        public (Connection, Connection) CanBeUpdated((Connection, Connection) connectionToCheckPair, List<(Connection, Connection)> checkAgainstList, Connection syncConnection, SyncField[] fieldsToSynchronize)
        {
            var existingConnection = connectionToCheckPair.Item2;

            // We don't want to puncture a CNF object into a whole connection
            if (existingConnection.Host.Contains("cnf:", StringComparison.InvariantCultureIgnoreCase))
            {
                return (null, null);
            }

            var duplicateCheck = syncConnection.Sync.DuplicateCheck;
            var destinationGroup = syncConnection.Sync.DestinationGroup;
            foreach (var pair in checkAgainstList)
            {
                var newlySyncedConnection = pair.Item2;

                if (duplicateCheck == ActiveDirectoryDuplicateCheck.Folder)
                {
                    if (newlySyncedConnection.ConnectionType == ConnectionType.Group)
                    {
                        if (!destinationGroup.StartsWith(newlySyncedConnection.Group, StringComparison.InvariantCultureIgnoreCase)
                            && !newlySyncedConnection.Group.StartsWith(destinationGroup, StringComparison.InvariantCultureIgnoreCase))
                            continue;
                    }
                    else
                    {
                        if (!newlySyncedConnection.Group.StartsWith(destinationGroup, StringComparison.InvariantCultureIgnoreCase))
                            continue;
                    }
                }

                if (newlySyncedConnection.ConnectionType == existingConnection.ConnectionType
                    && newlySyncedConnection.ConnectionSubType == existingConnection.ConnectionSubType)
                {
                    if (newlySyncedConnection.ConnectionType == ConnectionType.Group)
                    {
                        // For group connections, we do not want to check the description
                        if (!string.Equals(newlySyncedConnection.Name, existingConnection.Name, StringComparison.InvariantCultureIgnoreCase))
                        {
                            continue;
                        }

                        if (!string.Equals(newlySyncedConnection.Group, existingConnection.Group, StringComparison.InvariantCultureIgnoreCase))
                        {
                            continue;
                        }
                    }
                    
                    // With VerifyFolderOnMismatch set, the group paths must also be equal, here
                    // compared case-sensitively. Without it, a computer that moved to another
                    // folder can still be treated as a description-only update.
                    if (string.Equals(newlySyncedConnection.Host, existingConnection.Host, StringComparison.InvariantCultureIgnoreCase)
                        && (!syncConnection.Sync.VerifyFolderOnMismatch || newlySyncedConnection.Group == existingConnection.Group))
                    {
                        var importDescription = GetImportDescription(syncConnection, fieldsToSynchronize).Item1;
                        if (importDescription && existingConnection.Description != newlySyncedConnection.Description)
                        {
                            return pair;
                        }
                    }
                }
            }

            return (null, null);
        }

        /// <summary>
        /// Returns the connections together with a failure flag. Any failure in any organizational
        /// unit returns an empty array with true, discarding connections already gathered from
        /// earlier units, so callers receive all or nothing.
        /// </summary>
        public override ValueTuple<Connection[], bool> CreateConnections(Connection syncConnection)
        {
            var organizationalUnit = syncConnection.Sync.OrganizationalUnit;

            // The conversion runs on the whole string before it is split on '|' below.
            if (syncConnection.Sync.DomainControllerSelection == ActiveDirectoryDomainType.ManualMyDomain && !string.IsNullOrEmpty(organizationalUnit))
            {
                organizationalUnit = ActiveDirectoryManager.GetMyDomainOrganizationalUnitDN(organizationalUnit);
            }

            string login;
            // When merging is on, the domain and user name are combined by DomainManager;
            // otherwise the bare user name is sent and Domain is set separately on the LDAP
            // connection.
            if (syncConnection.Sync.MergeUsernameAndDomain)
            {
                login = DomainManager.GetUserFullName(syncConnection.Sync.Domain, syncConnection.Sync.UserName);
            }
            else
            {
                login = syncConnection.Sync.UserName;
            }

            var template = CreateTemplate(syncConnection, false, ConnectionType.WindowsRemoteDesktop);
            var groupTemplate = CreateGroupTemplate(syncConnection);
            var syncedConnections = new List<Connection>();
            // Shared by every pass of the loop so a group path created under one unit is not
            // created again for another.
            var distinctGroups = new HashSet<string>();

            // Example: "OU=A,DC=corp|OU=B,DC=corp" runs two searches. An empty setting yields one
            // empty entry, which later falls back to the directory's default naming context.
            foreach (var ou in organizationalUnit.Split('|'))
            {
                var host = syncConnection.Sync.Host;
                var ldapsCustomPort = syncConnection.Sync.ActiveDirectoryLDAPSCustomPort;
                var isLDAPS = syncConnection.Sync.ActiveDirectoryIsLDAPS;
                var ldapBaseDN = ou;

                if (syncConnection.Sync.DomainControllerSelection == ActiveDirectoryDomainType.ManualMyDomain)
                {
                    // Resolved again on every pass, and an empty result aborts the whole sync.
                    host = activeDirectoryManager.GetMyDomainController(false);

                    if (string.IsNullOrEmpty(host))
                    {
                        LogDebug(nameof(CreateConnections), "My domain - Domain controller not found");
                        return (Array.Empty<Connection>(), true);
                    }
                }
                else if (syncConnection.Sync.DomainControllerSelection == ActiveDirectoryDomainType.ManualFQDN)
                {
                    // In this mode Host holds an LDAP URL; only its first line is used. Host,
                    // port, security and base DN all come from that URL, so the unit from the loop
                    // is replaced by the URL's base DN on every pass.
                    var ldapUrl = new LDAPUrl(host.Split("\n").First());

                    host = ldapUrl.Host;
                    ldapsCustomPort = ldapUrl.Port;

                    if (isLDAPS && ldapsCustomPort == 389)
                    {
                        // don't let port in LDAP, we want to switch to LDAPS
                        ldapsCustomPort = 636;
                    }

                    // An ldaps URL turns SSL on even if the setting is off; an ldap URL never
                    // turns it off.
                    isLDAPS |= ldapUrl.IsSecure;
                    ldapBaseDN = ldapUrl.BaseDistinguisedName;

                    // A URL without a host falls back to discovering the current domain's
                    // controller.
                    if (string.IsNullOrEmpty(host))
                    {
                        host = activeDirectoryManager.GetMyDomainController(false);

                        if (string.IsNullOrEmpty(host))
                        {
                            LogDebug(nameof(CreateConnections), "LDAP - Domain controller not found");
                            return (Array.Empty<Connection>(), true);
                        }
                    }
                }

                LogDebug(nameof(CreateConnections), $"Host={host}");
                LogDebug(nameof(CreateConnections), $"ActiveDirectoryComputerType={syncConnection.Sync.ActiveDirectoryComputerType}");
                LogDebug(nameof(CreateConnections), $"OrganizationalUnit={organizationalUnit}");
                LogDebug(nameof(CreateConnections), $"ActiveDirectoryFilter={syncConnection.Sync.ActiveDirectoryFilter}");
                LogDebug(nameof(CreateConnections), $"SearchScope={syncConnection.Sync.SearchScope}");

                // Subtree search is the default; only Onelevel narrows it to the direct children
                // of the base DN.
                var scope = LDAPScope.SCOPE_SUB;
                if (syncConnection.Sync.SearchScope == ActiveDirectorySearchScope.Onelevel)
                {
                    scope = LDAPScope.SCOPE_ONE;
                }

                var ldap = new LDAPConnection();
                ldap.Host = host;

                // With no login, no credentials are set on the connection.
                if (!string.IsNullOrEmpty(login))
                {
                    ldap.Login = login;
                    ldap.Password = syncConnection.Sync.Password;
                    ldap.Domain = syncConnection.Sync.Domain;
                }

                ldap.UseSSL = isLDAPS;
                ldap.SSLCertificateCallback += activeDirectoryManager.GetSslCertificateCallback();

                // A port of 0 leaves the LDAP library's default port in place.
                if (ldapsCustomPort != 0)
                {
                    ldap.Port = ldapsCustomPort;
                }

                try
                {
                var connectionResult = ldap.Connect();

                if (connectionResult.ResultCode != 0)
                {
                    LogDebug(nameof(CreateConnections), $"Connection failed with result code {connectionResult.ResultCode}");
                    return (Array.Empty<Connection>(), true);
                }

                // The root DSE has to be loaded before the fallback below, because
                // DefaultNamingContext is read from it.
                ldap.LoadRootDSE();

                if (string.IsNullOrEmpty(ldapBaseDN))
                {
                    ldapBaseDN = ldap.DefaultNamingContext;
                }

                var result = ldap.Bind();

                if (result.ResultCode != 0)
                {
                    LogDebug(nameof(CreateConnections), $"Bind failed with result code {result.ResultCode}");
                    return (Array.Empty<Connection>(), true);
                }

                // If the built filter cannot be parsed, the search still runs with the broad
                // "(objectClass=Computer)" filter and only a debug line records the problem.
                var computerFilter = ActiveDirectoryManager.CreateComputersFilter(new ActiveDirectoryFilter(syncConnection.Sync.ActiveDirectoryComputerType, string.Empty, syncConnection.Sync.ActiveDirectoryFilter, ActiveDirectoryFilterMode.Include));
                var parsedFilter = LDAPFilter.parse("(objectClass=Computer)");
                try
                {
                    parsedFilter = LDAPFilter.parse(computerFilter);
                    LogDebug(nameof(CreateConnections), $"ParsedFilter={parsedFilter}");
                }
                catch
                {
                    LogDebug(nameof(CreateConnections), "Error Parsing filter: " + computerFilter);
                }

                var descriptionAttribute = "description";
                // An override, when set, replaces the "description" attribute both in the
                // requested attributes and wherever entry descriptions are read below.
                var overriddenAttribute = GetDescriptionOverride(syncConnection, GetFieldsToSynchronize(GetFields(syncConnection)).ToArray());
                if (!string.IsNullOrEmpty(overriddenAttribute))
                {
                    descriptionAttribute = overriddenAttribute;
                }

                // The same attribute list serves the container search, so group entries also carry
                // cn and the description attribute that the overload reads.
                string[] attributes =  { "cn", "DNSHostName", "ObjectGuid", descriptionAttribute };
                
                var searchResult = ldap.SearchLoadAll(ldapBaseDN, scope, parsedFilter, Array.Empty<LDAPControl>(),
                    attributes);
                
                if(searchResult.ResultCode != 0)
                {
                    LogDebug(nameof(CreateConnections), $"Search failed with result code {searchResult.ResultCode}");
                    return(Array.Empty<Connection>(), true);
                }
                
                var computers = searchResult.Entries;
                
                LogDebug(nameof(CreateConnections), $"Received {computers.Length} computers");

                var groupFilter = LDAPFilter.parse("(|(objectClass=organizationalUnit)(objectClass=group)(objectClass=Container))");

                // Organizational units, groups and containers are fetched from the same base and
                // scope so their descriptions can be copied onto the group connections.
                var groupsResult = ldap.SearchLoadAll(ldapBaseDN, scope, groupFilter, Array.Empty<LDAPControl>(),
                    attributes);

                if (groupsResult.ResultCode != 0)
                {
                    LogDebug(nameof(CreateConnections), $"Groups failed with result code {groupsResult.ResultCode}");
                    return (Array.Empty<Connection>(), true);
                }

                var groups = groupsResult.Entries;
                // Connections from every unit are gathered here and returned only after the last
                // unit succeeds.
                syncedConnections.AddRange(CreateConnections(syncConnection, template, groupTemplate, computers, groups, descriptionAttribute, distinctGroups));

                }
                finally
                {
                    // Runs on success, on every early return above and on exceptions.
                    ldap.Close();
                }
            }

            // False here signals that every unit was searched without error.
            return (syncedConnections.ToArray(), false);
        }

        /// <summary>
        /// Example: with TemplateHostOrSessionName and an empty template host, the session name
        /// without description, such as "rdm-PC01", becomes the host. Any source other than the
        /// three named ones falls back to the full session name.
        /// </summary>
        internal static string ResolveHostName(SyncHostSource hostSource, string templateHost, string dnsHostName, string commonName, string fullSessionName, string fullSessionNameNoDescription)
        {
            return hostSource switch
            {
                SyncHostSource.DnsHostName => dnsHostName,
                SyncHostSource.CommonName => commonName,
                SyncHostSource.TemplateHostOrSessionName => string.IsNullOrEmpty(templateHost) ? fullSessionNameNoDescription : templateHost,
                _ => fullSessionName,
            };
        }

        /// <summary>
        /// An explicit HostSource always wins. Only Default consults the ActiveDirectoryHostName
        /// mapping, and None or an unmapped value keeps Default, which ResolveHostName turns into
        /// the full session name.
        /// </summary>
        private static SyncHostSource GetHostSource(Connection syncConnection)
        {
            var hostSource = syncConnection.Sync.HostSource;

            if (hostSource == SyncHostSource.Default && syncConnection.Sync.ActiveDirectoryHostName != ActiveDirectorySyncValueMapping.None)
            {
                hostSource = syncConnection.Sync.ActiveDirectoryHostName switch
                {
                    ActiveDirectorySyncValueMapping.AttributeCn => SyncHostSource.CommonName,
                    ActiveDirectorySyncValueMapping.AttributeDnsHostName => SyncHostSource.DnsHostName,
                    ActiveDirectorySyncValueMapping.TemplateHostOrSessionName => SyncHostSource.TemplateHostOrSessionName,
                    _ => SyncHostSource.Default,
                };
            }

            return hostSource;
        }

        /// <summary>
        /// Turns LDAP entries into connections: one cloned from the template per computer, plus
        /// group connections for each level of its container path when groups are created. A null
        /// template still walks every computer for progress and logging but produces no computer
        /// connections. The returned array lists group connections in the order they were first
        /// met, each just before the computer that caused it.
        /// </summary>
        public Connection[] CreateConnections(Connection syncConnection, Connection template, Connection groupTemplate, LDAPEntry[] computers, LDAPEntry[] activeDirectoryGroups,
            string descriptionAttribute, HashSet<string> distinctGroups)
        {
            if (syncConnection == null)
                return Array.Empty<Connection>();

            var createdConnections = new List<Connection>();

            var sessionNamePrefix = syncConnection.Sync.SessionNamePrefix;
            var sessionNameSuffix = syncConnection.Sync.SessionNameSuffix;

            // Fields are computed once per call and reused for host, description, group creation
            // and description import decisions.
            var fields = GetFieldsToSynchronize(GetFields(syncConnection)).ToArray();
            var total = computers.Length;
            var loop = 0;

            foreach (var computer in computers)
            {
                string cn;
                string fullSessionNameNoDescription = null; // used by HostSource.TemplateHostOrSessionName (host = template host or session name without description)
                loop++;

                Context?.ShowProgress(string.Format(MsgResources.FetchingX, UIResources.lblComputers.ToInlineLower()), loop, total);

                // Picks the session name source. The DNS host name falls back to cn when it is
                // empty.
                switch (syncConnection.Sync.ActiveDirectorySessionName)
                {
                    case ActiveDirectorySyncValueMapping.AttributeDnsHostName:
                        cn = computer.Properties["DNSHostName"].First().StringValue;

                        if (string.IsNullOrEmpty(cn))
                        {
                            cn = computer.Properties["cn"].First().StringValue;
                        }

                        break;
                    // Example: cn "PC01" with description "Lab" gives "PC01 - Lab", and
                    // fullSessionNameNoDescription keeps "PC01"; an empty description gives plain
                    // "PC01".
                    case ActiveDirectorySyncValueMapping.CombinationOfAllAttributes:
                        cn = computer.Properties["cn"].First().StringValue
                             + (!string.IsNullOrEmpty(computer.Properties[descriptionAttribute].First().StringValue) ? (" - " + computer.Properties[descriptionAttribute].First().StringValue) : string.Empty);
                        fullSessionNameNoDescription = computer.Properties["cn"].First().StringValue;
                        break;
                    case ActiveDirectorySyncValueMapping.Default:
                    case ActiveDirectorySyncValueMapping.AttributeCn:
                    default:
                        cn = computer.Properties["cn"].First().StringValue;
                        break;
                }

                // Example: prefix "rdm-", cn "PC01" and an empty suffix give "rdm-PC01". The
                // second name swaps in the description-free form when one was set, or cn
                // otherwise.
                var fullSessionName = sessionNamePrefix + cn + sessionNameSuffix;
                var fullSessionNoDescOrCn = sessionNamePrefix + (fullSessionNameNoDescription ?? cn) + sessionNameSuffix;

                var hostSource = GetHostSource(syncConnection);
                // DNSHostName and cn are read only for the source that needs them; other arguments
                // get empty strings.
                var hostName = ResolveHostName(hostSource, template?.Host,
                    hostSource == SyncHostSource.DnsHostName ? computer.Properties["DNSHostName"].First().StringValue : string.Empty,
                    hostSource == SyncHostSource.CommonName ? computer.Properties["cn"].First().StringValue : string.Empty,
                    fullSessionName, fullSessionNoDescOrCn);

                LogDebug(nameof(CreateConnections), "Working on " + cn);

                if (template == null) continue;
                var newConnection = template.Clone(false, true);
                // The objectGUID bytes are turned into a Guid and passed as a string, together
                // with the sync's destination group.
                SetBasicSettings(syncConnection, newConnection, cn, new Guid(computer.Properties["ObjectGuid"].First().ArrayValue).ToString(), syncConnection.Sync.DestinationGroup);

                SetHost(syncConnection, newConnection, fields, hostName, true);
                SetDescription(newConnection, fields, computer.Properties[descriptionAttribute].First().StringValue);

                var isGroup = false;

                if (GetCreateGroups(syncConnection, fields))
                {
                    // Example: "CN=PC01,OU=Paris,OU=Sites,DC=corp,DC=local" gives "Sites\Paris".
                    var productionGroups = GetContainerOUs(computer);
                    if (syncConnection.Sync.ContainersOUGroupsLevel > 0)
                    {
                        // Drops that many top levels; with level 1, "Sites\Paris" becomes "Paris".
                        productionGroups = ExcludeContainersLevel(productionGroups, syncConnection.Sync.ContainersOUGroupsLevel);
                    }

                    if (!string.IsNullOrEmpty(productionGroups))
                    {
                        // Without a group from the template, the container path becomes the whole
                        // group. Otherwise it is appended below the existing group, and a
                        // group-type template also gets its own session name as the last level.
                        if (string.IsNullOrEmpty(newConnection.Group))
                        {
                            newConnection.Group += productionGroups;
                        }
                        else
                        {
                            if (newConnection.ConnectionType == ConnectionType.Group)
                            {
                                newConnection.Group += $"\\{productionGroups}\\{fullSessionName}";
                            }
                            else
                            {
                                newConnection.Group += $"\\{productionGroups}";
                            }

                            // Marks that the session name is already part of the path, so the step
                            // after the group block does not append it a second time.
                            isGroup = true;
                        }
                    }

                    // Real group connections are built unless virtual groups are both requested
                    // (or the template is itself a group) and allowed by the context; a missing
                    // context counts as not allowed.
                    if ((!syncConnection.Sync.CreateVirtualGroups && newConnection.ConnectionType != ConnectionType.Group) || !(Context?.AllowVirtualGroups ?? false))
                    {
                        foreach (var group in newConnection.Groups)
                        {
                            var tmpGroup = string.Empty;

                            // Each path is walked cumulatively: "AD\Sites\Paris" yields "AD",
                            // "AD\Sites" and "AD\Sites\Paris", and each level becomes a group
                            // connection named after its last segment.
                            foreach (var subGroup in SplitGroupPath(group))
                            {
                                if (string.IsNullOrEmpty(tmpGroup))
                                {
                                    tmpGroup = subGroup;
                                }
                                else
                                {
                                    tmpGroup += "\\" + subGroup;
                                }

                                Connection groupConnection;

                                // With a group template, the clone is forced to the Group type and
                                // given the path. Otherwise the context creates the group, and a
                                // null context throws here.
                                if (groupTemplate != null)
                                {
                                    groupConnection = groupTemplate.Clone(false, true);
                                    groupConnection.ConnectionType = ConnectionType.Group;
                                    groupConnection.Group = tmpGroup;
                                }
                                else
                                {
                                    groupConnection = Context.CreateGroupConnection(tmpGroup);
                                }

                                groupConnection.Name = subGroup;
                                groupConnection.CreationSource = syncConnection.IDString;
                                groupConnection.RepositoryID = syncConnection.RepositoryID;

                                // Keyed on the full group path and shared across all units, so
                                // each level is emitted at most once per sync.
                                if (!distinctGroups.Contains(groupConnection.Group))
                                {
                                    if (!createdConnections.Any(c => c.Group == groupConnection.Group && c.Name == groupConnection.Name && c.Description == groupConnection.Description))
                                    {
                                        createdConnections.Add(groupConnection);
                                        distinctGroups.Add(groupConnection.Group);
                                    }
                                    
                                    var (importDescription, _) = GetImportDescription(syncConnection, fields);

                                    // The length guard skips description lookup for paths too
                                    // short to hold both the destination group and the group's own
                                    // name.
                                    if (importDescription && groupConnection.Group.Length >= syncConnection.Sync.DestinationGroup.Length + groupConnection.Name.Length)
                                    {
                                        string ouName;

                                        // Example: destination "AD", group "AD\Sites\Paris", name
                                        // "Paris". Removing "\Paris" gives "AD\Sites", and
                                        // removing "AD\" gives "Sites", which is compared with
                                        // each container entry's own parent path.
                                        if (!string.IsNullOrEmpty(syncConnection.Sync.DestinationGroup))
                                        {
                                            ouName = groupConnection.Group
                                                     .Replace($"\\{groupConnection.Name}", string.Empty)
                                                     .Replace(syncConnection.Sync.DestinationGroup + "\\", string.Empty)
                                                     .Replace(syncConnection.Sync.DestinationGroup, string.Empty);
                                        }
                                        else
                                        {
                                            ouName = groupConnection.Group.Replace($"\\{groupConnection.Name}", string.Empty);
                                        }

                                        foreach (var searchEntry in activeDirectoryGroups)
                                        {
                                            var entryName = searchEntry.Properties["cn"].First().StringValue;
                                            var entryGroups = GetContainerOUs(searchEntry);

                                            // Both the name and the parent path must match exactly
                                            // (ordinal); the first matching entry supplies the
                                            // description.
                                            if (entryName == groupConnection.Name && entryGroups == ouName)
                                            {
                                                groupConnection.Description = searchEntry.Properties[descriptionAttribute].First().StringValue;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // if use group was not checked but we want to have devices in the Active Directory group for inspection
                if (newConnection.ConnectionType == ConnectionType.Group && !isGroup)
                {
                    // Example: a group-type template with group "AD" and no container path gives
                    // "AD\rdm-PC01".
                    newConnection.Group += $"\\{fullSessionName}";
                }

                // Records the final group path after all of the steps above.
                newConnection.SyncedDestination = newConnection.Group;

                LogDebug(nameof(CreateConnections), "Created connection for " + cn);

                createdConnections.Add(newConnection);
            }

            // Progress is hidden once after the loop, and even when there were no computers.
            Context?.HideProgress();

            return createdConnections.ToArray();
        }

        /// <summary>
        /// Returns the stored connections (Item1) to delete, after matching every existing pair
        /// against the newly created ones. Group connections whose only change is the description
        /// are moved to groupConnectionsDeletedForNonCriticalChange instead, unless
        /// UpdateNonCriticalFieldsOnMismatch is set. Deleting a group cascades to connections in
        /// the same group path.
        /// </summary>
        public override Connection[] GetConnectionsToDelete(Connection syncConnection, List<(Connection, Connection)> connectionsFromCreationSource, List<(Connection, Connection)> createdConnections, List<(Connection, Connection)> groupConnectionsDeletedForNonCriticalChange, bool isIDMatchingMode, SyncField[] fieldsToSynchronize)
        {
            LogDebug(nameof(GetSyncResults), "Getting connections to delete");
            
            if (syncConnection == null)
                return Array.Empty<Connection>();

            var deletedConnections = new List<(Connection, Connection)>();

            foreach (var existingConnection in connectionsFromCreationSource)
            {
                // Connections parked by HandleDeletedGroups on an earlier run are always deleted
                // here, whether or not they still match.
                if (existingConnection.Item1.Group == "AD Failed Sync" && string.Equals(existingConnection.Item1.CreationSource, syncConnection.IDString, StringComparison.InvariantCultureIgnoreCase))
                {
                    deletedConnections.Add(existingConnection);
                    continue;
                }

                var matchingConnection = AlreadyExists(syncConnection, existingConnection, createdConnections, isIDMatchingMode, fieldsToSynchronize);
                
                if (matchingConnection.Item1)
                    continue;

                LogDebug(nameof(GetSyncResults), "Deleting connection due to no match: " + existingConnection.Item1.Name);

                // Parking only applies when non-critical updates are off; otherwise the group is
                // deleted and may be recovered by UpdateNonCriticalFieldsOnMismatch.
                if (GroupConnectionOnlyChangedNonCriticalField(existingConnection, createdConnections)
                    && !syncConnection.Sync.UpdateNonCriticalFieldsOnMismatch)
                {
                    groupConnectionsDeletedForNonCriticalChange.Add(existingConnection);
                }
                else
                {
                    deletedConnections.Add(existingConnection);
                }
            }

            var tmpToAdd = new List<(Connection, Connection)>();
            var tmpToRemove = new List<(Connection, Connection)>();

            foreach (var deleted in deletedConnections)
            {
                // Cascading applies only to group deletions caused by more than a description
                // change.
                if (deleted.Item1.ConnectionType == ConnectionType.Group && !GroupConnectionOnlyChangedNonCriticalField(deleted, createdConnections))
                {
                    var groupConnections = GetConnectionsInGroup(deleted.Item1.Group);

                    foreach (var connection in groupConnections)
                    {
                        // Children created by this sync are added with a clone that has variables
                        // applied. A child from any other source keeps the group alive: the group
                        // is dropped from the list and its CreationSource is cleared and saved, so
                        // later syncs no longer treat it as owned.
                        if (connection.CreationSource == syncConnection.IDString && Context != null)
                        {
                            tmpToAdd.Add((connection, Context.ApplyVariables(connection.Clone(true, false))));
                        }
                        else
                        {
                            tmpToRemove.Add(deleted);
                            deleted.Item1.CreationSource = string.Empty;
                            Context?.SaveConnection(deleted.Item1);
                        }
                    }
                }
            }

            deletedConnections.AddRange(tmpToAdd);
            // The first pair per stored connection is kept, which also leaves at most one copy for
            // each removal below.
            deletedConnections = deletedConnections.DistinctBy(c => c.Item1).ToList();

            // We had to do it this way to avoid editing the collection we were iterating over
            foreach (var item in tmpToRemove)
            {
                deletedConnections.Remove(item);
            }

            return deletedConnections.Select(r => r.Item1).ToArray();
        }

        /// <summary>
        /// Same matching as GetConnectionsToDelete, without the "AD Failed Sync" cleanup or
        /// description-only parking. Children of a moved group are included only when they were
        /// created by this sync, and only when a context is present; children from other sources
        /// are ignored.
        /// </summary>
        public override Connection[] GetConnectionsToMove(Connection syncConnection, List<(Connection, Connection)> connectionsFromCreationSource, List<(Connection, Connection)> createdConnections, bool isIDMatchingMode, SyncField[] fieldsToSynchronize)
        {
            LogDebug(nameof(GetSyncResults), "Getting connections to move");

            if (syncConnection == null)
                return Array.Empty<Connection>();

            var deletedConnections = new List<(Connection, Connection)>();

            foreach (var existingConnection in connectionsFromCreationSource)
            {
                var matchingConnection = AlreadyExists(syncConnection, existingConnection, createdConnections, isIDMatchingMode, fieldsToSynchronize);

                if (matchingConnection.Item1)
                    continue;

                LogDebug(nameof(GetSyncResults), "Moving connection due to no match: " + existingConnection.Item1.Name);
                deletedConnections.Add(existingConnection);
            }

            var tmp = new List<(Connection, Connection)>();

            foreach (var deleted in deletedConnections)
            {
                if (deleted.Item1.ConnectionType == ConnectionType.Group && !GroupConnectionOnlyChangedNonCriticalField(deleted, createdConnections))
                {
                    if (Context != null)
                    {
                        var groupConnections = GetConnectionsInGroup(deleted.Item1.Group).Where(c => c.CreationSource == syncConnection.IDString).ToArray();

                        foreach (var connection in groupConnections)
                        {
                            tmp.Add((connection, Context.ApplyVariables(connection.Clone(true, false))));
                        }
                    }
                }
            }

            deletedConnections.AddRange(tmp);
            deletedConnections = deletedConnections.DistinctBy(c => c.Item1).ToList();

            return deletedConnections.Select(r => r.Item1).ToArray();
        }

        /// <summary>
        /// For each parked group, when a replacement exists in createdConnections, the old group is
        /// re-parented to "AD Failed Sync" and saved, the replacement's stored connection is added
        /// to the result, and the old one is added to deletedConnections. Groups without a
        /// replacement are left untouched.
        /// </summary>
        public override void HandleDeletedGroups(Connection syncConnection, List<(Connection, Connection)> groupConnectionsDeletedForNonCriticalChange, List<(Connection, Connection)> createdConnections, List<Connection> deletedConnections, List<Connection> connectionResult, SyncField[] fieldsToSynchronize)
        {
            foreach (var deletedConnection in groupConnectionsDeletedForNonCriticalChange)
            {
                var pair = FindDeletedConnectionToAdd(deletedConnection, createdConnections, syncConnection, fieldsToSynchronize);
                if(pair.Item1 != null && pair.Item2 != null)
                {
                    deletedConnection.Item1.Group = "AD Failed Sync";
                    Context?.SaveConnection(deletedConnection.Item1);
                    connectionResult.Add(pair.Item1);
                    deletedConnections.Add(deletedConnection.Item1);
                }
            }
        }

        public override bool IgnoreConnection(Connection connection)
        {
            // Any host containing "cnf:" in any letter case is excluded from syncing.
            var isCnf = connection.Host.Contains("cnf:", StringComparison.InvariantCultureIgnoreCase);

            if (!isCnf)
            {
                return false;
            }

            LogDebug(nameof(IgnoreConnection), "Ignored CNF object " + connection.Host);
            return true;
        }

        /// <summary>
        /// Runs the base update first and then checks session name, host and description; it
        /// returns true if the base or any of the three reported a change.
        /// </summary>
        public override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
        {
            var needUpdate = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

            if (NeedsUpdate(matchingConnection, SyncFieldName.SessionName, fieldsToSynchronize, createdConnection.Name))
            {
                SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
                needUpdate = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Host, fieldsToSynchronize, createdConnection.Host))
            {
                SetHost(syncConnection, matchingConnection, fieldsToSynchronize, createdConnection.Host, false);
                needUpdate = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.ObjectDescription, fieldsToSynchronize, createdConnection.Description))
            {
                SetDescription(matchingConnection, fieldsToSynchronize, createdConnection.Description);
                needUpdate = true;
            }

            return needUpdate;
        }

        /// <summary>
        /// Runs only when descriptions are imported and at least one of the moved, expired or
        /// deleted lists has entries. Each existing connection that differs only in description
        /// gets the new description and is listed as updated. It is then removed by ID from the
        /// moved, expired and deleted lists, and its replacement is removed from createdConnections
        /// so it is not added as a new connection.
        /// </summary>
        public override void UpdateNonCriticalFieldsOnMismatch(Connection syncConnection, List<(Connection, Connection)> connectionsFromCreationSource, List<(Connection, Connection)> createdConnections, List<Connection> deletedConnections,
            List<Connection> expiredConnections, List<Connection> movedConnections, List<Connection> updatedConnections, SyncField[] fieldsToSynchronize)
        {
            var (importDescription, _) = GetImportDescription(syncConnection, fieldsToSynchronize);
            if (!importDescription || (movedConnections.IsEmpty() && expiredConnections.IsEmpty() && deletedConnections.IsEmpty()))
                return;

            LogDebug(nameof(GetSyncResults), "Getting connections to update");
            
            foreach (var existingConnection in connectionsFromCreationSource)
            {
                var matchingConnection = CanBeUpdated(existingConnection, createdConnections, syncConnection, fieldsToSynchronize);

                if (matchingConnection.Item1 == null || matchingConnection.Item2 == null)
                    continue;

                LogDebug(nameof(GetSyncResults), "Connection will be updated due to non-critical fields being different: " + existingConnection.Item1.Name);

                updatedConnections.Add(existingConnection.Item1);
                existingConnection.Item1.Description = matchingConnection.Item1.Description;

                movedConnections.Remove(c => c.ID == existingConnection.Item1.ID);
                expiredConnections.Remove(c => c.ID == existingConnection.Item1.ID);
                deletedConnections.Remove(c => c.ID == existingConnection.Item1.ID);
                createdConnections.Remove(c => c.Item1.ID == matchingConnection.Item1.ID);
            }
        }

        /// <summary>
        /// Returns false only when PingDomainMachine is on and the resolved controller does not
        /// answer. ManualFQDN skips the check entirely, Manual uses the configured host, and other
        /// modes discover the domain controller.
        /// </summary>
        public override bool ValidatePreSyncParameters(Connection connection)
        {
            if (connection.Sync.DomainControllerSelection != ActiveDirectoryDomainType.ManualFQDN)
            {
                var adDomain = connection.Sync.DomainControllerSelection == ActiveDirectoryDomainType.Manual
                    ? connection.Sync.Host
                    : activeDirectoryManager.GetMyDomainController(true);
                LogDebug("Sync", "Resolved domain=" + adDomain);
                if (connection.Sync.PingDomainMachine && !activeDirectoryManager.IsOnline(new IsOnlineParameter(adDomain)))
                {
                    LogDebug("Sync", "Ping inconclusive or not online, aborting");
                    return false;
                }
            }
            return true;
        }

        protected override IEnumerable<string> GetConfiguredTemplateIDs(Connection connection)
        {
            // The group template is needed under the same condition that CreateConnections uses to
            // build real group connections, with the template's own type standing in for the
            // connection type.
            var createGroups = GetCreateGroups(connection, GetFieldsToSynchronize(GetFields(connection)).ToArray());
            // Virtual groups mode won't use the group template ; check paid license and createVirtualGroups flag
            var useGroupTemplate = createGroups
                && ((!connection.Sync.CreateVirtualGroups && CreateTemplate(connection, false, ConnectionType.WindowsRemoteDesktop) is not { ConnectionType: ConnectionType.Group })
                    || !(Context?.AllowVirtualGroups ?? false));

            return useGroupTemplate
                ? new[]{connection.Sync.TemplateID, connection.Sync.GroupTemplateID}
                : new[]{connection.Sync.TemplateID};
        }

        /// <summary>
        /// Drops the first level entries of a path split on either slash. Example: "A\B\C" at level
        /// 1 gives "B\C"; level 3 gives an empty string because the loop never runs, and any level
        /// above the count returns empty early.
        /// </summary>
        private static string ExcludeContainersLevel(string rdmGroups, int level)
        {
            var groups = rdmGroups.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
            var groupPath = string.Empty;

            if (level > groups.Length) return groupPath;

            for (var i = level; i < groups.Length; i++)
            {
                if (string.IsNullOrEmpty(groupPath))
                {
                    groupPath += groups[i];
                }
                else
                {
                    groupPath += $"\\{groups[i]}";
                }
            }

            return groupPath;
        }

        /// <summary>
        /// Skips the first component (the entry's own name), collects parent components up to the
        /// first DC= part, strips their three-character prefix such as "OU=" or "CN=", and reverses
        /// them so the path reads from the root down.
        /// </summary>
        private static string GetContainerOUs(LDAPEntry entry)
        {
            var containers = entry.DistinguishedName.Split(",").Skip(1);
            var ous = new List<string>();
            
            foreach (var container in containers)
            {
                // stop at the domain, we reached the root of the domain
                if (container.StartsWith("DC=", StringComparison.InvariantCultureIgnoreCase))
                    break;

                ous.Add(container[3..]);
            }

            ous.Reverse();

            return string.Join("\\", ous);
        }

        /// <summary>
        /// Matches the group path exactly and case-sensitively; an empty path returns nothing, and
        /// a null Context throws.
        /// </summary>
        private Connection[] GetConnectionsInGroup(string group)
        {
            if (string.IsNullOrEmpty(group))
                return Array.Empty<Connection>();
            
            return Context.GetAllConnections().Where(c => c.Group == group).ToArray();
        }
    }
}
