/*
 * Builds connections from the computers a Jamf server reports, and keeps entries made by earlier
 * runs up to date. CreateConnections shows a busy indicator and fetches computers through a
 * JamfApiClient, using the call that matches the configured filtering option. It turns each
 * computer into a connection cloned from the sync template or, when there is none, into a new SSH
 * shell entry. Later, UpdateFields compares each freshly built connection with its existing match
 * and copies over the session name, host and user where they differ.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Business.Jamf;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

public class JamfSynchronizer : SynchronizerBase
{
    /// <summary>
    /// Kept under its Jamf-specific type because the JamfApiClient constructor needs it; the base
    /// class receives the same object as its general Context.
    /// </summary>
    private readonly IJamfSynchronizerExecutionContext jamfSynchronizerExecutionContext;

    public JamfSynchronizer(IJamfSynchronizerExecutionContext synchronizerExecutionContext) : base(synchronizerExecutionContext, SyncConnectionType.Jamf)
    {
        jamfSynchronizerExecutionContext = synchronizerExecutionContext;
    }

    public override SyncField[] FieldsToSynchronize => new SyncField[]
    {
        new SyncField(SyncConnectionType.Jamf, SyncFieldName.SessionName, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Jamf, SyncFieldName.Host, SyncMatchingField.DefaultYes, true),
        new SyncField(SyncConnectionType.Jamf, SyncFieldName.User, SyncMatchingField.DefaultYes, true)
    };

    public override bool SupportIDMatching => true;

    protected override string DebugHeader => "JAMFSyncDescriptor";

    /// <summary>
    /// The second tuple value is true only when fetching or building threw; the exception message
    /// is then logged at debug level and an empty array is returned. The finally block hides the
    /// progress indicator on both paths.
    /// </summary>
    public override (Connection[], bool) CreateConnections(Connection syncConnection)
    {
        Context.ShowWaitProgress(string.Format(MsgResources.FetchingX, UIResources.lblData.ToInlineLower()), WaitProgressMode.Busy);

        try
        {
            // The template is built once and cloned for each computer in CreateSession, so every
            // computer starts from the same settings.
            var template = CreateTemplate(syncConnection, true);
            var sessions = new List<Connection>();

            foreach (var computer in GetComputersFromJamf(syncConnection))
            {
                var connection = CreateSession(computer, syncConnection, template);

                // CreateSession returns null only when there is no template and no SSH shell
                // instance could be created; such computers are dropped without a log entry.
                if (connection is not null)
                {
                    sessions.Add(connection);
                }
            }

            return (sessions.ToArray(), false);
        }
        catch (Exception ex)
        {
            Context.LogDebug("Failed to fetch computers from Jamf: " + ex.Message);
            return (Array.Empty<Connection>(), true);
        }
        finally
        {
            Context.HideProgress();
        }
    }

    /// <summary>
    /// Starts from what the base class reports as changed, then checks session name, host and user
    /// in turn; any field that differs sets the result to true.
    /// </summary>
    public override bool UpdateFields(Connection syncConnection, Connection matchingConnection, Connection createdConnection, SyncField[] fieldsToSynchronize)
    {
        var isModified = base.UpdateFields(syncConnection, matchingConnection, createdConnection, fieldsToSynchronize);

        if (NeedsUpdate(matchingConnection, SyncFieldName.SessionName, fieldsToSynchronize, createdConnection.Name))
        {
            SetSessionName(matchingConnection, fieldsToSynchronize, createdConnection.Name);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.Host, fieldsToSynchronize, createdConnection.Host))
        {
            SetHost(syncConnection, matchingConnection, fieldsToSynchronize, createdConnection.Host);
            isModified = true;
        }

        if (NeedsUpdate(matchingConnection, SyncFieldName.User, fieldsToSynchronize, createdConnection.HostUserName))
        {
            SetUsername(matchingConnection, fieldsToSynchronize, createdConnection.HostUserName);
            isModified = true;
        }

        return isModified;
    }

    protected override IEnumerable<string> GetConfiguredTemplateIDs(Connection connection) => [connection.Sync.TemplateID];

    #region Private Methods

    /// <summary>
    /// Host comes from the computer's IP address and user from its primary user name, then the
    /// name, Udid and destination group go to SetBasicSettings. OpenEmbedded is set on every
    /// connection created here.
    /// </summary>
    private Connection? CreateSession(JamfComputerInfo computerInfo, Connection syncConnection, Connection? template)
    {
        var fieldsToSynchronize = GetFieldsToSynchronize(syncConnection.Sync.Fields);
        var connection = template?.Clone() ?? Context.CreateConnectionInstance(ConnectionType.SSHShell);

        if (connection is null)
        {
            return null;
        }

        // The trailing true is passed only at creation; UpdateFields calls SetHost without it.
        SetHost(syncConnection, connection, fieldsToSynchronize, computerInfo.IpAddress, true);
        SetUsername(connection, fieldsToSynchronize, computerInfo.PrimaryUsername);

        connection.OpenEmbedded = true;
        SetBasicSettings(syncConnection, connection, computerInfo.Name, computerInfo.Udid, syncConnection.Sync.DestinationGroup);

        return connection;
    }

    /// <summary>
    /// Blocks on each async call. Exceptions from the All, ComputerGroup and AdvancedSearch
    /// branches reach the catch in CreateConnections. An RSQL failure is logged and shown here
    /// instead, and it falls through to an empty list, so the caller reports no error. Any unlisted
    /// option also yields an empty list.
    /// </summary>
    private List<JamfComputerInfo> GetComputersFromJamf(Connection syncConnection)
    {
        var jamfApiClient = new JamfApiClient(jamfSynchronizerExecutionContext, syncConnection.Sync.JamfUrl, syncConnection.Sync.UserName, syncConnection.Sync.Password);
        
        switch (syncConnection.Sync.JamfSelectedFilteringOption)
        {
            case JamfFilteringTypes.All:
                return jamfApiClient.GetComputersAsync().GetAwaiter().GetResult();
            case JamfFilteringTypes.ComputerGroup:
                return jamfApiClient.GetComputersBySelectedGroupsAsync(syncConnection.Sync.JamfComputerGroups, syncConnection.Sync.JamfSelectedGroupMatchOption).GetAwaiter().GetResult();
            case JamfFilteringTypes.AdvancedSearch:
                // Only IDs that parse as integers are kept: stored IDs "12", "abc" and "7" request
                // searches 12 and 7.
                var advancedSearchIds = syncConnection.Sync.JamfAdvancedComputerSearchIds.Where(x => int.TryParse(x, out _)).Select(int.Parse).ToArray();
                return jamfApiClient.GetComputersBySelectedAdvancedSearchesAsync(advancedSearchIds, syncConnection.Sync.JamfSelectedGroupMatchOption).GetAwaiter().GetResult();
            case JamfFilteringTypes.RsqlFilter:
                try
                {
                    return jamfApiClient.GetComputersAsync(syncConnection.Sync.JamfRsqlFilter).GetAwaiter().GetResult();
                }
                catch
                {
                    Context.LogDebug("Failed to fetch computers from Jamf with RSQL filter.");
                    Context.ShowErrorMessage(MsgResources.AnErrorOccuredPleaseVerifyYourRsqlFilter);
                }
                break;
        }

        return [];
    }

    #endregion
}
