/*
 * Defines the service contract that callers query to sort an entry into kinds such as session,
 * group, credential or document, and to read its connection details; it extends IService.
 */
namespace Daldevel.RemoteDesktopManager.Services
{
    using System;
    using Business;

    /// <summary>
    /// Classifies entries by type and reads their host and URL.
    /// </summary>
    public interface IConnectionDefinitionService : IService
    {
        Guid DefaultRepositoryID { get; }

        BrowserExtensionMetaData GetBrowserExtensionMetaData(Connection connection);

        string GetHost(Connection connection);

        string GetUrl(Connection connection);

        /// <summary>
        /// Each Is method takes an optional checkForTemplate flag that defaults to false, so
        /// callers pass true only when they want template entries considered.
        /// </summary>
        bool IsContactType(Connection connection, bool checkForTemplate = false);

        bool IsCredentialType(Connection connection, bool checkForTemplate = false);

        bool IsDataEntryType(Connection connection, bool checkForTemplate = false);

        bool IsDocumentType(Connection connection, bool checkForTemplate = false);

        bool IsGroupType(Connection connection, bool checkForTemplate = false);

        bool IsSessionScriptToolType(Connection connection, bool checkForTemplate = false);

        bool IsSessionType(Connection connection, bool checkForTemplate = false);
    }
}
