/*
 * Shows the connections that carry a user-specific override and lets the user edit, delete, export
 * or import those overrides. AwakeFromNib builds the header and the action bar and ties each
 * button's enabled state to the array controller's selection, then fills the list.
 * LoadConnectionList wraps each connection and override pair in a ConnectionData object, which
 * exposes the values the table shows through key-value coding. Delete and import change the stored
 * overrides and then rebuild the list. Export and import move all overrides as one
 * password-encrypted text file.
 */
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using static Daldevel.RemoteDesktopManager.Resources;
using Daldevel.Utils;
using Foundation;
using System;
using System.Collections.Generic;
using System.IO;

namespace Daldevel.RemoteDesktopManager
{
    [Register("UserSpecificSettingsViewController")]
    public class UserSpecificSettingsViewController : BaseViewController
    {
        #region Fields

        /// <summary>
        /// Rebuilt on every LoadConnectionList; it holds only connections for which an override was
        /// found.
        /// </summary>
        private List<UserOverride> connections;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Used by the Objective-C runtime when it wraps an existing native instance.
        /// </summary>
        public UserSpecificSettingsViewController(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is decoded from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public UserSpecificSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads its view from the UserSpecificSettingsView nib in the main bundle.
        /// </summary>
        public UserSpecificSettingsViewController(ConnectionEngine engine)
            : base(engine, "UserSpecificSettingsView", NSBundle.MainBundle)
        {
        }

        #endregion //Constructors

        #region Properties

        /// <summary>
        /// Hides the base View with the concrete type; the direct cast throws if the nib's view is
        /// of another class.
        /// </summary>
        public new UserSpecificSettingsView View => (UserSpecificSettingsView)base.View;

        #endregion //Properties

        #region Outlets

        [Outlet]
        private ActionBar actionBar { get; set; }

        [Outlet]
        private NSArrayController ACUser { get; set; }

        [Outlet]
        private NSView customView { get; set; }

        [Outlet]
        private NSTableView tableViewSettings { get; set; }

        #endregion //Outlets

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            HeaderView headerView = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = UIResources.mnuUserSpecificSettingsList,
                Image = ImageResources.DashboardUserSpecificLarge
            };

            headerView.EmbedUnder(customView);

            // Edit is enabled only for exactly one selected row, which matches butEdit_click
            // acting only on a single selection.
            NSButton btnEdit = actionBar.AddActionButton(this, new ObjCRuntime.Selector("butEdit_click:"), NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.lblEdit);
            btnEdit.Bind("enabled", ACUser, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSingleSelectionTransformer() });

            NSButton btnDelete = actionBar.AddActionButton(this, new ObjCRuntime.Selector("butDelete_click:"), NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblDelete);
            // Delete, and export below, are enabled for any non-empty selection.
            btnDelete.Bind("enabled", ACUser, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });

            NSButton btnImport = actionBar.AddActionButton(this, new ObjCRuntime.Selector("butImport_click:"), Resources.ImportTemplate, UIResources.lblImport);
            // Import does not depend on the selection; it is set once from whether the current
            // data source's override store supports import.
            btnImport.Enabled = Managers.DataSourceManager.CurrentUIDataSource.ConnectionOverride.IsImportSupported;


            NSButton btnExport = actionBar.AddActionButton(this, new ObjCRuntime.Selector("butExport_click:"), Resources.ExportTemplate, UIResources.lblExport);
            btnExport.Bind("enabled", ACUser, "selectionIndexes", new BindingOptions { ValueTransformer = new HasSelectionTransformer() });

            actionBar.TranslatesAutoresizingMaskIntoConstraints = false;

            // Runs after the buttons are bound, so the first content already drives their enabled
            // state.
            LoadConnectionList();
        }

        private void LoadConnectionList()
        {
            connections = new List<UserOverride>();

            foreach (Connection cnx in ConnectionManager.Connections)
            {
                // Looked up with OverrideMode.None; a null result, or one that is not a
                // BaseConnectionOverride, is skipped, so connections without such an override
                // never appear.
                var connectionOverride = ConnectionManager.DataSource.Context.UserOverride.GetConnectionOverride(cnx, OverrideMode.None) as BaseConnectionOverride;
                if (connectionOverride is not null)
                {
                    connections.Add(new UserOverride { Connection = cnx, ConnectionOverride = connectionOverride });
                }
            }

            // The rows are NSObject wrappers so that ACUser and the table columns can read them
            // through key-value coding.
            NSMutableArray conns = new NSMutableArray();
            foreach (var connection in connections)
            {
                ConnectionData v = new ConnectionData(Engine, connection);
                conns.Add(v);
            }

            // Assigning Content is what refreshes the table; delete and import call this method
            // after changing overrides, edit does not.
            ACUser.Content = conns;
        }

        #endregion //Methods

        #region Actions

        [Action("butDelete_click:")]
        private void butDelete_click(NSObject sender)
        {
            // Nothing is removed unless the user answers Yes, and the list is reloaded only in
            // that case.
            if (Kernel.UIService.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedUserSpecificSettings) == System.Windows.Forms.DialogResult.Yes)
            {
                if (ACUser.SelectedObjects?.Length > 0)
                {
                    foreach (NSObject o in ACUser.SelectedObjects)
                    {
                        ConnectionData cnx = o as ConnectionData;
                        ConnectionOverrideManager.RemoveUserOverride(Engine, cnx.Connection.Connection, OverrideMode.None, true);
                    }
                }

                LoadConnectionList();
            }
        }

        [Action("butEdit_click:")]
        private void butEdit_click(NSObject sender)
        {
            // Acts only when exactly one row is selected; the list is not reloaded afterwards.
            if (ACUser.SelectedObjects?.Length == 1)
            {
                ConnectionData cnx = ACUser.SelectedObjects[0] as ConnectionData;
                ConnectionOverrideManager.EditConnectionOverride(Engine, cnx.Connection.Connection, OverrideMode.None);
            }
        }

        [Action("butExport_click:")]
        private void butExport_click(NSObject sender)
        {
            string exportFileName = null;

            // The file name comes from the callback and is read right after ShowSavePanel returns,
            // so the code relies on the callback having run by then; a null or empty name ends the
            // export quietly.
            DialogHelper.ShowSavePanel(FilterConsts.RDS_FILTER, string.Empty, false, true, fileName =>
            {
                exportFileName = fileName;
            }, false);

            if (string.IsNullOrEmpty(exportFileName))
            {
                return;
            }

            try
            {
                // An empty password ends the export without writing a file or showing a message.
                string encryptionKey = Kernel.UIService.ShowLoginPassword(null, null, null, null, true);

                if (!string.IsNullOrEmpty(encryptionKey))
                {
                    // Encrypts the saver string of all user overrides with the password, not only
                    // the selected rows, and writes it as UTF-8 text.
                    string encryptedOverrides = BusinessManager.EncryptionService.EncryptBasic(ConnectionManager.DataSource.Context.UserOverride.ConnectionUserOverridesSaverString, encryptionKey);
                    File.WriteAllText(exportFileName, encryptedOverrides, System.Text.Encoding.UTF8);
                }
            }
            catch (Exception ex)
            {
                // A failure while prompting, encrypting or writing is logged and reported with a
                // single generic message.
                LogManager.LogDebug(ex, false);
                UIManager.ShowErrorMessage(MsgResources.UnableToExportTheSpecificSettings);
            }
        }

        [Action("butImport_click:")]
        private void butImport_click(NSObject sender)
        {
            string importFileName = null;

            // Only the first chosen file is used; a null or empty selection leaves importFileName
            // null and the import ends.
            DialogHelper.ShowOpenPanel(FilterConsts.RDS_FILTER, false, fileName =>
            {
                if (fileName.IsNullOrEmpty())
                {
                    return;
                }

                importFileName = fileName[0];
            }, false, true);

            if (string.IsNullOrEmpty(importFileName))
            {
                return;
            }

            try
            {
                string encryptionKey = Kernel.UIService.ShowLoginPassword(null, null, null, null, true);
                // An empty decryption result is treated as a wrong password and returns before the
                // list reload.
                string decryptedOverrides = BusinessManager.EncryptionService.DecryptBasic(File.ReadAllText(importFileName), encryptionKey);

                if (String.IsNullOrEmpty(decryptedOverrides))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheSpecificSettingsCouldntBeImportedPleaseVerifyYourPassword);
                    return;
                }
                else
                {
                    var dataSource = ConnectionManager.DataSource;
                    var connectionOverrideSubDataSource = dataSource.ConnectionOverride;

                    // When overrides are stored as one block, the imported text is merged into it
                    // and saved; when they are stored one by one, each override is added on its
                    // own.
                    if (!connectionOverrideSubDataSource.AreSavedIndividually)
                    {
                        dataSource.Context.UserOverride.MergeConnectionUserOverridesSaverString(decryptedOverrides);
                        dataSource.Context.UserOverride.SaveConnectionUserOverrides();
                    }
                    else
                    {
                        // The decrypted text is parsed with the current user's ID and security
                        // user into a set of individual overrides.
                        ConnectionOverrideSaver connectionOverrideSaver = ConnectionOverrideSaver.FromEncryptedString(decryptedOverrides, new System.Guid(ConnectionManager.DataSource.Security.UserID), dataSource.Context.SecurityProvider.User, ConnectionManager.DataSource);

                        foreach (var @override in connectionOverrideSaver.Overrides)
                        {
                            var baseConnectionOverride = @override.ToConnectionOverride();

                            // Overrides with an empty ConnectionID belong to no connection and are
                            // skipped.
                            if (baseConnectionOverride.ConnectionID == Guid.Empty)
                            {
                                continue;
                            }

                            connectionOverrideSubDataSource.AddConnectionOverride(baseConnectionOverride);
                            // Each stored override is also put into ConnectionOverrideManager's
                            // cache for OverrideMode.None.
                            ConnectionOverrideManager.AddConnectionOverrideToCache(baseConnectionOverride, OverrideMode.None, dataSource);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Import errors are logged and reported to the user, as export does; the list
                // is reloaded either way.
                LogManager.LogSilentError(ex);
                UIManager.ShowErrorMessage(MsgResources.TheSpecificSettingsCouldntBeImportedPleaseVerifyYourPassword);
            }

            LoadConnectionList();
        }

        /// <summary>
        /// Double-click reuses the edit action, so with several rows selected it does nothing.
        /// </summary>
        [Action("butTableView_dooubleClick:")]
        private void butTableView_dooubleClick(NSObject sender)
        {
            butEdit_click(null);
        }

        #endregion //Actions

        #region Inner Types

        /// <summary>
        /// Row object for ACUser; it keeps the engine because the formatted name and group need it,
        /// and it exposes four read-only string keys (creationDate, folder, modified, name) for the
        /// table to bind to.
        /// </summary>
        private class ConnectionData : NSObject
        {
            public ConnectionData(ConnectionEngine engine, UserOverride connection)
            {
                Engine = engine;
                Connection = connection;
            }

            public UserOverride Connection { get; private set; }
            public ConnectionEngine Engine { get; private set; }

            [Export("creationDate")]
            private string CreationDate
            {
                get => Connection.ConnectionOverride.CreationDateTime.ToString();
            }

            [Export("folder")]
            private string Group
            {
                get => Connection.Connection.GetGroupNameFormatted(Engine);
            }

            [Export("modified")]
            private string Modified
            {
                get => Connection.ConnectionOverride.ModifiedDateTime.ToString();
            }

            [Export("name")]
            private string Name
            {
                get => Connection.Connection.GetNameFormatted(Engine);
            }
        }

        /// <summary>
        /// Pairs a connection with its override; the properties are init-only, so a pair cannot
        /// change once it is built.
        /// </summary>
        private sealed class UserOverride
        {
            public Connection Connection { get; init; }
            public BaseConnectionOverride ConnectionOverride { get; init; }
        }

        #endregion //Inner Types

        #region Private

        /// <summary>
        /// Disposes and clears each outlet; the null checks let it run when an outlet was never
        /// connected or has already been released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            actionBar?.Dispose();
            actionBar = null;

            ACUser?.Dispose();
            ACUser = null;

            customView?.Dispose();
            customView = null;

            tableViewSettings?.Dispose();
            tableViewSettings = null;
        }

        #endregion //Private Methods
    }
}
