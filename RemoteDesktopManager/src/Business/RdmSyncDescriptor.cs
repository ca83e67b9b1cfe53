/*
 * Synchronizes entries from .rdm files. A sync connection points either at one file or at a
 * folder. CreateConnections expands environment variables in that path and hands each file to
 * ImportFromRdm, which reads the entries with the sync's password and appends them to a shared
 * list. In folder mode, the files that imported cleanly are then moved or deleted according to the
 * after-sync action. Errors are logged and, unless the sync is silent, shown to the user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RdmSyncDescriptor : SyncTypeDescriptor
    {
        public RdmSyncDescriptor()
            : base(Properties.BusinessResources.SyncConnectionType_RDM, SyncConnectionType.RDM, SvgNames.Sync)
        { }
        /// <summary>
        /// Header that LogDebug uses to tag this descriptor's debug messages.
        /// </summary>
        protected override string DebugHeader => "RdmSyncDescriptor";

        /// <summary>
        /// Reads one file and appends its entries to connections. Errors are logged and shown
        /// unless the sync is silent, and are never rethrown, so a bad file adds nothing and the
        /// caller carries on. Returns false when the file failed.
        /// </summary>
        public static bool ImportFromRdm(ConnectionEngine engine, string fileName, Connection connection, List<Connection> connections)
        {
            // A missing engine or sync connection counts as a failure, so in folder mode that file
            // is neither moved nor deleted afterwards.
            if (engine == null || connection == null)
            {
                return false;
            }

            try
            {
                // The sync connection's own password is passed to the reader. ToList runs only
                // when the reader returns a sequence; otherwise list stays null.
                List<Connection> list = ImportExportManager.ReadConnectionsFromRDMFile(fileName, connection.Sync.Password)?.ToList();

                // A null or empty result is a success with nothing added, so an empty file still
                // qualifies for move or delete.
                if (ArrayUtils.IsNullOrEmpty(list))
                {
                    return true;
                }

                BaseConnectionDataSource ds = engine.DataSource;

                // All IDs in the file are checked together against the data source, taking the
                // user's administrator status into account. One rejected ID rejects the whole file
                // before any entry is added.
                if (!ds.PreValidateImportedIDsForMoveVaultViolations(engine, list.Select(x => x.ID).ToList(),
                        engine.Context.IsAdministrator))
                {
                    LogManager.LogSilentErrorWithoutErrorHandling(new InvalidOperationException(Properties.MsgResources
                        .WeAreUnableToSynchronizingTheseEntriesDueToTheIDsAlreadyExisting));

                    if (!connection.Sync.IsSilent)
                    {
                        UIManager.ShowMessage(Properties.MsgResources
                            .WeAreUnableToSynchronizingTheseEntriesDueToTheIDsAlreadyExisting);
                    }

                    return false;
                }

                // The batch wraps only the additions, and the finally makes EndBatch run even if
                // adding an entry throws.
                ds.BeginBatch();

                try
                {
                    foreach (Connection creation in list)
                    {
                        // Each entry is tagged with the sync connection's ID as its creation
                        // source. Its own group is combined with the sync's destination group
                        // through FileUtils.Combine.
                        creation.CreationSource = connection.IDString;
                        creation.Group = FileUtils.Combine(connection.Sync.DestinationGroup, creation.Group);

                        connections.Add(creation);
                    }
                }
                finally
                {
                    ds.EndBatch();
                }

                // The view refresh goes through ThreadManager.Invoke and happens once per
                // successfully imported file.
                ThreadManager.Invoke((Action)UIManager.RefreshView, false, false);
            }
            catch (Exception err)
            {
                LogManager.LogSilentError(err, true);

                if (!connection.Sync.IsSilent)
                {
                    UIManager.ShowErrorMessage(Properties.MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                }

                return false;
            }

            return true;
        }

        public override (Connection[] connections, bool error) CreateConnections(ConnectionEngine engine, Connection syncConnection)
        {
            // Missing arguments give an empty result without the error flag.
            if (engine == null || syncConnection == null)
            {
                return (Array.Empty<Connection>(), false);
            }

            List<Connection> connections = new();

            LogDebug(nameof(CreateConnections), $"Creating connections");

            // FileName holds the file in FileToFolder mode and the folder in the other mode.
            string path = VariableManager.ExpandEnvironmentVariables(syncConnection.Sync.FileName);

            // In single-file mode, a failed import still returns the error flag as false, because
            // the failure was already reported inside ImportFromRdm. No after-sync action runs in
            // this mode.
            if (syncConnection.Sync.SynchronizationMode == SynchronizationMode.FileToFolder)
            {
                ImportFromRdm(engine, path, syncConnection, connections);
                return (connections.ToArray(), false);
            }

            // Collects only the files that imported successfully; these are the only candidates
            // for the after-sync move or delete.
            List<string> oldConnectionFiles = new List<string>();

            try
            {
                // Only files directly in the folder that match *.rdm are read. Only files imported
                // without error are moved or deleted.
                foreach (string file in Directory.GetFiles(path, "*.rdm"))
                {
                    if (ImportFromRdm(engine, file, syncConnection, connections))
                    {
                        oldConnectionFiles.Add(file);
                    }
                }
            }
            catch (Exception err)
            {
                LogManager.LogSilentErrorWithoutErrorHandling(err);

                if (!syncConnection.Sync.IsSilent)
                {
                    UIManager.ShowErrorMessage(Properties.MsgResources
                        .AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);

                    return (Array.Empty<Connection>(), true);
                }
            }

            // Reached only in folder mode. Any action value other than Move or Delete leaves the
            // files in place.
            switch (syncConnection.Sync.AfterSynchronizationAction)
            {
                case AfterSynchronizationAction.Move:

                    try
                    {
                        // The destination folder is created when it does not exist yet.
                        if (!FileUtils.IsDirectory(syncConnection.Sync.AfterSynchronizationMovePath))
                        {
                            FileUtils.CreateDirectory(syncConnection.Sync.AfterSynchronizationMovePath, false);
                        }

                        // The target is the move folder plus the file's name: a move path C:\Done
                        // and a file C:\In\a.rdm give C:\Done\a.rdm. File.Move throws if the
                        // target exists, which stops the ForEach and leaves the remaining files
                        // where they were.
                        oldConnectionFiles.ForEach(f =>
                            File.Move(f, syncConnection.Sync.AfterSynchronizationMovePath + "\\" + FileUtils.GetFileName(f)));
                    }
                    catch (Exception err)
                    {
                        LogManager.LogSilentErrorWithoutErrorHandling(err);

                        if (!syncConnection.Sync.IsSilent)
                        {
                            UIManager.ShowErrorMessage(Properties.MsgResources
                                .AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                        }
                    }

                    break;

                case AfterSynchronizationAction.Delete:

                    try
                    {
                        // Deletion stops at the first file that throws, and the files after it
                        // stay in the folder.
                        oldConnectionFiles.ForEach(File.Delete);
                    }
                    catch (Exception err)
                    {
                        LogManager.LogSilentErrorWithoutErrorHandling(err);

                        if (!syncConnection.Sync.IsSilent)
                        {
                            UIManager.ShowErrorMessage(Properties.MsgResources
                                .AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                        }
                    }

                    break;
            }

            return (connections.ToArray(), false);
        }
        protected override bool ValidatePreSyncParameters(Connection connection)
        {
            // Only checks that a path is set; whether the file or folder exists is found out
            // during the sync itself.
            return !string.IsNullOrEmpty(connection.Sync.FileName);
        }
    }
}
