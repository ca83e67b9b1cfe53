/*
 * Gathers the user-driven actions on connection entries: exporting them to files, closing session
 * tabs, opening connections and favorites after refresh and access checks, reconnecting every
 * vault, importing from other formats, editing special commands and favorites, and moving or
 * re-saving entries between groups. Most paths run a security or temporary-access filter first,
 * show a GTK dialog, and then act on the data source, often inside a batch. Work started off the
 * GTK main loop reaches UI state through InvokeSync and InvokeAsync, which queue an action on the
 * main loop and let the caller wait for it. Changing a connection's group and re-saving copied
 * entries both end in the SaveAs(SaveAsData) overload, which performs the saves and removals and
 * raises refresh events only when something was removed. SpecialCommandToContactsUsernames is a
 * shared static map that remaps shortcut IDs when special commands are saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Daldevel.Log;
using Daldevel.RemoteDesktopManager.MainModule.Client;
using Daldevel.RemoteDesktopManager.MainModule.Client.Windows.Import;
using Daldevel.RemoteDesktopManager.MainModule.Client.Windows.Permissions;
using Daldevel.RemoteDesktopManager.MainModule.Client.Windows.Properties;
using Daldevel.RemoteDesktopManager.MainModule.Client.Windows.Select;
using Daldevel.RemoteDesktopManager.MainModule.Client.Windows.TreeViews;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.CustomConnections;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Exceptions;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.RemoteDesktopManager.Business.Security;
using Daldevel.RemoteDesktopManager.Business.Utils;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Kernel.Utils;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using MessageType = Gtk.MessageType;
using Task = System.Threading.Tasks.Task;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        #region Export

        /// <summary>
        /// Pass a collection of connections and, for each connection, invoke export in the right format
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="currentConnections"></param>
        public static void ExportToFile(ConnectionEngine engine, params Connection[] currentConnections)
        {
            // Nothing is exported for a null or empty selection.
            if (ArrayUtils.IsNullOrEmpty(currentConnections))
                return;

            // Selected folders are collected first. They block the whole export when any of them
            // has an empty Group or is a tab group, and they are used below to drop entries whose
            // ParentLegacy is one of the selected folders.
            var currentConnectionsWithGroups = currentConnections.Where(c => c.ConnectionType == ConnectionType.Group).ToArray();
            if (currentConnectionsWithGroups.Any(x => string.IsNullOrEmpty(x.Group) || x.IsTabGroup))
                return;

            // An entry is kept only when the user may export it, view its password and its
            // sensitive information, and edit it (or the data source is a personal hub), and when
            // its parent is not a selected folder and it is not sealed. Example: a sealed entry
            // that passes every rights check is still left out.
            var connectionList = currentConnections.Where(c => engine.Security.CanExport(c, true, false) && engine.Security.CanViewPassword(c, false, false) && engine.Role.CanViewSensitiveInformation(c) && (engine.Security.EnableEdit(c) || engine.DataSource.IsHubPersonal) && (c.ParentLegacy == null || (c.ParentLegacy != null && !currentConnectionsWithGroups.Contains(c.ParentLegacy))) && c.SealState != SealState.Sealed).ToList();
            // The dialog opens when at least one selected entry passes the export right alone, so
            // connectionList, which applies the stricter filter, can still be empty when the user
            // confirms.
            if (currentConnections.Any(c => engine.Security.CanExport(c, true, false)))
            {
                // The serialization format is derived from the filtered list and captured for the
                // dialog callback; it also decides whether the favorite root option is offered.
                var serializationFormat = engine.FormatEngine.GetConnectionSerialisationFormatType(connectionList);

                // The title joins the connections label with a count-based suffix after a space
                // (es for more than one filtered entry, e otherwise), lowercases it, fills it into
                // the selected-count message and upper-cases the first character. Including the
                // favorite root is offered only outside XmlV1 and only when a folder was selected.
                UIManager.ShowExportDialog(new UIManager.ExportData()
                {
                    TitleAndDescription = ((Business.Properties.MsgResources.MessageXSelected)
                        .Format(((Business.Properties.UIResources.lsbConnections) + " "
                                 + (connectionList.Count > 1 ? "es" : "e")).ToLower())).FirstCharUpper(),
                    CanIncludeFavoriteRoot = serializationFormat != SerializationFormat.XmlV1 &&
                                             currentConnectionsWithGroups.Any(),
                    LogSection = true
                },
                    result =>
                    {
                        // A cancelled dialog exports nothing.
                        if (result.Canceled)
                            return;

                        // Dialog choices map straight onto the export settings; logging and
                        // related entries are always on, and the master key typed in the dialog is
                        // turned into a secure string.
                        ImportExportService.ExportToRDMFile(engine, result.FileName, connectionList.ToArray(),
                            new ConnectionExportSettings()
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
                            });
                    });
            }
        }

        /// <summary>
        /// Opens an export dialog and returns the path of the file to export.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="defaultLocation"></param>
        public static void ExportToFile(ConnectionEngine engine, Action<string> export, string defaultLocation = null)
        {
            // fileName is shared with the dialog callback below; it stays null unless a quick-file
            // data source supplies its path or the callback sets it.
            string fileName = null;
            // A quick-file data source already has a sessions file, so its path is used and no
            // dialog is shown.
            if (engine.DataSource.QuickConnect is QuickFileDataSource quickFileDataSource)
            {
                fileName = quickFileDataSource.SessionsPath;
            }
            else
            {
                // The dialog is opened with empty export data; the callback takes the chosen file
                // name, and a null result leaves fileName null.
                UIManager.ShowExportDialog(new UIManager.ExportData()
                        {
                        },
                    result =>
                    {
                        fileName = result?.FileName;
                    });
            }

            // A null or blank name ends here without calling export or showing the balloon. For a
            // real name, export runs first and the balloon is shown after it returns.
            if (string.IsNullOrWhiteSpace(fileName)) return;
            export(fileName);
            UIManager.ShowFileExportedBalloon(fileName);
        }

        public static void ExportToRDPFile(ConnectionEngine engine, Connection currentConnection)
        {
            // Reuses the path-picking overload; the callback repeats the blank check before
            // handing the single connection and the path to the RDP exporter.
            ActionManager.ExportToFile(engine, (selectedFile) =>
            {
                if(string.IsNullOrWhiteSpace(selectedFile))
                    return;

                ImportExportManager.ExportToRDPFile(engine, currentConnection, selectedFile);
            });
        }

        /// <summary>
        /// Opens a dialog, asking where to export connections.
        /// Then, for each supporting connection, call ExportToSession
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="connections"></param>
        public static void ExportToSessionsFile(ConnectionEngine engine, Connection[] connections)
        {
            // Null or empty input exits before any dialog.
            if (ArrayUtils.IsNullOrEmpty(connections))
                return;

            // Only the export right filters here, without the password, sensitivity, edit,
            // parent-folder or seal checks of the full export path.
            var connectionList = connections.Where(c => engine.Security.CanExport(c, true, false)).ToList();

            var serializationFormat = engine.FormatEngine.GetConnectionSerialisationFormatType(connectionList);

            // The title suffix is chosen from the unfiltered input count, so three selected
            // entries give es even when only one of them passes the export right.
            UIManager.ShowExportDialog(new UIManager.ExportData()
                {
                    TitleAndDescription = ((Business.Properties.MsgResources.MessageXSelected).Format(((Business.Properties.UIResources.lsbConnections) + " " + (connections.Length > 1 ? "es" : "e")).ToLower())).FirstCharUpper(),
                    LogSection = true
                },
                result =>
                {
                    if (result.Canceled)
                        return;


                    // Same settings as the full export but with SessionsOnly set and no favorites
                    // option, since this dialog does not offer the favorite root.
                    ImportExportService.ExportToRDMFile(engine, result.FileName, connectionList.ToArray(),
                        new ConnectionExportSettings()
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
                            SessionsOnly = true,
                            Version = result.ExportFileVersion
                        });
                });
        }

        /// <summary>
        /// Runs a forced backup of the current data source and reports the boolean outcome: true
        /// shows the created message, false the failure message.
        /// </summary>
        public static void BackupFile(ConnectionEngine engine)
        {
            // .Result blocks the calling thread until the backup call finishes.
            if (BackupManager.BackupForceAsync(engine.DataSource, true).Result)
            {
                UIManager.ShowMessage(MsgResources.BackupCreated);
            }
            else
            {
                UIManager.ShowErrorMessage(MsgResources.BackupFailed);
            }
        }

        #endregion


        #region CloseTab

        /// <summary>
        /// Closes every session that is not marked essential, skipping those listed in
        /// ignoredSession. Example: with sessions A, B (essential) and C, and ignoredSession
        /// holding C, only A is passed to CloseTab. Errors reported by ForEachAsync are written to
        /// the error log.
        /// </summary>
        public static async Task CloseAllTabsConfirmed(ConnectionEngine engine, Session[] ignoredSession = null)
        {
            //For each session who is not essential, close it.
            var sessions = Enumerable.Where(engine.Sessions.OrEmpty(), session => !session.IsEssential).ToList();

            // Matching uses Contains on the array, so it relies on Session equality with the
            // instances passed in.
            if (ignoredSession != null && ignoredSession.Any())
                sessions = sessions.Where(s => !ignoredSession.Contains(s)).ToList();

            await sessions.OrEmpty().ForEachAsync(e => CloseTab(engine, e), e => Log.Error(e + ""));
        }

        /// <summary>
        /// Closes all non-essential tabs, asking first only when the close-tabs configuration
        /// requires confirmation; with confirmation the close runs inside the confirm callback.
        /// </summary>
        public static async Task CloseAllTabs(ConnectionEngine engine)
        {
            if (!CloseTabsConfigurationManager.ShouldConfirmCloseAllTabs())
            {
                await CloseAllTabsConfirmed(engine);
                return;
            }

            UIManager.ShowConfirmMessage(MsgResources.CloseTabs, async () =>
            {
                await CloseAllTabsConfirmed(engine);
            });
        }

        /// <summary>
        /// Keeps the current session and closes the others; with no current session nothing
        /// happens. When confirmation is configured, a two-choice message is shown and each choice
        /// has its own callback, the second closing everything except the current session.
        /// </summary>
        public static async Task CloseAllTabsExceptCurrent(ConnectionEngine engine)
        {
            if (engine.CurrentSession is null)
                return;

            if (!CloseTabsConfigurationManager.ShouldConfirmCloseAllTabs())
            {
                await CloseAllTabsConfirmed(engine, new[] { engine.CurrentSession});
                return;
            }

            UIManager.ShowSwitchActionMessage("Would you like to invert this setting and keep only the current session open?", async () =>
                {
                    await CloseAllTabsExceptCurrent(engine);
                },
                async () =>
                {
                    await CloseAllTabsConfirmed(engine, new[] { engine.CurrentSession });
                });
        }

        /// <summary>
        /// Returns the task that removes the session, or a completed task when nothing is done.
        /// Essential sessions are never closed, sessions that already ended are removed without a
        /// prompt, and live sessions need the session manager's consent and a yes answer before
        /// they are disconnected and removed.
        /// </summary>
        public static Task CloseTab(ConnectionEngine engine, Session session)
        {
            if (session is EssentialSession)
                return Task.CompletedTask;

            // A set EndTime means the session is finished, so it only needs removing from the
            // engine.
            if (session.EndTime != null)
            {
                var task = engine.RemoveSession(new[] { session });
                return task;
            }

            if (!engine.SessionManager.CanCloseSession(engine, session))
                return Task.CompletedTask;

            // The disconnect happens inside the yes callback, so answering no leaves the session
            // connected.
            return UIManager.ShowYesNoQuestionMessageAsync(MsgResources.QuestionDoYouWantToDisconnect, () =>
            {
                session.Disconnect();
                var task = engine.Remove(session);
                return task;
            });

        }

        #endregion

        #region OpenConnection

        /// <summary>
        /// Open connections, overriting the open mode.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="source">the source to got the connection. Can be null.</param>
        /// <param name="connections"></param>
        /// <param name="openConnectionMode"></param>
        public static void OpenConnections(ConnectionEngine engine, IConnectionSource source, Connection[] connections, OpenConnectionMode openConnectionMode)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
                return;

            // Each connection is reloaded and prepared by DoRefreshConnection before the
            // temporary-access check; only Authorized results are opened, so any other result
            // drops the entry without a message. A refresh that cannot load an entry throws out of
            // this method before anything is connected.
            var refreshed = connections.Select(c => DoRefreshConnection(engine, source, c, openConnectionMode)).Where(
                c => TemporaryAccessManager.ValidateTemporaryAccess(engine, c,
                         SecurityRoleRight.Connect, throwException: false) ==
                     TemporaryAccessResult.Authorized).ToArray();

            // All surviving entries go to the session manager in a single request built for the
            // requested mode.
            engine.SessionManager.Connect(new ConnectionRequest
            {
                Requests = engine.SessionManager.MakeRequest(refreshed, openConnectionMode)
            });
        }

        #endregion

        #region GoToParent

        /// <summary>
        /// Unlike opening, navigation to the parent is allowed for any access result other than
        /// Reject, so a result short of Authorized still enables it. A missing parent returns false
        /// without an access check.
        /// </summary>
        public static bool CanGoToParentConnection(ConnectionEngine engine, Connection connection)
        {
            if (connection.ParentConnection == null)
                return false;

            var access = TemporaryAccessManager.ValidateTemporaryAccess(engine, connection.ParentConnection,
                SecurityRoleRight.Connect, throwException: false);

            return access != TemporaryAccessResult.Reject;
        }

        #endregion

        #region Edit Vault

        /// <summary>
        /// The vault is looked up by name and returned through the out parameter (null when the
        /// lookup gives null); the boolean depends only on the EditEntry temporary-access result
        /// for the connection, not on whether the vault was found.
        /// </summary>
        public static bool TryEditVault(ConnectionEngine engine, Connection connection, string vaultName, out VaultConnection vault)
        {
            vault = engine.VaultEngine.GetByName(vaultName)?.Item1;

            var access = TemporaryAccessManager.ValidateTemporaryAccess(engine, connection,
                SecurityRoleRight.EditEntry, throwException: false);

            return access == TemporaryAccessResult.Authorized;
        }

        #endregion

        #region RefreshVault

        /// <summary>
        /// Reconnects every vault in the background through RefreshAllVaultsAsync; the started task
        /// is not awaited, so callers get control back at once.
        /// </summary>
        public static void RefreshAllVaults(ConnectionEngine engine, bool differOnIdle = true)
        {
            // When true, the refresh is started from the GTK main loop. Either way it runs on the
            // thread pool.
            if (differOnIdle)
            {
                Gtk.Application.Invoke((e, args) =>
                {
                    Task.Run(() => RefreshAllVaultsAsync(engine));
                });
            }
            else
            {
                Task.Run(() => RefreshAllVaultsAsync(engine));
            }
        }

        #endregion

        /// <summary>
        /// Returns the connection to open: the given object when there is no source, otherwise a
        /// fresh copy loaded from the source by ID. A null reload throws
        /// FailedLoadingConnectionException. The result then gets mandatory history fields from
        /// existing data and merged session variables, with commander tasks enabled only in
        /// RunCommanderTasks mode.
        /// </summary>
        private static Connection DoRefreshConnection(ConnectionEngine engine, IConnectionSource source, Connection connection, OpenConnectionMode openConnectionMode)
        {
            var refreshConnection = source == null ? connection : source.RefreshConnection(connection.ID.ToString(), true);
            if (refreshConnection == null)
                throw new FailedLoadingConnectionException(null);

            ConnectionEditorManager.UpdateConnectionWithExistingMandatoryHistoryFields(refreshConnection, engine);
            CommanderManager.MergeSessionVariables(engine, refreshConnection, null, openConnectionMode == OpenConnectionMode.RunCommanderTasks);

            return refreshConnection;
        }

        /// <summary>
        /// Disconnects and reconnects each vault connection of the data source in turn, then
        /// refreshes the engine on the main loop. A missing or read-only data source and an empty
        /// vault list end it before any session is touched.
        /// </summary>
        private static async Task RefreshAllVaultsAsync(ConnectionEngine engine)
        {
            if (engine.DataSource == null || engine.DataSource.IsReadOnly)
                return;

            // Set from the Error callback when a vault connect is cancelled and checked at the top
            // of each iteration, so the remaining vaults are skipped. Example: cancelling the
            // second of five vaults leaves the last three untouched, and RefreshAll still runs.
            var doBreak = false;

            // ToList copies the vault list, so the loop works on a fixed snapshot.
            var vaults = engine.DataSource.AllVaultConnections.ToList();

            if (vaults.IsNullOrEmpty())
                return;

            for (var i = 0; i < vaults.Count; i++)
            {
                var v = vaults[i];

                if (doBreak)
                    break;

                // Existing vault sessions for this vault, matched on both ID and vault type, are
                // removed before the new connect so the reconnect starts with no session for it.
                var toRemove = engine.Sessions.Where(s => s is VaultSession)
                            .Cast<VaultSession>()
                    .Where(s => s.Vault.ID == v.ID && s.Vault.VaultType == v.VaultType);

                _ = await engine.RemoveSession(toRemove.ToArray());

                // Each vault is connected and awaited before the next one starts; a successful
                // connect adds the vault to the vault engine on the main loop.
                var generator = v.GetGenerator(engine);

                await engine.SessionManager.ConnectVault(new VaultRequest
                {
                    Generator = generator,
                    Connection = v,
                    Options = new VaultOptions
                    {
                        Action = x => InvokeSync(() => engine.VaultEngine.Add(v, x)),
                        Error = (x, y) =>
                        {
                            // Cancellation and a dismissed unlock count as user choices: no error
                            // dialog is shown and Dismiss is returned. Other errors are shown on
                            // the main loop and reported as NotHandled. In every error case the
                            // vault is removed from the vault engine.
                            if (!y.IsAny<CancellationException, VaultUnlockDismissedException>())
                                Gtk.Application.Invoke((e, args) => UIManager.ManageVaultExceptions(x, y));

                            InvokeSync(() => engine.VaultEngine.Remove(v, true));

                            // Only cancellation stops the loop; a dismissed unlock moves on to the
                            // next vault.
                            if (y is CancellationException)
                                doBreak = true;

                            return y.IsAny<CancellationException, VaultUnlockDismissedException>() ? PromptResult.Dismiss : PromptResult.NotHandled;
                        },
                        Prompt = PromptManager.BuildPromptAction(engine),
                        Reconnect = doBreak,
                        WarningMessageHandler = message => UIManager.ShowMessage(message, MessageType.Warning),
                        MessageHandler = message => UIManager.ShowMessage(message, MessageType.Info),
                        AskPasswordCallback = () => ConnectionEditorManager.AskPromptVariable(engine, v, -1)
                    }
                }, true);
            }

            // The final refresh runs on the main loop and this method waits for it.
            InvokeSync(() => engine.RefreshAll());
        }

        /// <summary>
        /// Blocks the calling thread until the main loop has run the action, using the task from
        /// InvokeAsync.
        /// </summary>
        private static void InvokeSync(Action action)
        {
            InvokeAsync(action).Wait();
        }

        /// <summary>
        /// Queues the action on the GTK main loop and returns a task that completes after the
        /// action has run; the boolean result is never read.
        /// </summary>
        private static Task InvokeAsync(Action action)
        {
            var tcs = new TaskCompletionSource<bool>();
            Gtk.Application.Invoke(
                delegate
                {
                    action.Invoke();
                    tcs.SetResult(true);
                });
            return tcs.Task;
        }

        #region Import

        /// <summary>
        /// Imports from one or more chosen files, asking per file whether it contains ciphered
        /// values, and passes the collected connections to callback, an empty list when nothing
        /// loads. The import task's pre-activation check must pass or nothing runs. A file that
        /// fails to import shows a message naming it and is logged at debug level, while the other
        /// files still import.
        /// </summary>
        public static void ImportFromAsbruFile(ConnectionEngine engine, Action<IEnumerable<Connection>> callback)
        {
            if (!UpdateTracker.Instance.Get<ImportTask>().EvaluateBeforeActivation())
                return;

            var connections = new List<Connection>();

            ImportExportService.Import(new ImportSettings()
            {
                Callback = files =>
                {
                    foreach (var file in files)
                    { 
                        var hasCipheredValue = UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoesXContainsCipheredValues, file));

                        try
                        {
                            connections.AddRange(AsbruImporter.Import(engine, file, hasCipheredValue));
                        }
                        catch (Exception e)
                        {
                            UIService.ShowMessage(MsgResources.UnableToLoadTheSessionFromFile + file);
                            LogManager.LogDebug(e, false, true);
                        }
                    }
                }
            }.DialogOpenFile(UpdateTracker.Instance.Get<ImportTask>(), "asbru", ""));

            // The callback receives whatever the Import call has collected by the time it returns.
            callback(connections);
        }
        /// <summary>
        /// Imports each file with the importer chosen by its extension, tested case-insensitively
        /// by substring: rtsx goes to the V2 importer, rtsz to the V3 importer, and anything else,
        /// including no extension, to the base importer. Example: backup.RTSZ is lowercased and
        /// goes to the V3 importer. Per-file failures show a message and are logged, and the loop
        /// continues.
        /// </summary>
        private static void ImportFromRoyalTSV1(ConnectionEngine engine, List<Connection> importedConnections, string[] files)
        {
            if (ArrayUtils.IsNullOrEmpty(files))
                    return;

            foreach (var file in files)
            {
                try
                {
                    var extension = FileUtils.GetExtension(file);
                    if (!string.IsNullOrEmpty(extension) && extension.ToLower().Contains("rtsx"))
                    {
                        importedConnections.AddRange(RoyalTSV2Importer.Import(engine, file));
                    }
                    else if (!string.IsNullOrEmpty(extension) && extension.ToLower().Contains("rtsz"))
                    {
                        importedConnections.AddRange(RoyalTSV3Importer.Import(engine, file));
                    }
                    else
                    {
                        importedConnections.AddRange(RoyalTSImporter.Import(engine, file));
                    } 
                }
                catch (Exception e)
                {
                    UIService.ShowMessage(MsgResources.UnableToLoadTheSessionFromFile + file);
                    LogManager.LogDebug(e, false, true);
                }
            }
        }

        /// <summary>
        /// Imports only the first chosen file; any further files are ignored. When the importer
        /// returns nothing, a message names the file and importedConnections is left unchanged.
        /// </summary>
        private static void ImportFromRDCMan(ConnectionEngine engine, List<Connection> importedConnections, string[] files)
        {
            if (ArrayUtils.IsNullOrEmpty(files))
                return;

            var file = files[0];

            var connections = RDCMImporter.Import(engine, file);

            if (ArrayUtils.IsNullOrEmpty(connections))
            {
                UIService.ShowMessage(MsgResources.NoSessionFound + "\r\n\r\n" + file);
                return;
            }

            importedConnections.AddRange(connections);
        }

        /// <summary>
        /// Lets the user pick an import format and fills a shared list from the matching import
        /// path. Returns null when the import task is not ready or the current connection cannot be
        /// edited, otherwise the collected connections, possibly empty. The array is built after
        /// the format dialog call returns, so it holds what the callbacks added by then.
        /// </summary>
        public static Connection[] ImportSessions(ConnectionEngine engine, Window parent, Connection currentConnection)
        {
            if (!UpdateTracker.Instance.Get<ImportTask>().EvaluateBeforeActivation())
                return null;

            if (!engine.Security.EnableEdit(currentConnection))
                return null;

            var connections = new List<Connection>();

            SelectImportTypeManager.DisplaySelectImportFormatDialog(parent, new SelectImportTypeForm.Mode
            {
                Format = ImportFormat.Unknown
            }, selectImportTypeForm =>
            {
                // Any answer other than OK skips the import and the Destroy call below.
                if (selectImportTypeForm.Choice != ResponseType.Ok)
                    return;

                // Each format appends into connections; formats not listed here, such as Unknown,
                // import nothing.
                switch (selectImportTypeForm.ImportFormat)
                {
                    case ImportFormat.Asbru:
                    {
                        ImportFromAsbruFile(engine, c =>
                        {
                            connections.AddRange(c);
                        });

                        break;
                    }
                    case ImportFormat.RoyalTSV1:
                    {
                        // The file dialog filters on both rtsx and rtsz, and ImportFromRoyalTSV1
                        // then picks the importer per file.
                        ImportExportService.Import(new ImportSettings()
                        {
                            Callback = files => ImportFromRoyalTSV1(engine, connections, files)
                        }.DialogOpenFile(UpdateTracker.Instance.Get<ImportTask>(), "Royal TS", "rtsx;rtsz"));

                        break;
                    }
                    case ImportFormat.RDCMan:
                    {
                        ImportExportService.Import(new ImportSettings()
                        {
                            Callback = files => ImportFromRDCMan(engine, connections, files)
                        }.DialogOpenFile(UpdateTracker.Instance.Get<ImportTask>(), "Remote Desktop Manager (RDCMan)", "rdg"));
                        break;
                    }
                }

                selectImportTypeForm.Destroy();
            });

            return connections.ToArray();
        }

        #endregion

        /// <summary>
        /// Edits a connection's special commands: the user picks a contact, shortcuts and
        /// credential and terminal options, and on OK the connection's parent, credential links,
        /// terminal settings, favorites and shortcut string are updated and saved. Cancel, or a
        /// missing shortcut selection, contact ID list or selected contact, leaves the connection
        /// untouched.
        /// </summary>
        public static void ShowSpecialCommand(ConnectionEngine engine, Window parent, Connection connection)
        {
            // Hidden favorites are included because isVisible is true.
            var shortcuts = ActionManager.GetShortcuts(engine, true).ToList();

 
            var cbContacts = new ComboBox();
            var lstContactStore = new ListStore(typeof(string), typeof(Connection));

            // Candidates are top-level contact entries the current role may view; when no role is
            // found, viewing all connections by default is assumed. A missing data source gives
            // null, which the empty check below handles.
            var dataSources = engine.DataSource?.Connections?.Where(connection => connection.IsChildLegacy == false && connection.ConnectionType == ConnectionType.Contact &&
                                                                                  engine.Role.CanView(connection, engine.Role.GetSecurityRole(engine.Context.SelectedRole)?.CanViewAllConnectionsByDefault ?? true)).ToList();

            var selectedEntry = (Connection)null;
            var contactConnectionType = (ContactConnectionType)engine.DataSourceSettings.ContactConnectionType;
            var index = 0;
            // With no candidates an error is shown and the dialog never opens.
            if (dataSources.IsNullOrEmpty())
            {
                UIManager.ShowMessage(Business.Properties.UIResources.lblNoEntriesToSelect, @parent, MessageType.Error);
                return;
            }

            dataSources = dataSources.OrderByName();

            // Only contacts of the data source's configured contact type are listed, never folders
            // or the connection itself; the first one whose EntryId equals the connection's
            // ParentID is preselected.
            foreach (var entry in dataSources)
            {
                if (entry.ConnectionType == ConnectionType.Group)
                    continue;

                if (entry.MetaInformation.ContactType != contactConnectionType)
                    continue;

                if (connection.ID == entry.ID)
                    continue;

                index++;
                lstContactStore.AppendValues(entry.EntryName, entry);

                if (selectedEntry == null && connection.ParentID == entry.EntryId)
                    selectedEntry = entry;
            }

            cbContacts.Model = lstContactStore;

            // GTK stops Foreach when the callback returns true, so the walk ends at the first row
            // holding the preselected contact, which is made active.
            if (selectedEntry != null)
            {
                lstContactStore.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, 1) is not Connection contact)
                        return false;

                    if (contact.ID != selectedEntry.ID)
                        return false;

                    cbContacts.SetActiveIter(iter);
                    return true;
                });
            }


            // The action store holds enum text, display name and the enum value, sorted by display
            // name; the shortcut store holds URL, name and ID string for each favorite with a
            // valid shortcut.
            var store = new ListStore(typeof(string), typeof(string), typeof(ShortcutAction));
            var shortcutActionsItems = ((ShortcutAction[])Enum.GetValues(typeof(ShortcutAction))).OrderBy(a => a.GetName()).ToArray();

            var shortcutStore = new ListStore(typeof(string), typeof(string), typeof(string));

            for (var i = 0; i < shortcuts.Count; i++)
            {
                var item = shortcuts.ElementAt(i);

                if (!item.Item3.IsValidShortcut())
                    continue;

                shortcutStore.AppendValues(item.Item3, item.Item2, item.Item1.ToString());
            }

            for (var i = 0; i < shortcutActionsItems.Length; i++)
            {
                var item = shortcutActionsItems.ElementAt(i);

                store.AppendValues(item.ToString(), item.GetName(), item);
            }


            // The default entry falls back to the first sorted candidate, taken from the candidate
            // list before the type, folder and self filters above.
            var specialCommandForm = new SpecialCommandForm(store, shortcutStore, lstContactStore, false, cbContacts, selectedEntry ?? dataSources?.FirstOrDefault(), engine.ConnectionIcons, new FavoriteCellRenderer
            {
                Icons = engine.ConnectionIcons,
                DataSource = engine.DataSource,
                Engine = engine,
                User = engine.Context.User,
                HideSaveCredentialStatus = engine.DataSourceSettings.HideSaveCredentials,
                IsRemoteWorkspaceOffline = connection.IsRemoteWorkspaceOffline,
                DefaultUsePersonalCredentials = engine.DefaultUsePersonalCredentials
            });

            if (specialCommandForm.Run() == (int)ResponseType.Ok)
            {
                var selectedShortcuts = specialCommandForm.SelectedShortcut;

                if (ArrayUtils.IsNullOrEmpty(selectedShortcuts))
                    return;

                if (ArrayUtils.IsNullOrEmpty(specialCommandForm.ContactsIds))
                    return;

                // The chosen contact comes from the form's connection editor; without one nothing
                // is saved.
                var contactConnection = specialCommandForm.CbConnectionEditor(Array.Empty<string>()).SelectedEntryConnection;

                if (contactConnection == null)
                    return;

                // The shortcut tree view's list store is serialized for the selected contact IDs
                // and parsed back into (ID, name, URL) tuples; a missing store or an empty string
                // ends without saving.
                var treeViewShortCuts = ((TreeView)specialCommandForm.frame9.Child).Model as ListStore;
                var shortCuts = treeViewShortCuts != null
                    ? RDMConvert.ToStrings(treeViewShortCuts, specialCommandForm.ContactsIds)
                    : string.Empty;

                if (string.IsNullOrEmpty(shortCuts))
                    return;

                var favorites = new List<ValueTuple<Guid, string, string>>(
                    RDMConvert.ToStrings(shortCuts));

                // IDs found as keys in SpecialCommandToContactsUsernames are replaced by their
                // mapped value, keeping name and URL.
                for (int i = 0; i < favorites.Count; i++)
                {
                    if (ActionManager.SpecialCommandToContactsUsernames.ContainsKey(favorites[i].Item1))
                        favorites[i] = (ActionManager.SpecialCommandToContactsUsernames[favorites[i].Item1], favorites[i].Item2, favorites[i].Item3);
                }

                // Any shortcut links the connection to the chosen contact as its parent; none
                // clears the parent.
                if (favorites.Any())
                {
                    connection.ParentID = contactConnection.ID.ToString();
                }
                else
                {
                    connection.ParentID = null;
                }

                bool usePersonal = specialCommandForm.UsePersonalCredentials;

                // Switching to personal credentials clears the credential-entry link, switching
                // away clears VaultID; an unchanged setting leaves both.
                if (usePersonal != connection.IsCredentialStore)
                {
                    connection.IsCredentialStore = usePersonal;
                    if (usePersonal)
                    {
                        connection.CredentialConnectionID = null;
                    }
                    else
                    {
                        connection.VaultID = null;
                    }
                }

                var isTerminal = specialCommandForm.IsTerminal;

                // The terminal type follows the flag only when the flag changes:
                // TerminalQuickConnect when on, None when off.
                if (isTerminal != connection.Terminal.IsEnabled)
                {
                    connection.Terminal.IsEnabled = isTerminal;
                    connection.Terminal.TerminalType = isTerminal ? ConnectionType.TerminalQuickConnect : ConnectionType.None;
                }

                if(isTerminal)
                {
                    var selectedShell = specialCommandForm.SelectedTerminalShell;

                    if (selectedShell != null)
                    {
                        // The shell fills in only what is missing: a subtype when none is set, and
                        // additional properties when the current value is not a non-empty property
                        // list.
                        if (connection.ConnectionSubType.IsNullOrEmpty())
                        {
                            connection.ConnectionSubType = selectedShell.ConnectionSubType;
                        }

                        if (connection.AdditionalProperties is not ConnectionAdditionalPropertyList { Count: > 0 })
                            connection.AdditionalProperties = ConnectionTypeManager.GetAdditionalPropertyListFromConnectionType(engine, ConnectionType.TerminalQuickConnect, selectedShell.ConnectionSubType);
                    }
                }

                // Favorites are driven by shortcuts whose URL contains rdm in any case. If one of
                // them has a non-empty ID the connection gets a single favorite; otherwise
                // favorites are cleared.
                var favoriteDataSource = (from favorite in favorites
                                          where favorite.Item3 != null && favorite.Item3.ToLower().Contains("rdm")
                                          select favorite);

                var each = favoriteDataSource as (System.Guid, string, String)[] ?? favoriteDataSource.ToArray();
                if (each.Any())
                {
                    var guidGroup = Guid.Empty;

                    // guidGroup is only compared with Guid.Empty afterwards, so any non-empty ID
                    // among the matches leads to the favorite branch.
                    Parallel.ForEach(each, (c) =>
                    {
                        if (c.Item1 != Guid.Empty)
                        {
                            guidGroup = c.Item1;
                        }

                    });

                    if (guidGroup == Guid.Empty)
                    {
                        connection.MetaInformation.Favorites = Array.Empty<string>();
                        connection.MetaInformation.FavoritesDataSource = Array.Empty<string>();
                    }
                    else
                    {
                        // Reaching this branch means favorites is not empty, so ParentID holds the
                        // chosen contact's ID and that is what gets stored, together with the data
                        // source name.
                        connection.MetaInformation.Favorites =
                            new[] { connection.ParentID ?? (dataSources != null && dataSources.Any() ? dataSources.FirstOrDefault().ID.ToString() : contactConnection.IDString) };
                        connection.MetaInformation.FavoritesDataSource = new[] { engine.DataSource.Name };
                    }
                }
                else
                {
                    connection.MetaInformation.Favorites = Array.Empty<string>();
                    connection.MetaInformation.FavoritesDataSource = Array.Empty<string>();
                }

                // A failure to serialize the shortcuts is only logged at debug level; the
                // connection is still saved, keeping its previous shortcut string.
                try
                {
                    connection.MetaInformation.Shortcuts = new ListToStringConverter<ValueTuple<Guid, string, string>>(RDMConvert.ToStrings).ConvertShortcut(favorites.ToArray());
                }
                catch (Exception ex)
                {
                    Log.Debug($"Set Special Commands - {ex.Message}");
                }

                engine.DataSource.SaveConnection(connection);
            }
        }
        /// <summary>
        /// Static map from shortcut ID to a replacement ID, read when special commands are saved.
        /// The property cannot be reassigned from outside, but the dictionary it holds can be
        /// changed.
        /// </summary>
        public static Dictionary<Guid, Guid> SpecialCommandToContactsUsernames
        {
            get;
            private set;
        } = new Dictionary<Guid, Guid>();
        
        #region Move folders and items

        /// <summary>
        /// Moves a folder to newFolder, or copies it when removeSource is false. An open editor for
        /// the folder must close; if it refuses, the user chooses between a forced close and
        /// cancelling the move. Errors are logged, not rethrown.
        /// </summary>
        public static void MoveFolderInsideWorkSpace(ConnectionEngine engine, Window parentWindow, string currentFolder, string newFolder, bool removeSource, Func<Connection, bool> filter = null)
        {
            if (removeSource == false)
            {
                ActionManager.CopyFolderIntoWorkSpace(engine, parentWindow, currentFolder, newFolder, filter);
                return;
            }

            try
            {
                var bds = engine.DataSource;

                var currentFolderForm = bds.FindConnectionByName(currentFolder);

                //Check if unsaved changes exist in the current group
                if (engine.FormExists(currentFolderForm))
                {
                    //Try to close the form
                    if (!engine.FormTryClose(currentFolderForm))
                    {
                        if (UIManager.ShowYesNoQuestionMessage(parentWindow, MsgResources.GroupHaveUnsavedChanges))
                        {
                            //Force close
                            engine.FormForceClose(currentFolderForm);
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                // After the group change, any open meta information form keyed by the old folder
                // name is forced closed, and every connection's ParentLegacy is re-pointed to the
                // instance now held in ConnectionsIndex, so parents refer to the data source's
                // current objects.
                bds.ChangeGroup(engine, currentFolder, newFolder, filter);


                //Check if the source group have any context
                if (engine.MetaInformationForm.ContainsKey(currentFolder))
                {
                    //Force close
                    engine.FormForceClose(currentFolder);
                }

                bds.Connections.ForEach(x =>
                {
                    if (x.ParentLegacy != null)
                    {
                        x.ParentLegacy = engine.DataSource.ConnectionsIndex[x.ParentLegacy.ID];
                    }

                });
            }
            catch (Exception ex)
            {
                Log.Error($"Move folder\n{ex}");
            }
        }

        /// <summary>
        /// Moves connections to newGroup one by one, or copies them when removeSource is false.
        /// Folders are delegated to MoveFolderInsideWorkSpace with their Group as the current path.
        /// Answering no for an entry with unsaved changes stops the loop, so earlier entries stay
        /// moved and later ones are not touched.
        /// </summary>
        public static void MoveConnectionInsideWorkSpace(ConnectionEngine engine, Window parentWindow, Connection[] connections, string newGroup, bool removeSource, bool skipLog = false)
        {
            if (removeSource == false)
            {
                ActionManager.CopyConnectionIntoWorkSpace(engine, parentWindow, connections, newGroup, skipLog);
                return;
            }

            foreach (var c in connections)
            {
                if (c.ConnectionType == ConnectionType.Group)
                {
                    ActionManager.MoveFolderInsideWorkSpace(engine, parentWindow, c.Group, newGroup, removeSource);
                    continue;
                }

                // An entry whose editor refuses to close has that editor dropped from the form
                // collection when the user answers yes.
                var currentFormConnection =
                    engine.FormCollection.FirstOrDefault(x => x.Connection != null && x.Connection.ID == c.ID);

                //Check if unsaved changes exist in the current connection
                if (engine.FormExists(currentFormConnection))
                {
                    //Try close the form
                    if (!engine.FormTryClose(currentFormConnection))
                    {
                        //Should ask to save changes
                        if (UIManager.ShowYesNoQuestionMessage(MsgResources.ConnectionHasUnsavedChanges))
                        {
                            //Force close
                            engine.FormCollection.Remove(currentFormConnection);
                        }
                        else
                        {
                            return;
                        }
                    }
                }

                ActionManager.ChangeConnectionGroup(engine, c, newGroup);
            }
        }

        /// <summary>
        /// Moves one connection by removing it, changing its Group and saving it again (personal
        /// connections are not saved here), then points its open editor at it and runs WhenSaveAs
        /// on folder entries under the old group. StartsWith is a plain prefix test: with oldGroup
        /// A, both A\B and AB match. The save finishes through SaveAs with a single Save action
        /// inside a batch that keeps user information.
        /// </summary>
        public static void ChangeConnectionGroup(ConnectionEngine engine, Connection connection, string newGroup)
        {
            var oldGroup = connection.Group;

            //Delete THE OLD CONNECTION (not SaveAs)
            engine.DataSource.RemoveConnection(connection);

            //Change Group
            connection.Group = newGroup;

            var id = connection.ID;
            //Save the given connection in the data source
            if (!engine.IsPersonalConnection(connection))
            {
                ConnectionManager.SaveConnection(engine.DataSource, connection, skipLog: true);
            }

            //Look for the current form with the connection id information
            var form = engine.GetConnectionEditor(id);

            //Update the connection current to know the new group
            if (form != null)
                form.Connection = connection;

            //Must updated connection from each other
            engine.DataSource.Connections.Where(c => c.ConnectionType == ConnectionType.Group && c.Group.StartsWith(oldGroup))
                .ForEach(WhenSaveAs);

            ConnectionNodeMonitorHook.Instance.SuppressRestartOnNextChange();
            using var logHandle = engine.DataSource.BeginBatch(engine, ConnectionBatchMode
                .KeepUserInformation);

            var action = new SaveAsData()
            {
                OldGroupName = oldGroup,
                NewGroupName = newGroup,
                Engine = engine,
                ConnectionActions = new[]
                {
                    new SaveAsConnectionAction()
                    {
                        Action = SaveAsConnectionAction.SaveAsActionType.Save,
                        Entry = connection,
                        TreeNode = engine.ActionTreeNode,
                        Wait = true
                    }
                }
            };

            // adjustSource is true, so open forms for the entry are pointed at the updated object
            // before saving.
            ActionManager.SaveAs(action, false, true);
        }

        /// <summary>
        /// Returns each favorite as (ID of its used shortcut key or Guid.Empty, name, URL). With
        /// isVisible true, hidden favorites are included as well; with false they are left out.
        /// </summary>
        public static (Guid, string, string)[] GetShortcuts(ConnectionEngine engine, bool isVisible)
        {
            var shortcutsImport = (from shortcuts in engine.Favorites
                                   where isVisible || !shortcuts.IsHidden
                                   select (shortcuts.GetShortcutUsedKey()?.ID ?? Guid.Empty, shortcuts.Name, shortcuts.URL)).ToArray();
            return shortcutsImport;
        }
        /// <summary>
        /// Applies shortcuts and favorites to several connections through the special command
        /// dialog. Audit fields are reset and passwords resolved on every connection before the
        /// dialog opens, so these in-memory changes happen even when the user cancels; only OK
        /// saves.
        /// </summary>
        public static void SetConnectionsFavorites(ConnectionEngine engine, Connection[] connections)
        {
            var shortcuts = GetShortcuts(engine, true).ToList();

            connections.ForEach(c =>
            {
                c.ClearPasswordHistory();
                // reset mandatory properties
                c.CreatedBy = engine.Context.User.FormatConnectionLogUser(engine.DataSourceSettings.ConnectionLogUserType);
                c.CreationDateTime = DateTime.UtcNow;
                c.UpdatedBy = string.Empty;
                c.UpdateDateTime = null;

                if (engine.DataSource.MustResolveSensitiveProperties)
                {
                    engine.DataSource.ResolvePasswords(engine, c);
                }

            });

            var store = new ListStore(typeof(string), typeof(string), typeof(ShortcutAction));
            var shortcutsActionsItems = ((ShortcutAction[])Enum.GetValues(typeof(ShortcutAction))).OrderBy(a => a.GetName()).ToArray();

            var shortcutStore = new ListStore(typeof(string), typeof(string), typeof(string));

            var favorites = new List<(Guid, string, string)>();

            // An all-favorites row is offered first when the data source supports it and some
            // shortcut has an empty ID.
            if (engine.DataSource.SupportAllFavorites
                && shortcuts.Any(x => x.Item1 == Guid.Empty))
                favorites.Add((Guid.Empty, ActionManager.GetAllShortcutName(engine), AllFavoritesName));

            favorites.AddRange(shortcuts);

            // Rows without a valid shortcut URL are skipped; each row stores URL, name and ID
            // string.
            for (var i = 0; i < favorites.Count; i++)
            {
                var item = favorites.ElementAt(i);

                if (!item.Item3.IsValidShortcut())
                    continue;

                shortcutStore.AppendValues(item.Item3, item.Item2, item.Item1.ToString());
            }

            for (var i = 0; i < shortcutsActionsItems.Length; i++)
            {
                var item = shortcutsActionsItems.ElementAt(i);

                store.AppendValues(item.ToString(), item.GetName(), item);
            }

            var specialCommandForm = new SpecialCommandForm(store, shortcutStore, null, false, null, null, engine.ConnectionIcons, new FavoriteCellRenderer()
            {
                DataSource = engine.DataSource,
                Icons = engine.ConnectionIcons,
                Engine = engine,
                User = engine.Context.User,
                HideSaveCredentialStatus = engine.DataSourceSettings.HideSaveCredentials,
                DefaultUsePersonalCredentials = engine.DefaultUsePersonalCredentials
            });

            if (specialCommandForm.Run() == (int)ResponseType.Ok)
            {
                var selectedShortcut = specialCommandForm.SelectedShortcut;

                if (ArrayUtils.IsNullOrEmpty(selectedShortcut))
                    return;

                // guid ends as the last non-empty ID among the selected shortcuts, or Guid.Empty
                // when all are empty.
                var guid = Guid.Empty;

                selectedShortcut.ForEach(c =>
                {
                    if (c.Item1 != Guid.Empty)
                    {
                        guid = c.Item1;
                    }

                });

                // All saves below share one batch.
                using var logHandle = engine.DataSource.BeginBatch(engine);

                var selectedShortcuts = new List<(Guid, string, string)>(selectedShortcut);

                var favoriteDataSource = (from favorite in selectedShortcuts
                                          where favorite.Item3 != null && favorite.Item3.ToLower().Contains("rdm")
                                          select favorite).ToArray();

                foreach (var connection in connections)
                {
                    // A non-empty guid makes each connection its own favorite in its own data
                    // source; otherwise favorites are cleared.
                    if (guid == Guid.Empty)
                    {
                        connection.MetaInformation.Favorites = Array.Empty<string>();
                        connection.MetaInformation.FavoritesDataSource = Array.Empty<string>();
                    }
                    else
                    {
                        connection.MetaInformation.Favorites = new[] { connection.ID.ToString() };
                        connection.MetaInformation.FavoritesDataSource = new[] { connection.DataSourceName };
                    }


                    connection.MetaInformation.Shortcuts = new ListToStringConverter<(Guid, string, string)>(RDMConvert.ToStrings).ConvertShortcut(selectedShortcut);

                    // When an rdm shortcut is selected and a selected shortcut carries this
                    // connection's ID, the connection's Group becomes the name of the first such
                    // shortcut. Example: with an rdm shortcut selected, (id1, Work, x) then (id1,
                    // Home, y) move connection id1 to Work.
                    if (favoriteDataSource.Any() && selectedShortcuts.Any(sc => sc.Item1 == connection.ID))
                    {
                        connection.Group = selectedShortcuts.First(sc => sc.Item1 == connection.ID).Item2;
                    }

                    engine.DataSource.SaveConnection(connection);
                }
            }
        }
        #endregion

        /// <summary>
        /// Display name of the all-favorites group: the lowercased label wrapped in angle brackets.
        /// </summary>
        public static string AllFavoritesName => "<" + UIResources.lbl_AllFavorites.ToLower() + ">";

        /// <summary>
        /// Quick-file data sources use the plain name; others append a dash and the data source
        /// name, for example the bracketed label followed by - Main for a source named Main.
        /// </summary>
        public static string GetAllShortcutName(ConnectionEngine engine)
        {
            if (engine.DataSource is QuickFileDataSource)
                return AllFavoritesName;

            return AllFavoritesName + " - " + engine.DataSource.Name;
        }

        #region Favorites

        /// <summary>
        /// Only the first selected shortcut decides whether the connection is its own favorite;
        /// FavoritesDataSource is set to the connection's data source name even when favorites are
        /// cleared, and the full selection is stored as the shortcut string.
        /// </summary>
        public static void AddFavorite(ConnectionEngine engine, Connection connection)
        {
            var scForm = new SpecialCommandForm(connection, engine.ConnectionIcons, new FavoriteCellRenderer()
            {
                DataSource = engine.DataSource,
                Icons = engine.ConnectionIcons,
                Engine = engine,
                User = engine.Context.User,
                HideSaveCredentialStatus = engine.DataSourceSettings.HideSaveCredentials,
                DefaultUsePersonalCredentials = engine.DefaultUsePersonalCredentials
            });

            if (scForm.Run() == (int)ResponseType.Ok)
            {
                var shc = scForm.SelectedShortcut;

                if (ArrayUtils.IsNullOrEmpty(shc))
                    return;

                if (shc[0].Item1 == Guid.Empty)
                    connection.MetaInformation.Favorites = Array.Empty<string>();
                else
                    connection.MetaInformation.Favorites = new[] { connection.ID.ToString() };

                connection.MetaInformation.FavoritesDataSource = new[] { connection.DataSourceName };
                connection.MetaInformation.Shortcuts = new ListToStringConverter<(Guid, string, string)>(RDMConvert.ToStrings).ConvertShortcut(shc);
                engine.DataSource.SaveConnection(connection);
            }
        }

        #endregion

        /// <summary>
        /// Wraps the group name in a Favorite and opens it with the same rules.
        /// </summary>
        public static void OpenFavorite(ConnectionEngine engine, string group, IConnectionSource source = null,
            OpenConnectionMode openConnectionMode = OpenConnectionMode.Default)
        {
            OpenFavorite(engine, new Favorite(group), source, openConnectionMode);
        }

        /// <summary>
        /// Opens every entry whose Group equals the favorite's name, leaving out child folders,
        /// entries the role cannot view and types without batch-edit support. Runner mode is kept
        /// and any other mode becomes Default. Without a source the data source is used, so each
        /// entry is reloaded by ID before connecting.
        /// </summary>
        public static void OpenFavorite(ConnectionEngine engine, Favorite favorite, IConnectionSource source = null, OpenConnectionMode openConnectionMode = OpenConnectionMode.Default)
        {
            var connections = engine.DataSource.ReadOnlyConnections.Where(c =>
                (c.ConnectionType != ConnectionType.Group || !c.IsChildLegacy) && c.Group == favorite.Name && engine.Role.CanView(c)).Where(c => ConnectionTypeManager.SupportBatchEdit(engine, c.ConnectionType, c.ConnectionSubType));

            var mode = openConnectionMode == OpenConnectionMode.Runner ? OpenConnectionMode.Runner : OpenConnectionMode.Default;

            OpenConnections(engine, source ?? engine.DataSource, connections.ToArray(), mode);
        }

        /// <summary>
        /// Applies the same entry filter as OpenFavorite and asks for Connect temporary access for
        /// all of them at once. True needs the authorization call to succeed and at least one entry
        /// to be Authorized; a null favorite or no matching entries give false.
        /// </summary>
        public static bool CanOpenFavorite(ConnectionEngine engine, Favorite favorite)
        {
            if (favorite == null)
                return false;

            var connections = engine.DataSource.ReadOnlyConnections.Where(c =>
                    (c.ConnectionType != ConnectionType.Group || !c.IsChildLegacy) && c.Group == favorite.Name && engine.Role.CanView(c))
                .Where(c => ConnectionTypeManager.SupportBatchEdit(engine, c.ConnectionType, c.ConnectionSubType)).ToArray();

            if (connections.Length == 0)
                return false;

            var req = connections.Select(x => new ConnectionAccessRequest(x.IDString, x.Group, x.ConnectionType,
                SecurityRoleRight.Connect, RequestType.Connect, x.SealState));

            var auth = TemporaryAccessManager.Authorize(engine, req.ToList(), throwException: false);

            return auth.Result && auth.Response.Any(x =>
                x.Value.ValidationResult == TemporaryAccessResult.Authorized);
        }

        /// <summary>
        /// Performs the save and remove actions of a SaveAsData inside one batch and waits for
        /// their tasks. With adjustSource, open meta information forms are first pointed at the
        /// action entries, and entries with open forms get their group reset from a map of ID to
        /// group. Refresh events are raised only when at least one action is Remove.
        /// </summary>
        public static void SaveAs(SaveAsData data, bool saveAs, bool adjustSource = false)
        {
            if (adjustSource)
            {
                // Need to adjust the source
                data.ConnectionActions //Lookup open form for the source connections to change
                    .Where(c => c.Action != SaveAsConnectionAction.SaveAsActionType.Remove && data.Engine.MetaInformationForm.ContainsKey(c.Entry.IDString))
                    .ForEach(c => data.Engine.MetaInformationForm[c.Entry.IDString].Connection = c.Entry);

                // dic maps entry ID to GroupMain for the first Save action per ID, then folder
                // entries overwrite that with their own Group, so a folder's Group stays unchanged
                // while other entries take GroupMain.
                var dic = new Dictionary<string, string>();

                // New group generated. Need to adjust the parent information for sub group
                // ex : Assuming the two group for childs exist. 'NewRoot' and 'NewRoot\NewGroup
                // We end with a group 'NewRoot' who doesnt know he is his own parent !!
                data.ConnectionActions.Where(c => c.Action == SaveAsConnectionAction.SaveAsActionType.Save)
                    .ForEach(a =>
                    {
                        a.Entry.ClearPasswordHistory();

                        // No need to force save on save as modification because we work on a temp data source

                        var id = a.Entry.ID;
                        if (!dic.ContainsKey(id.ToString()))
                            dic.Add(id.ToString(), a.Entry.GroupMain);
                    });

                data.ConnectionActions.Where(c => c.Action == SaveAsConnectionAction.SaveAsActionType.Save
                                                  && c.Entry.ConnectionType == ConnectionType.Group)
                    .ForEach(c => dic[c.Entry.ID.ToString()] = c.Entry.Group);

                data.ConnectionActions.Where(c => data.Engine.MetaInformationForm.ContainsKey(c.Entry.IDString) && dic.ContainsKey(c.Entry.IDString))
                    .ForEach(c =>
                    {
                        c.Entry.Group = dic[c.Entry.IDString];
                        data.Engine.MetaInformationForm[c.Entry.IDString].Connection = c.Entry;
                    });
            }

            using var scope = data.Engine.DataSource.BeginBatch(data.Engine);
            data.ConnectionActions.Select(c =>
                {
                    if (c.Action == SaveAsConnectionAction.SaveAsActionType.Save)
                    {
                        // Entries without a valid GUID ID get WhenSaveAs but are not saved.
                        WhenSaveAs(c.Entry);

                        if (!c.Entry.ID.IsValidGuid()) return null;

                        // When the entry has an open form, a clone is opened in it first and the
                        // save follows once that task completes; a null task from the form means
                        // no save. Without a form the entry is saved directly, with skipLog set.
                        return data.Engine.MetaInformationForm.ContainsKey(c.Entry.IDString)
                            ? data.Engine.OpenConnectionInForm(c.Entry.Clone(true, cloneOfflineFiles: true), saveAs)?.ContinueWith(
                                  _ =>
                                  {
                                      return ConnectionManager.SaveConnectionAsync(data.Engine.DataSource, c.Entry,
                                          skipLog: true);
                                  }).Unwrap()
                              ?? Task.CompletedTask
                            : ConnectionManager.SaveConnectionAsync(data.Engine.DataSource, c.Entry, skipLog: true);
                    }

                    if (c.Action == SaveAsConnectionAction.SaveAsActionType.Remove)
                        return data.Engine.DataSource.RemoveConnectionAsync(c.Entry);

                    // Action types other than Save and Remove only log a warning.
                    LogManager.LogWarning("Copy not implemented in this version");
                    return null;
                }).Where(task => task != null)
                .ForEach(t => t.Wait());

            // Example: two Save actions and no Remove return here without refresh events; adding
            // one Remove raises both events.
            if (data.ConnectionActions.All(c => c.Action != SaveAsConnectionAction.SaveAsActionType.Remove))
                return;

            EventManager.SendRaiseEvent(EventType.WillRefreshDataSource, data);
            EventManager.SendRaiseEvent(EventType.DidRefreshDataSource, data.Engine, data.Engine.DataSource);
        }


        /// <summary>
        /// Updates currentConnection when connectionChanged lists it among its related connections,
        /// using a substring match on the ID string. Browser and gateway types are left alone; an
        /// open editor receives a clone of the changed connection as context, otherwise the
        /// credential values are copied in the data source. Equal IDs, an empty related list or ID,
        /// or a match with alreadyVisitedConnection end without changes.
        /// </summary>
        public static void RecursiveRefreshOpenConnectionAndCopyCredentials(ConnectionEngine engine, Connection currentConnection, Connection connectionChanged, Connection alreadyVisitedConnection = null)
        {
            if (alreadyVisitedConnection == null)
                alreadyVisitedConnection = new Connection(engine);

            if (!alreadyVisitedConnection.ConnectRelatedConnection.IsValidGuid() &&
                connectionChanged.ConnectionType != ConnectionType.SSHGateway)
                return;

            if (currentConnection.ID == connectionChanged.ID)
                return;

            if (string.IsNullOrEmpty(connectionChanged.ConnectRelatedConnection) || string.IsNullOrEmpty(currentConnection.IDString))
                return;

            if (currentConnection.ID == alreadyVisitedConnection.ID)
                return;

            if (connectionChanged.ConnectRelatedConnection.Contains(currentConnection.IDString))
            {
                if (currentConnection.ConnectionType is ConnectionType.InternetExplorerTab or ConnectionType.ChromeTab or ConnectionType.FirefoxTab
                    or ConnectionType.IEKioskMode or ConnectionType.ChromeKioskMode or ConnectionType.FirefoxKioskMode or ConnectionType.TorServerKioskMode or ConnectionType.TorBrowserKioskMode
                    or ConnectionType.TorServerTab or ConnectionType.TorBrowserTab or ConnectionType.TorBrowser or ConnectionType.TorServer or ConnectionType.ChromiumPlaywright or ConnectionType.ChromiumPlaywrightKioskMode
                    or ConnectionType.WebBrowser or ConnectionType.WebBrowserKioskMode or ConnectionType.SSHGateway)
                    return;

                if (engine.FormExists(currentConnection))
                {
                    var form = engine.FormCollection.FirstOrDefault(c => c.Connection?.ID == currentConnection.ID);
                    form?.ConnectionUpdateContext(connectionChanged.Clone(false, false));
                }
                else
                {
                    engine.DataSource.CopyAllCredentialsValuesFromConnection(connectionChanged.RelatedConnectionsWithSelf(engine), currentConnection);
                }
            }
        }

        /// <summary>
        /// True only for a remote data source whose sync type is Sync.
        /// </summary>
        private static bool IsSyncDataSource(BaseConnectionDataSource dataSource)
        {
            return dataSource is RemoteDataSource { DataSourceSyncType: RemoteDataSourceSyncType.Sync };
        }

        /// <summary>
        /// Re-adds copied or moved connections under group: deletes oldConnections, fixes vault and
        /// credential links, adds the entries, restores their favorites, creates the target folder
        /// if missing and saves the entries through SaveAs(SaveAsData). A null entry in the list
        /// aborts before anything changes.
        /// </summary>
        public static void SaveAs(ConnectionEngine engine, IList<Connection> connections, string group, Connection[] oldConnections, string oldGroup = null)
        {
            if (connections.OrEmpty().Any(p => p == null))
                return;

            // Maps each connection's ID string to its GroupMain; GetUpdatedGroup returns the
            // mapped value for a matching key and the input string otherwise.
            Dictionary<string, string> groupMappings = new Dictionary<string, string>();
            foreach (var c in connections.OrEmpty())
            {
                groupMappings[c.ID.ToString()] = c.GroupMain;
            }

            Func<string, string> GetUpdatedGroup = g =>
            {
                if (groupMappings.ContainsKey(g))
                {
                    return groupMappings[g];
                }

                return g;
            };


            var newConnections = new List<Connection>();
            // The save target is the folder's item source when the current tree node is a
            // connections folder, else the data source; a folder source that does not implement
            // ISupportSave makes parent null.
            var parent = engine.DataSource.CurrentNode?.Tag is ConnectionsFolder folder ? folder.ConnectionItemSource as ISupportSave : engine.DataSource;

            group = parent is RemoteDataSource remoteDataSource ? remoteDataSource.Format(group) : group;

            var currentGroup = engine.GetCurrentGroupName();
            // On a remote target the group is first formatted, and a group equal to the current
            // group name, ignoring case, is cleared, which skips the folder creation and the final
            // SaveAs below.
            if (parent is RemoteDataSource && !string.IsNullOrWhiteSpace(group) && !string.IsNullOrWhiteSpace(currentGroup) && group.Equals(currentGroup, StringComparison.OrdinalIgnoreCase))
            {
                group = null;
            }

            EventManager.OnModifying(connections, Guid.Empty, ModificationStatus.List);
            using var handle = engine.DataSource.BeginBatch(engine);

            // Old connections are deleted inside the batch before the new ones are added.
            if (!ArrayUtils.IsNullOrEmpty(oldConnections))
                Array.ForEach(oldConnections, c =>
                    ConnectionManager.DeleteConnection(engine.DataSource, c, true, false));

            foreach (var s in connections)
            {
                // Vault entries keep their vault only when UseVault is set, and VaultID is
                // re-resolved against existing vaults (null when none matches). Without UseVault
                // an error is shown and the entry is left out of newConnections, which feed the
                // final save.
                if (s.IsVault && s.VaultID is not null)
                {
                    if(s.UseVault)
                    {
                        var connectionVault = engine.DataSource.AllVaultConnections.FirstOrDefault(x => x.ID.ToString() == s.VaultID);
                        s.VaultID = connectionVault?.ID.ToString();
                        newConnections.Add(s);
                    }
                    else
                    {
                        UIManager.ShowMessage(string.Format(Business.Properties.UIResources.AbortSaveConnectionWithoutVault, s.Name),
                            type: MessageType.Error,
                            reportProblem: false);
                    }
                }
                else if (ConnectionTypeManager.IsVaultConnection(s.ConnectionType, s.ConnectionSubType) && s.IsVault)
                {
                    s.IsVault = false;
                    newConnections.Add(s);
                }
                else
                {
                    // Credential links that no longer resolve turn the credential store off;
                    // resolved ones copy the credential values into the entry.
                    if (s.IsCredentialStore && s.IsCredentialConnection)
                    {
                        var credentialConnection = engine.DataSource.ReadOnlyConnections.FirstOrDefault(c =>
                            c.ID.ToString() == s.CredentialConnectionID);

                        if (credentialConnection is null)
                            s.IsCredentialStore = false;
                        else
                            s.Credentials.CopyCredentialValues(credentialConnection.Credentials);
                    }

                    newConnections.Add(s);
                }
            }

            // The whole input list is added, including entries left out of newConnections.
            engine.DataSource.AddRange(connections);

            // Each favorite reference is resolved to a Favorite. An unknown GUID reuses or creates
            // the all-favorites system group with that ID; any other unknown string creates a
            // system favorite named after it. The reference is then replaced by the ID of any
            // entry whose ID string or Group equals the favorite's name (the last match wins), and
            // the entry is saved.
            foreach (var t in connections.Where(c => c.MetaInformation.HasFavorites).ToArray())
            {
                for (int i = 0; i < t.MetaInformation.Favorites.Length; i++)
                {
                    var favorite = engine.DataSource.ReadOnlyConnection(t.MetaInformation.Favorites[i]) as Favorite;

                    if (favorite == null)
                    {
                        if (Guid.TryParse(t.MetaInformation.Favorites[i], out Guid df))
                        {

                            favorite = engine.DataSource.ReadOnlyConnections.FirstOrDefault(c =>
                                c.ConnectionType == ConnectionType.Favorite && c.Group == AllFavoritesName) as Favorite;

                            if (favorite == null)
                            {
                                var g = new Favorite
                                {
                                    ID = df,
                                    IsSystem = true,
                                    Name = AllFavoritesName,
                                    Group = AllFavoritesName,
                                    GroupToken = GroupToken.AllFavorites
                                };

                                engine.DataSource.Connections.Add(g);

                                ConnectionManager.SaveConnection(engine.DataSource, g);
                                favorite = g;
                            }
                        }
                        else
                        {
                            var g = new Favorite
                            {
                                IsSystem = true,
                                Name = t.MetaInformation.Favorites[i],
                                Group = t.MetaInformation.Favorites[i],
                            };

                            engine.DataSource.Connections.Add(g);

                            ConnectionManager.SaveConnection(engine.DataSource, g);
                            favorite = g;
                        }

          
                    }

                    if (favorite == null)
                        continue;

                    connections.Where(n => n != null && (n.IDString == favorite.Name || n.Group == favorite.Name))?.ForEach(
                        f =>
                        {
                            t.MetaInformation.Favorites[i] = f.IDString;
                            t.MetaInformation.FavoritesDataSource = new[]{engine.DataSource.ID.ToString()};
                        });

                    ConnectionManager.SaveConnection(engine.DataSource, t);
                }
            }

            ConnectionNodeMonitorHook.Instance.SuppressRestartOnNextChange();
            using var _ = engine.DataSource.BeginBatch(engine, connections);
            var needRefresh = false;

            // An empty group ends the method after the adds above, without SaveAs.
            if (!group.IsNullOrEmpty())
            {
                var newGroup = engine.DataSource.Find(group);
                // A missing target folder is announced, its folder entries from the list are
                // prepared and saved to parent, and the tree is refreshed at the end.
                if (newGroup == null)
                {
                    EventManager.OnModifying(new Folder { Group = group }, Guid.Empty, ModificationStatus.Add);

                    connections.Where(c => c.ConnectionType == ConnectionType.Group && c.Group.Equals(group))
                        .ForEach(WhenSaveAs);

                    ConnectionManager.SaveConnection(parent, connections.Where(c => c.ConnectionType == ConnectionType.Group && c.Group.Equals(group)).ToArray(), true, true);

                    needRefresh = true;
                }

                // Folder entries naming the target group itself are excluded from the actions;
                // each other entry gets Group from GetUpdatedGroup on its GroupMain, plus a
                // backslash and the name for folders. Example: a folder named Sub whose GroupMain
                // is Root, with no mapping for Root, becomes Root\Sub.
                var action = new SaveAsData()
                {
                    Parent = parent,
                    OldGroupName = oldGroup,
                    NewGroupName = group,
                    Engine = engine,
                    ConnectionActions = newConnections
                        .Where(connection =>
                            connection.ConnectionType != ConnectionType.Group || !connection.Group.Equals(group))
                        .Select(connection =>
                        {
                            connection.Group = GetUpdatedGroup(connection.GroupMain) + (connection.ConnectionType == ConnectionType.Group ? $"\\{connection.Name}" : "");

                            return new SaveAsConnectionAction()
                            {
                                Action = SaveAsConnectionAction.SaveAsActionType.Save,
                                Entry = connection
                            };
                        })
                        .ToArray(),
                };

                ActionManager.SaveAs(action, false, false);

                if (needRefresh)
                    ((TreeViewEngine)engine.ActionTreeNode)?.ForceRefresh();
            }

        }

        /// <summary>
        /// Exports the connections to folderPath joined with filename plus the Rdm file extension,
        /// with credentials, attachments, external attachments, documentation and related entries
        /// included and sessions only; no master key is set.
        /// </summary>
        public static void ExportToFile(ConnectionEngine engine, Connection[] connections, string folderPath, string filename)
        {
            var path = Path.Combine(folderPath, filename + FileExtension.Rdm.GetDescription());
            ImportExportService.ExportToRDMFile(engine, path, connections, new ConnectionExportSettings()
            {
                IncludeCredentials = true,
                IncludeAttachments = true,
                IncludeDocumentation = true,
                IncludeExternalAttachments = true,
                IncludeRelated = true,
                SessionsOnly = true
            });
        }
    }
}
