/*
 * Works out what a synchronizer entry should change in the entry tree by comparing the entries a
 * synchronizer produces against entries already in the engine. Sync runs a validation hook, finds
 * the engine, asks the virtual CreateConnections for fresh entries, and passes them to
 * GetSyncResults. GetSyncResults sorts them into new, deleted, expired, moved, updated and
 * item-ID-assigned lists, which Sync hands to the result object. Matching always compares
 * variable-resolved clones, while the lists report the original entries. Subclasses plug in
 * through virtual hooks, and they fill entries through static Set helpers that write a value only
 * when its sync field is enabled.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Describes one synchronizer kind, keyed by its SyncConnectionType plus the base SubType. It
    /// holds the shared matching and diff logic, and subclasses supply the entries and the per-kind
    /// field handling.
    /// </summary>
    public class SyncTypeDescriptor : BaseConnectionTypeDescriptor, IConnectionTypeDescriptor<SyncConnectionType>
    {
        /// <summary>
        /// Every synchronizer kind built through this constructor starts with credential support
        /// on. SupportIDMatching stays false unless a subclass sets it.
        /// </summary>
        public SyncTypeDescriptor(string name, object connectionType, string svgName) :
            base(name, connectionType, svgName)
        {
            SupportCredentials = true;
        }

        /// <summary>
        /// The base stores the kind as an object in TypeValue, so the getter unboxes it and needs
        /// TypeValue to hold a SyncConnectionType.
        /// </summary>
        public SyncConnectionType ConnectionType
        {
            get => (SyncConnectionType)TypeValue;
            protected set => TypeValue = value;
        }

        /// <summary>
        /// GetFieldsToSynchronize walks this list, so with the empty default it returns no fields,
        /// and every Set helper and NeedsUpdate then returns early without writing.
        /// </summary>
        public virtual SyncField[] FieldsToSynchronize => Array.Empty<SyncField>();

        /// <summary>Where the add-entry window lists the kind; Undefined unless a kind says.</summary>
        public ConnectionUniversalCategory UniversalCategory { get; protected set; }

        /// <summary>
        /// The runtime type name is used, so each subclass gets its own ID even when it shares a
        /// ConnectionType with another.
        /// </summary>
        public string ID => GetType().Name;
        public override ImagePaletteType ImagePaletteType => ImagePaletteType.All;
        public override string[] Keywords => new[] { "synchronizer" };
        public override string NameID => NameIDManager.GetNameID(ConnectionType, SubType);
        public bool SupportCredentials { get; protected set; }
        /// <summary>
        /// When true, GetSyncResults drops non-group synchronizer entries that have no item ID.
        /// AlreadyExists may then also switch to matching by item ID.
        /// </summary>
        public bool SupportIDMatching { get; protected set; }
        public virtual bool SupportTemplateGroup => false;
        public override string TypeID => SyncTypeManager.GetTypeID(ConnectionType, SubType);

        /// <summary>
        /// Used as the prefix of every LogDebug line and of the stopwatch label in GetSyncResults;
        /// subclasses override it to tag their own output.
        /// </summary>
        protected virtual string DebugHeader => nameof(SyncTypeDescriptor);

        /// <summary>
        /// A null value stands for the built-in kind; any other value must be a boxed
        /// SyncConnectionType or the unboxing cast fails.
        /// </summary>
        public static SyncConnectionType ToSyncConnectionType(object connectionTypeValue)
        {
            return connectionTypeValue == null ? SyncConnectionType.BuiltIn : (SyncConnectionType)connectionTypeValue;
        }

        /// <summary>
        /// By default this yields no entries and no error. GetSyncResults then gets an empty list,
        /// so the mismatch getters return nothing and nothing is added.
        /// </summary>
        public virtual (Connection[] connections, bool error) CreateConnections(ConnectionEngine engine, Connection syncConnection)
        {
            return (Array.Empty<Connection>(), false);
        }

        public override object GetConnectionType()
        {
            return ConnectionType;
        }

        /// <summary>
        /// Builds every action list for one sync pass. It resolves variables on clones of all
        /// entries involved, fills the mismatch lists according to the entry's Sync settings, and
        /// then matches each synchronizer entry against every engine entry to split them into
        /// updates and additions. It returns originals, never the resolved clones.
        /// </summary>
        public SyncActionsResults GetSyncResults(ConnectionEngine engine, Connection connection, Connection[] connectionsFromSynchronizer)
        {
            var results = new SyncActionsResults();
            var connectionsFromSynchronizerTuples = new System.Collections.Generic.List<(Connection, Connection)>();
            foreach (var connectionFromSynchronizer in connectionsFromSynchronizer)
            {
                // Without an item ID, a non-group entry cannot be paired in ID-matching mode, so
                // it is neither matched nor added.
                if (SupportIDMatching && string.IsNullOrEmpty(connectionFromSynchronizer.SynchronizedItemID) && !ConnectionDefinitionManager.IsGroupType(connectionFromSynchronizer))
                {
                    LogDebug(nameof(GetSyncResults), $"Skipping entry \"{connectionFromSynchronizer.Name}\" because of no item ID found");
                    continue;
                }

                // Each pair is (original, resolved clone). The clone is made before ApplyVariables
                // so the original keeps its unresolved text for the result lists.
                connectionsFromSynchronizerTuples.Add((connectionFromSynchronizer,
                    VariableManager.ApplyVariables(false, false, connectionFromSynchronizer.Clone(true, false), 0, true, true)));
            }

            // The sync entry's configured fields are filtered and ordered by this descriptor's
            // FieldsToSynchronize; for Active Directory the configured list comes from ADFields.
            var fields = GetFieldsToSynchronize(GetFields(connection));
            // Becomes true as soon as one entry previously created by this sync carries an item
            // ID, and only when the kind supports ID matching. It then decides ID-matching mode
            // for every AlreadyExists call below.
            var hasItemIDs = false;
            var connectionsFromCreationSource = new System.Collections.Generic.List<(Connection, Connection)>();
            // The entries this sync created earlier are found through CreationSource, which
            // SetBasicSettings stamps with the sync entry's IDString.
            foreach (var connectionFromCreationSource in GetConnectionsFromCreationSource(engine, connection.IDString))
            {
                connectionsFromCreationSource.Add((connectionFromCreationSource, VariableManager.ApplyVariables(false, false, connectionFromCreationSource.Clone(true, false), 0, true, true)));

                // Once hasItemIDs is true, later entries only need to be collected; the flag never
                // turns back to false.
                if (!SupportIDMatching || hasItemIDs || string.IsNullOrEmpty(connectionFromCreationSource.SynchronizedItemID))
                {
                    continue;
                }

                hasItemIDs = true;
            }

            var connectionsToDelete = new System.Collections.Generic.List<Connection>();
            var connectionsToExpire = new System.Collections.Generic.List<Connection>();
            var connectionsToMove = new System.Collections.Generic.List<Connection>();
            var addedItemIDConnections = new System.Collections.Generic.List<Connection>();
            var updatedConnections = new System.Collections.Generic.List<Connection>();
            // The base code passes this list to GetConnectionsToDelete and HandleDeletedGroups but
            // never fills it itself; only overrides of those hooks can use it.
            var groupConnectionsDeletedForNonCriticalChange = new System.Collections.Generic.List<(Connection createdConnection, Connection matchingConnection)>();

            // With this flag, every entry from this creation source is deleted whether or not it
            // still matches, and EntryMismatchAction is ignored.
            if (connection.Sync.AlwaysDeleteEntriesOnSync)
            {
                // Simply delete all Entries
                LogDebug(nameof(GetSyncResults), "AlwaysDelete: Getting connections to delete");
                foreach (var connectionFromCreationSource in connectionsFromCreationSource)
                {
                    LogDebug(nameof(GetSyncResults), $"Deleting connection: {connectionFromCreationSource.Item1.Name}");
                    connectionsToDelete.Add(connectionFromCreationSource.Item1);
                }
            }
            else
            {
                // Each branch puts in one list the entries this sync created earlier that no
                // longer match any synchronizer entry. Nothing leaves them untouched.
                switch (connection.Sync.EntryMismatchAction)
                {
                    case SyncActionEntryMismatch.Nothing:
                        break;

                    case SyncActionEntryMismatch.Delete:
                        connectionsToDelete.AddRange(GetConnectionsToDelete(connection, engine.DataSource, connectionsFromCreationSource,
                            connectionsFromSynchronizerTuples, groupConnectionsDeletedForNonCriticalChange, hasItemIDs, fields));
                        break;

                    case SyncActionEntryMismatch.Expire:
                        connectionsToExpire.AddRange(GetConnectionsToExpire(connection, connectionsFromCreationSource,
                            connectionsFromSynchronizerTuples, hasItemIDs, fields));
                        break;

                    case SyncActionEntryMismatch.Move:
                        connectionsToMove.AddRange(GetConnectionsToMove(connection, connectionsFromCreationSource,
                            connectionsFromSynchronizerTuples, hasItemIDs, fields));
                        break;
                }
            }

            // The hook runs after the mismatch lists are final and before matching, so an override
            // can still take entries out of those lists or record updates.
            UpdateNonCriticalFieldsOnMismatch(connection, connectionsFromCreationSource, connectionsFromSynchronizerTuples,
                connectionsToDelete, connectionsToExpire, connectionsToMove, updatedConnections, fields);

            var connectionResult = new System.Collections.Generic.List<Connection>();

            using (DebugStopwatchManager.Create($"{DebugHeader}::Full Variable Resolving"))
            {
                var connectionWithAlreadyAppliedVariables = new System.Collections.Generic.List<(Connection, Connection)> ();
                // The check set is every engine entry with its sub-entries, not only those from
                // this creation source. A synchronizer entry can therefore match an entry made by
                // hand or by another sync.
                foreach (var connectionToCheck in engine.ConnectionWithSubConnections)
                {
                    connectionWithAlreadyAppliedVariables.Add((connectionToCheck, VariableManager.ApplyVariables(false, true, connectionToCheck.Clone(true, false), 0, false, true)));
                }
                
                var connectionsFromSynchFailResults = new System.Collections.Generic.List<(Connection, Connection)>();
                foreach (var connectionFromSynchronizer in connectionsFromSynchronizerTuples)
                {
                    // Here the synchronizer entry is the one checked and the engine entries are
                    // the candidates, so foundConnection is an original engine entry.
                    var existsTuple = AlreadyExists(connection, connectionFromSynchronizer, connectionWithAlreadyAppliedVariables, hasItemIDs, fields);
                    if (existsTuple.result)
                    {
                        // A true result with no entry comes from IgnoreConnection. Such a
                        // synchronizer entry is neither added nor updated.
                        if (existsTuple.foundConnection is null)
                            continue;

                        // Removing the matched candidate means one engine entry can satisfy only
                        // one synchronizer entry. A second identical synchronizer entry then finds
                        // no match and is added as new.
                        connectionWithAlreadyAppliedVariables.RemoveAll(c => c.Item1.ID.Equals(existsTuple.foundConnection.ID));

                        // The condition below will "use" the connections for sync verification
                        // (the opposite of entries that don't match by name are deleted because of them thinking the match sessions are their originals)
                        if (!hasItemIDs && string.IsNullOrEmpty(existsTuple.foundConnection.CreationSource) && !ConnectionDefinitionManager.IsGroupType(connectionFromSynchronizer.Item1))
                        {
                            // The entry counts as matched, so it is not added as new, but its
                            // fields are not updated either.
                            connectionsFromSynchFailResults.Add((connectionFromSynchronizer.Item1, existsTuple.foundConnection));
                            continue;
                        }

                        // Only matches that pass the test above reach the update, which may assign
                        // an item ID or refresh fields.
                        UpdateMatchingConnection(connection, updatedConnections, addedItemIDConnections, connectionFromSynchronizer.Item1,
                            existsTuple.foundConnection, fields);
                    }
                    else
                        connectionResult.Add(connectionFromSynchronizer.Item1);
                }
            }

            // The base version does nothing; an override can move entries between the deleted and
            // new lists using the group pairs collected during deletion.
            HandleDeletedGroups(connection, engine.DataSource, groupConnectionsDeletedForNonCriticalChange, connectionsFromSynchronizerTuples,
                connectionsToDelete, connectionResult, fields);

            // ToList iterates a copy because the loop removes from connectionResult.
            foreach (var newConnection in connectionResult.ToList())
            {
                // For example, a new group "Servers" is kept only if some new entry lists
                // "Servers" among its Groups; otherwise it is dropped.
                if (newConnection.ConnectionType != Daldevel.RemoteDesktopManager.ConnectionType.Group)
                    continue;

                // This will be useful if a ID matching synchronizer has FilterRule != Nothing
                if (!connectionResult.Any(c => c.Groups.Contains(newConnection.Name)))
                    connectionResult.Remove(newConnection);
            }

            // Distinct drops repeated entries as judged by Connection's equality before the array
            // is stored.
            results.NewConnections = connectionResult.Distinct().ToArray();
            results.DeletedConnections = connectionsToDelete.ToArray();
            results.ExpiredConnections = connectionsToExpire.ToArray();
            results.MovedConnections = connectionsToMove.ToArray();
            results.UpdatedConnections = updatedConnections.ToArray();
            results.AddedItemIDConnections = addedItemIDConnections.ToArray();

            return results;
        }

        /// <summary>
        /// A null kind compares as BuiltIn, and a null sub type equals an empty one. For example,
        /// SubType null and "" match, and "abc" matches "ABC".
        /// </summary>
        public override bool IsOfType(object connectionType, string connectionSubType)
        {
            return ConnectionType == ToSyncConnectionType(connectionType) &&
                   string.Equals(SubType.NullToEmpty(), connectionSubType.NullToEmpty(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Same test as the object overload, for callers that already hold the enum value.
        /// </summary>
        public bool IsOfType(SyncConnectionType connectionType, string connectionSubType)
        {
            return ConnectionType == connectionType &&
                   string.Equals(SubType.NullToEmpty(), connectionSubType.NullToEmpty(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns false without completing the result task when validation fails, no engine is
        /// found, or CreateConnections reports an error. Only a full pass calls CompleteTask and
        /// returns true.
        /// </summary>
        public bool Sync(SyncConnectionResult result, Connection connection)
        {
            AnalyticsManager.AddOpenedConnectionEvent(connection);
            LogDebug(nameof(Sync), $"Enter");

            // Virtual gate: a subclass can stop the sync before any engine lookup or synchronizer
            // call.
            if (!ValidatePreSyncParameters(connection)) 
                return false;

            var engine = EngineCurrencyManager.FromConnection(connection);
            if (engine == null)
            {
                return false;
            }

            // The error flag lets a synchronizer abort the pass even after producing entries, so
            // nothing is deleted on a failed fetch.
            var (connections, error) = CreateConnections(engine, connection);
            if (error)
            {
                return false;
            }

            var syncActions = GetSyncResults(engine, connection, connections);
            // The action lists are copied again with ToArray before being handed to the action
            // object.
            result.CompleteTask(new SyncConnectionAction(connection, syncActions.FoundConnections, syncActions.NewConnections, syncActions.DeletedConnections.ToArray(),
                syncActions.ExpiredConnections.ToArray(), syncActions.MovedConnections.ToArray(), syncActions.UpdatedConnections.ToArray(),
                syncActions.AddedItemIDConnections.ToArray()));

            return true;
        }

        /// <summary>
        /// Matches when the candidate has a non-empty item ID equal to the checked one, ignoring
        /// case, and the candidate either has no CreationSource or shares the checked one's source.
        /// For example, "abc" and "ABC" match when both come from the same sync.
        /// </summary>
        protected static bool AlreadyExistsByID(Connection connectionToCheck, Connection checkAgainstConnection)
        {
            if (connectionToCheck is null || checkAgainstConnection is null)
                return false;

            return !string.IsNullOrEmpty(checkAgainstConnection.SynchronizedItemID) &&
                string.Equals(connectionToCheck.SynchronizedItemID, checkAgainstConnection.SynchronizedItemID, StringComparison.OrdinalIgnoreCase) &&
                (string.IsNullOrEmpty(checkAgainstConnection.CreationSource) ||
                string.Equals(connectionToCheck.CreationSource, checkAgainstConnection.CreationSource, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Create group Entries as a template from the given Connection settings where the 
        /// Sync.TemplateID setting will be used as the template
        /// </summary>
        /// <param name="connection">Connection being synced</param>
        /// <returns>The new Connection based on the Template</returns>
        protected static Connection CreateGroupTemplate(Connection connection)
        {
            // Reads GroupTemplateID and allows an empty result, falling back to RDPConfigured only
            // for the template call's default.
            var template = TemplateManager.CreateFromTemplate(connection.Sync.GroupTemplateID, true, Daldevel.RemoteDesktopManager.ConnectionType.RDPConfigured);
            return template;
        }

        /// <summary>
        /// Create an Entry as a template from the given Connection settings where the 
        /// Sync.TemplateID setting will be used as the template
        /// </summary>
        /// <param name="connection">Connection being synced</param>
        /// <param name="allowEmpty">Allow the created Entry to stay empty - if don't allow, will use the defaultType</param>
        /// <param name="defaultType">When not allowed empty from allowEmpty, will create an Entry of this type by default</param>
        /// <returns>The new Connection based on the Template</returns>
        protected static Connection CreateTemplate(Connection connection, bool allowEmpty = false, ConnectionType defaultType = Daldevel.RemoteDesktopManager.ConnectionType.RDPConfigured)
        {
            // Reads TemplateID; allowEmpty and defaultType go straight to the template manager.
            var template = TemplateManager.CreateFromTemplate(connection.Sync.TemplateID, allowEmpty, defaultType);
            return template;
        }

        protected static Connection[] GetConnectionsFromCreationSource(ConnectionEngine engine, string creationSource)
        {
            // A missing engine or empty source gives an empty array, so nothing from the source is
            // reported as deleted, expired or moved.
            if (engine is null || string.IsNullOrEmpty(creationSource))
                return Array.Empty<Connection>();

            // The source comparison ignores case, and sub-entries are included through
            // ConnectionWithSubConnections.
            return engine.ConnectionWithSubConnections.Where(connection =>
                    string.Equals(connection.CreationSource, creationSource, StringComparison.OrdinalIgnoreCase))
                .ToArray();
        }

        protected static SyncField[] GetFields(Connection connection)
        {
            // Active Directory keeps its own field list, converted here to SyncField; every other
            // kind uses Sync.Fields directly.
            return connection.Sync.SyncType == SyncConnectionType.ActiveDirectory
                ? connection.Sync.ADFields.Select(f => f.ToSyncField()).ToArray()
                : connection.Sync.Fields;
        }

        /// <summary>
        /// Looks for a candidate in checkAgainstList equal to the resolved clone in
        /// connectionToCheckPair. It returns the original of the first candidate that passes every
        /// enabled test in order: scope, item ID, name, type, group, host, folder, description,
        /// keywords, the subclass hook and the import group. GetSyncResults calls it one way round
        /// and the mismatch getters call it the other way round, so the returned entry comes from
        /// whichever list is passed as candidates.
        /// </summary>
        protected (bool result, Connection foundConnection) AlreadyExists(Connection syncConnection,
            (Connection originalConnection, Connection newConnection) connectionToCheckPair,
            System.Collections.Generic.List<(Connection originalConnection, Connection newConnection)> checkAgainstList,
            bool isIDMatchingMode, SyncField[] fieldsToSynchronize)
        {
            var connectionToCheck = connectionToCheckPair.newConnection;
            // Also applies when an existing entry is checked by the mismatch getters, so an
            // ignored existing entry counts as matched and is never deleted, expired or moved.
            if (IgnoreConnection(connectionToCheck))
                return (true, null);

            // AD Apply variables may change this
            var adDuplicateCheck = syncConnection.Sync.DuplicateCheck;
            var destinationGroup = syncConnection.Sync.DestinationGroup;

            foreach (var otherConnectionPair in checkAgainstList)
            {
                var otherConnection = otherConnectionPair.newConnection;
                // This check mode only considers candidates inside the destination folder. For
                // example, with destination "AD\Servers", a non-group candidate in
                // "AD\Servers\Web;Other" passes because one of its folders starts with it.
                if (adDuplicateCheck == ActiveDirectoryDuplicateCheck.ActiveDirectoryGroupEntry)
                {
                    if (otherConnection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group)
                    {
                        // A group candidate passes when either path is a prefix of the other, so
                        // its parent folders also qualify. An empty Group is a prefix of any
                        // string and passes too.
                        if (!(destinationGroup.StartsWith(otherConnection.Group, StringComparison.OrdinalIgnoreCase) ||
                              otherConnection.Group.StartsWith(destinationGroup, StringComparison.OrdinalIgnoreCase)))
                            continue;
                    }
                    else
                    {
                        var groups = otherConnection.Group.Split(';');
                        if (groups.All(g => !g.StartsWith(destinationGroup, StringComparison.OrdinalIgnoreCase)))
                            continue;
                    }
                }

                // In ID-matching mode a non-group entry is judged by item ID alone, and the first
                // ID match wins without the name, host or folder tests. Groups still go through
                // the full tests below.
                if (isIDMatchingMode && !ConnectionDefinitionManager.IsGroupType(connectionToCheck))
                {
                    if (!AlreadyExistsByID(connectionToCheck, otherConnection))
                        continue;

                    return (true, otherConnectionPair.originalConnection);
                }

                // Names must match exactly, case included.
                if (!string.Equals(otherConnection.Name, connectionToCheck.Name, StringComparison.Ordinal))
                    continue;

                // Unless the setting turns it off, the entry type and sub type must also match
                // exactly.
                if (!syncConnection.Sync.IgnoreEntryTypeOnDuplicateCheck)
                    if (otherConnection.ConnectionType != connectionToCheck.ConnectionType ||
                        !string.Equals(otherConnection.ConnectionSubType, connectionToCheck.ConnectionSubType, StringComparison.Ordinal))
                        continue;

                // The names are already equal here, so for a group candidate this in effect
                // requires the same parent folder, ignoring case.
                if (otherConnection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group &&
                    (!string.Equals(otherConnection.Name, connectionToCheck.Name, StringComparison.OrdinalIgnoreCase) ||
                     !string.Equals(otherConnection.Group, connectionToCheck.Group, StringComparison.OrdinalIgnoreCase)))
                    continue;

                // Hosts are compared ignoring case.
                if (!string.Equals(otherConnection.Host, connectionToCheck.Host, StringComparison.OrdinalIgnoreCase))
                    continue;

                // With folder verification on, an entry moved to another folder no longer matches.
                if (syncConnection.Sync.VerifyFolderOnMismatch && !string.Equals(otherConnection.Group, connectionToCheck.Group, StringComparison.Ordinal))
                    continue;

                // When descriptions are imported, a different description rejects any non-group
                // candidate. A group candidate is rejected only when the mismatch action is Delete
                // or Move; with Nothing or Expire it is still accepted.
                if (GetImportDescription(syncConnection, fieldsToSynchronize).result &&
                    !string.Equals(otherConnection.Description, connectionToCheck.Description, StringComparison.Ordinal))
                {
                    if (connectionToCheck.ConnectionType != Daldevel.RemoteDesktopManager.ConnectionType.Group)
                    {
                        continue;
                    }

                    var action = syncConnection.Sync.EntryMismatchAction;
                    if (action != SyncActionEntryMismatch.Nothing && action != SyncActionEntryMismatch.Expire)
                    {
                        continue;
                    }
                }

                // Keywords must match exactly only when keyword import is on.
                if (syncConnection.Sync.ImportKeywords &&
                    !string.Equals(otherConnection.MetaInformation.Keywords, connectionToCheck.MetaInformation.Keywords, StringComparison.Ordinal))
                    continue;


                // Runs last, after every generic test, so an override only has to reject
                // candidates.
                if (!AlreadyExistsInternal(connectionToCheck, otherConnection))
                    continue;

                // With group import on, a candidate in another folder does not match, and the loop
                // goes on to the next candidate.
                if (!syncConnection.Sync.ImportGroup || string.Equals(otherConnection.Group, connectionToCheck.Group, StringComparison.Ordinal))
                    return (true, otherConnectionPair.originalConnection);
            }

            return (false, null);
        }

        /// <summary>
        /// Additional verification to check if the connection exists - if return false, will be treated as not existing
        /// </summary>
        protected virtual bool AlreadyExistsInternal(Connection connectionToCheck, Connection checkAgainstConnection)
        {
            return true;
        }

        /// <summary>
        /// Called after each mismatched entry is added, with the growing result list, so an
        /// override can append related entries as well.
        /// </summary>
        protected virtual void ExecuteAfterMismatchAction(Connection syncConnection, (Connection originalConnection, Connection newConnection) connectionFromCreationSource,
            System.Collections.Generic.List<Connection> result)
        {
        }

        /// <summary>
        /// Returns the original entries this sync created earlier that match no synchronizer entry.
        /// Either list being empty returns nothing, so a synchronizer that yields no entries causes
        /// no deletion here; only AlwaysDeleteEntriesOnSync deletes in that case.
        /// </summary>
        protected virtual Connection[] GetConnectionsToDelete(Connection syncConnection, BaseConnectionDataSource dataSource,
            System.Collections.Generic.List<(Connection originalConnection, Connection newConnection)> connectionsFromCreationSource,
            System.Collections.Generic.List<(Connection originalConnection, Connection newConnection)> createdConnections,
            System.Collections.Generic.List<(Connection createdConnection, Connection matchingConnection)> groupConnectionsDeletedForNonCriticalChange,
            bool isIDMatchingMode, SyncField[] fieldsToSynchronize)
        {
            if (syncConnection is null || connectionsFromCreationSource.IsNullOrEmpty() || createdConnections.IsNullOrEmpty())
                return Array.Empty<Connection>();

            LogDebug(nameof(Sync), $"Getting connections to delete");

            var result = new System.Collections.Generic.List<Connection>();
            foreach (var connectionFromCreationSource in connectionsFromCreationSource)
            {
                // Here the existing entry is the one checked and the synchronizer pairs are the
                // candidates.
                if (AlreadyExists(syncConnection, connectionFromCreationSource, createdConnections, isIDMatchingMode, fieldsToSynchronize).result)
                {
                    continue;
                }

                LogDebug(nameof(Sync), $"Deleting connection due to no match: {connectionFromCreationSource.originalConnection.Name}");
                result.Add(connectionFromCreationSource.originalConnection);
                ExecuteAfterMismatchAction(syncConnection, connectionFromCreationSource, result);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Same selection as GetConnectionsToDelete, feeding the expire list instead; empty input
        /// gives an empty array.
        /// </summary>
        protected virtual Connection[] GetConnectionsToExpire(Connection syncConnection, System.Collections.Generic.List<(Connection originalConnection, Connection newConnection)> connectionsFromCreationSource,
            System.Collections.Generic.List<(Connection originalConnection, Connection newConnection)> createdConnections, bool isIDMatchingMode, SyncField[] fieldsToSynchronize)
        {
            if (syncConnection is null || connectionsFromCreationSource.IsNullOrEmpty() || createdConnections.IsNullOrEmpty())
            {
                return Array.Empty<Connection>();
            }

            LogDebug(nameof(Sync), $"Getting connections to make expired");

            var result = new System.Collections.Generic.List<Connection>();
            foreach (var connectionFromCreationSource in connectionsFromCreationSource)
            {
                if (AlreadyExists(syncConnection, connectionFromCreationSource, createdConnections, isIDMatchingMode, fieldsToSynchronize).result)
                {
                    continue;
                }

                LogDebug(nameof(Sync), $"Making connection expired due to no match: {connectionFromCreationSource.originalConnection.Name}");
                result.Add(connectionFromCreationSource.originalConnection);
                ExecuteAfterMismatchAction(syncConnection, connectionFromCreationSource, result);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Same selection again, feeding the move list; overrides can add entries through
        /// ExecuteAfterMismatchAction.
        /// </summary>
        protected virtual Connection[] GetConnectionsToMove(Connection syncConnection, System.Collections.Generic.List<(Connection originalConnection, Connection newConnection)> connectionsFromCreationSource,
            System.Collections.Generic.List<(Connection originalConnection, Connection newConnection)> createdConnections, bool isIDMatchingMode, SyncField[] fieldsToSynchronize)
        {
            if (syncConnection is null || connectionsFromCreationSource.IsNullOrEmpty() || createdConnections.IsNullOrEmpty())
            {
                return Array.Empty<Connection>();
            }

            LogDebug(nameof(Sync), $"Getting connections to move");

            var result = new System.Collections.Generic.List<Connection>();
            foreach (var connectionFromCreationSource in connectionsFromCreationSource)
            {
                if (AlreadyExists(syncConnection, connectionFromCreationSource, createdConnections, isIDMatchingMode, fieldsToSynchronize).result)
                {
                    continue;
                }

                LogDebug(nameof(Sync), $"Moving connection due to no match: {connectionFromCreationSource.originalConnection.Name}");

                result.Add(connectionFromCreationSource.originalConnection);
                ExecuteAfterMismatchAction(syncConnection, connectionFromCreationSource, result);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Does nothing in the base class. Overrides get the mutable deleted and new lists after
        /// matching, so their changes reach the results.
        /// </summary>
        protected virtual void HandleDeletedGroups(Connection syncConnection, BaseConnectionDataSource dataSource,
            System.Collections.Generic.List<(Connection createdConnection, Connection matchingConnection)> groupConnectionsDeletedForNonCriticalChange,
            System.Collections.Generic.List<(Connection originalConnection, Connection newConnection)> createdConnections, System.Collections.Generic.List<Connection> deletedConnections,
            System.Collections.Generic.List<Connection> connectionResult, SyncField[] fieldsToSynchronize)
        {
        }

        /// <summary>
        /// Returning true makes AlreadyExists report a match with no entry. That keeps a
        /// synchronizer entry out of the new list and an existing entry out of the mismatch lists.
        /// </summary>
        protected virtual bool IgnoreConnection(Connection connection)
        {
            return false;
        }

        /// <summary>
        /// Output a debug message prefixed with the debug header and the method name
        /// </summary>
        /// <param name="method">Method name</param>
        /// <param name="message">Message to output</param>
        protected void LogDebug(string method, string message)
        {
            // Output format is "Header.method::message", with the header from DebugHeader.
            LogManager.LogDebug($"{DebugHeader}.{method}::{message}");
        }

        /// <summary>
        /// Returns true when the matching engine entry was recorded, either in
        /// addedItemIDConnections after an ID assignment or in updatedConnections after
        /// UpdateFields reports a change. It changes the engine entry itself, not a copy.
        /// </summary>
        protected bool UpdateMatchingConnection(Connection syncConnection, System.Collections.Generic.List<Connection> updatedConnections, System.Collections.Generic.List<Connection> addedItemIDConnections,
            Connection createdConnection, Connection matchingConnection, SyncField[] fieldsToSynchronize)
        {
            if (createdConnection is null || matchingConnection is null)
                return false;

            // Groups are handled recursively so they won't need any update
            // and having them here would mess with the item ID assignment
            if (ConnectionDefinitionManager.IsGroupType(createdConnection))
                return false;

            // Special case for ID matching - the situation it's NOT an ID update,
            // it's an ID assignment
            if (string.IsNullOrEmpty(matchingConnection.SynchronizedItemID) && !string.IsNullOrEmpty(createdConnection.SynchronizedItemID))
            {
                // In this pass the assignment takes the place of a field update; UpdateFields is
                // not called for this entry.
                matchingConnection.SynchronizedItemID = createdConnection.SynchronizedItemID;
                addedItemIDConnections.Add(matchingConnection);
                return true;
            }

            // UpdateFields writes straight into matchingConnection and reports whether anything
            // changed.
            if (!UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize))
            {
                return false;
            }

            updatedConnections.Add(matchingConnection);
            return true;
        }

        /// <summary>
        /// Does nothing in the base class. It runs before matching and gets every list, so an
        /// override can refresh entries that differ only in fields it treats as minor.
        /// </summary>
        protected virtual void UpdateNonCriticalFieldsOnMismatch(Connection syncConnection,
            System.Collections.Generic.List<(Connection originalConnection, Connection newConnection)> connectionsFromCreationSource,
            System.Collections.Generic.List<(Connection originalConnection, Connection newConnection)> createdConnections,
            System.Collections.Generic.List<Connection> deletedConnections, System.Collections.Generic.List<Connection> expiredConnections, System.Collections.Generic.List<Connection> movedConnections,
            System.Collections.Generic.List<Connection> updatedConnections, SyncField[] fieldsToSynchronize)
        {
        }

        // ReSharper disable once UnusedParameter.Global
        protected virtual bool ValidatePreSyncParameters(Connection connection)
        {
            // Any override returning false makes Sync return false before the engine lookup.
            return true;
        }

        /// <summary>
        /// The entry's own flags win. Otherwise the first CreateGroup or SyncFolders field decides,
        /// and only when it is enabled.
        /// </summary>
        public static bool GetCreateGroups(Connection connection, SyncField[] fieldsToSynchronize)
        {
            if (connection is null)
                return false;

            if (connection.Sync.CreateGroups || connection.Sync.SyncFolders)
                return true;

            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.CreateGroup || f.Field == SyncFieldName.SyncFolders);
            return field is {Enabled: true};
        }

        /// <summary>
        /// Returns empty for a null entry, the configured attribute override when set, null when no
        /// Description field exists, and otherwise that field's FieldOverride, which may itself be
        /// empty.
        /// </summary>
        public static string GetDescriptionOverride(Connection connection, SyncField[] fieldsToSynchronize)
        {
            if (connection is null)
                return string.Empty;

            if (!string.IsNullOrEmpty(connection.Sync.DescriptionAttributeOverride))
                return connection.Sync.DescriptionAttributeOverride;

            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Description);
            return field is null ? null : field.FieldOverride;
        }

        /// <summary>
        /// A null field with true means import was switched on by the entry flag, not by a field.
        /// Callers such as SetDescription then write Description directly instead of going through
        /// a mapped property.
        /// </summary>
        public static (bool result, SyncField field) GetImportDescription(Connection connection, SyncField[] fieldsToSynchronize)
        {
            if (connection is null)
                return (false, null);

            if (connection.Sync.ImportDescription)
                return (true, null);

            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Description);
            return (field is {Enabled: true}, field);
        }

        /// <summary>
        /// The result follows the descriptor's order; a configured field replaces the descriptor's
        /// default, and configured fields the descriptor does not declare are dropped. For example,
        /// descriptor {Host, IP} with configured {IP enabled, MAC} gives [default Host, configured
        /// IP]. A null list gives all defaults.
        /// </summary>
        public SyncField[] GetFieldsToSynchronize(SyncField[] fields)
        {
            var list = new System.Collections.Generic.List<SyncField>();
            foreach (var descriptorField in FieldsToSynchronize)
            {
                var field = fields?.FirstOrDefault(f => f.Field == descriptorField.Field);
                if (field != null)
                {
                    list.Add(field);
                    continue;
                }

                list.Add(descriptorField);
            }

            return list.ToArray();
        }

        /// <summary>
        /// The mode becomes Fallback whenever the field is enabled, even when the hosts go to a
        /// mapped property. Otherwise the hosts are joined one per line with CRLF.
        /// </summary>
        protected static void SetAlternateHosts(Connection connection, SyncField[] fieldsToSynchronize, System.Collections.Generic.List<string> alternateHosts)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.AlternateHosts);
            if (field is not {Enabled: true}) return;

            connection.AlternateHostMode = AlternateHostMode.Fallback;
            if (!SetValue(connection, field, alternateHosts))
                connection.AlternateHosts = string.Join("\r\n", alternateHosts);
        }

        /// <summary>
        /// The domain goes to the mapped property when one is set, else to the metadata domain.
        /// </summary>
        protected static void SetAssetDomain(Connection connection, SyncField[] fieldsToSynchronize, string domain)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Domain);
            if (field is not {Enabled: true}) return;

            
            if (!SetValue(connection, field, domain))
                connection.MetaInformation.Domain = domain;
        }

        /// <summary>
        /// The name wraps the value in the sync's prefix and suffix; for example, prefix "AD-",
        /// name "web01" and suffix "" give "AD-web01". CreationSource links the entry back to this
        /// sync for the next pass, and SyncedDestination records the folder that UpdateGroup later
        /// replaces.
        /// </summary>
        protected static void SetBasicSettings(Connection syncConnection, Connection connection, string name,
            string itemID, string destinationGroup)
        {
            connection.Name = syncConnection.Sync.SessionNamePrefix + name + syncConnection.Sync.SessionNameSuffix;
            connection.CreationSource = syncConnection.IDString;
            connection.SynchronizedItemID = itemID;
            if (!string.IsNullOrEmpty(destinationGroup))
            {
                connection.Group = destinationGroup;
                connection.SyncedDestination = destinationGroup;
            }
        }

        /// <summary>
        /// Writes nothing unless GetImportDescription says yes for the entry passed in. With no
        /// field, the description goes straight to Description; with a field, it goes to the mapped
        /// property when one exists.
        /// </summary>
        protected static void SetDescription(Connection connection, SyncField[] fieldsToSynchronize, string description)
        {
            var (result, syncField) = GetImportDescription(connection, fieldsToSynchronize);
            if (!result) return;

            if (syncField is null)
            {
                connection.Description = description;
                return;
            }

            if (!SetValue(connection, syncField, description))
                connection.Description = description;
        }

        protected static void SetHost(Connection connection, SyncField[] fieldsToSynchronize, string host, bool force = false)
        {
            // The port is read first and written back after Host changes, so setting the host
            // leaves HostPort as it was.
            var port = connection.HostPort;
            // force skips the field checks and the mapped property and always writes Host.
            if (force)
            {
                connection.Host = host;
                connection.HostPort = port;
                return;
            }

            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Host);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, host))
                connection.Host = host;
            connection.HostPort = port;
        }

        protected static void SetInventoryManagement(Connection connection, SyncField[] fieldsToSynchronize,
            InventoryManagementType type, string url)
        {
            // The inventory type is set whenever the field is enabled; only the URL can go to a
            // mapped property.
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.InventoryManagementURL);
            if (field is not {Enabled: true}) return;

            connection.MetaInformation.InventoryManagementType = type;
            if (!SetValue(connection, field, url))
                connection.MetaInformation.InventoryManagementUrl = url;
        }

        protected static void SetIP(Connection connection, SyncField[] fieldsToSynchronize, string ip)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.IP);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, ip))
                connection.MetaInformation.IP = ip;
        }

        protected static void SetMAC(Connection connection, SyncField[] fieldsToSynchronize, string mac)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.MAC);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, mac))
                connection.MetaInformation.MAC = mac;
        }

        protected static void SetManufacturer(Connection connection, SyncField[] fieldsToSynchronize,
            string manufacturer)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Manufacturer);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, manufacturer))
                connection.MetaInformation.Manufacturer = manufacturer;
        }

        protected static void SetModelInformation(Connection connection, SyncField[] fieldsToSynchronize,
            string modelInformation)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.ModelInformation);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, modelInformation))
                connection.MetaInformation.ModelInformation = modelInformation;
        }

        /// <summary>
        /// OTP data without a key or with a time step of zero or less resets HostOTP to defaults:
        /// empty key, SHA1, 30-second step. It also switches non-OnePass entries to prompt for the
        /// code. Valid data is copied into a new OTPInfo with null names turned into empty strings,
        /// and non-OnePass entries switch to the embedded source.
        /// </summary>
        protected static void SetOTPInformation(Connection connection, SyncField[] fieldsToSynchronize,
            OTPInfo otpInfo)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.OTPInfo);
            if (field is not { Enabled: true })
                return;

            if (otpInfo is not { Key: not (null or ""), TimeStep: > 0 })
            {
                if (connection.ConnectionType != Daldevel.RemoteDesktopManager.ConnectionType.OnePass)
                {
                    connection.OTP.SourceMode = CredentialSourceMode.Prompt;
                }
                
                connection.HostOTP = new OTPInfo
                {
                    Key = string.Empty,
                    QRCodeAccountName = string.Empty,
                    QRCodeApplicationName = string.Empty,
                    CodeSize = OTPCodeSize.Default,
                    HashAlgorithm = OTPHashAlgorithm.SHA1,
                    TimeStep = 30
                };
                
                return;
            }

            if (connection.ConnectionType != Daldevel.RemoteDesktopManager.ConnectionType.OnePass)
            {
                connection.OTP.SourceMode = CredentialSourceMode.Embedded;
            }
            
            connection.HostOTP = new OTPInfo
            {
                Key = otpInfo.Key,
                QRCodeAccountName = otpInfo.QRCodeAccountName ?? string.Empty,
                QRCodeApplicationName = otpInfo.QRCodeApplicationName ?? string.Empty,
                CodeSize = otpInfo.CodeSize,
                HashAlgorithm = otpInfo.HashAlgorithm,
                TimeStep = otpInfo.TimeStep
            };
        }

        protected static void SetPassword(Connection connection, SyncField[] fieldsToSynchronize, string password)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Password);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, password))
                connection.HostPassword = password;
        }

        protected static void SetPONumber(Connection connection, SyncField[] fieldsToSynchronize, string poNumber)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.PONumber);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, poNumber))
                connection.MetaInformation.PONumber = poNumber;
        }

        protected static void SetPurchaseDate(Connection connection, SyncField[] fieldsToSynchronize,
            DateTime? purchaseDate)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.PurchaseDate);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, purchaseDate))
                connection.MetaInformation.PurchaseDate = purchaseDate;
        }

        /// <summary>
        /// Reuses the Username field but sets its MatchingField to the PuTTY login name first. The
        /// change stays on that shared SyncField, so later calls given the same array see the new
        /// mapping.
        /// </summary>
        protected static void SetPuttyLoginName(Connection connection, SyncField[] fieldsToSynchronize, string username)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Username);
            if (field is not {Enabled: true}) return;

            field.MatchingField = SyncMatchingField.Putty_LoginName;
            if (!SetValue(connection, field, username))
                connection.Putty.LoginName = username;
        }

        protected static void SetSerialNumber(Connection connection, SyncField[] fieldsToSynchronize, string serialNumber)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.SerialNumber);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, serialNumber))
                connection.MetaInformation.SerialNumber = serialNumber;
        }

        protected static void SetSessionName(Connection connection, SyncField[] fieldsToSynchronize, string sessionName)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Name);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, sessionName))
                connection.Name = sessionName;
        }

        protected static void SetTags(Connection connection, SyncField[] fieldsToSynchronize, string tags)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Tags);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, tags))
                connection.MetaInformation.Keywords = tags;
        }

        /// <summary>
        /// The mapping is chosen by entry type before writing: web browser URL, data entry URL, or
        /// Host for every other type. Like SetPuttyLoginName, this overwrites MatchingField on the
        /// shared SyncField.
        /// </summary>
        protected static void SetUrl(Connection connection, SyncField[] fieldsToSynchronize, string url)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Url);
            if (field is not {Enabled: true}) return;

            switch (connection.ConnectionType)
            {
                case Daldevel.RemoteDesktopManager.ConnectionType.WebBrowser:
                    field.MatchingField = SyncMatchingField.WebBrowser_Url;
                    break;

                case Daldevel.RemoteDesktopManager.ConnectionType.InternetFile:
                    field.MatchingField = SyncMatchingField.DataEntry_Url;
                    break;

                default:
                    field.MatchingField = SyncMatchingField.Host;
                    break;
            }

            if (!SetValue(connection, field, url))
            {
                switch (connection.ConnectionType)
                {
                    case Daldevel.RemoteDesktopManager.ConnectionType.WebBrowser:
                        connection.WebBrowserUrl = url;
                        break;

                    case Daldevel.RemoteDesktopManager.ConnectionType.InternetFile:
                        connection.DataEntry.Url = url;
                        break;

                    default:
                        connection.Host = url;
                        break;
                }
            }
        }

        protected static void SetUsername(Connection connection, SyncField[] fieldsToSynchronize, string username)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Username);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, username))
                connection.HostUserName = username;
        }

        /// <summary>
        /// Returns false only for a null entry or a field with no mapped property, and each caller
        /// then writes its default property. Otherwise the value is set on the property named by
        /// MatchingFieldName and the result is true.
        /// </summary>
        protected static bool SetValue(Connection connection, SyncField field, object value)
        {
            if (connection is null) return false;
            if (field.MatchingField == SyncMatchingField.None) return false;

            connection.SetPropertyValue(field.MatchingFieldName, value);
            return true;
        }

        /// <summary>
        /// Same Host field as SetHost, but the default target is the VMRC host name and the port is
        /// left alone.
        /// </summary>
        protected static void SetVMRCHost(Connection connection, SyncField[] fieldsToSynchronize, string host)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Host);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, host))
                connection.VMRC.Hostname = host;
        }

        protected static void SetWarranty(Connection connection, SyncField[] fieldsToSynchronize, DateTime? warranty)
        {
            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == SyncFieldName.Warranty);
            if (field is not {Enabled: true}) return;

            if (!SetValue(connection, field, warranty))
                connection.MetaInformation.Warranty = warranty;
        }

        /// <summary>
        /// Tells whether writing value would change the entry. A missing or disabled field never
        /// needs an update. OTP data is compared member by member with the configured OTP, and an
        /// entry with no configured OTP never needs one. Without a mapped property, value is
        /// compared with the default property from GetDefaultMatchingField; for example, Host
        /// "srv1" against "srv2" gives true. With a mapped property, the current value is read by
        /// name.
        /// </summary>
        protected bool NeedsUpdate(Connection connection, SyncFieldName fieldName, SyncField[] fieldsToSynchronize, object value)
        {
            if (connection == null) return false;

            var field = fieldsToSynchronize.FirstOrDefault(f => f.Field == fieldName);
            if (field is not {Enabled: true})
                return false;

            if (fieldName == SyncFieldName.OTPInfo)
            {
                if (value is not OTPInfo newOTPInfo)
                {
                    return false;
                }

                var Existingotp = OtpHelper.GetConfiguredOTPInfo(connection);
                if (Existingotp is null)
                    return false;

                return Existingotp.Key != newOTPInfo.Key ||
                    Existingotp.TimeStep != newOTPInfo.TimeStep ||
                    Existingotp.HashAlgorithm != newOTPInfo.HashAlgorithm ||
                    Existingotp.CodeSize != newOTPInfo.CodeSize ||
                    Existingotp.QRCodeAccountName != newOTPInfo.QRCodeAccountName ||
                    Existingotp.QRCodeApplicationName != newOTPInfo.QRCodeApplicationName;
            }

            if (field.MatchingField == SyncMatchingField.None)
            {
                var defaultValue = GetDefaultMatchingField(connection, fieldName);
                // A null value needs an update only when the default property is not null.
                if (value is null)
                    return defaultValue != null;
                return !value.Equals(defaultValue);
            }

            try
            {
                return !Equals(connection.GetPropertyValue(field.MatchingFieldName), value);
            }
            catch
            {
                // A mapped name the entry cannot read is logged and treated as needing no update
                // instead of failing the pass.
                LogDebug("NeedsUpdate", $"Connection has no property matching \"{field.MatchingFieldName}\"");
                return false;
            }
        }

        /// <summary>
        /// Maps each field to the property its Set helper writes by default. CreateGroup and
        /// SyncFolders both map to Group, and fields not listed, such as OTPInfo, give null.
        /// </summary>
        private static object GetDefaultMatchingField(Connection connection, SyncFieldName field)
        {
            return field switch
            {
                SyncFieldName.Name => connection.Name,
                SyncFieldName.Host => connection.Host,
                SyncFieldName.Description => connection.Description,
                SyncFieldName.CreateGroup or SyncFieldName.SyncFolders => connection.Group,
                SyncFieldName.InventoryManagementURL => connection.MetaInformation.InventoryManagementUrl,
                SyncFieldName.IP => connection.MetaInformation.IP,
                SyncFieldName.Domain => connection.MetaInformation.Domain,
                SyncFieldName.MAC => connection.MetaInformation.MAC,
                SyncFieldName.Manufacturer => connection.MetaInformation.Manufacturer,
                SyncFieldName.ModelInformation => connection.MetaInformation.ModelInformation,
                SyncFieldName.SerialNumber => connection.MetaInformation.SerialNumber,
                SyncFieldName.PONumber => connection.MetaInformation.PONumber,
                SyncFieldName.PurchaseDate => connection.MetaInformation.PurchaseDate,
                SyncFieldName.Warranty => connection.MetaInformation.Warranty,
                SyncFieldName.Username => connection.HostUserName,
                SyncFieldName.Password => connection.HostPassword,
                SyncFieldName.Tags => connection.MetaInformation.Keywords.EnsureQuote(),
                SyncFieldName.Url => connection.Url,
                SyncFieldName.AlternateHosts => connection.AlternateHosts,
                _ => null
            };
        }

        /// <summary>
        /// Group may hold several folders separated by ';'. Only the folder equal to
        /// SyncedDestination is replaced. For example, Group "A;Old" with SyncedDestination "Old"
        /// and new group "New" becomes "A;New". Nothing changes when the target is already one of
        /// the folders. When no folder equals SyncedDestination, the whole Group is replaced. If
        /// several folders match, the last one is replaced.
        /// </summary>
        private static bool UpdateGroup(Connection connection, string group)
        {
            if (connection.Group.Equals(group))
            {
                return false;
            }

            var groups = connection.Group.Split(';');
            var index = -1;
            for (var i = 0; i < groups.Length; i++)
            {
                if (groups[i].Equals(group, StringComparison.Ordinal))
                {
                    return false;
                }

                if (groups[i].Equals(connection.SyncedDestination))
                    index = i;
            }

            if (index == -1)
            {
                connection.Group = group;
                return true;
            }
        
            groups[index] = group;
            connection.Group = StringUtils.Concat(groups, ";");
            return true;
        }

        /// <summary>
        /// The base version only reconciles folders and returns whether anything changed;
        /// subclasses extend it for other fields. With folder verification on it changes nothing,
        /// since a match already required the same Group.
        /// </summary>
        protected virtual bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection,
            SyncField[] fieldsToSynchronize)
        {
            var ret = false;

            if (!syncConnection.Sync.VerifyFolderOnMismatch)
            {
                ret = UpdateGroup(matchingConnection, createdConnection.Group);
                var splittedGroups = createdConnection.Group.Split(';');
                
                // When none of the new folders equals the recorded destination, the first one
                // becomes the destination. For example, Group "X;Y" with SyncedDestination "Z"
                // sets "X", and that change alone marks the entry as updated.
                if (splittedGroups.All(g => !matchingConnection.SyncedDestination.Equals(g, StringComparison.Ordinal)))
                {
                    matchingConnection.SyncedDestination = splittedGroups[0];
                    ret = true;
                }
            }
            
            return ret;
        }
    }
}
