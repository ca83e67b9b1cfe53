/*
 * Action handlers for data sources and entries, invoked from the main form: data source settings
 * and permissions dialogs, the startup vault refresh, duplicating an entry with its
 * sub-connections, diagnostics, clearing the online drive cache, refresh-before-edit, and account
 * web pages. Most handlers open a modal window and refresh the main form only when it returns Ok
 * or Accept. Duplication checks edit permission, resolves secrets, verifies check-out, clones,
 * runs the editor, then adds the parent before its children. The diagnostics window is kept in a
 * static field and reused across calls until it is closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Azure.Security.KeyVault.Secrets;
using Daldevel.Cadeau;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Data.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Intl;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Pipes;
using Daldevel.RemoteDesktopManager.Pipes.Messaging;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Security;
using Daldevel.RemoteDesktopManager.Startup;
using Daldevel.RemoteDesktopManager.Tools;
using Daldevel.RemoteDesktopManager.Update;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Send.Dotnet.Data.Enums;
using Daldevel.Send.Dotnet.Models;
using Daldevel.Send.Dotnet.Services;
using Daldevel.Server.ApiWrapper.Model;
using Daldevel.Utils;
using Daldevel.Vnc.Linux;
using KeePassLib.Utility;
using KeeperSecurity.Plugins;
using Gtk;
using Newtonsoft.Json;
using RemoteDesktopManager.Rpc.Messages;
using RemoteDesktopManager.Rpc.Models;
using RemoteDesktopManager.Rpc.Models.Enums;
using RemoteDesktopManager.Rpc.RemoteMachines.Models;
using BatchActionResult = Daldevel.RemoteDesktopManager.Business.BatchActionResult;
using BatchActionResults = Daldevel.RemoteDesktopManager.Business.BatchActionResults;
using Daldevel.RemoteDesktopManager.Artifacts;
using Daldevel.RemoteDesktopManager.Business.DataSources.Ssh;
using Daldevel.RemoteDesktopManager.Security.Ssh;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.Cloud.ApiWrapper.Model.Tenant.Modules;
using Image = Daldevel.Drawing.Image;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {

        public static void CreateRDMOAccount()
        {
            TrackingManager.OpenUrl("https://login.vendor.example/op/register");
        }

        /// <summary>
        /// Opens the settings window at the requested section; options are saved and data sources
        /// refreshed only on Ok.
        /// </summary>
        public static void DataSourceSystemSettings(ConnectionEngine engine, DataSourceSettingsSections dataSourceSettingsOpenedSection = DataSourceSettingsSections.Undefined)
        {
            using (var settings = new Client.Windows.DataSourceSettingsWindow( engine.DataSource ))
            {
                settings.OpenedSection = dataSourceSettingsOpenedSection;

                // Any other response, including closing the window, leaves options unsaved and the
                // view untouched.
                if (settings.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                OptionManager.SaveOptions(false);
                UIManager.FrmMain.RefreshDataSources();
            }
        }

        /// <summary>
        /// Same Ok-gated pattern, but uses the current ConnectionManager.DataSource rather than a
        /// passed engine.
        /// </summary>
        public static void DataSourceSystemPermissions()
        {
            using (var dlg = new Client.Windows.DataSourcePermissionsWindow(ConnectionManager.DataSource))
            {
                if (dlg.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                UIManager.FrmMain.RefreshDataSources();
            }
        }

        /// <summary>
        /// Three gates run in order (offline, data source not ready, prompt not supported by
        /// security); any one returns silently. The refresh itself is routed through
        /// ThreadManager.Invoke.
        /// </summary>
        public static void DoPromptRefreshAllVaults()
        {
            if (OfflineManager.IsOffline)
            {
                return;
            }

            if (!DataSourceManager.IsReady)
            {
                return;
            }


            if (ConnectionManager.DataSource.Security.IsPromptRefreshAllVaultsOnStartupSupported)
            {
                ThreadManager.Invoke(() =>
                {
                    RefreshAllVaults(false);
                });
            }
        }

        public static void DuplicateConnection( IConnectionSource connectionSource )
        {
            // A null source or no current entry ends without a message.
            var connection = connectionSource?.CurrentConnectionWithGroup;

            if ( connection == null )
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(connection))
            {
                return;
            }

            // Duplicating requires edit rights on the source entry; a denial shows the reason
            // carried in result.
            var result = EngineCurrencyManager.EngineOrDefault(connection).Security.CanEdit(connection);

            if (!result.Result)
            {
                UIManager.ShowAccessDenied(result);
                return;
            }

            // Runs before cloning, so the clone is made after sensitive values and passwords are
            // resolved.
            ResolveSensitivesAndPasswords(connection);

            var engine = EngineCurrencyManager.EngineOrDefault(connection);
            var dataSource = engine.DataSource;

            // States are refreshed first so the check-out verification sees current state; a
            // failed verification aborts the duplicate.
            if (engine.IsConnectionStateManagerSupported)
            {
                ConnectionStateManager.RefreshConnectionStates(engine);

                if (!ConnectionStateManager.VerifyCheckOutBeforeAction(connection, engine))
                {
                    return;
                }
            }

            var hasSubConnections = false;
            var subs = engine.FindSubConnections(connection);
            // The user is asked only when the entry has legacy children or FindSubConnections
            // returned items; declining leaves hasSubConnections false and subs unused.
            if (connection.HasChildrenLegacy ||
                !ArrayUtils.IsNullOrEmpty(subs))
            {
                hasSubConnections = UIManager.ShowConfirmationMessage(MsgResources.DoYouWantToDuplicateTheSubConnections, true);
            }

            if (hasSubConnections)
            {
                // The found sub-connections are replaced by Clone(false) results, which are the
                // objects reparented and added below.
                subs = subs.Select(c => c.Clone(false)).ToArray();
            }

            var newConnection = ConnectionManager.CloneConnection(connection, hasSubConnections);
            newConnection.CreationSource = string.Empty;

            // For a group, the last path segment is dropped: "A\B\C" splits to [A,B,C], becomes
            // [A,B], and joins to "A\B"; "A" becomes an empty list, and the Count check returns
            // empty because Aggregate throws on an empty sequence.
            if (newConnection.ConnectionType == ConnectionType.Group && !string.IsNullOrEmpty(newConnection.Group))
            {
                var groups = newConnection.Group.Split('\\').ToList();
                groups.RemoveAt(groups.Count - 1);

                newConnection.Group = groups.Count == 0 ? string.Empty : groups.Aggregate((current, next) => current + "\\" + next);
            }

            newConnection.Name = ConnectionManager.FormatCopyName(newConnection, newConnection.Group);
            // Links the copy back to the source entry's ID.
            newConnection.OriginalId = connection.ID;

            // Extension is the source's embedded subtype, or empty when it has no offline embedded
            // info.
            var embeddedDataInfo = connection.HasOfflineEmbeddedDataInfo ? connection.OfflineEmbeddedDataInfo.SubType : null;
            var extension = embeddedDataInfo ?? string.Empty;

            // For offline connection files, the source attachment's bytes, file name and subtype
            // are copied into the new entry, with Size and IsEmptyBytes taken from the data
            // length; no attachment means nothing is copied.
            if ( newConnection.Document.DocumentDataMode == DocumentDataMode.OfflineConnectionFile )
            {
                var attachment = AttachmentManager.GetEmbeddedAttachment( engine, connection.ID.ToString(), extension, false );
                if ( attachment != null )
                {
                    var data = dataSource.Attachment.GetDocument( attachment, false );
                    newConnection.OfflineEmbeddedDataInfo.Data = data;
                    newConnection.OfflineEmbeddedDataInfo.Path = attachment.Filename;
                    newConnection.OfflineEmbeddedDataInfo.SubType = attachment.PrivateSubType;
                    newConnection.OfflineEmbeddedDataInfo.IsEmptyBytes = data.Length == 0;
                    newConnection.Document.Size = data.Length;

                }
            }

                // Editor opens in New mode with the Duplicate method; the finally block disposes
                // it on every path, including cancel.
                var win = ConnectionEditorManager.GetEditor(newConnection, ConnectionEditMode.New, ConnectionEditMethod.Duplicate, false);
            try
            {
                if (hasSubConnections)
                {
                    // Sub-connections are reparented and renamed before the editor runs.
                    foreach (var subConnection in subs)
                    {
                        subConnection.ParentID = newConnection.ID.ToString();
                        subConnection.Group = newConnection.Group;
                        subConnection.Name = ConnectionManager.FormatCopyName(subConnection, subConnection.Group);
                    }
                }

                // Anything but Accept abandons the duplicate; nothing has been added yet at this
                // point.
                if (win.Run() != (int)ResponseType.Accept)
                {
                    return;
                }

                // The parent is added first, then each child.
                ConnectionManager.AddConnection(dataSource, newConnection);

                if (hasSubConnections)
                {
                    foreach (var subConnection in subs)
                    {
                        // ParentID and Group are assigned again so children take the values
                        // newConnection has after editing.
                        subConnection.ParentID = newConnection.ID.ToString();
                        subConnection.Group = newConnection.Group;
                        ConnectionManager.AddConnection(dataSource, subConnection);
                    }
                }

                // After adding, the view is refreshed, all connections reloaded, and the new entry
                // selected.
                UIManager.FrmMain.RefreshView(false);

                UIService.FrmMain.LoadAllConnectionView(true);

                UIManager.FrmMain.SelectConnection(newConnection);
            }
            finally
            {
                win?.Dispose();
            }

        }

        public static void DiagnosticAnalyseDataSource(BaseConnectionDataSource dataSource, Connection[] connections)
        {
            // One window is created on first use, attached to diagnosticWindow; DeleteEvent clears
            // the field so the next call builds a fresh window instead of reusing a closed one.
            if (dataSourceDiagnosticsWindow == null)
            {
                dataSourceDiagnosticsWindow = new Client.Windows.DataSourceDiagnosticsWindow();
                dataSourceDiagnosticsWindow.AttachedTo = diagnosticWindow;
                dataSourceDiagnosticsWindow.TransientFor = diagnosticWindow;
                dataSourceDiagnosticsWindow.DeleteEvent += (o, args) =>
                {
                    dataSourceDiagnosticsWindow = null;
                };
            }

            // Analysis gets both the data source and its security provider's data source.
            dataSourceDiagnosticsWindow.Analyze(dataSource, dataSource.Context.SecurityProvider.DataSource, connections);
            dataSourceDiagnosticsWindow.Show();
        }

        public static void DeleteOnlineDriveFile( Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource baseConnectionDataSource )
        {
            // Only online drive sources can be cleared; any other type gets the failure message.
            var onlineDriveDataSource = baseConnectionDataSource as DaldevelOnlineDriveConnectionDataSource;
            if (onlineDriveDataSource == null)
            {
                UIManager.ShowMessage( MsgResources.TheOfflineCacheCouldNotBeCleared);
                return;
            }

            // The string overload's boolean result picks the success or failure message.
            UIManager.ShowMessage(DeleteOnlineDriveFile( onlineDriveDataSource.FullFileName ) ? MsgResources.TheOfflineCacheWasSuccessfullyCleared : MsgResources.TheOfflineCacheCouldNotBeCleared );

            // The file date is reset whether or not the delete succeeded.
            onlineDriveDataSource.ResetFileDateTime();
        }

        public static Connection DoRefreshBeforeEditEntry(IConnectionSource source, Connection connection = null, bool returnNull = true)
        {
            // A refresh happens if any of three settings asks for it: user option, policy, or data
            // source settings.
            if ( !OptionManager.Options.RefreshBeforeEdit &&
                 !PolicyManager.Policy.ForceRefreshBeforeEditEntry &&
                 !ConnectionManager.DataSource.Engine.DataSourceSettings.RefreshBeforeEditEntry)
            {
                // When skipped, the default returns null; with returnNull false, the passed
                // connection comes back unchanged.
                return returnNull ? null : connection;
            }

            return DoRefreshConnection( source, connection );
        }

        public static void EditRDMOAccount()
        {
            // Opens the profile page with the cloud tracking campaign attached.
            TrackingManager.OpenUrl("https://portal.vendor.example/profile", TrackingManager.CampaignCloud );
        }

        public static void EditMyPersonalPrivateKey(ConnectionEngine engine)
        {
            // Delegates entirely to TemplateService with the given engine.
            TemplateService.EditMyPersonalPrivateKey(engine);

        }

    }
}
