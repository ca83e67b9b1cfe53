/*
 * Applies a finished synchronization result to the connection store through an
 * ISynchronizerExecutionContext and returns the messages it produced. Each action is processed
 * category by category in a fixed order: connections added by item ID, deletions, moves into the
 * mismatch destination group, expirations, updates, and finally new connections with folders saved
 * first. All saving happens between BeginBatch and EndBatch, and progress is reported per
 * category. Each change is logged on the context and also appended to the returned
 * SyncConnectionLog. An exception stops the remaining work but is logged silently, and the batch
 * is still closed and the result post-processed.
 */
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

public class SynchronizerResultsProcessor
{
    /// <summary>
    /// Returns an empty log without touching the context unless every task completed, there is at
    /// least one action, and the context accepts the result. That early return also skips Refresh
    /// and PostProcessAction.
    /// </summary>
    public static SyncConnectionLog ProcessResult(ISynchronizerExecutionContext context, SyncConnectionResult result)
    {
        var log = new SyncConnectionLog();

        //Double check
        if (result.TaskCount != result.CompletedTaskCount || result.Actions.Length == 0 || !context.CanProcessResults(result))
            return log;

        // The batch opens only after the checks pass, so every path that begins a batch reaches
        // EndBatch in the finally block.
        context.BeginBatch();

        try
        {
            var totalActionCount = result.Actions.Length;
            var actionDone = 0;
            // The try wraps the whole loop, so an exception in one action abandons all later
            // actions as well.
            foreach (var action in result.Actions)
            {
                if (action.FoundConnections is { Length: > 0 }) log.AddMessage($"Found entries: {action.FoundConnections.Length}");
                actionDone++;

                var currentProgress = string.Empty;
                // The suffix appears only when there are several actions; for example, the second
                // of three gives " [2/3] - ". With a single action it stays empty.
                if (totalActionCount > 1) currentProgress = string.Format(" [{0}/{1}] - ", actionDone, totalActionCount);

                var total = action.AddedItemIDConnections.Length;
                var progress = 0;
                foreach (var newEntry in action.AddedItemIDConnections)
                {
                    progress++;

                    // progress counts from 1, so the last entry reports total out of total.
                    context.ShowProgress(Properties.UIResources.lblSynchronizer + " - " + Properties.UIResources.lblAdding + "..." + currentProgress, progress, total);

                    context.SaveConnection(newEntry);

                    var msg = string.Format(Properties.MsgResources.SyncAddedItemIDTo, context.GetNameExpanded(newEntry));
                    // These entries are logged on the added connection itself, whereas the other
                    // categories log on action.Source.
                    context.AddLog(newEntry, msg);
                    log.AddMessage(msg);
                }

                total = action.DeletedConnections.Length;
                progress = 0;
                foreach (var deleted in action.DeletedConnections)
                {
                    progress++;
                    context.ShowProgress(Properties.UIResources.lblSynchronizer + " - " + Properties.MsgResources.Deleting + currentProgress, progress, total);

                    // Without a legacy parent, the connection is deleted directly, and every
                    // sub-connection returned by GetSubConnections is deleted after it. The
                    // sub-connections are looked up before the parent is deleted.
                    if (deleted.TempConnectionData.ParentLegacy == null)
                    {
                        // Descend into sub connections and mark them as deleted too
                        var subConnections = context.GetSubConnections(deleted);

                        // Mark original to delete
                        context.DeleteConnection(deleted);

                        subConnections.ForEach(subConnection => { context.DeleteConnection(subConnection); });
                    }
                    else
                    {
                        // In legacy children mode, because children are not saved individually, we must not
                        // delete children but update the parent connection to flag the child as deleted
                        var deletedParent = deleted.TempConnectionData.ParentLegacy!;
                        deletedParent.RemoveChildLegacy(deleted);
                        // In this branch the child itself is never passed to DeleteConnection;
                        // only the saved parent reflects the removal.
                        context.SaveConnection(deletedParent);
                    }


                    // The message is logged on action.Source in both branches.
                    var msg = string.Format(Properties.MsgResources.SyncDeleted, context.GetNameExpanded(deleted));
                    context.AddLog(action.Source, msg);
                    log.AddMessage(msg);
                }

                total = action.MovedConnections.Length;
                progress = 0;
                foreach (var moved in action.MovedConnections)
                {
                    progress++;
                    context.ShowProgress(Properties.UIResources.lblSynchronizer + " - " + Properties.MsgResources.Moving + currentProgress, progress, total);

                    // Sub-connections are detached from their parent. Legacy children are detached
                    // as well and then removed from their legacy parent, which is saved. Other
                    // connections skip both steps.
                    if (moved.IsSubConnection) context.UnParentSubConnections(moved.ToSingleArray());

                    else if (moved.IsChildLegacy) //SubEntry with parent are saved as is...
                    {
                        // The ! only silences the nullable warning. The null check below still
                        // runs, and a missing parent means nothing is unparented or saved.
                        var parent = moved.TempConnectionData.ParentLegacy!;
                        if (parent != null)
                        {
                            context.UnParentSubConnections(moved.ToSingleArray());

                            parent.RemoveChildLegacy(moved);
                            context.SaveConnection(parent);
                        }
                    }

                    var destinationGroup = string.Empty;
                    // This reads moved.Group and moved.Groups before moved.Group is overwritten
                    // below. With a mismatch group of "Orphans", a folder whose Group is "A" goes
                    // to "Orphans\A". An entry with Groups ["A", "B\C"] gets
                    // "Orphans\A;Orphans\B\C". An entry with no groups gets an empty string.
                    if (moved.ConnectionType == ConnectionType.Group)
                    {
                        destinationGroup = action.Source.Sync.EntryMismatchDestinationGroup + "\\" + moved.Group;
                    }
                    else
                    {
                        foreach (var group in moved.Groups)
                            if (string.IsNullOrEmpty(destinationGroup))
                                destinationGroup = action.Source.Sync.EntryMismatchDestinationGroup + "\\" + group;
                            else
                                destinationGroup = destinationGroup + ";" + action.Source.Sync.EntryMismatchDestinationGroup + "\\" + group;
                    }

                    moved.Group = destinationGroup;

                    // Cleared on moved entries before they are saved, as it is on expired entries
                    // below.
                    moved.CreationSource = string.Empty;

                    context.SaveConnection(moved);

                    var msg = string.Format(Properties.MsgResources.SyncMovedTo, context.GetNameExpanded(moved), action.Source.Sync.EntryMismatchDestinationGroup);
                    // Any placeholder left by the destination group
                    // text is filled with the name.
                    msg = msg.Replace("{0}", context.GetNameExpanded(moved));
                    context.AddLog(action.Source, msg);
                    log.AddMessage(msg);
                }

                total = action.ExpiredConnections.Length;
                progress = 0;
                foreach (var expired in action.ExpiredConnections)
                {
                    progress++;
                    context.ShowProgress(Properties.UIResources.lblSynchronizer + " - " + Properties.UIResources.lblExpiring + "..." + currentProgress, progress, total);

                    expired.CreationSource = string.Empty;
                    // Status receives a fixed identifier string. StatusMessage takes the source's
                    // custom expiration text when it is set, and otherwise the default resource
                    // text.
                    expired.Status = "{7B926104-9C7E-4c91-BDAC-DFCCC36B8D70}";
                    if (string.IsNullOrEmpty(action.Source.Sync.EntryMismatchExpirationMessage))
                        expired.StatusMessage = Properties.MsgResources.ThisEntryIsExpired;
                    else
                        expired.StatusMessage = action.Source.Sync.EntryMismatchExpirationMessage;

                    context.SaveConnection(expired);

                    var msg = string.Format(Properties.MsgResources.SyncExpired, context.GetNameExpanded(expired));
                    context.AddLog(action.Source, msg);
                    log.AddMessage(msg);
                }

                total = action.UpdatedConnections.Length;
                progress = 0;
                foreach (var update in action.UpdatedConnections)
                {
                    progress++;
                    context.ShowProgress(Properties.UIResources.lblSynchronizer + " - " + Properties.UIResources.lblUpdating + "..." + currentProgress, progress, total);

                    // Updated connections are saved as they arrive; no fields are changed here.
                    context.SaveConnection(update);

                    var msg = string.Format(Properties.MsgResources.SyncUpdated, context.GetNameExpanded(update));

                    context.AddLog(action.Source, msg);
                    log.AddMessage(msg);
                }

                //We need to save folders first
                var sortedFolderFirst = action.NewConnections.OrderByDescending(c => c.ConnectionType == ConnectionType.Group).ThenBy(c => c.ConnectionType).ToArray();
                if (context.IsMassSavingAllowed()) // Mass saving in the net can cause some issue, so in this case we will save one by one.
                {
                    // The bulk path sends every entry to one SaveConnections call and shows an
                    // indeterminate wait indicator. Unlike the one-by-one path, it does not skip
                    // duplicate folders and does not set OfflineAction.
                    context.ShowWaitProgress(Properties.UIResources.lblSynchronizer + " - " + Properties.MsgResources.Saving);
                    context.SaveConnections(sortedFolderFirst);
                    foreach (var connection in sortedFolderFirst)
                    {
                        var msg = string.Format(Properties.MsgResources.SyncAdded, context.GetNameExpanded(connection));
                        context.AddLog(action.Source, msg);
                        log.AddMessage(msg);
                    }
                }
                else
                {
                    total = sortedFolderFirst.Length;
                    progress = 0;
                    foreach (var newEntry in sortedFolderFirst)
                    {
                        progress++;
                        context.ShowProgress(Properties.UIResources.lblSynchronizer + " - " + Properties.MsgResources.Saving + currentProgress, progress, total);

                        if (newEntry.ConnectionType == ConnectionType.Group) // If we have multiple folder with same group name, this will force RDM to merge them.
                            if (context.IsGroupDuplicate(newEntry))
                                continue;

                        // Only non-duplicates reach this point; a skipped duplicate folder is
                        // neither saved nor logged.
                        newEntry.OfflineAction = OfflineAction.Auto;
                        context.SaveConnection(newEntry);

                        var msg = string.Format(Properties.MsgResources.SyncAdded, context.GetNameExpanded(newEntry));
                        context.AddLog(action.Source, msg);
                        log.AddMessage(msg);
                    }
                }

                // Progress is hidden after each action, and the finally block hides it again in
                // case an exception skipped this call.
                context.HideProgress();
            }
        }
        catch (Exception ex)
        {
            // The error is logged but not rethrown, so the caller still receives the log with
            // every message added before the failure.
            context.LogSilentError(ex);
        }
        finally
        {
            // Runs after both success and failure: the batch opened by BeginBatch is closed,
            // progress is hidden, and PostProcessAction receives the result.
            context.EndBatch();
            context.HideProgress();
            context.PostProcessAction(result);
        }

        // Reached after success and after a caught error, but not after the early return.
        context.Refresh();
        return log;
    }
}
