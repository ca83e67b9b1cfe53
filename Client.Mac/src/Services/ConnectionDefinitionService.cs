using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The connection definition service Kernel hands out: an entry's kind, host and URL, read by ConnectionDefinitionManager.
    /// </summary>
    public class ConnectionDefinitionService : IConnectionDefinitionService
    {
        public string ServiceName => "ConnectionDefinitionService";

        public Guid DefaultRepositoryID => ConnectionDefinitionManager.DefaultRepositoryID;

        public BrowserExtensionMetaData GetBrowserExtensionMetaData(Connection connection) => ConnectionDefinitionManager.GetBrowserExtensionMetaData(connection);

        public string GetHost(Connection connection) => ConnectionDefinitionManager.GetHost(connection);

        public string GetUrl(Connection connection) => ConnectionDefinitionManager.GetUrl(connection);

        public bool IsContactType(Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsContactType(connection, checkForTemplate);

        public bool IsCredentialType(Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsCredentialType(connection, checkForTemplate);

        public bool IsDataEntryType(Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsDataEntryType(connection, checkForTemplate);

        public bool IsDocumentType(Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsDocumentType(connection, checkForTemplate);

        public bool IsGroupType(Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsGroupType(connection, checkForTemplate);

        public bool IsSessionScriptToolType(Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsSessionScriptToolType(connection, checkForTemplate);

        public bool IsSessionType(Connection connection, bool checkForTemplate = false) => ConnectionDefinitionManager.IsSessionType(connection, checkForTemplate);
    }
}
