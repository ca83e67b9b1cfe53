/*
 * Export and entry-locking actions for the connections selected in the tree, as part of the static
 * ActionManager. Most public actions take the current selection and pass it to
 * PerformExportSingleConnection with a fixed export type. Others first show a view controller, and
 * its OK result supplies the connections, password and export type. PerformExportSingleConnection
 * checks a license feature, sets static properties on SaveFileDialogService and then calls Show.
 * Because those properties are shared static state, each export has to set them before Show. Lock
 * and unlock act only on a selected password-server entry, and the external-edit action either
 * reuses an open external session or loads a connection from a file.
 */
#region

using AppKit;
using System;
using System.Linq;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using static Daldevel.RemoteDesktopManager.Kernel;
using System.IO;
using Daldevel.Hub.Clients;
using RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using RemoteDesktopManager.AddOn;
using Client;
using Daldevel.Utils;
using PassMan.Client.Models;
using Daldevel.Server.ApiWrapper.Modeles;
using Daldevel.RemoteDesktopManager.Devices;

using Daldevel.Hub.Clients.Grid;
using Core.Data;
using Daldevel.Cloud.ApiWrapper;



#endregion

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// Keyring exports are gated by the ExportSingle feature and every other type by
        /// ExportShare. When the feature is off, no dialog opens and a license suggestion window is
        /// shown instead.
        /// </summary>
        private static void PerformExportSingleConnection(Connection[] selectedConnections, ConnectionExportType connectionExportType, string password, NSWindow window = null)
        {
            if (FeaturesManager.EnableFeature(connectionExportType == ConnectionExportType.Keyring
                ? FeaturesManager.ExportSingle
                : FeaturesManager.ExportShare))
            {
                // Keyring exports leave DefaultFilter as it was, so they keep whatever filter an
                // earlier dialog left behind.
                if (connectionExportType != ConnectionExportType.Keyring)
                {
                    SaveFileDialogService.DefaultFilter = TypeFilter.RDMShare;
                }

                SaveFileDialogService.ExportConnectionTitle = selectedConnections.Length > 1 ? MsgResources.ExportConnectionModeMultiple : MsgResources.ExportConnectionModeSingle;
                SaveFileDialogService.ShowRDMShareCheckBox = true;
                SaveFileDialogService.ExportConnectionType = connectionExportType;

                // ConnectionData exports skip this block, so RequirePassword,
                // RoleBasedAccessEnabled and DisableUserName keep their previous values. Every
                // other type requires a password except Keyring.
                if (connectionExportType != ConnectionExportType.ConnectionData)
                {
                    SaveFileDialogService.RequirePassword = connectionExportType != ConnectionExportType.Keyring;
                    // The role-based access and user-name options are set only for share or
                    // keyring exports of more than one connection. A single-connection export
                    // leaves them unchanged.
                    if ((connectionExportType == ConnectionExportType.ConnectionShare || connectionExportType == ConnectionExportType.Keyring) && selectedConnections.Length > 1)
                    {
                        SaveFileDialogService.RoleBasedAccessEnabled = FeaturesManager.EnableFeature(FeaturesManager.RoleBasedAccess);
                        SaveFileDialogService.DisableUserName = FeaturesManager.EnableFeature(FeaturesManager.DisallowUserName);
                    }
                }
                SaveFileDialogService.Title = connectionExportType == ConnectionExportType.Keyring
                    ? MsgResources.ExportRDMKeyringTitle
                    : MsgResources.ExportRDMShareTitle;
                // Only FolderShare lets the dialog configure folder permissions.
                SaveFileDialogService.AllowConfiguringFolderPermission = connectionExportType == ConnectionExportType.FolderShare;

                // The base path of the selection is the dialog's starting location. All file
                // writing happens in the callback, after the user confirms.
                SaveFileDialogService.Show(selectedConnections,window, TreeManager.GetBasePath(selectedConnections), result =>
                {
                    if (result.Canceled)
                    {
                        return;
                    }

                    // Permissions returned by the dialog take priority over every file export.
                    // Either a non-empty API permission with a non-empty ID or a non-empty folder
                    // permission sends the connections as permissions and writes no file.
                    if ((!result.ApiPermission.IsEmpty && !Guid.Empty.Equals(result.ApiPermission.ID)) || !result.FolderPermission.IsEmpty)
                    {
                        TriggerExportToServerWebAppPermissions(selectedConnections, result.ApiPermission, result.FolderPermission);
                        return;
                    }

                    // Each branch below writes the file first and then sends its analytics event.
                    // The keyring and share branches pass the dialog's master key as a
                    // SecureString.
                    if (connectionExportType == ConnectionExportType.Keyring)
                    {
                        KeyringService.ExportConnectionsToKeyring(result.FileName, selectedConnections, MdiParent, StringUtils.ToSecureString(result.MasterKey));
                        AnalyticsService.SendEvent(AnalyticsService.ConnectionsExportedToKeyring, AnalyticsService.CategoryExport);
                    }
                    else if (connectionExportType == ConnectionExportType.ConnectionData)
                    {
                        ImportExportService.ExportToRDMFile(result.FileName, selectedConnections, result.IncludeCredentials, true, true);
                        AnalyticsService.SendEvent(AnalyticsService.ConnectionsExported, AnalyticsService.CategoryExport);
                    }
                    else if (connectionExportType == ConnectionExportType.ConnectionShare)
                    {
                        // A single connection goes through ExportToRDMFile and two or more through
                        // ExportToRDMMultiFile. Both receive the same credential, shortcut and
                        // master-key options.
                        if (selectedConnections.Length == 1)
                        {
                            ImportExportService.ExportToRDMFile(result.FileName, selectedConnections, result.IncludeCredentials, true, result.CreateShortcut, StringUtils.ToSecureString(result.MasterKey));
                        }
                        else
                        {
                            ImportExportService.ExportToRDMMultiFile(result.FileName, selectedConnections, result.IncludeCredentials, true, result.CreateShortcut, StringUtils.ToSecureString(result.MasterKey));
                        }
                        AnalyticsService.SendEvent(AnalyticsService.ConnectionsSharedWithRDMKeyfile, AnalyticsService.CategoryExport);
                    }
                    else if (connectionExportType == ConnectionExportType.FolderShare)
                    {
                        // A folder share exports by the selection's base path, not by the
                        // connection list. An empty or null folder GUID is passed on as null.
                        string folderGuid = TreeManager.GetFolderGuid(selectedConnections);
                        ImportExportService.ExportToRDMFile(result.FileName, TreeManager.GetBasePath(selectedConnections), string.IsNullOrEmpty(folderGuid) ? null : folderGuid, result.IncludeCredentials, true, result.CreateShortcut, StringUtils.ToSecureString(result.MasterKey));
                        AnalyticsService.SendEvent(AnalyticsService.FolderExportedAsRDMKeyFile, AnalyticsService.CategoryExport);
                    }
                    else
                    {
                        // Every type not matched above reaches this branch, including CSV and
                        // ExportServer, and it writes the IDs of the selected connections to CSV.
                        TVTableManager.ExportGridSelectedToCSV(result.FileName, selectedConnections.Select(x => x.ID));
                        AnalyticsService.SendEvent(AnalyticsService.ConnectionsExportedToCSV, AnalyticsService.CategoryExport);
                    }
                });
            }
            else
            {
                LicenseSuggestionViewController controller = new LicenseSuggestionViewController();
                controller.ShowWindow(window);
            }
        }


        /// <summary>
        /// Saves a connection's stored document to a file the user picks. exportResult starts as
        /// Canceled, and the Show callback sets it to Canceled, Failed or Success. The method
        /// returns whatever value exportResult holds when Show returns.
        /// </summary>
        private static ExportDocumentResult PerformExportSingleDocument(Connection connection, bool openInExplorer)
        {
            ExportDocumentResult exportResult = ExportDocumentResult.Canceled;

            SaveFileDialogService.DefaultFilter = DocumentTypeService.GetDocumentTypeReader(connection.ExtendedProperties.DataEntryDocumentType).DefaultFilter;
            SaveFileDialogService.CanSelectMultiple = false;

            // The suggested file name is the document name if there is one, then the document's
            // file name. Only when both are empty is it GenerateFileName() plus the document
            // reader's default extension.
            if (!string.IsNullOrEmpty(connection.ExtendedProperties.DataEntryDocumentName))
            {
                SaveFileDialogService.FileName = connection.ExtendedProperties.DataEntryDocumentName;
            }
            else if (!string.IsNullOrEmpty(connection.ExtendedProperties.DataEntryDocumentFileName))
            {
                SaveFileDialogService.FileName = connection.ExtendedProperties.DataEntryDocumentFileName;
            }
            else
            {
                SaveFileDialogService.FileName = connection.GenerateFileName() + DocumentTypeService.GetDocumentTypeReader(connection.ExtendedProperties.DataEntryDocumentType).DefaultExtension;
            }
            SaveFileDialogService.Show(result =>
            {
                if (string.IsNullOrEmpty(result))
                {
                    exportResult = ExportDocumentResult.Canceled;
                    return;
                }

                // A null byte array means the document could not be exported, so the result is
                // Failed and no file is created.
                byte[] data = DocumentTypeService.ExportDocumentToBytes(connection);

                if (data == null)
                {
                    exportResult = ExportDocumentResult.Failed;
                    return;
                }

                File.WriteAllBytes(result, data);

                // After writing, the folder that holds the file is opened only when openInExplorer
                // is true. The export is logged in both cases.
                if (openInExplorer)
                {
                    FileManager.BrowseFolder(FileUtils.GetDirectoryName(result));
                }
                LogManager.LogConnectionInformation(connection, MsgResources.LogDocumentExported, true);
                exportResult = ExportDocumentResult.Success;
            });

            return exportResult;
        }

        /// <summary>
        /// Without any VaultConnection in the selection, a CSV save dialog opens and exports only
        /// the connections that can be shown in the grid. With one, the CSV import/export window
        /// opens instead for all selected IDs.
        /// </summary>
        public static async void ExportGridIdSelectedToCSV()
        {
            var selectedConnections = TreeManager.GetSelectedConnections();
            if (!IsDynamicFolderSelected(selectedConnections))
            {
                SaveFileDialogService.DefaultFilter = TypeFilter.CSV;
                SaveFileDialogService.CanSelectMultiple = false;
                SaveFileDialogService.FileName = MsgResources.ExportCSVName;
                SaveFileDialogService.Show(result =>
                {
                    if (string.IsNullOrEmpty(result))
                    {
                        return;
                    }

                    TVTableManager.ExportGridSelectedToCSV(result, selectedConnections.Where(x => x.CantBeDisplayedInTheGrid == false).Select(x => x.ID));
                    AnalyticsService.SendEvent(AnalyticsService.ConnectionsExportedToCSV, AnalyticsService.CategoryExport);
                });
            }
            else
            {
                // Login is required if at least one selected connection has neither a credential
                // connection ID nor a password group entry ID, meaning both are Guid.Empty.
                bool isLoginRequired = selectedConnections.Any(c => c.CredentialConnectionID == Guid.Empty && c.GetDaldevelPasswordPasswordGroupEntryID(false) == Guid.Empty);
                CSVImportExportViewController controller = new CSVImportExportViewController(selectedConnections.Select(x => x.ID).ToArray(), isLoginRequired, false);
                controller.ShowWindow(MdiParent);
            }
        }
        /// <summary>
        /// GetType compares exact runtime types, so only objects whose type is exactly
        /// VaultConnection count, not subclasses. An empty selection returns false.
        /// </summary>
        private static bool IsDynamicFolderSelected(Connection[] selectedConnections)
        {
            var vaults = selectedConnections.Where(x => x.GetType() == typeof(VaultConnection)).ToList();
            return vaults.Count > 0;
        }

        public static void ExportSingleConnectionToKeyring()
        {
            PerformExportSingleConnection(new[] { TreeManager.GetSelectedConnection() }, ConnectionExportType.Keyring, "");
        }

        public static void LockSelectedEntry()
        {
            // Continues only when the selected connection is a DaldevelPasswordServerEntry. Any
            // other connection type returns without doing anything.
            if((new[] { TreeManager.GetSelectedConnection() }).Where(c =>  c.ConnectionType == ConnectionType.DaldevelPasswordServerEntry).Count() <= 0) {
                return;
            }
            
            var connection = TreeManager.GetSelectedConnection();
            // When the locking check fails, the method returns before calling the server. The
            // callback passed to the check does nothing.
            if(!LockingService.CanBeLockedOrUnlocked(connection, true, true, (_) => { })) {
                return;
            }
            // Errors while locking are logged and swallowed, so callers of this action never see
            // an exception.
            try {
               DaldevelPasswordServerUtils.LockEntry(connection);
            } catch( Exception e) {
                LogHelper.LogError(e);
            }
        }

        /// <summary>
        /// Same guard sequence as LockSelectedEntry: entry type check, then CanBeLockedOrUnlocked,
        /// then an unlock whose exceptions are logged and not rethrown.
        /// </summary>
        public static void UnLockSelectedEntry()
        {
            if ((new[] { TreeManager.GetSelectedConnection() }).Where(c => c.ConnectionType == ConnectionType.DaldevelPasswordServerEntry).Count() <= 0)
            {
                return;
            }

            var connection = TreeManager.GetSelectedConnection();

            if (!LockingService.CanBeLockedOrUnlocked(connection,  true, true, (_) => { })) {
                return;
            }

            try {
               DaldevelPasswordServerUtils.UnlockEntry(connection);
            } catch (Exception e) {
                LogHelper.LogError(e);
            }
        }

        public static void ExportSingleConnectionToFile()
        {
            PerformExportSingleConnection(new[] { TreeManager.GetSelectedConnection() }, ConnectionExportType.ConnectionData, "");
        }

        /// <summary>
        /// Wraps the single selected connection in an array and shows the export dialog. On OK it
        /// runs a CSV export using the password from the dialog, with MdiParent as the owner
        /// window.
        /// </summary>
        public static void ExportSingleConnectionToCsvFile()
        {
            var connection = new[] { TreeManager.GetSelectedConnection() };
            bool isGlobalExport = connection.Length > 1;

            var viewController = new ExportSingleConnectionViewController(isGlobalExport);

            viewController.ShowWindow(MdiParent, result => {
                if (result != DialogResult.OK) {
                    return;
                }
                var selectedConnections = connection;
                var password = viewController.Password;
                var connectionExportType = ConnectionExportType.CSV;

                ActionManager.PerformExportSingleConnection(selectedConnections, connectionExportType, password, MdiParent);
            });
        }

        public static void ExportSingleConnectionToShare()
        {
            PerformExportSingleConnection(new[] { TreeManager.GetSelectedConnection() }, ConnectionExportType.ConnectionShare, "");
        }

        /// <summary>
        /// Unless the dialog returns a permission, the ExportServer type reaches the last branch of
        /// the callback, which writes CSV.
        /// </summary>
        public static void ExportSingleConnectionToServerShare()
        {
            PerformExportSingleConnection(new[] { TreeManager.GetSelectedConnection() }, ConnectionExportType.ExportServer, "");
        }

        public static void ExportSingleDocumentAndOpenInExplorer()
        {
            Connection connection = TreeManager.GetSelectedConnection();
            PerformExportSingleDocument(connection, true);
        }

        /// <summary>
        /// The window is read once and used both to host the selection dialog and to own the save
        /// dialog. On OK, the connections, password and export type picked in the dialog replace
        /// the tree selection read at the start.
        /// </summary>
        public static void ExportMultipleConnectionToFile()
        {
            var selectedConnections = TreeManager.GetSelectedConnections();
            var window = HostsView.CurrentFormWindow;
            var viewController = new ExportConnectionsViewController(true);
            viewController.ShowWindow(window, result => {
                if (result != DialogResult.OK) {
                    return;
                }
                selectedConnections = viewController.SelectedConnections;
                var password = viewController.Password;
                var connectionExportType = viewController.ConnectionExportType;

                ActionManager.PerformExportSingleConnection(selectedConnections, connectionExportType, password, window);
            });
           
        }

        public static void DuplicateSelectedVault()
        {
            DuplicateConnection(TreeManager.GetSelectedConnection());
        }

        /// <summary>
        /// The file path comes from the RepresentedObject of the current menu item, and with no
        /// current item nothing happens. The work waits for the last external session task to
        /// finish and then runs on the main thread.
        /// </summary>
        public static void ActionEditConnectionExternal()
        {
            NSObject custom = OSXHelper.GetCurrentMenuItem();

            if (custom != null)
            {
                string extConnectionFile = ((NSMenuItem)custom).RepresentedObject?.ToString();
                CurrentSession.LastExt.ContinueWith(x => DispatchManager.TriggerSchedulerMainThread(() =>
                {
                    // An open external session receives the file as a custom command, and no
                    // connection is loaded. Otherwise a connection is read from the file and, if
                    // one is found, offered for renaming.
                    if (x?.Result != null && x.Result.IsOpen)
                    {
                        x.Result.SendCommandCustom(extConnectionFile);
                        return;
                    }

                    Connection connection = OpenExternalConnectionFileWithExitingExternalSessionService.GetConnectionFromFile(extConnectionFile);

                    if (connection != null)
                    {
                        TryRenameConnection(connection);
                    }
                }));
            }
        }
    }
}
