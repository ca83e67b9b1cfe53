/*
 * Syncs connections from a KeePass XML export. CreateConnections passes the expanded file name to
 * ImportFromKeePassXml. That method runs KeePassXmlImporter with the fields chosen on the sync
 * entry. It then renames each result with the sync's prefix and suffix and moves it under the
 * destination group, inside a data source batch. AlreadyExistsInternal matches entries by their
 * credentials. UpdateFields copies name, username, password, URL and description onto a matching
 * existing connection when NeedsUpdate says so. The nested ImporterContext supplies the importer's
 * connection creation, logging and error display.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class KeePassXmlSyncDescriptor : SyncTypeDescriptor
    {
        public KeePassXmlSyncDescriptor() :
            base(BusinessResources.SyncConnectionType_KeePassXml, SyncConnectionType.KeePassXML, SvgNames.Sync)
        {
            this.SupportIDMatching = true;
        }

        /// <summary>
        /// Builds a new array on each get, with one entry for each of the five fields that
        /// UpdateFields can copy.
        /// </summary>
        public override SyncField[] FieldsToSynchronize
        {
            get
            {
                return new[]
                {
                    new SyncField(SyncConnectionType.KeePassXML, SyncFieldName.Name, SyncMatchingField.None, true, false, false),
                    new SyncField(SyncConnectionType.KeePassXML, SyncFieldName.Username, SyncMatchingField.None, true, false, false),
                    new SyncField(SyncConnectionType.KeePassXML, SyncFieldName.Password, SyncMatchingField.None, true, false, false),
                    new SyncField(SyncConnectionType.KeePassXML, SyncFieldName.URL, SyncMatchingField.None, true, false, false),
                    new SyncField(SyncConnectionType.KeePassXML, SyncFieldName.Description, SyncMatchingField.None, true, false, false)
                };
            }
        }


        protected override string DebugHeader => nameof(KeePassXmlSyncDescriptor);

        public override (Connection[], bool) CreateConnections(ConnectionEngine engine, Connection syncConnection)
        {
            if (engine == null || syncConnection == null)
            {
                return ([], false);
            }

            this.LogDebug(nameof(CreateConnections), "Creating connections");

            // Null arguments are handled inside ImportFromKeePassXml, so this check and that one
            // give the same empty result.
            var connections = this.ImportFromKeePassXml(engine,
                VariableManager.ExpandEnvironmentVariables(syncConnection.Sync.FileName), syncConnection);

            return (connections, false);
        }

        /// <summary>
        /// Returns the imported entries already renamed and regrouped; returns an empty array for
        /// null arguments, a null importer result or any exception.
        /// </summary>
        public Connection[] ImportFromKeePassXml(ConnectionEngine engine, string fileName, Connection syncConnection)
        {
            if (engine == null || syncConnection == null)
            {
                return Array.Empty<Connection>();
            }

            try
            {
                // Uses the fields selected on the sync entry, so only those are read from the
                // file.
                var fieldsToSynchronize = GetFieldsToSynchronize(syncConnection.Sync.Fields);

                var temporaryConnections = new List<Connection>();
                var connections = new KeePassXmlImporter(new ImporterContext()).Import(fileName,
                    syncConnection.Sync.KeePassEntryType, fieldsToSynchronize, false);
                if (connections == null)
                {
                    return [];
                }

                temporaryConnections.AddRange(connections);

                List<Connection> syncedConnections = new ();

                var dataSource = engine.DataSource;
                // EndBatch sits in a finally block, so the batch is closed even if renaming or
                // regrouping throws partway through the loop.
                dataSource.BeginBatch();

                try
                {
                    foreach (var tmpConnection in temporaryConnections)
                    {
                        tmpConnection.CreationSource = syncConnection.IDString;
                        // With prefix "S-", name "Mail" and empty suffix, the entry becomes
                        // "S-Mail"; group entries use this prefixed name in their path below.
                        tmpConnection.Name = syncConnection.Sync.SessionNamePrefix + tmpConnection.Name +
                                             syncConnection.Sync.SessionNameSuffix;

                        // Places the entry's own folder under the destination group. A group entry
                        // also appends its own prefixed name, so its Group path ends with itself,
                        // for example Combine(dest, "Web") + "\S-Mail".
                        var group = FileUtils.Combine(syncConnection.Sync.DestinationGroup, tmpConnection.Group);
                        if (tmpConnection.ConnectionType == Daldevel.RemoteDesktopManager.ConnectionType.Group)
                        {
                            group += "\\" + tmpConnection.Name + "";
                        }

                        tmpConnection.Group = group;
                        // The destination is recorded as the same path just assigned to Group.
                        tmpConnection.SyncedDestination = group;

                        syncedConnections.Add(tmpConnection);
                    }
                }
                finally
                {
                    dataSource.EndBatch();
                }

                // The refresh runs only when the loop completes; an exception skips it.
                ThreadManager.Invoke(UIManager.RefreshView);

                return syncedConnections.ToArray();
            }
            catch (Exception e)
            {
                // Every exception is caught here, logged, and shown as a generic message unless
                // the sync is silent.
                LogManager.LogSilentError(e, true);
                if (!syncConnection.Sync.IsSilent)
                {
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                }
            }

            return Array.Empty<Connection>();
        }

        /// <summary>
        /// Two entries count as the same when usernames match ignoring case and passwords match
        /// exactly; name and URL play no part, and two null usernames with two null passwords also
        /// match.
        /// </summary>
        protected override bool AlreadyExistsInternal(Connection connectionToCheck, Connection checkAgainstConnection)
        {
            return string.Equals(checkAgainstConnection.HostUserName, connectionToCheck.HostUserName, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(checkAgainstConnection.HostPassword, connectionToCheck.HostPassword, StringComparison.Ordinal);
        }

        /// <summary>
        /// Runs the base update first so its result is kept, then checks each of the five KeePass
        /// fields in turn; the result is true if the base or any single field changed.
        /// </summary>
        protected override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
        {
            bool hasChanged = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

            // createdConnection.Name already carries the sync prefix and suffix, so the matching
            // connection gets the decorated name.
            if (NeedsUpdate(matchingConnection, SyncFieldName.Name, fieldsToSynchronize, createdConnection.Name))
            {
                SyncTypeDescriptor.SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
                hasChanged = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Username, fieldsToSynchronize, createdConnection.HostUserName))
            {
                SyncTypeDescriptor.SetUsername(matchingConnection, fieldsToSynchronize, createdConnection.HostUserName);
                hasChanged = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Password, fieldsToSynchronize, createdConnection.HostPassword))
            {
                SyncTypeDescriptor.SetPassword(matchingConnection, fieldsToSynchronize, createdConnection.HostPassword);
                hasChanged = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.URL, fieldsToSynchronize, createdConnection.Url))
            {
                SyncTypeDescriptor.SetUrl(matchingConnection, fieldsToSynchronize, createdConnection.Url);
                hasChanged = true;
            }

            if (NeedsUpdate(matchingConnection, SyncFieldName.Description, fieldsToSynchronize, createdConnection.Description))
            {
                SyncTypeDescriptor.SetDescription(matchingConnection, fieldsToSynchronize, createdConnection.Description);
                hasChanged = true;
            }

            return hasChanged;
        }

        /// <summary>
        /// The importer's host services for a sync: entries are read without attachments and with no import
        /// folder of their own (the sync places them under its destination group).
        /// </summary>
        private sealed class ImporterContext : IKeePassXmlImporterExecutionContext
        {
            public Connection CreateConnectionInstance(ConnectionType connectionType) => ConnectionManager.CreateConnectionInstance(connectionType);

            public string GetBaseGroup() => string.Empty;

            public (DocumentConnectionType documentConnectionType, string connectionSubType, bool isEmbeddedAsMarkdown)? GetDocumentConnectionTypeBasedOnFilename(string fileName) => null;

            public void LogSilentError(Exception exception) => LogManager.LogSilentError(exception);

            public void ShowErrorMessage(string message) => UIManager.ShowErrorMessage(message);
        }

        protected override bool ValidatePreSyncParameters(Connection connection)
        {
            // As with the CSV sync, only a non-empty file name is required before syncing.
            if (string.IsNullOrEmpty(connection.Sync.FileName))
            {
                return false;
            }

            return true;
        }

    }
}
