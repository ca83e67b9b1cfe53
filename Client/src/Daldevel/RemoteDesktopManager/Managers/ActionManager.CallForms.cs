using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// ActionManager's members in the forms other versions' callers write (the engine first, the
    /// engine after the entry, a GTK combo box to fill), handing on to the members this build holds.
    /// Those work on the entry's own data source, so the engine only picks the entries where it is
    /// their source.
    /// </summary>
    public static partial class ActionManager
    {
        public static string ResolveSensitiveOrPassword(ConnectionEngine engine, string value, bool isSensitive) => ResolveSensitiveOrPassword(value, isSensitive);

        public static void ResolvePasswords(ConnectionEngine engine, Connection connectionToResolve, AttachmentItem attachment) => ResolvePasswords(connectionToResolve, attachment);

        /// <summary>
        /// Renames the group, no entry being left out of the rename.
        /// </summary>
        public static void RenameGroup(ConnectionEngine engine, string oldValue, string newValue) => RenameGroup(oldValue, newValue, Guid.Empty);

        public static void RefreshConnections(ConnectionEngine engine, bool resetCache = false, bool resetUserInfo = false, bool goOnline = true, bool changingRepository = false)
            => RefreshConnections(resetCache, resetUserInfo, goOnline, changingRepository, engine);

        public static bool EditConnection(ConnectionEngine engine, Connection connection, object editParameter = null) => EditConnection(connection, editParameter);

        public static ConnectionResult OpenConnection(ConnectionEngine engine, Connection currentConnection, OpenConnectionParameter openConnectionParameter = null)
            => OpenConnection(currentConnection, openConnectionParameter);

        public static ConnectionResult OpenConnections(ConnectionEngine engine, OpenConnectionMode openConnectionMode, IConnectionSource source, bool checkOpenedConnection = false, bool noJump = false)
            => OpenConnections(openConnectionMode, source, checkOpenedConnection, noJump);

        public static void EditMyPersonalCredentials(ConnectionEngine engine) => EditMyPersonalCredentials();

        public static void EditMyPrivilegedAccount(ConnectionEngine engine) => EditMyPrivilegedAccount();





        /// <summary>
        /// The credentials of the engine to pick from, sealed ones left out unless asked for.
        /// </summary>
        public static Connection BrowseCredentials(ConnectionEngine engine, Connection[] connections = null, bool includeSealedCredentials = false)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);
            connections ??= engine.FindConnections(ConnectionContent.Credential);

            if (!includeSealedCredentials)
            {
                connections = connections?.Where(c => c.SealState != SealState.Sealed).ToArray();
            }

            return BrowseCredentials(connections);
        }

        public static void BrowseContacts(ConnectionEngine engine, Gtk.ComboBox cbContacts, bool allowAdd = true, Connection[] connections = null)
            => BrowseContacts(cbContacts, allowAdd, connections ?? engine?.Contacts);

        public static void BrowseContacts(ConnectionEngine engine, Gtk.ComboBox cbContacts, ContactConnectionType contactConnectionType, bool allowAdd = true, Connection[] connections = null)
            => BrowseContacts(cbContacts, allowAdd, connections ?? engine?.Contacts, contactConnectionType);

        // The action states' forms (the engine first; the states also take some as method groups).
        public static void AddToLocalFavorite(ConnectionEngine engine, IConnectionSource source) => AddToLocalFavorite(source);

        public static void EditEntriesGeneralSettings(ConnectionEngine engine, IConnectionSource source) => EditEntriesGeneralSettings(source);

        public static void EditEntriesSessionTypeSettings(ConnectionEngine engine, IConnectionSource source) => EditEntriesSessionTypeSettings(source);

        public static void EditEntriesAsset(ConnectionEngine engine, IConnectionSource source) => EditEntriesAsset(source);

        public static void EditEntriesUserSpecificSettings(ConnectionEngine engine, IConnectionSource source) => EditEntriesUserSpecificSettings(source);

        public static void ExportConnectionToRDP(ConnectionEngine engine, IConnectionSource source) => ExportConnectionToRDP(source);

        public static void ResetAllSavedCredentials(ConnectionEngine engine, IConnectionSource source) => ResetAllSavedCredentials(source);

        public static void ResetAllSavedPasswords(ConnectionEngine engine, IConnectionSource source) => ResetAllSavedPasswords(source);

        public static void SelectAndOpen(ConnectionEngine engine, IConnectionSource source) => SelectAndOpen(source);

        public static void CloseConnection(ConnectionEngine engine, IConnectionSource source) => CloseConnection(source);

        public static bool CopyHostName(ConnectionEngine engine, Connection[] connections) => CopyHostName(connections);

        public static void CopyCustomField(ConnectionEngine engine, Connection connection, int index) => CopyCustomField(connection, index, engine);

        public static void DeleteConnections(ConnectionEngine engine, IConnectionSource source) => DeleteConnections(source);

        public static void CreateGroupShortcut(ConnectionEngine engine, IConnectionSource source) => CreateGroupShortcut(source);

        public static ExportDocumentResult ExportDocumentAs(ConnectionEngine engine, Connection connection, bool openFolder = true) => ExportDocumentAs(connection, openFolder);

        public static void ExportDocumentationToMarkdown(ConnectionEngine engine, IConnectionSource source, bool exportAll = false) => ExportDocumentationToMarkdown(source, exportAll);

        public static void EditBusinessUnits(ConnectionEngine engine, Guid? businessUnitID = null) => EditBusinessUnits(businessUnitID);

        public static void UpdateDocument(ConnectionEngine engine, IConnectionSource source) => UpdateDocument(source);

        public static void ShowQuickSearch(ConnectionEngine engine) => ShowQuickSearch();

        public static void ViewCustomFields(ConnectionEngine engine, Connection connection) => ViewCustomFields(connection, engine);

        public static bool SignInRDMOAccount(ConnectionEngine engine, bool forceLucidPrompt = false) => SignInRDMOAccount(forceLucidPrompt);

        public static void BeginCustomFavoriteFolderRename(ConnectionEngine engine, Forms.ITreeConnectionSource source) => BeginCustomFavoriteFolderRename(source);

        public static bool EditConnection(ConnectionEngine engine, IConnectionSource source) => EditConnection(source);

        public static void ExecuteEntry(ConnectionEngine engine, Connection connection) => ExecuteEntry(connection, OpenConnectionMode.Default, null, engine);

        public static ConnectionResult OpenConnections(ConnectionEngine engine, Connection[] currentConnections, OpenConnectionMode openConnectionMode, IConnectionSource source, bool checkOpenedConnection = false)
            => OpenConnections(currentConnections, openConnectionMode, source, checkOpenedConnection);

        public static bool SwitchConnectionRepository(ConnectionEngine engine, Connection currentConnection, bool changeViewMode = true) => SwitchConnectionRepository(currentConnection, changeViewMode);

        public static bool SelectConnection(ConnectionEngine engine, string connectionId) => SelectConnection(connectionId);

        public static void ResolveSensitivesAndPasswords(ConnectionEngine engine, Connection[] connections) => ResolveSensitivesAndPasswords(connections, engine);
    }
}
