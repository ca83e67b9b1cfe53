/*
 * Imports entries from .rdm files as synchronization results. CreateConnections imports either one
 * given file or every .rdm file in a directory, then may move or delete the directory files whose
 * import succeeded. ImportFromRdm reads and validates the entries, stamps each with the sync
 * entry's ID and destination group, and appends it to the caller's list. It reports failure only
 * through lastImportFailed, which CreateConnections reads right after each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

public class RDMSynchronizer : SynchronizerBase
{
    /// <summary>
    /// Kept apart from the base Context because reading .rdm files and checking IDs need this wider
    /// interface.
    /// </summary>
    private readonly IRDMSynchronizerExecutionContext rdmSynchronizerExecutionContext;

    /// <summary>
    /// ImportFromRdm resets this on entry. It becomes true only after an ID conflict or an
    /// exception, so an empty file still counts as a success.
    /// </summary>
    private bool lastImportFailed;

    public RDMSynchronizer(IRDMSynchronizerExecutionContext rdmSynchronizerExecutionContext)
        : base(rdmSynchronizerExecutionContext, SyncConnectionType.RDMFile)
    {
        this.rdmSynchronizerExecutionContext = rdmSynchronizerExecutionContext;
    }

    public override (Connection[], bool) CreateConnections(Connection syncConnection)
    {
        var createdConnections = new List<Connection>();

        this.LogDebug(nameof(this.CreateConnections), "Creating connections");
        // In SpecifyFile mode this path names a file; otherwise it names a directory that is
        // searched for *.rdm files.
        var path = this.Context.ExpandEnvironmentVariables(syncConnection.Sync.FileName);
        if (syncConnection.Sync.SynchronizationMode == SynchronizationMode.SpecifyFile)
        {
            // A single-file import never runs the move or delete action, and it returns no error
            // flag even when the import failed.
            this.ImportFromRdm(path, syncConnection, createdConnections);

            return (createdConnections.ToArray(), false);
        }

        // Only files that were imported without error are added to paths, so the move or delete below
        // touches only those files.
        var paths = new List<string>();
        try
        {
            // If enumeration or an import throws, the non-silent path discards everything gathered
            // so far. In silent mode the method still runs the after-sync action, on the files
            // collected before the error.
            foreach (var srcPath in Directory.GetFiles(path, "*.rdm"))
            {
                this.ImportFromRdm(srcPath, syncConnection, createdConnections);
                if (!this.lastImportFailed)
                {
                    paths.Add(srcPath);
                }
            }
        }
        catch (Exception ex)
        {
            this.Context.LogSilentErrorWithoutErrorHandling(ex);
            if (!syncConnection.Sync.IsSilent)
            {
                this.Context.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);

                return ([], true);
            }
        }

        // Any action other than Move or Delete leaves the files in place.
        switch (syncConnection.Sync.AfterSynchronizationAction)
        {
            case AfterSynchronizationAction.Move:
                try
                {
                    if (!FileUtils.IsDirectory(syncConnection.Sync.AfterSynchronizationMovePath))
                    {
                        FileUtils.CreateDirectory(syncConnection.Sync.AfterSynchronizationMovePath);
                    }

                    foreach (var srcPath in paths)
                    {
                        // The first file that fails to move ends the loop, so the remaining files
                        // stay where they are.
                        File.Move(srcPath, Path.Combine(syncConnection.Sync.AfterSynchronizationMovePath, FileUtils.GetFileName(srcPath)));
                    }
                }
                catch (Exception ex)
                {
                    this.Context.LogSilentErrorWithoutErrorHandling(ex);
                    if (!syncConnection.Sync.IsSilent)
                    {
                        this.Context.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                    }
                }
                break;
            case AfterSynchronizationAction.Delete:
                try
                {
                    foreach (var srcPath in paths)
                    {
                        // The first failed delete ends the loop, so the later files are kept.
                        File.Delete(srcPath);
                    }
                }
                catch (Exception ex)
                {
                    this.Context.LogSilentErrorWithoutErrorHandling(ex);
                    if (!syncConnection.Sync.IsSilent)
                    {
                        this.Context.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
                    }
                }
                break;
        }

        return (createdConnections.ToArray(), false);
    }

    public void ImportFromRdm(string fileName, Connection connection, List<Connection> connections)
    {
        this.lastImportFailed = false;
        try
        {
            this.Context.ShowWaitProgress(string.Format(MsgResources.FetchingX, UIResources.lblEntries.ToInlineLower()));

            var resultConnections = this.rdmSynchronizerExecutionContext.ReadConnectionsFromRDMFile(fileName, connection.Sync.Password)
                .ToList();

            // An empty result returns without marking failure, so that file is still moved or
            // deleted.
            if (ArrayUtils.IsNullOrEmpty(resultConnections))
            {
                this.Context.HideProgress();
                return;
            }

            var connectionIds = resultConnections.Select(x => x.ID).ToList();
            // One conflicting ID rejects the whole file, and none of its entries are added.
            if (!this.rdmSynchronizerExecutionContext.PreValidateImportedIDsForMoveVaultViolations(connectionIds))
            {
                this.Context.HideProgress();
                this.lastImportFailed = true;
                this.Context.ShowErrorMessage(MsgResources.WeAreUnableToSynchronizingTheseEntriesDueToTheIDsAlreadyExisting);

                return;
            }

            this.Context.BeginBatch();

            try
            {
                foreach (var current in resultConnections)
                {
                    // Each entry records the sync entry's ID as its creation source.
                    current.CreationSource = connection.IDString;

                    // The entry's own group is nested under the destination group.
                    current.Group = FileUtils.Combine(connection.Sync.DestinationGroup, current.Group);

                    connections.Add(current);
                }
            }
            finally
            {
                // Progress is hidden here; the early returns above hide it themselves.
                this.Context.HideProgress();
                this.Context.EndBatch();
            }

            // The refresh runs only when the entries were added without an exception.
            this.Context.Refresh();
        }
        catch (Exception ex)
        {
            // If adding throws, the finally above has already ended the batch before control
            // reaches this point.
            this.Context.HideProgress();
            this.lastImportFailed = true;
            this.Context.LogSilentError(ex);
            if (!connection.Sync.IsSilent)
            {
                this.Context.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheExecutionLog);
            }
        }
    }

    public override bool ValidatePreSyncParameters(Connection connection)
    {
        // Only a file or folder name is required before synchronizing.
        return !string.IsNullOrEmpty(connection.Sync.FileName);
    }
}
