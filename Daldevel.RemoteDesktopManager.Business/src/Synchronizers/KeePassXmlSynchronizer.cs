/*
 * Reads entries from a KeePass XML file and turns them into connections placed under the sync
 * folder, then keeps matching entries up to date on later runs. CreateConnections expands
 * environment variables in the configured file name and passes it to ImportFromKeePassXml. That
 * method has a KeePassXmlImporter parse the file, then renames each entry, moves it under the
 * destination group and records the sync connection as its creation source. Existing entries count
 * as duplicates when both user name and password match.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

public class KeePassXmlSynchronizer : SynchronizerBase
{
    /// <summary>
    /// Created once from the same context and reused for every import.
    /// </summary>
    private readonly KeePassXmlImporter keePassXmlImporter;

    public KeePassXmlSynchronizer(IKeePassXmlSynchronizerExecutionContext context) : base(context, SyncConnectionType.KeePassXml)
    {
        keePassXmlImporter = new KeePassXmlImporter(context);
    }

    public override SyncField[] FieldsToSynchronize => new SyncField[]
    {
        new SyncField(SyncConnectionType.KeePassXml, SyncFieldName.SessionName, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.KeePassXml, SyncFieldName.User, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.KeePassXml, SyncFieldName.Password, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.KeePassXml, SyncFieldName.Url, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.KeePassXml, SyncFieldName.Description, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.KeePassXml, SyncFieldName.CredentialPromptPassword, SyncMatchingField.DefaultYes, true)
    };

    public override bool SupportIDMatching => true;

    protected override string DebugHeader => "KeePassXmlSyncDescriptor";

    /// <summary>
    /// Only the user name (ignoring case) and the password (exact, case included) are compared;
    /// names, URLs and groups play no part. Two entries with null user and null password count as
    /// equal, since string.Equals treats two nulls as equal.
    /// </summary>
    public override bool AlreadyExistsInternal(Connection connectionToCheck, Connection checkAgainstConnection)
    {
        return string.Equals(checkAgainstConnection.HostUserName, connectionToCheck.HostUserName, StringComparison.OrdinalIgnoreCase)
               && string.Equals(checkAgainstConnection.HostPassword, connectionToCheck.HostPassword, StringComparison.Ordinal);
    }

    /// <summary>
    /// The flag is always false here, because ImportFromKeePassXml catches its own errors and
    /// returns an empty array.
    /// </summary>
    public override (Connection[], bool) CreateConnections(Connection syncConnection)
    {
        LogDebug(nameof(CreateConnections), "Creating connections");
        return (ImportFromKeePassXml(Context.ExpandEnvironmentVariables(syncConnection.Sync.FileName), syncConnection), false);
    }

    /// <summary>
    /// An exception from the importer or the loop hides progress, is logged silently, and shows a
    /// message unless the sync is silent; the caller then gets an empty array.
    /// </summary>
    public Connection[] ImportFromKeePassXml(string fileName, Connection syncConnection)
    {
        try
        {
            Context.ShowWaitProgress(string.Format(MsgResources.FetchingX, $"{UIResources.lblFields.ToInlineLower()}"), WaitProgressMode.Busy);
            var fieldsToSynchronize = GetFieldsToSynchronize(syncConnection.Sync.Fields);
            var connections = new List<Connection>();
            // Receives the configured subset of fields along with the entry type chosen in the
            // sync settings.
            var importedConnections = keePassXmlImporter.Import(fileName, syncConnection.Sync.KeePassEntryType, fieldsToSynchronize);
            connections.AddRange(importedConnections);

            var sessions = new List<Connection>();

            // EndBatch and HideProgress sit in finally, so they run even if an entry throws;
            // Refresh runs only after a full pass.
            Context.BeginBatch();

            try
            {
                foreach (var connection in connections)
                {
                    connection.CreationSource = syncConnection.IDString;
                    // Prefix "KP-", entry "Router" and suffix " (sync)" give "KP-Router (sync)"; a
                    // null prefix or suffix adds nothing.
                    connection.Name = syncConnection.Sync.SessionNamePrefix + connection.Name + syncConnection.Sync.SessionNameSuffix;

                    // The group an entry had in the file is nested under the sync destination
                    // group through FileUtils.Combine.
                    string destination = FileUtils.Combine(syncConnection.Sync.DestinationGroup, connection.Group);

                    // MetaInformation entries get their already prefixed name appended as one more
                    // group level.
                    if (connection.ConnectionType == ConnectionType.MetaInformation)
                    {
                        destination += "\\" + connection.Name;
                    }

                    connection.Group = destination;
                    connection.SyncedDestination = destination;

                    sessions.Add(connection);
                }
            }
            finally
            {
                Context.EndBatch();
                Context.HideProgress();
            }

            Context.Refresh();

            return sessions.ToArray();
        }
        catch (Exception ex)
        {
            Context.HideProgress();
            Context.LogSilentError(ex);

            if (!syncConnection.Sync.IsSilent)
            {
                Context.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
            }
        }

        return Array.Empty<Connection>();
    }

    /// <summary>
    /// Starts from the base result, then copies name, user, password, URL and description from the
    /// imported entry wherever NeedsUpdate sees a difference.
    /// </summary>
    public override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
    {
        var isModified = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

        if (NeedsUpdate(matchingConnection, SyncFieldName.SessionName, fieldsToSynchronize, createdConnection.Name))
        {
            SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.User, fieldsToSynchronize, createdConnection.HostUserName))
        {
            SetUsername(matchingConnection, fieldsToSynchronize, createdConnection.HostUserName);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.Password, fieldsToSynchronize, createdConnection.HostPassword))
        {
            SetPassword(matchingConnection, fieldsToSynchronize, createdConnection.HostPassword);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.Url, fieldsToSynchronize, createdConnection.Url))
        {
            SetUrl(matchingConnection, fieldsToSynchronize, createdConnection.Url);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.Description, fieldsToSynchronize, createdConnection.Description))
        {
            SetDescription(matchingConnection, fieldsToSynchronize, createdConnection.Description);
            isModified = true;
        }

        return isModified;
    }

    /// <summary>
    /// Only a non-empty file name is required; a missing or unreadable file surfaces later as an
    /// error caught in ImportFromKeePassXml.
    /// </summary>
    public override bool ValidatePreSyncParameters(Connection connection)
    {
        return !string.IsNullOrEmpty(connection.Sync.FileName);
    }
}
