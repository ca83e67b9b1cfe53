/*
 * Declares the host operations synchronizers call, on top of the CSV import and password importer
 * contexts it inherits, so one implementing class serves all three roles. Only TemplateExists has
 * a body; every other member has to be implemented.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.Importers;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Host services a synchronizer uses: saving and lookup of entries, groups, progress display
    /// and logging.
    /// </summary>
    public interface ISynchronizerExecutionContext: ICsvImportServiceExecutionContext, ICsvPasswordImporterExecutionContext
    {
        bool AllowShortcuts { get; }
        /// <summary>
        /// EC2Synchronizer adds physical group entries when this is false, even if the sync entry
        /// asks for virtual groups.
        /// </summary>
        bool AllowVirtualGroups { get; }
        void AddLog(Connection source, string message);
        Connection ApplyVariables(Connection connection);
        void BeginBatch();
        bool CanProcessResults(SyncConnectionResult result);
        Connection CreateDefaultTypeTemplate(GroupConnectionType type, string groupPath);
        Connection CreateGroupConnection(string groupPath);
        void DeleteConnection(Connection connection);
        void EndBatch();
        string ExpandEnvironmentVariables(string value);
        Connection FindConnectionGroup(string groupPath);
        Connection[] GetAllConnections();
        /// <summary>
        /// The explicit public modifier changes nothing, since interface members are public by
        /// default.
        /// </summary>
        public OTPInfo GetConfiguredOTPInfo(Connection connection);
        Connection[] GetConnectionsFromCreationSource(string creationSource);
        IEnumerable<Connection> GetConnectionsInGroup(string group, bool excludeGroup);
        string GetNameExpanded(Connection connection);
        Connection[] GetSubConnections(Connection connection);
        bool HasSubConnections(Connection connection);
        /// <summary>
        /// HyperVSynchronizer calls this in a finally block, so the progress is hidden even when
        /// fetching the machines throws.
        /// </summary>
        void HideProgress();
        bool IsGroupDuplicate(Connection connection);
        bool IsMassSavingAllowed();
        void LogError(System.Exception ex);
        void LogInfo(string message);
        void MoveSubConnections(Connection connection);
        void PostProcessAction(SyncConnectionResult result);
        void Refresh();
        bool SaveConnection(Connection connection);
        void SaveConnections(Connection[] connectionsToSave);
        bool ShowMatchingDialog(List<SyncMatchEntry> entries, out List<SyncMatchEntry> selectedEntries);
        void ShowProgress(string message, int current, int total);
        /// <summary>
        /// Callers that omit the mode get the enum's zero value; the synchronizers shown pass
        /// Statusbar explicitly.
        /// </summary>
        void ShowWaitProgress(string v, WaitProgressMode statusbar = default);
        string[] SplitGroupPath(string groupPath);
        void UnParentSubConnections(Connection[] connections);

        /// <summary>
        /// Default answer is true for any ID; implementations may override it to check for real.
        /// </summary>
        public bool TemplateExists(string templateId)
        {
            // The argument is never read, so null or empty IDs also return true; this default body
            // is reachable only through an interface-typed reference.
            return true;
        }
    }
}
