/*
 * Pulls computer objects from Active Directory over LDAP and turns them into connection entries.
 * It also builds folder (group) connections from each computer's distinguished-name path. The
 * public CreateConnections makes one LDAP session for each configured OU and hands the computer
 * and container entries it finds to the private CreateConnections, which builds the connections.
 * The protected overrides plug into SyncTypeDescriptor's delete, move, update and ignore steps,
 * and compare pairs using their Item2 copies. GetConnectionsToDelete fills
 * groupConnectionsDeletedForNonCriticalChange, and HandleDeletedGroups reads that list and parks
 * replaced groups in "AD Failed Sync". A later GetConnectionsToDelete run then deletes what was
 * parked there.
 */
using Core.Objects;
using Daldevel.NetworkManagement.LDAP;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Sync type descriptor for Active Directory. The base constructor receives the display name, the
/// ActiveDirectory connection type and the sync icon name.
/// </summary>
public class ActiveDirectorySyncDescriptor : SyncTypeDescriptor
{
    public ActiveDirectorySyncDescriptor()
        : base(BusinessResources.SyncConnectionType_ActiveDirectory, SyncConnectionType.ActiveDirectory, SvgNames.Sync)
    {
        // Turns on ID matching for this sync type. CreateConnections passes each entry's
        // ObjectGuid, formatted as a Guid string, to SetBasicSettings.
        SupportIDMatching = true;
    }

    /// <summary>
    /// Every one of the four fields uses SyncMatchingField.DoNotUse. Only SessionName and Host pass
    /// true as the fourth argument, and only Description passes the fifth argument. The getter
    /// builds a new array on each access.
    /// </summary>
    public override SyncField[] FieldsToSynchronize =>
    [
        new (SyncConnectionType.ActiveDirectory, SyncFieldName.SessionName, SyncMatchingField.DoNotUse, true),
        new (SyncConnectionType.ActiveDirectory, SyncFieldName.Host, SyncMatchingField.DoNotUse, true),
        new (SyncConnectionType.ActiveDirectory, SyncFieldName.CustomDescription, SyncMatchingField.DoNotUse),
        new (SyncConnectionType.ActiveDirectory, SyncFieldName.Description, SyncMatchingField.DoNotUse, false, true)
    ];

    public override string[] Keywords => new [] { "AD", "MICROSOFT", "synchronizer" };

    protected override string DebugHeader => "ActiveDirectorySyncDescriptor";

    /// <summary>
    /// Takes a group connection that GetConnectionsToDelete set aside and searches the newly synced
    /// pairs for its replacement. A candidate must match on type and subtype. A group must also
    /// match on name and folder, and any other kind must match on description when descriptions are
    /// imported. The host must match last, ignoring case. The method returns the first matching
    /// pair, or (null, null) when none matches.
    /// </summary>
    public static (Connection, Connection) FindDeletedConnectionToAdd((Connection, Connection) deletedConnectionPair, List<(Connection, Connection)> newlySyncedConnectionsList, Connection syncConnection, SyncField[] fieldsToSynchronize)
    {
        var duplicateCheck = syncConnection.Sync.DuplicateCheck;
        var destGroup = syncConnection.Sync.DestinationGroup;
        var deletedConnection = deletedConnectionPair.Item2;
        foreach (var newlySyncedConnection in newlySyncedConnectionsList)
        {
            var connectionToVerify = newlySyncedConnection.Item2;

            // Under the GroupSession duplicate check, a non-group candidate must sit under the
            // destination group. A group candidate passes when either path is a prefix of the
            // other. Example with destGroup "Servers\AD": "Servers" passes, "Servers\AD\Branch"
            // passes, and "Clients" is skipped.
            if (duplicateCheck == ActiveDirectoryDuplicateCheck.GroupSession)
            {
                if (connectionToVerify.ConnectionType != ConnectionKind.Group)
                {
                    if (!connectionToVerify.Group.StartsWith(destGroup, StringComparison.OrdinalIgnoreCase))
                        continue;
                }
                else
                {
                    if (!destGroup.StartsWith(connectionToVerify.Group, StringComparison.OrdinalIgnoreCase) && !connectionToVerify.Group.StartsWith(destGroup, StringComparison.OrdinalIgnoreCase))
                        continue;
                }
            }

            // Type and subtype must both be equal, so a group is never matched with a session, or
            // the reverse.
            if (connectionToVerify.ConnectionType != deletedConnection.ConnectionType || connectionToVerify.ConnectionSubType != deletedConnection.ConnectionSubType)
                continue;

            if (connectionToVerify.ConnectionType == ConnectionKind.Group)
            {
                if (!string.Equals(connectionToVerify.Name, deletedConnection.Name, StringComparison.OrdinalIgnoreCase))
                    continue;

                if (!string.Equals(connectionToVerify.Group, deletedConnection.Group, StringComparison.OrdinalIgnoreCase))
                    continue;
            }            
            else if (GetImportDescription(syncConnection, fieldsToSynchronize).Item1 && deletedConnection.Description != connectionToVerify.Description)
                continue;

            // The host is compared for groups as well, so two groups with the same name but
            // different hosts do not match.
            if (string.Equals(connectionToVerify.Host, deletedConnection.Host, StringComparison.OrdinalIgnoreCase))
                return newlySyncedConnection;
        }

        // (null, null) means no match, and HandleDeletedGroups checks both items for null.
        return (null, null);
    }

    /// <summary>
    /// Returns true only when the checked pair's Item2 is a group and some pair in the list has the
    /// same name and folder (ignoring case) but a different description. A non-group or an empty
    /// list gives false.
    /// </summary>
    public static bool GroupConnectionOnlyChangedNonCriticalField((Connection, Connection) connectionToCheckPair, List<(Connection, Connection)> checkAgainstList)
    {
        var connectionToCheck = connectionToCheckPair.Item2;

        if (connectionToCheck.ConnectionType != ConnectionKind.Group)
            return false;

        foreach (var pair in checkAgainstList)
        {
            var c = pair.Item2;

            // Same name, but different description
            if (string.Equals(c.Name, connectionToCheck.Name, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(c.Group, connectionToCheck.Group, StringComparison.OrdinalIgnoreCase) &&
                connectionToCheck.Description != c.Description)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Finds the freshly synced counterpart of an existing connection whose only difference is its
    /// description. A candidate must pass the same duplicate-check, type, name and group tests as
    /// FindDeletedConnectionToAdd, plus a matching host. It may also need an identical folder. The
    /// first candidate whose description differs is returned, otherwise (null, null).
    /// </summary>
    public (Connection, Connection) CanBeUpdated((Connection, Connection) connectionToCheckPair, List<(Connection, Connection)> checkAgainstList, Connection syncConnection, SyncField[] fieldsToSynchronize)
    {
        var connectionToCheck = connectionToCheckPair.Item2;
        var duplicateCheck = syncConnection.Sync.DuplicateCheck;
        var destGroup = syncConnection.Sync.DestinationGroup;

        // A host containing "cnf:" anywhere, in any case, is never matched. IgnoreConnection
        // applies the same test.
        if (connectionToCheck.Host.Contains("cnf:", StringComparison.OrdinalIgnoreCase))
        {
            LogDebug("ActiveDirectorySyncDescriptor.Sync", $"Ignored CNF object {connectionToCheck.Host}");
            return (null, null);
        }

        foreach (var c2dPair in checkAgainstList)
        {
            var c = c2dPair.Item2;

            if (duplicateCheck == ActiveDirectoryDuplicateCheck.GroupSession)
            {
                if (c.ConnectionType != ConnectionKind.Group)
                {
                    if (!c.Group.StartsWith(destGroup, StringComparison.OrdinalIgnoreCase))
                        continue;
                }
                else
                {
                    if (!destGroup.StartsWith(c.Group, StringComparison.OrdinalIgnoreCase) && !c.Group.StartsWith(destGroup, StringComparison.OrdinalIgnoreCase))
                        continue;
                }
            }

            if (c.ConnectionType != connectionToCheck.ConnectionType || c.ConnectionSubType != connectionToCheck.ConnectionSubType)
            {
                continue;
            }

            // A candidate passes if it is not a group, or if it is a group with the same name and
            // folder, ignoring case. Non-group entries reach the host test with no name check.
            if (!(c.ConnectionType != ConnectionKind.Group || (string.Equals(c.Name, connectionToCheck.Name, StringComparison.OrdinalIgnoreCase) &&
                                                                                  string.Equals(c.Group, connectionToCheck.Group, StringComparison.OrdinalIgnoreCase))))
            {
                continue;
            }

            if (!string.Equals(c.Host, connectionToCheck.Host, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // Has to have the same folder structure
            if (syncConnection.Sync.VerifyFolderOnMismatch && c.Group != connectionToCheck.Group)
            {
                continue;
            }

            // When description import is off, this test is never true, so the loop always ends and
            // the method returns (null, null). A candidate whose description is equal is passed
            // over, not returned.
            if (GetImportDescription(syncConnection, fieldsToSynchronize).Item1 && connectionToCheck.Description != c.Description)
            {
                return c2dPair;
            }
        }

        return (null, null);
    }

    /// <summary>
    /// Makes one LDAP session for each pipe-separated OU. Each session resolves the host, port and
    /// SSL settings, connects, loads the root DSE and binds. It then searches for computers and for
    /// OU, group and container entries, and converts them. Any failure returns an empty array with
    /// error set, which drops the connections already built for earlier OUs.
    /// </summary>
    public override (Connection[] connections, bool error) CreateConnections(ConnectionEngine engine, Connection syncConnection)
    {
        // A null OU becomes empty, so Split still yields one empty item. The loop then runs once
        // and falls back to the server's default naming context.
        var organizationalUnit = syncConnection.Sync.OrganizationalUnit ?? string.Empty;

        // In MyDomain mode, the whole OU string, pipes included, is converted to a distinguished
        // name once, before it is split.
        if (syncConnection.Sync.DomainControllerSelection == ActiveDirectoryDomainType.MyDomain && !string.IsNullOrEmpty(organizationalUnit))
            organizationalUnit = ActiveDirectoryManager.GetMyDomainOrganizationalUnitDN(organizationalUnit);

        string userName;

        // With MergeUsernameAndDomain, DomainManager combines the domain and the user name into
        // one login. Otherwise the user name is used as stored.
        if (syncConnection.Sync.MergeUsernameAndDomain)
        {
            userName = DomainManager.GetUserFullName(syncConnection.Sync.Domain, syncConnection.Sync.UserName);
        }
        else
        {
            userName = syncConnection.Sync.UserName;
        }

        // Both templates are built once and cloned for every entry of every OU pass.
        var template = CreateTemplate(syncConnection);
        var groupTemplate = CreateGroupTemplate(syncConnection);

        var connectionResult = new List<Connection>();

        // Each '|' separates a base OU. For example, "OU=A,DC=x|OU=B,DC=x" gives two full connect,
        // bind and search passes whose results are concatenated, with no de-duplication between
        // them.
        foreach (var ou in organizationalUnit.Split('|'))
        {
            var host = syncConnection.Sync.Host;
            var port = syncConnection.Sync.ActiveDirectoryLDAPSCustomPort;
            var isSecure = syncConnection.Sync.ActiveDirectoryIsLDAPS;
            var ouForThisLoop = ou;

            // The current domain controller is looked up again on each pass. If none is found, the
            // whole sync fails.
            if (syncConnection.Sync.DomainControllerSelection == ActiveDirectoryDomainType.MyDomain)
            {
                host = ActiveDirectoryManager.GetMyDomainController(silent: true);
            
                if (string.IsNullOrEmpty(host))
                {
                    LogDebug(nameof(CreateConnections), "My domain - Domain controller not found");
                    return (Array.Empty<Connection>(), true);
                }
            }
            else if (syncConnection.Sync.DomainControllerSelection == ActiveDirectoryDomainType.LDAPConnectionString)
            {
                // Only the first line of Host is parsed as an LDAP URL. Its host, port and base DN
                // replace the configured values, including the OU chosen for this pass, so every
                // pipe-separated pass searches the same base DN.
                var url = new LDAPUrl(syncConnection.Sync.Host.Split("\n").First());
                host = url.Host;
                port = url.Port;
                if (isSecure && port == 389) // We change it to default port when mismatch only if SSL/TSL is checked, otherwise there are some server who will not sync
                {
                    port = 636;
                }
                // The OR keeps the LDAPS checkbox in force even when the URL uses a plain ldap
                // scheme.
                isSecure |= url.IsSecure;
                ouForThisLoop = url.BaseDistinguisedName;

                // A URL without a host falls back to the current domain controller, and still uses
                // the URL's port and base DN.
                if (string.IsNullOrEmpty(host))
                {
                    host = ActiveDirectoryManager.GetMyDomainController(silent: true);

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


            // Subtree search is the default, and only SingleLevel narrows the search to one level.
            var scope = LDAPScope.SUBTREE;
            if (syncConnection.Sync.SearchScope == ActiveDirectorySearchScope.SingleLevel)
                scope = LDAPScope.ONE;

            var connection = new LDAPConnection();
            connection.Host = host;

            // With an empty user name, no login, password or domain is set on the connection.
            if (!string.IsNullOrEmpty(userName))
            {
                connection.Login = userName;
                connection.Password = syncConnection.Sync.Password;
                connection.Domain = syncConnection.Sync.Domain;
            }

            connection.UseSSL = isSecure;
            // Server certificates go through SslCertificateCallback when SSL is used.
            connection.SSLCertificateCallback += SslCertificateCallback;
            // A port of 0 leaves the LDAPConnection's own default port in place.
            if (port != 0)
            {
                connection.Port = port;
            }

            // Connect
            var connectResult = connection.Connect();
            // Any non-zero result code counts as failure, here and after the bind and both
            // searches.
            if (connectResult.ResultCode != 0)
            {
                LogDebug(nameof(CreateConnections), $"Connection failed with result code {connectResult.ResultCode}");
                return (Array.Empty<Connection>(), true);
            }

            // The finally block closes the session for every exit after a successful connect,
            // including the early error returns inside.
            try
            {
            // Load Root DSE
            connection.LoadRootDSE();

            // Use default naming context as OU base
            if (string.IsNullOrEmpty(ouForThisLoop))
                ouForThisLoop = connection.DefaultNamingContext;

            // AD supports simple or anoymous bind
            connection.BindMethod = LDAPBindMethod.BIND_SIMPLE;
            // The bind is attempted after the root DSE has been read, so the default naming
            // context is known even when the bind then fails.
            var bindResult = connection.Bind();
            if (bindResult.ResultCode != 0)
            {
                LogDebug(nameof(CreateConnections), $"Bind failed with result code {bindResult.ResultCode}");
                return (Array.Empty<Connection>(), true);
            }

            // Search
            var computerFilterArm = ActiveDirectoryManager.CreateComputersFilter(
                new ActiveDirectoryFilter(syncConnection.Sync.ActiveDirectoryComputerType, string.Empty, syncConnection.Sync.ActiveDirectoryFilter, ActiveDirectoryFilterMode.Back)
            );

            // Starts with a plain computer-class filter. If the built filter fails to parse, the
            // search still runs without the configured computer type or custom filter.
            LDAPFilter filter = LDAPFilter.parse("(objectClass=Computer)");
            try    //parse can fail for "undocumented" reason, if the filter (from validateFilter()) contain a phrase with no attributte. EG its an empty filter!
            {
                filter = LDAPFilter.parse(computerFilterArm);
                LogDebug(nameof(CreateConnections), $"ParsedFilter={filter}");
            }
            catch
            {
                LogDebug(nameof(CreateConnections), "Error Parsing filter: " + computerFilterArm);
            }

            // The same attribute name is requested from LDAP and later read for session names,
            // connection descriptions and group descriptions. A description override replaces
            // "description" everywhere.
            var resultAttribute = "description";
            var fullDescOverride = GetDescriptionOverride(syncConnection, GetFieldsToSynchronize(GetFields(syncConnection)).ToArray());
            if (!string.IsNullOrEmpty(fullDescOverride))
            {
                resultAttribute = fullDescOverride;
            }

            // These four names are the only attributes the private CreateConnections reads from
            // each entry's Properties.
            var sortFields = new[] { "cn", "DNSHostName", "ObjectGuid", resultAttribute };
            var searchResults = connection.SearchLoadAll(ouForThisLoop, scope, filter, null, sortFields);
            if (searchResults.ResultCode != 0)
            {
                LogDebug(nameof(CreateConnections), $"Search failed with result code {searchResults.ResultCode}");
                return (Array.Empty<Connection>(), true);
            }

            var computers = searchResults.Entries;
            LogDebug(nameof(CreateConnections), $"Received {computers.Length} computers");

            // This second search uses the same base and scope, and its entries are used only to
            // look up group descriptions by cn and container path.
            var groupFilter = LDAPFilter.parse("(|(objectClass=organizationalUnit)(objectClass=group)(objectClass=Container))");

            var groupsearchResults = connection.SearchLoadAll(ouForThisLoop, scope, groupFilter, null, sortFields);
            if (groupsearchResults.ResultCode != 0)
            {
                LogDebug(nameof(CreateConnections), $"Groups failed with result code {groupsearchResults.ResultCode}");
                return (Array.Empty<Connection>(), true);
            }

            var groups = groupsearchResults.Entries;

            // Connections from each OU pass are appended, so an entry found under two OUs appears
            // twice.
            connectionResult.AddRange(CreateConnections(syncConnection, template, groupTemplate, computers, groups, resultAttribute));
            }
            finally
            {
                connection.Close();
            }
        }

        // The error flag is false only when every OU pass succeeded.
        return (connectionResult.ToArray(), false);
    }

    /// <summary>
    /// Decides which existing connections from this source to delete. Pass 1 picks connections
    /// parked in "AD Failed Sync" and connections with no match, diverting groups that only changed
    /// a description. Pass 2 adds the children of each deleted group that this source created. A
    /// child from another source keeps its group and detaches that group from this sync.
    /// </summary>
    protected override Connection[] GetConnectionsToDelete(Connection syncConnection, BaseConnectionDataSource dataSource, List<(Connection originalConnection, Connection newConnection)> connectionsFromCreationSource, List<(Connection originalConnection, Connection newConnection)> createdConnections, 
                                                           List<(Connection createdConnection, Connection matchingConnection)> groupConnectionsDeletedForNonCriticalChange, bool isIDMatchingMode, SyncField[] fieldsToSynchronize)
    {
        LogDebug(nameof(GetSyncResults), "Getting connections to delete");
        // connectionsFromCreationSource: Database source
        // createdConnections: AD source
        var output = new List<(Connection, Connection)>();

        // Delete pass 1 : Getting all connections to delete
        foreach (var pair in connectionsFromCreationSource)
        {
            var connectionSource = pair.originalConnection;
            // The group name is compared exactly, and the creation source is compared ignoring
            // case. Connections parked here by HandleDeletedGroups on an earlier run are deleted
            // without matching.
            if (connectionSource.Group == "AD Failed Sync" && string.Equals(connectionSource.CreationSource, syncConnection.IDString, StringComparison.OrdinalIgnoreCase))
            {
                output.Add(pair);
                continue;
            }

            // A pair that AlreadyExists reports as matched is kept.
            if (AlreadyExists(syncConnection, pair, createdConnections, isIDMatchingMode, fieldsToSynchronize).Item1)
                continue;

            LogDebug(nameof(GetSyncResults), $"Deleting connection due to no match: {pair.Item1.Name}");
            // Diversion happens only when UpdateNonCriticalFieldsOnMismatch is off. With that
            // setting on, the group goes to output and is deleted like any other unmatched
            // connection.
            if (GroupConnectionOnlyChangedNonCriticalField(pair, createdConnections) && !syncConnection.Sync.UpdateNonCriticalFieldsOnMismatch)
            {
                // Special case where group connection will be recreated instead of update and group connections were deleted, 
                // will need to bring back the ones with the same name when updating non-critical fields on mismatch is off
                groupConnectionsDeletedForNonCriticalChange.Add(pair);
            }
            else
            {
                output.Add(pair);
            }
        }

        // Delete pass 2 : find group connections and their child
        var connectionsToAdd = new List<(Connection, Connection)>();
        var connectionsToRemove = new List<(Connection, Connection)>();

        foreach (var pair in output)
        {
            // Only groups whose change is more than a description cascade to their children.
            if (pair.Item1.ConnectionType != ConnectionKind.Group || GroupConnectionOnlyChangedNonCriticalField(pair, createdConnections)) 
                continue;

            foreach (var connection in GroupConnectionManager.GetConnectionsInGroup(pair.Item1.Group, false, "", false))
            {
                if (connection.CreationSource == syncConnection.IDString)
                {
                    // Each child is paired with a variable-resolved clone, the same shape as the
                    // other pairs.
                    connectionsToAdd.Add((connection, VariableManager.ApplyVariables(false, false, connection.Clone(true, false), 0, true, true, null, null)));
                }
                else
                {
                    // File not created by this source. don't delete this connection. Only leave the group
                    connectionsToRemove.Add(pair);
                    // Clearing CreationSource and saving detaches the group from this sync, so it
                    // is not deleted now or picked up as this source's connection later.
                    pair.Item1.CreationSource = string.Empty;
                    ConnectionManager.SaveConnection(dataSource, pair.Item1);
                }
            }
        }

        output.AddRange(connectionsToAdd);
        // DistinctBy on Item1 keeps the first pair for each connection, so a child that is already
        // unmatched, or that was reached through two groups, is deleted once.
        output = output.DistinctBy(c => c.Item1).ToList();

        // A group with several foreign children was queued several times. After de-duplication,
        // the first Remove takes it out and the later ones find nothing.
        foreach (var deletedConnection in connectionsToRemove)
        {
            output.Remove(deletedConnection);
        }

        // Final pass
        return output.Select(r => r.Item1).ToArray();
    }

    /// <summary>
    /// Works like GetConnectionsToDelete without the "AD Failed Sync" rule and the description-only
    /// diversion. Every unmatched pair moves, and an unmatched group brings along only the children
    /// created by this source. Foreign children are left alone and the group is still moved.
    /// </summary>
    protected override Connection[] GetConnectionsToMove(Connection syncConnection, List<(Connection, Connection)> connectionsFromCreationSource, 
                                                         List<(Connection, Connection)> createdConnections, bool isIDMatchingMode, SyncField[] fieldsToSynchronize)
    {
        LogDebug(nameof(GetSyncResults), "Getting connections to move");
        var output = new List<(Connection, Connection)>();

        // Move pass 1 : Getting all connections to move
        foreach (var pair in connectionsFromCreationSource)
        {
            if (AlreadyExists(syncConnection, pair, createdConnections, isIDMatchingMode, fieldsToSynchronize).Item1)
                continue;

            LogDebug(nameof(GetSyncResults), $"Moving connection due to no match: {pair.Item1.Name}");
            output.Add(pair);
        }

        // Move pass 2 : find group connections and their child
        var connectionsToAdd = new List<(Connection, Connection)>();

        foreach (var pair in output)
        {
            if (pair.Item1.ConnectionType != ConnectionKind.Group || GroupConnectionOnlyChangedNonCriticalField(pair, createdConnections))
                continue;

            foreach (var connection in GroupConnectionManager.GetConnectionsInGroup(pair.Item1.Group, false, "", false).Where(c => c.CreationSource == syncConnection.IDString).ToArray())
            {
                connectionsToAdd.Add((connection, VariableManager.ApplyVariables(false, false, connection.Clone(true, false), 0, true, true, null, null)));
            }
        }

        output.AddRange(connectionsToAdd);
        output = output.DistinctBy(c => c.Item1).ToList();

        // Final pass
        return output.Select(r => r.Item1).ToArray();
    }

    /// <summary>
    /// Runs over the groups that GetConnectionsToDelete diverted. A group with no replacement among
    /// the new pairs is neither deleted nor parked. A group with a replacement is moved out of the
    /// way and saved, its replacement's Item1 is added to the results, and the old group is
    /// recorded as deleted. The next sync deletes the parked group through the "AD Failed Sync"
    /// rule.
    /// </summary>
    protected override void HandleDeletedGroups(Connection syncConnection, BaseConnectionDataSource dataSource, List<(Connection, Connection)> groupConnectionsDeletedForNonCriticalChange, List<(Connection, Connection)> createdConnections, 
                                                List<Connection> deletedConnections, List<Connection> connectionResult, SyncField[] fieldsToSynchronize)
    {
        foreach (var pair in groupConnectionsDeletedForNonCriticalChange)
        {
            var newlySyncedMatchingConnection = FindDeletedConnectionToAdd(pair, createdConnections, syncConnection, fieldsToSynchronize);
            if (newlySyncedMatchingConnection.Item1 == null || newlySyncedMatchingConnection.Item2 == null)
                continue;

            // Add newlySyncedMatchingConnection to connectionResult
            // Move deleted connection to "\AD Failed Sync", for now. Better than deleting it immediately due to how anomalies are detected.
            pair.Item1.Group = "AD Failed Sync";
            ConnectionManager.SaveConnection(dataSource, pair.Item1);
            connectionResult.Add(newlySyncedMatchingConnection.Item1);
            deletedConnections.Add(pair.Item1);
        }
    }

    /// <summary>
    /// A null host is never ignored. Any host containing "cnf:", in any case, is.
    /// </summary>
    protected override bool IgnoreConnection(Connection connection)
    {
        if (connection.Host != null && connection.Host.Contains("cnf:", StringComparison.OrdinalIgnoreCase))
        {
            LogDebug(nameof(IgnoreConnection), $"Ignored CNF object {connection.Host}");
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Runs the base updates first. It then checks session name, host and description against the
    /// created connection, and reports that the connection needs saving if any one of them changed.
    /// </summary>
    protected override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
    { 
        var needsSaving = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

        if (NeedsUpdate(matchingConnection, SyncFieldName.SessionName, fieldsToSynchronize, createdConnection.Name))
        {
            SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
            needsSaving = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.Host, fieldsToSynchronize, createdConnection.Host))
        {
            SetHost(matchingConnection, fieldsToSynchronize, createdConnection.Host);
            needsSaving = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.Description, fieldsToSynchronize, createdConnection.Description))
        {
            SetDescription(matchingConnection, fieldsToSynchronize, createdConnection.Description);
            needsSaving = true;
        }
        

        return needsSaving;
    }

    /// <summary>
    /// Rescues existing connections that were moved, expired or deleted only because their
    /// description changed. It returns early when description import is off or when none of those
    /// three lists has entries. For each existing pair with a CanBeUpdated match, it copies the new
    /// description and marks the connection updated. It then takes the connection out of the other
    /// lists and drops the matching created connection.
    /// </summary>
    protected override void UpdateNonCriticalFieldsOnMismatch(Connection syncConnection, List<(Connection originalConnection, Connection newConnection)> connectionsFromCreationSource, List<(Connection originalConnection, Connection newConnection)> createdConnections,
                                                            List<Connection> deletedConnections, List<Connection> expiredConnections, List<Connection> movedConnections, List<Connection> updatedConnections, SyncField[] fieldsToSynchronize)
    {
        if (!GetImportDescription(syncConnection, fieldsToSynchronize).Item1)
            return; 
            
        if (movedConnections.IsEmpty() && expiredConnections.IsEmpty() && deletedConnections.IsEmpty())  
            return;

        LogDebug(nameof(GetSyncResults), "Getting connections to update");

        // Update pass : we compare connections from creation source against created connections to find match
        foreach (var existingConnection in connectionsFromCreationSource)
        {
            // Modification case (group connection w/custom description is possible msotly)
            var matchingConnection = CanBeUpdated(existingConnection, createdConnections, syncConnection, fieldsToSynchronize);
            if (matchingConnection.Item1 == null || matchingConnection.Item2 == null)
                continue;

            LogDebug(nameof(GetSyncResults), $"Connection will be updated due to non-critical fields being different: {existingConnection.Item1.Name}");
            updatedConnections.Add(existingConnection.Item1);
            // The description comes from the raw created connection (Item1), not from its
            // variable-resolved copy.
            existingConnection.Item1.Description = matchingConnection.Item1.Description;
            // We could be here as a result of moving a group
            movedConnections.Remove(c => c.ID == existingConnection.Item1.ID);
            expiredConnections.Remove(c => c.ID == existingConnection.Item1.ID);
            // We could be here as a result of "deleting" a group during execution of NonCriticalFields logic
            deletedConnections.Remove(c => c.ID == existingConnection.Item1.ID);
            // Remove since we omits createdConnections for connections to be updated in GetConnectionsToCreate, to avoid adding duplicates
            createdConnections.Remove(c => c.Item1.ID == matchingConnection.Item1.ID);
        }    
    }

    /// <summary>
    /// Skips every check in LDAPConnectionString mode. LDAP mode uses the configured host, and the
    /// other modes resolve the domain controller with prompts allowed (silent: false). A ping runs
    /// only when PingDomainMachine is set, and an offline or inconclusive result blocks the sync.
    /// </summary>
    protected override bool ValidatePreSyncParameters(Connection connection)
    {
        if (connection.Sync.DomainControllerSelection != ActiveDirectoryDomainType.LDAPConnectionString)
        {
            var host = connection.Sync.DomainControllerSelection == ActiveDirectoryDomainType.LDAP ? connection.Sync.Host : ActiveDirectoryManager.GetMyDomainController(silent: false);
            LogDebug(nameof(Sync), $"Resolved domain={host}");
        
            if (connection.Sync.PingDomainMachine && !PingManager.IsOnline(new IsOnlineParameter(host)))
            {
                LogDebug(nameof(Sync), "Ping inconclusive or not online, aborting");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Drops the first level segments of a backslash path and rejoins the rest. Example:
    /// "Region\Branch\Servers" with level 1 gives "Branch\Servers". Level 3 gives empty through the
    /// loop, and level 4 returns empty through the early check.
    /// </summary>
    private static string ExcludeContainersLevel(string rdmGroups, int level)
    {
        var splittedRDMGroups = GroupConnectionManager.SplitGroup(rdmGroups);
        var result = string.Empty;

        if (level > splittedRDMGroups.Length)
            return result;

        for (var i = level; i < splittedRDMGroups.Length; i++)
        {
            if (string.IsNullOrEmpty(result))
            {
                result += splittedRDMGroups[i];
                continue;
            }

            result = $"{result}\\{splittedRDMGroups[i]}";
        }

        return result;
    }

    /// <summary>
    /// Accepts the certificate when ApplicationManager validates it with its chain, and otherwise
    /// returns whatever ShowCertificatePrompt returns. The sslpolicyerrors value is not consulted.
    /// The X509Certificate2 wrapper is disposed before returning.
    /// </summary>
    private static bool SslCertificateCallback(object sender, X509Certificate certificate,
        X509Chain chain, SslPolicyErrors sslpolicyerrors)
    {
        using (var certificate2 = new X509Certificate2(certificate))
        {
            return ApplicationManager.ValidateCertificate(certificate2, chain, false) || 
                   ApplicationManager.ShowCertificatePrompt(certificate2, chain);
        }
    }

    /// <summary>
    /// Builds one connection per computer entry: session name, host, description and folder. When
    /// groups are created and are not virtual, it also builds one group connection for each folder
    /// level, importing descriptions from the matching AD container entries.
    /// </summary>
    private Connection[] CreateConnections(Connection syncConnection, Connection template, Connection groupTemplate, LDAPEntry[] computers, LDAPEntry[] activeDirectoryGroups, string descriptionAttribute)
    {
        // Holds the group paths already handled in this call, so each path yields at most one
        // group connection and one description lookup.
        var connections = new List<string>();
        var connectionResult = new List<Connection>();
        var prefix = syncConnection.Sync.SessionNamePrefix;
        var suffix = syncConnection.Sync.SessionNameSuffix;
        var fields = GetFieldsToSynchronize(GetFields(syncConnection)).ToArray();

        foreach (var entry in computers)
        {
            string computerSessionBasedName;
            string dnsBasedName = null;

            // Chooses the session name base. Example: cn "SRV01" with description "File server"
            // gives "SRV01 - File server" under MachineNameAndDescription, and dnsBasedName keeps
            // "SRV01". An empty description gives just "SRV01".
            switch (syncConnection.Sync.ActiveDirectorySessionName)
            {
                case ActiveDirectorySyncValueMapping.DNSHostName:
                    computerSessionBasedName = entry.Properties["DNSHostName"].First().StringValue;
                    break;
                case ActiveDirectorySyncValueMapping.MachineNameAndDescription:
                    computerSessionBasedName = entry.Properties["cn"].First().StringValue + 
                                               (!string.IsNullOrEmpty(entry.Properties[descriptionAttribute].First().StringValue) ? " - " + entry.Properties[descriptionAttribute].First().StringValue : string.Empty);
                    dnsBasedName = entry.Properties["cn"].First().StringValue;
                    break;
                default:
                    computerSessionBasedName = entry.Properties["cn"].First().StringValue;
                    break;
            }

            string hostBasedName;
            // Example: prefix "AD-" and suffix "" turn "SRV01" into "AD-SRV01".
            var sessionName = prefix + computerSessionBasedName + suffix;
            
            // Equals sessionName except under MachineNameAndDescription, where the description
            // part is left out. It is used only by the ConnectionHost fallback.
            var dnsNameSessionName = prefix + (dnsBasedName ?? computerSessionBasedName) + suffix;
            
            // Under the default mapping, the host is the full session name with prefix, suffix and
            // any description, for example "AD-SRV01 - File server". ConnectionHost uses the
            // template's host when it has one, and otherwise the description-free name.
            switch (syncConnection.Sync.ActiveDirectoryHostName)
            {
                case ActiveDirectorySyncValueMapping.DNSHostName:
                    hostBasedName = entry.Properties["DNSHostName"].First().StringValue;
                    break;
                case ActiveDirectorySyncValueMapping.MachineName:
                    hostBasedName = entry.Properties["cn"].First().StringValue;
                    break;
                case ActiveDirectorySyncValueMapping.ConnectionHost:
                {
                    var template2 = TemplateManager.FindTemplate(syncConnection.Sync.TemplateID); 
                    if (template2 != null && !string.IsNullOrEmpty(template2.Host))
                        hostBasedName = template2.Host;
                    else
                        hostBasedName = dnsNameSessionName;
                    break;
                }
                default:
                    hostBasedName = sessionName;
                    break;
            }

            LogDebug(nameof(CreateConnections), $"Working on {computerSessionBasedName}");
            var connection = template.Clone();
            // Each entry starts from a fresh clone of the template. SetBasicSettings receives the
            // name without prefix or suffix, the 16 ObjectGuid bytes as a Guid string, and the
            // destination group.
            SetBasicSettings(syncConnection, connection, computerSessionBasedName, new Guid(entry.Properties["ObjectGuid"].First().ArrayValue).ToString(), syncConnection.Sync.DestinationGroup);
            SetHost(connection, fields, hostBasedName, true);
            SetDescription(connection, fields, entry.Properties[descriptionAttribute].First().StringValue);
            var groupContainerNameAdded = false;

            // The container path comes from the distinguished name. A positive
            // ContainersOUGroupsLevel drops that many top levels first.
            if (GetCreateGroups(syncConnection, fields))
            {
                var containerFolder = GetContainerOUs(entry);
                if (syncConnection.Sync.ContainersOUGroupsLevel > 0)
                {
                    containerFolder = ExcludeContainersLevel(GetContainerOUs(entry), syncConnection.Sync.ContainersOUGroupsLevel);
                }

                if (!string.IsNullOrEmpty(containerFolder))
                {
                    // With no destination group, the container path becomes the whole group, and
                    // the flag stays false. Example with destination "AD" and container
                    // "Region\Branch": a session goes to "AD\Region\Branch", and a group-kind
                    // connection goes to "AD\Region\Branch\AD-SRV01".
                    if (string.IsNullOrEmpty(connection.Group))
                        connection.Group += containerFolder;
                    else
                    {
                        if (connection.ConnectionType == ConnectionKind.Group)
                            connection.Group += $"\\{containerFolder}\\{sessionName}";
                        else
                            connection.Group = connection.Group + "\\" + containerFolder;

                        // Setting the flag stops the session name from being appended a second
                        // time further down.
                        groupContainerNameAdded = true;
                    }
                }

                // Group connections are generated only for non-group connections, and only when
                // virtual groups are off. Each path in connection.Groups is handled.
                if (!syncConnection.Sync.CreateVirtualGroups && connection.ConnectionType != ConnectionKind.Group)
                {
                    foreach (var origGroup in connection.Groups)
                    {
                        var g = string.Empty;
                        // Builds each ancestor path in turn. "AD\Region\Branch" yields "AD",
                        // "AD\Region" and "AD\Region\Branch", named "AD", "Region" and "Branch".
                        foreach (var name in GroupConnectionManager.SplitGroup(origGroup))
                        {
                            if (string.IsNullOrEmpty(g))
                                g = name;
                            else
                                g = g + "\\" + name;

                            Connection groupConnection;

                            // A group template is cloned and forced to the Group kind with the
                            // path set. Without a template, CreateGroupConnection builds the group
                            // from the path.
                            if (groupTemplate != null)
                            {
                                groupConnection = groupTemplate.Clone();
                                groupConnection.ConnectionType = ConnectionKind.Group;
                                groupConnection.Group = g;
                            }
                            else
                            {
                                groupConnection = ConnectionManager.CreateGroupConnection(g);
                            }

                            groupConnection.Name = name;
                            groupConnection.CreationSource = syncConnection.IDString;

                            // Once a path has been seen, later computers under it skip both the
                            // add and the description lookup.
                            if (!connections.Contains(groupConnection.Group))
                            {
                                // The group object is added before its description is set below.
                                // Because the list holds the same object, the imported description
                                // still lands on the added entry.
                                if (!connectionResult.Any(c => c.Group == groupConnection.Group && c.Name == groupConnection.Name && c.Description == groupConnection.Description))
                                {
                                    connectionResult.Add(groupConnection);
                                    connections.Add(groupConnection.Group);
                                }

                                // GroupConnection description logic
                                if (GetImportDescription(syncConnection, fields).Item1 && groupConnection.Group.Length >= syncConnection.Sync.DestinationGroup.Length + groupConnection.Name.Length)
                                {
                                    // The length guard above skips groups too short to contain the
                                    // destination plus their own name. Next, the group's own name
                                    // is stripped from its path, then the destination prefix.
                                    // Example: Group "AD\Region\Branch", Name "Branch",
                                    // destination "AD" gives "AD\Region" and then "Region". The
                                    // path is set to empty when it equals the destination.
                                    string groupToFind = groupConnection.Group.EndsWith("\\" + groupConnection.Name, StringComparison.Ordinal) ? groupConnection.Group[..^(groupConnection.Name.Length + 1)] : groupConnection.Group;
                                    if (!string.IsNullOrEmpty(syncConnection.Sync.DestinationGroup))
                                        groupToFind = groupToFind.StartsWith(syncConnection.Sync.DestinationGroup + "\\", StringComparison.Ordinal) ? groupToFind[(syncConnection.Sync.DestinationGroup.Length + 1)..] : groupToFind == syncConnection.Sync.DestinationGroup ? string.Empty : groupToFind;


                                    // GroupConnection description logic : Imports the description from the source as the group connection description
                                    foreach (var groupConnectionInSource in activeDirectoryGroups)
                                    {
                                        // The cn comparison is ordinal and case-sensitive, and the
                                        // entry's container path must equal groupToFind exactly.
                                        // The first entry that matches supplies the description.
                                        if (groupConnectionInSource.Properties["cn"].First().StringValue == groupConnection.Name && GetContainerOUs(groupConnectionInSource) == groupToFind)
                                        {
                                            groupConnection.Description = groupConnectionInSource.Properties[descriptionAttribute].First().StringValue;
                                            break;
                                        }
                                    }
                                }
                                // End GroupConnection description logic 
                            }
                        }
                    }
                }
            }

            // A group-kind connection gets its own session name as the last folder segment, unless
            // the container branch above already added it.
            if (connection.ConnectionType == ConnectionKind.Group)
            {
                if (!groupContainerNameAdded) // Don't want a folder named same as connection
                    connection.Group = connection.Group + "\\" + sessionName;
            }

            // Records the final folder, after all container and name segments were applied.
            connection.SyncedDestination = connection.Group;
            LogDebug(nameof(CreateConnections), $"Created connection for {computerSessionBasedName}");
            connectionResult.Add(connection);
        }

        return connectionResult.ToArray();
    }

    // Get OUs of computer containers to import into RDM
    private static string GetContainerOUs(LDAPEntry entry)
    {
        // DistinguishedName has this form "CN=COMPUTERNAME,OU=Servers,OU=Branch,OU=Region,DC=example,DC=com"
        var containers = entry.DistinguishedName.Split(",").Skip(1); // We skip the computer name container at pos 0

        // Example: "CN=SRV01,OU=Servers,OU=Branch,OU=Region,DC=example,DC=com" gives
        // "Region\Branch\Servers".
        var groups = new List<string>();
        foreach (var containerName in containers)
        {
            if (containerName.StartsWith("DC=", StringComparison.OrdinalIgnoreCase)) // OUs go first, DCs go last, we can break early if we finish with OUs
                break;
            
            // Three characters are cut from every segment, so a "CN=Computers" container also
            // becomes "Computers".
            groups.Add(containerName[3..]); // Remove "OU="
        }

        // Reversing puts the top-most container first, matching the root-to-leaf order of folder
        // paths.
        groups.Reverse();

        return string.Join("\\", groups);
    }
}
