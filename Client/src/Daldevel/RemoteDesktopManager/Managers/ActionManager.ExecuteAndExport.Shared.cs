// Members of ActionManager moved whole from ActionManager.ExportDataEntry.cs (a GTK piece): they use no GTK type and the macOS side calls them.
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Forms;
using System.Linq;
using System.Threading.Tasks;
using Daldevel.ADAL;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Client.Windows.Export;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void ExecuteEntry(Connection currentConnection, OpenConnectionMode openConnectionMode, OpenConnectionParameter parameter = null, ConnectionEngine engine = null)
        {

            if (engine == null)
            {
                engine = EngineCurrencyManager.CurrentUIEngine;
            }
            
            // The refreshed entry replaces the argument; a null result means the entry can no
            // longer be opened, so nothing else runs.
            currentConnection = DoRefreshConnection(null, currentConnection, openConnectionMode);
            if (currentConnection == null)
            {
                return;
            }

            if (openConnectionMode == OpenConnectionMode.Default)
            {
                openConnectionMode = GetDefaultOpenConnectionMode(currentConnection);
            }

            if (openConnectionMode == OpenConnectionMode.NotSet)
            {
                return;
            }

            if (openConnectionMode == OpenConnectionMode.Documentation)
            {
                ConnectionManager.FocusConnection(currentConnection);
                Kernel.EmbeddedViewService.FocusDocumentation();
                return;
            }

            if (openConnectionMode == OpenConnectionMode.Dashboard)
            {
                ConnectionManager.FocusConnection(currentConnection);
                EmbeddedViewManager.FocusDashboard();
                return;
            }

            // Viewing a password needs its own right and skips the execute check below; copying a
            // user name skips both checks.
            if (openConnectionMode == OpenConnectionMode.ViewPassword)
            {
                // Passwordless credentials have no stored password, so the one-time password right
                // is checked instead of the view-password right.
                if (currentConnection.ConnectionType == ConnectionType.Credential && currentConnection.Credentials.CredentialType == CredentialResolverConnectionType.DaldevelPasswordLess)
                {
                    if (!CanCopyOTP(currentConnection, engine))
                    {
                        UIManager.ShowMessage(MsgResources.UnableToExecuteAction);
                        return;
                    }
                }
                else if (!engine.Role.CanViewPassword(currentConnection))
                {
                    UIManager.ShowMessage(MsgResources.UnableToExecuteAction);
                    return;
                }
            }
            else if (openConnectionMode != OpenConnectionMode.CopyUserName)
            {
                bool unableToExecute;
                if (currentConnection.ConnectionType == ConnectionType.Credential && currentConnection.Credentials.CredentialType == CredentialResolverConnectionType.DaldevelPasswordLess)
                {
                    // Passwordless credentials can be opened with either right, so only the lack
                    // of both rights counts as a refusal.
                    unableToExecute = !engine.Role.CanExecute(currentConnection) && !engine.Role.CanViewPassword(currentConnection);
                }
                else
                {
                    unableToExecute = !engine.Role.CanExecute(currentConnection);
                }


                if (unableToExecute)
                {
                    // Credential-type entries are checked against the view-password right and
                    // other entries against the execute right; the two trailing flags are passed
                    // as true to the temporary access check.
                    switch (TemporaryAccessManager.ValidateTemporaryAccess(currentConnection, ConnectionDefinitionManager.IsCredentialType(currentConnection, false)?SecurityRoleRight.CanViewPassword:SecurityRoleRight.CanExecute, true, true))
                    {
                        // OK falls through and the entry opens as if the user had the right; any
                        // result not listed here also falls through.
                        case TemporaryAccessResult.OK:
                            break;
                        case TemporaryAccessResult.UnableToExecute:
                            ShowUnableToExecute(currentConnection);
                            return;
                        // A pending request ends the action quietly; no message is shown here.
                        case TemporaryAccessResult.Pending:
                            return;
                    }
                }
            }

            BaseConnectionDataSource dataSource = engine.DataSource;
            // Secrets are only resolved for users who may see or edit them, so the entry keeps no
            // resolved password for anyone else.
            if (dataSource.MustResolveSensitiveProperties)
            {
                if (engine.Role.CanViewPassword(currentConnection) || engine.Role.CanEdit(currentConnection)) 
                {
                    dataSource.ResolvePasswords(currentConnection);
                }

                // This check uses the engine that owns the entry, which can differ from the engine
                // passed in.
                if (EngineCurrencyManager.EngineOrDefault(currentConnection).Role.CanViewSensitiveInformation(currentConnection))
                {
                    dataSource.ResolveSensitives(currentConnection);
                }
            }

            if (!ConnectionTypeService.IsSupported(currentConnection))
            {
                return;
            }

            if (currentConnection.ConnectionType == ConnectionType.Contact)
            {
                ViewContact(currentConnection);
                return;
            }

            // Past this point only data entries, folders and credentials are handled; other types
            // return without a message.
            if (currentConnection.ConnectionType != ConnectionType.DataEntry && currentConnection.ConnectionType != ConnectionType.Group && currentConnection.ConnectionType != ConnectionType.Credential)
            {
                return;
            }

            // The mode is resolved again here because the entry may have been refreshed and had
            // its secrets resolved since the first check.
            if (openConnectionMode == OpenConnectionMode.Default)
            {
                openConnectionMode = GetDefaultOpenConnectionMode(currentConnection);
            }

            if (openConnectionMode == OpenConnectionMode.Dashboard)
            {
                return;
            }

            if (openConnectionMode == OpenConnectionMode.EditEntry)
            {
                if (engine.Security.EnableEdit(currentConnection))
                {
                    UIManager.FrmMain.SelectConnection(currentConnection);
                    EditConnection(UIManager.FrmMain);                    
                }
                return;
            }

            try
            {
                // A failure while preparing the entry is only logged, and the action ends without
                // telling the user.
                currentConnection = ConnectionManager.Prepare(currentConnection, true, false, false, true, true, false, CredentialResolveMode.Resolve);
            }
            catch (Exception ex)
            {
                LogManager.LogDebug(ex);
                return;
            }

            if (openConnectionMode == OpenConnectionMode.CopyPassword)
            {
                if (CanCopyPassword(currentConnection, engine))
                {
                    CopyPassword(currentConnection);                    
                }
                return;
            }

            if (openConnectionMode == OpenConnectionMode.ViewPassword)
            {
                // The view rights are checked again on the prepared entry before the secret is
                // shown.
                if (currentConnection.ConnectionType == ConnectionType.Credential && currentConnection.Credentials.CredentialType == CredentialResolverConnectionType.DaldevelPasswordLess)
                {
                    if (!CanCopyOTP(currentConnection, engine))
                    {
                        UIManager.ShowMessage(MsgResources.UnableToExecuteAction);
                        return;
                    }
                }
                else if (!EngineCurrencyManager.EngineOrDefault(currentConnection).Security.CanViewPassword(currentConnection, false))
                {
                    UIManager.ShowMessage(MsgResources.UnableToExecuteAction);
                    return;                    
                }


                ViewEntryPassword(currentConnection);
                return;
            }

            // A default parameter is created so the comment and ticket values read below are never
            // taken from a null parameter.
            if (parameter == null)
            {
                parameter = new OpenConnectionParameter(OpenConnectionMode.Default);
            }

            if (currentConnection.ConnectionType == ConnectionType.DataEntry && openConnectionMode == OpenConnectionMode.Undocked)
            {
                parameter.Mode = openConnectionMode;
                DoDataEntryOpen(currentConnection, parameter);
                return;
            }

            if (currentConnection.ConnectionType == ConnectionType.DataEntry && openConnectionMode == OpenConnectionMode.ImportToComputerEntry)
            {
                DoDataEntryOpen(currentConnection, parameter, false);
                return;
            }

            OpenSessionComment comment;
            try
            {
                // A cancel in the open-session prompt is expected and is only logged.
                comment = ConnectionManager.GetMessageOpenSession(currentConnection, parameter.Comment, parameter.TicketNumber);
                OpenConnectionView(currentConnection, comment);
            }
            catch (UserCancelConnectionException ex)
            {
                LogManager.LogDebug(ex);
            }
        }

        public static void ExpandAll(ITreeConnectionSource owner)
        {
            if (owner != null)
            {
                owner.ExpandAll();
            }
        }

        /// <summary>
        /// Builds the entry list for a full export from the current data source, then asks for the
        /// export options.
        /// </summary>
        public static void ExportAllConnections(SerializationFormat serializationFormat)
        {
            ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;
            List<Connection> connections;
            if (DataSourceManager.IsHub)
            {
                HubConnectionDataSource dsH = engine.DataSource as HubConnectionDataSource;
                connections = dsH.GetConnectionsForExport();
            }
            else if (PrivateConnectionManager.IsCurrent)
            {
                connections = PrivateConnectionManager.Connections.ToList();
            }
            else
            {

                // Outside hub and private sources, only entries the user can see passwords and
                // sensitive data for are exported; they must also be editable unless the legacy
                // personal hub source is current.
                connections = engine.Connections.Where(c => engine.Security.CanViewPassword(c, false) && engine.Role.CanViewSensitiveInformation(c) &&
                                                            (engine.Security.EnableEdit(c) || DaldevelHubPersonalLegacyDataSourceManager.IsCurrentDataSource)).
                    ToList();
            }

     

            // An empty list is reported and the dialog never opens.
            if (connections.Count == 0)
            {
                UIManager.ShowWarningMessage(MsgResources.NoEntriesAvailableForExport);
                return;
            }

            // Entries that allow password variables are cloned before the flag is cleared, so the
            // live entries keep their setting.
            connections = connections.Select(c =>
            {
                return c.AllowPasswordVariable ? c.Clone(true, true) : c;
            }).ToList();

            connections.ForEach(c =>
            {
                c.AllowPasswordVariable = false;
            });

            Kernel.UIService.ShowSelectExportMode(serializationFormat, string.Empty, (result) =>
            {
                if (result.Canceled)
                {
                    return;
                }

                LogConnectionExportedFormat format = serializationFormat switch
                {
                    SerializationFormat.Json => LogConnectionExportedFormat.JSON,
                    SerializationFormat.Xml => LogConnectionExportedFormat.XML,
                    _ => LogConnectionExportedFormat.LEGACYRDM
                };

                // The export is logged here, so the export call turns its own logging off.
                LogManager.LogExportAll(result.IncludeCredentials, !string.IsNullOrEmpty(result.MasterKey), format, engine);

                ImportExportService.ExportToRDMFile(result.FileName, connections.ToArray(), new ConnectionExportSettings()
                {
                    IncludeCredentials = result.IncludeCredentials,
                    IncludeAttachments = result.IncludeAttachments,
                    LogExport = false,
                    IncludeRelated = false,
                    MasterKey = result.MasterKey.ToSecureString(),
                    RemoveAllGroups = result.RemoveAllFolders,
                    ExcludeShortcuts = false,
                    ExportSerializationFormat = serializationFormat,
                    Version = result.ExportFileVersion,
                    RememberFavorites = result.IncludeFavorite
                });
            }, false, false);
        }

        /// <summary>
        /// Exports the selected entries and folders, named after the selected entry or folder.
        /// </summary>
        public static void ExportCurrentConnections(IConnectionSource source, SerializationFormat serializationFormat)
        {
            if (source.CurrentConnectionsWithGroups.IsNullOrEmpty())
            {
                return;
            }

            string fileName = FileManager.ReplaceInvalidChars(source.CurrentConnectionWithGroup.GetNameExpanded());
            if (source.IsGroupSelected)
            {
                fileName = FileManager.GetFileName(source.CurrentGroup);
            }

            Connection[] conns = source.CurrentConnectionsWithGroups;
            List<Connection> connectionList = new List<Connection>();
            // An entry whose parent folder is also selected is left out, since the parent export
            // carries it through IncludeRelated.
            connectionList.AddRange(conns.Where(c => CanViewPassword(c, EngineCurrencyManager.EngineOrDefault(c), false) &&
                                                     EngineCurrencyManager.CurrentUIEngine.Role
                                                         .CanViewSensitiveInformation(c))
                .Where(c => (EngineCurrencyManager.EngineOrDefault(c).Security.EnableEdit(c) || DaldevelHubPersonalLegacyDataSourceManager.IsCurrentDataSource) &&
                            (c.ParentLegacy == null || (c.ParentLegacy != null && !(source.CurrentConnectionsWithGroups.Contains(c.ParentLegacy)))))
                .Where(c => c.SealState != SealState.NotALegacySeal));

            // For example, a selection named Servers exported as JSON is suggested as
            // Servers.json.
            string filename = serializationFormat switch
            {
                SerializationFormat.Json => fileName + ".json",
                SerializationFormat.Xml => fileName + ".xml",
                _ => fileName + ApplicationManager.Descriptor.DefaultExtension,
            };

            Kernel.UIService.ShowSelectExportMode(serializationFormat, filename, (result) =>
            {
                if (result.Canceled)
                {
                    return;
                }

                ImportExportService.ExportToRDMFile(result.FileName, connectionList.ToArray(), new ConnectionExportSettings()
                {
                    IncludeCredentials = result.IncludeCredentials,
                    IncludeAttachments = result.IncludeAttachments,
                    IncludeDocumentation = result.IncludeDocumentation,
                    LogExport = true,
                    IncludeRelated = true,
                    MasterKey = result.MasterKey.ToSecureString(),
                    RemoveAllGroups = result.RemoveAllFolders,
                    ExcludeShortcuts = result.ExcludeShortcuts,
                    ExportSerializationFormat = serializationFormat,
                    Version = result.ExportFileVersion,
                    RememberFavorites = result.IncludeFavorite
                }, EngineCurrencyManager.EngineOrDefault(source.CurrentConnectionsWithGroups[0]));
            }, true, false);           
        }

        /// <summary>
        /// Runs queued actions until the queue is empty; the lock is held only while an action is
        /// taken off the queue.
        /// </summary>
        public static void ExecuteActions()
        {
            while (true)
            {
                Action action = null;
                lock (actions)
                {
                    if (actions.IsNullOrEmpty())
                    {
                        break;
                    }

                    // Actions run in the order they were queued, first in first out.
                    action = actions[0];
                    actions.RemoveAt(0);
                }

                if (action != null)
                {
                    // Each action runs outside the lock, so it can queue more actions without
                    // deadlocking, and those run in the same loop.
                    action();
                }
            }
        }

        public static void ExecuteBackupAsync(BaseConnectionDataSource dataSource)
        {
            var descriptor = BackupManager.GetBackupDescriptor(dataSource);

            if (!descriptor.EnsureReady())
            {
                return;
            }

            // An unconfigured backup opens its configuration, and the state is read again because
            // the user may leave the dialog without setting a name.
            if (!descriptor.IsConfigured)
            {
                UIManager.ShowMessage(MsgResources.NoBackupNameConfigured);
                ViewBackupConfiguration(dataSource);
                if (!descriptor.IsConfigured)
                {
                    return;
                }
            }

            // The backup runs on a worker thread, and Result blocks that thread instead of the UI
            // thread.
            Task.Run(() =>
            {
                // Messages for both success and failure are shown from the worker thread.
                if (BackupManager.BackupForceAsync(dataSource, true).Result)
                {
                    UIManager.ShowMessage(MsgResources.BackupCreated);
                    return;
                }

                UIManager.ShowErrorMessage(MsgResources.BackupFailed);
            });
        }
    }
}
