/*
 * Holds the edit and execute commands that the macOS client's menus call. Most commands check
 * rights, licence or options first. They then open a sheet through RunSheetForController and act
 * only when the sheet returns OK. Several commands serialize the edited object before and after
 * the sheet, and save only if the two strings differ. Controllers created for a sheet are released
 * in finally blocks. The shared state they touch is the options' data source list, the current
 * engine from EngineCurrencyManager and the main form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn;
using Client;
using Client.Scaffolds;
using AppKit;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        /// <summary>
        /// The quit of the menus, the tray and the main window: the quit prompt, then the close.
        /// </summary>
        public static bool ExitApplication(bool saveOpenedConnections = true)
        {
            return QuitApplication(saveOpenedConnections);
        }

        /// <summary>
        /// Each of the three ResolveSensitiveOrPassword overloads passes its arguments unchanged to
        /// the DataSourceManager overload with the same parameters and returns that result.
        /// </summary>
        public static string ResolveSensitiveOrPassword(string value)
        {
            return DataSourceManager.ResolveSensitiveOrPassword(value);
        }

        public static string ResolveSensitiveOrPassword(Connection connectionToResolve, string value)
        {
            return DataSourceManager.ResolveSensitiveOrPassword(connectionToResolve, value);
        }

        public static string ResolveSensitiveOrPassword(Connection connectionToResolve, PasswordHistory passwordHistory)
        {
            return DataSourceManager.ResolveSensitiveOrPassword(connectionToResolve, passwordHistory);
        }

        /// <summary>
        /// Opens the entry editor and saves on OK. It returns true only when the editor returned
        /// OK, whether or not anything changed, and false on null input, missing rights, a failed
        /// lookup or a cancelled editor.
        /// </summary>
        public static bool EditConnection(Connection connection, object editParameter = null, ConnectionDataSourceDestination destination = ConnectionDataSourceDestination.Default)
        {
            if (connection == null)
                return false;

            // EnableEdit failing returns without any message, unlike the CanEdit result below,
            // which is shown to the user.
            if (!SecurityManager.EnableEdit(connection))
                return false;

            // The rights token is computed on the caller's instance, before the clone replaces the
            // local variable.
            var connectionSecurityToken = SecurityManager.CanEdit(connection);
            
            // From here on the caller's object is no longer used. The refresh, and the parent
            // lookup when no refresh runs, start from this clone.
            connection = connection.Clone(true, true);

            if (!connectionSecurityToken.Result)
            {
                UIInteraction.ShowCanSaveResult(connectionSecurityToken);
                return false;
            }

            var connectionSource = (Connection)null;

            var connectionOrig = connection;

            var refreshForm = false;

            // The refresh runs when either the user option or the policy asks for it. If it
            // refreshed anything, the main view is reloaded on cancel, so the list shows the
            // refreshed data.
            if (OptionManager.Options.RefreshBeforeEdit || PolicyManager.Policy.ForceRefreshBeforeEditEntry)
            {
                var result = ConnectionManager.RefreshConnections(connection);
                connectionOrig = result.Connection;

                if (result.HasRefreshed)
                    refreshForm = true;
            }

            if (connectionOrig != null)
            {
                // A docked child is edited through its parent. For example, child C under parent P
                // gives connectionSource = C and connectionOrig = P. The engine's P is then
                // loaded, and the editor is given the child of P whose ID equals C's, in
                // DockedChild mode.
                if (connectionOrig.Parent != null)
                {
                    connectionSource = connectionOrig;
                    connectionOrig = connectionOrig.Parent;
                }

                // This swaps the clone for the instance held by the engine, found by ID, so the
                // editor works on the stored entry. If the refresh returned no connection, this
                // lookup is skipped and the clone is edited instead.
                connection = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionOrig.ID, null);
            }

            // Null here means the engine has no entry with that ID, for example one removed by the
            // refresh, so nothing is opened.
            if (connection == null)
                return false;
            
            // Snapshot of the entry before editing. It is compared with a second snapshot after OK
            // to detect changes, and it is turned back into an object to serve as the original for
            // the save.
            var serializedConnectionFound = SerializationManager.SaveObjectToString(connection);

            if (ActionManager.ShowConnectionEditor(new ConnectionEditorParameters()
            {
                IsNew = false,
                Connection = connectionSource == null ? connection : connection.Children.FirstOrDefault(x => x.ID == connectionSource.ID),
                ShowSidebar = true,
                ConnectionEditMode = connectionSource != null ? ConnectionEditMode.DockedChild : ConnectionEditMode.Normal
            }) != System.Windows.Forms.DialogResult.OK)
            {
                if (refreshForm)
                    ((IMainForm)UIInteraction.MainForm).LoadAllConnectionView(true);

                return false;
            }

            var serializedConnectionVisited = SerializationManager.SaveObjectToString(connection);

            // An unchanged entry is not saved. A changed one is saved with the rebuilt pre-edit
            // copy as the original, so the data source receives both the old and new state.
            if (serializedConnectionFound != serializedConnectionVisited)
            {
                Connection visitedConnection = SerializationManager.LoadObjectFromString<Connection>(serializedConnectionFound);

                ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, visitedConnection, destination, true);
            }
            
            // Runs after every OK, even when nothing changed and no save was made.
            SELROVIAConnectionManager.Add(connection);

            return true;
        }

        /// <summary>
        /// Builds the view controller for the entry and applies the two personal-credential modes
        /// to its model. It wraps it in a host sheet configured from the parameters and returns the
        /// sheet's result.
        /// </summary>
        public static System.Windows.Forms.DialogResult ShowConnectionEditor(ConnectionEditorParameters parameters)
        {
            var viewController = ViewControllerFactories.ConnectionView.CreateController(parameters.Connection);

            if (parameters.IsMyDefaultPrivateKeyMode)
                viewController.ConnectionModel.Credentials.IsMyDefaultPrivateKeyMode = true;

            if (parameters.IsMyDefaultCredentialsMode)
                viewController.ConnectionModel.Credentials.IsMyPersonalCredential = true;
            
            var dialog = new ConnectionHostViewController(viewController, parameters.Connection, ConnectionOverrideMode.Normal, parameters.ConnectionEditMode, parameters.IsNew)
            {
                ShowSidebar = parameters.ShowSidebar,
                HasGeneralTab = parameters.ShowGeneralTab,
                CanChangeType = parameters.CanChangeType
            };

            // Both controllers are released in finally, so they are freed even when the sheet
            // throws. The host is released before the inner view controller it wraps.
            try
            {
                return dialog.RunSheetForController();
            }
            finally
            {
                dialog.Release();
                viewController.Release();
            }
        }

        /// <summary>
        /// Opens the override editor for the root, or for the selected entry or group. It returns
        /// silently when there is no source, no enterprise licence or no selection.
        /// </summary>
        public static void EditConnectionOverride(IConnectionSource source, OverrideMode overrideMode)
        {
            if (source == null)
                return;

            if (!RegistrationManager.ValidateEnterprise())
                return;

            if (source.IsConnectionRootSelected)
            {
                ConnectionOverrideManager.EditConnectionOverride(RootConnectionManager.RootConnection, overrideMode);
                return;
            }

            var connection = source.CurrentConnectionWithGroup;

            if (connection == null)
                return;

            // A virtual folder needs both add and edit rights. It is saved first, so that the
            // engine lookup below can find it and the override editor has a stored entry to work
            // on.
            if (connection.GroupDetails.IsVirtual)
            {
                if (!SecurityManager.CanAdd(connection).Result || !SecurityManager.CanEdit(connection).Result)
                {
                    UIInteraction.ShowWarning(MsgResources.TheAddAndEditRightsAreRequiredWhenEditingAVirtualFoldersSpecificSettings);
                    return;
                }

                SaveVirtualFolder(connection);

                ((IConnectionSource)UIInteraction.MainForm).RefreshView(false);
            }

            // If the engine holds no entry with this ID, the override editor is not opened.
            if (EngineCurrencyManager.DataSourceEngine.FindConnection(connection.ID, null) == null)
                return;

            ConnectionOverrideManager.EditConnectionOverride(connection, overrideMode);
        }

        /// <summary>
        /// Rebuilds the configured data source list from the options sheet and switches the active
        /// data source if the user chose another one.
        /// </summary>
        public static void EditDataSource()
        {
            var viewController = new DataSourceOptionsViewController();

            try
            {
                // Only Cancel aborts. Any other result goes on to replace the list.
                if (viewController.RunSheetForController() == System.Windows.Forms.DialogResult.Cancel)
                {
                    return;
                }
                
                // Every existing data source is disposed, and the list is cleared, before the
                // dialog's entries are added back as clones. The list therefore never mixes old
                // and new instances.
                for(var i = 0; i < OptionManager.Options.DataSourceList.Count;i++)
                {
                    var dataSource = OptionManager.Options.DataSourceList[i];

                    if (dataSource != null)
                        dataSource.Dispose();
                }

                OptionManager.Options.DataSourceList.Clear();

                BaseConnectionDataSource current = null;

                foreach (var newDatasource in viewController.DataSources)
                {
                    // The dirty flag is cleared only when ClearCache reports success. A failed
                    // clear leaves it set on the dialog's entry.
                    if (newDatasource.IsOfflineCacheDirty)
                    {
                        if (OfflineManager.ClearCache(newDatasource.DataSource))
                        {
                            newDatasource.IsOfflineCacheDirty = false;
                        }
                    }

                    var clonedDataSource = newDatasource.DataSource.Clone();
                    OptionManager.Options.DataSourceList.Add(clonedDataSource);

                    if (viewController.CurrentDataSource != null)
                    {
                        // The new current data source is the clone whose ID matches the sheet's
                        // current choice. It stays null when the sheet has no current entry or
                        // none matches.
                        if (clonedDataSource.ID == viewController.CurrentDataSource.DataSource.ID)
                        {
                            current = clonedDataSource;
                        }
                    }
                }
                
                OptionManager.SaveOptions(false);
                
                // Repository security data is cleared only when the active data source has a
                // master password and is a database data source.
                if (DataSourceManager.DataSource.MasterPasswordEnabled)
                {
                    if (DataSourceManager.DataSource is DatabaseConnectionDataSource)
                    {
                        RepositoryManager.RepositorySecurities.Clear();
                    }
                }

                // Example: if the active data source has ID A and the user picked B, reload is
                // true and the data source is switched to B after the refresh. If the user kept A,
                // or no current was found, it is false.
                var reload = current != null && ConnectionManager.DataSource.ID != current.ID;

                // The flag is set only around the refresh call and lowered in finally, even if the
                // refresh throws. The data source switch below happens after it is lowered.
                DataSourceService.DisableDataSourceChanged = reload;
                try
                {
                    ((IMainForm)UIInteraction.MainForm).RefreshDataSources();
                }
                finally
                {
                    DataSourceService.DisableDataSourceChanged = false;
                }

                if (reload)
                {
                    ConnectionService.DataSource = current;
                }
            }
            finally
            {
                viewController.Release();
            }
        }

        /// <summary>
        /// Edits permissions on a clone of the current data source and refreshes the user's rights
        /// only when the sheet returns OK.
        /// </summary>
        public static void EditDataSourcePermissions()
        {
            if(!RegistrationManager.ValidateEnterprise())
                return;
           
            var viewController = new DataSourcePermissionViewController(DataSourceManager.DataSource.Clone());

            if (viewController.RunSheetForController() == System.Windows.Forms.DialogResult.OK)
                UIInteraction.RefreshRights();
        }

        /// <summary>
        /// After OK, the data source settings are reloaded first, then the offline copy of the
        /// current engine is saved.
        /// </summary>
        public static void EditDataSourceSettings()
        {
            if(!RegistrationService.ValidateEnterprise())
                return;

            var viewController = new DataSourceSettingsViewController(ConnectionManager.DataSource);

            try
            {
                if (viewController.RunSheetForController() == System.Windows.Forms.DialogResult.OK)
                {
                    ConnectionManager.RefreshDataSourceSettings();

                    OfflineManager.Save(ConnectionManager.DataSource.Engine);
                }
            }
            finally
            {
                viewController.Release();
            }
        }

        /// <summary>
        /// Each of the three template commands lists only the descriptors that have a preset
        /// template, and opens the same options sheet for them. The sheet's result is not used.
        /// </summary>
        public static void EditDefaultCredentialTypeTemplates()
        {
            var nConnectionTypes = CredentialTypeManager.Descriptors.Where(x => x.HasPresetTemplate).ToArray();
            var viewController = new DefaultEntrySettingsOptionsViewController(nConnectionTypes);
            viewController.RunSheetForController();
        }

        public static void EditDefaultGroupTypeTemplates()
        {
            var nConnectionTypes = GroupConnectionTypeManager.Descriptors.Where(x => x.HasPresetTemplate).ToArray();
            var viewController = new DefaultEntrySettingsOptionsViewController(nConnectionTypes);
            viewController.RunSheetForController();
        }

        public static void EditDefaultSessionTypeTemplates()
        {
            var nConnectionTypes = ConnectionTypeService.Descriptors.Where(x => x.HasPresetTemplate).ToArray();
            var viewController = new DefaultEntrySettingsOptionsViewController(nConnectionTypes);
            var result = viewController.RunSheetForController();
        }

        /// <summary>
        /// Both personal commands forward to TemplateManager. The returned value is not used.
        /// </summary>
        public static void EditMyPersonalCredentials()
        {
            var test = TemplateManager.EditMyPersonalCredentials();
        }

        public static void EditMyPersonalPrivateKey()
        {
            var test = TemplateManager.EditMyPersonalPrivateKey();
        }

        /// <summary>
        /// Repositories, roles, groups and users all open the same management sheet. Only the open
        /// mode differs, and both other arguments are null.
        /// </summary>
        public static void EditRepositories()
        {
            EditSecurityAndTeamMemberManagement(SecurityManagementOpenMode.Repositories, null, null);
        }

        public static void EditRoles()
        {
            EditSecurityAndTeamMemberManagement(SecurityManagementOpenMode.Roles, null, null);
        }

        /// <summary>
        /// Needs the general edit right and is unavailable while the private data source is
        /// current. The root is then edited in place on the engine, and saved and the view
        /// refreshed only if its serialized form changed.
        /// </summary>
        public static void EditRootSettings()
        {
            if (!SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.GeneralEdit) || PrivateConnectionManager.IsCurrent)
                return;

            var engine = EngineCurrencyManager.DataSourceEngine;

            var rootConnectionOriginalSerialized = SerializationManager.SaveObjectToString(engine.RootConnection);

            var viewController = new ConnectionRootViewController(engine.RootConnection);
            var controller = new ConnectionHostViewController(viewController, engine.RootConnection, ConnectionOverrideMode.Normal, ConnectionEditMode.Normal, false);
            try
            {
                controller.ShowSidebar = true;

                if (controller.RunSheetForController() != System.Windows.Forms.DialogResult.OK)
                    return;

                var visitedSerialized = SerializationManager.SaveObjectToString(engine.RootConnection);
                if (rootConnectionOriginalSerialized != visitedSerialized)
                {
                    engine.SaveRoot(engine.RootConnection);

                    Kernel.UIService.RefreshView(false);
                }
            }
            finally
            {
                controller.Release();
                viewController.Release();
            }
        }

        public static void EditSecurityGroups()
        {
            EditSecurityAndTeamMemberManagement(SecurityManagementOpenMode.Groups, null, null);
        }

        public static void EditTemplates()
        {
            var viewController = new TemplateOptionsViewController();
            viewController.RunSheetForController();
        }

        public static void EditUsers()
        {
            EditSecurityAndTeamMemberManagement(SecurityManagementOpenMode.Users, null, null);
        }

        /// <summary>
        /// Runs a backup, first giving the user a chance to configure one. If the backup is still
        /// not configured after the subscription view closes, nothing is run.
        /// </summary>
        public static void ExecuteBackup()
        {
            if(!BackupManager.EnsureReady())
                return;

            if (!BackupManager.IsConfigured)
            {
                UIInteraction.ShowInformation(MsgResources.NoBackupNameConfigured);
                ViewBackupSubscription();

                if (!BackupManager.IsConfigured)
                    return;
            }

            var entries = new List<Connection>();
            entries.Add(RootConnectionManager.RootConnection);
            entries.AddRange(ConnectionManager.Connections);

            // The backup is forced for the whole current data source, and the confirmation is
            // shown after the call returns.
            BackupManager.BackupForce(ConnectionManager.DataSource);
            UIInteraction.ShowInformation(MsgResources.BackupCreated);
        }

        /// <summary>
        /// Lets the user pick a batch action for the selected entries and dispatches on its type.
        /// Batch actions run on the selected connections, and refactoring actions run on the
        /// source. Any other type, a cancelled sheet or a null selection returns false.
        /// </summary>
        public static bool ExecuteBatchAction(IConnectionSource source)
        {
            var connections = source.CurrentConnections;

            if (connections == null)
                return false;

            var viewController = new BatchActionSelectionViewController(source);

            if (viewController.RunSheetForController() != System.Windows.Forms.DialogResult.OK)
                return false;

            if (viewController.Action == null)
                return false;

            if (viewController.Action is BaseBatchAction)
                return ActionManager.ExecuteBatchActionOnConnections((BaseBatchAction) viewController.Action, connections);
            if (viewController.Action is RefactoringAction)
                return ActionManager.ExecuteRefactoring((RefactoringAction) viewController.Action, source);

            return false;
        }

        /// <summary>
        /// Runs a session tool (macro or script) against a target entry. The checks must pass in
        /// order: the tool type, support for it, execute rights, the host prompt and the
        /// confirmation. Then it opens, prepares, logs, runs and optionally closes the target.
        /// </summary>
        public static void ExecuteMacroScript(Connection currentConnection, Connection sessionTool, ExecuteMacroScriptMode mode)
        {
            if (sessionTool == null || sessionTool.ConnectionType != ConnectionType.SessionTool)
                return;

            if (!ConnectionTypeService.IsSupported(sessionTool))
                return;

            // Any result other than None stops execution. Only the temporary access check on the
            // target is started, and the tool is not run in this call.
            if (SecurityRoleManager.CanExecute(sessionTool, false) != CanExecuteResult.None)
            {
                TemporaryAccessManager.ValidateTemporaryAccess(currentConnection, SecurityRoleRight.Execute);
                return;
            }

            // When the tool needs a host and none was given, the user picks one from the current
            // UI engine's sessions. Cancelling the pick ends the command.
            if (sessionTool.Tools.PromptForHost || sessionTool.Tools.AlwaysRequireHost)
            {
                if (currentConnection == null)
                {
                    var vc = new SelectEntryViewController();
                    try
                    {
                        vc.LoadConnectionList(EngineCurrencyManager.CurrentUIEngine.Sessions);

                        if (vc.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                            return;
                        
                        currentConnection = vc.SelectedConnection;
                    }
                    finally
                    {
                        vc.Release();
                    }
                }
            }

            // The confirmation names the target when there is one, and otherwise names only the
            // tool.
            if (sessionTool.Tools.PromptForConfirmation)
            {
                if (currentConnection == null)
                {
                    if (!UIInteraction.AskContinue(string.Format(MsgResources.YouAreAboutToExecuteX, sessionTool.Name)))
                        return;
                }
                else
                {
                    if (!UIInteraction.AskContinue(string.Format(MsgResources.YouAreAboutToExecuteXOnY, sessionTool.Name, currentConnection.Name)))
                        return;
                }
            }

            // The target is opened only if it is not already open and the tool asks for automatic
            // opening.
            if (!OpenedConnectionManager.IsOpened(currentConnection, false))
                if (sessionTool.Tools.AutomaticallyOpenTargetConnection)
                    ConnectionManager.OpenConnection(currentConnection, OpenConnectionMode.Normal);

            currentConnection = SessionToolManager.PrepareConnection(currentConnection, true);

            // The tool is prepared against the target only when PrepareConnection returned one.
            // Otherwise the unprepared tool runs with a null target.
            if (currentConnection != null)
                sessionTool = SessionToolTypeManager.Prepare(sessionTool, currentConnection);

            SessionToolManager.ProcessExecuteScriptMode(mode);

            LogManager.LogMacroScriptToolExecution(currentConnection, sessionTool);

            var result = SessionToolTypeManager.Run(sessionTool, currentConnection);

            // The result is reported under the tool's expanded name and small image.
            ProcessToolExecuteResult(currentConnection, sessionTool.NameExpanded, ImageManager.GetSmallImage(sessionTool), result);

            if (sessionTool.Tools.CloseTargetConnectionAfterExecution)
            {
                // The pause of 2000 passed to Wait comes before the target is closed.
                UIInteraction.Wait(2000);
                ConnectionManager.CloseConnection(currentConnection);
            }
        }
    }
}
