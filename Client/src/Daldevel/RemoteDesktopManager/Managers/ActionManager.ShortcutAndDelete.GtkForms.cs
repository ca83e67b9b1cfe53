// Members of ActionManager moved whole from ActionManager.DataSourceAndAccount.cs (a GTK piece in the copies group), the GTK forms (SelectGroupWindow, BatchActionResultWindow, ExportDocumentationMarkdownWindow, GenericResultWindow): the macOS forms built are 024's src/Managers/ActionManager.MacEntries.cs.
using System;
using Client;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Azure.Security.KeyVault.Secrets;
using Daldevel.Cadeau;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connections;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Data.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Tools;
using Daldevel.RemoteDesktopManager.Update;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;
using Daldevel.Vnc.Linux;
using Gtk;
using Newtonsoft.Json;
using BatchActionResult = Daldevel.RemoteDesktopManager.Business.BatchActionResult;
using BatchActionResults = Daldevel.RemoteDesktopManager.Business.BatchActionResults;
using System.ComponentModel;
using Daldevel.RemoteDesktopManager.Data;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {
        public static void CreateGroupShortcut( IConnectionSource source )
        {
            if ( source == null )
            {
                return;
            }

            // At least an entry or a folder must be selected. The permission check below uses
            // whichever of the two applies.
            if ( source.CurrentConnection == null && source.CurrentGroupConnection == null )
            {
                return;
            }

            var engine = EngineCurrencyManager.EngineOrDefault(source.CurrentConnectionWithGroup);
            var result = engine.Security.CanEdit(source.CurrentConnectionWithGroup);

            if (!result.Result)
            {
                UIManager.ShowAccessDenied(result);
                return;
            }

            var addWindow = new Client.Windows.Select.SelectGroupWindow(false, false, false, true);
            var currentSource = EngineCurrencyManager.CurrentUIEngine.Connections;
            // The selection is captured now because the view refresh below may clear it. It is
            // reselected afterwards.
            var currentConnection = source.CurrentConnection;
            if (source.CurrentConnection != null)
            {
                addWindow.LoadConnectionList( source.CurrentConnection.Group, currentSource, true, false, false, ConnectionViewMode.Tree );
            }
            else
            {
                addWindow.LoadConnectionList( string.Empty, currentSource, true, false, false, ConnectionViewMode.Tree );
            }

            try
            { 
                // Any response other than this one ends the action without changes. The finally
                // block still disposes the window.
                if (addWindow.Run() != -5)
                {
                    return;
                }

                // An empty group means the root. Adding at the root needs root permission as well
                // as the group check that follows.
                if (string.IsNullOrEmpty(addWindow.CurrentGroup) && !RootConnectionManager.CanAddInRoot)
                {
                    UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot);
                    return;
                }

                result = engine.Security.CanAddInGroup(addWindow.CurrentGroup);

                if (!result.Result)
                {
                    UIManager.ShowAccessDenied(result);
                    return;
                }

                var actionResults = new BatchActionResults();

                ConnectionManager.DataSource.BeginBatch();

                try
                {
                    foreach (var cnx in source.CurrentConnections)
                    {
                        // Folders and virtual folders are skipped without a result entry, so they
                        // never appear in the report.
                        if (cnx.ConnectionType == ConnectionType.Group || cnx.ConnectionType == ConnectionType.VirtualGroup)
                        {
                            continue;
                        }

                        var actionResult = new BatchActionResult();

                        if (!engine.Security.EnableEdit(cnx))
                        {
                            actionResult.Status = BatchActionResultStatus.Error;
                            actionResult.Message = MsgResources.EditPermissionsAreRequiredToCreateAShortcutOfThisEntry;
                            actionResult.ConnectionId = cnx.ID;
                            actionResults.Add(actionResult);
                        }
                        else if (!engine.Security.EnableAdd(cnx, false))
                        {
                            actionResult.Status = BatchActionResultStatus.Error;
                            actionResult.Message = MsgResources.AddPermissionsAreRequiredInThisEntrysParentFolder;
                            actionResult.ConnectionId = cnx.ID;
                            actionResults.Add(actionResult);
                        }
                        else if (cnx.IsChildLegacy)
                        {
                            actionResult.Status = BatchActionResultStatus.Error;
                            actionResult.Message = MsgResources.AChildEntryCannotBeAShortcut;
                            actionResult.ConnectionId = cnx.ID;
                            actionResults.Add(actionResult);
                        }
                        else if (cnx.Groups.Contains(addWindow.CurrentGroup))
                        {
                            actionResult.Status = BatchActionResultStatus.Skip;
                            actionResult.Message = string.Format(MsgResources.XAlreadyContainsAShortcutOfX, addWindow.CurrentGroup, cnx.Name);
                            actionResult.ConnectionId = cnx.ID;
                            actionResults.Add(actionResult);
                        }
                        else
                        {
                            actionResult.Status = BatchActionResultStatus.Success;
                            actionResult.ConnectionId = cnx.ID;
                            actionResults.Add(actionResult);

                            // The target group is merged into the entry's group list. The entry is
                            // then saved with the UI engine's data source, not the engine found
                            // for the selection.
                            GroupConnectionTypeManager.MergeMultiGroups( cnx, addWindow.CurrentGroup );
                            ConnectionManager.SaveConnection(EngineCurrencyManager.CurrentUIEngine.DataSource, cnx, null, true, true);

                            LogManager.LogConnectionShortcutAdded(cnx);
                        }
                    }
                }
                finally
                {
                    // EndBatch runs even when a save throws. The result window appears only when
                    // there are errors or skips. Successes alone show nothing.
                    ConnectionManager.DataSource.EndBatch();

                    if (actionResults.ErrorCount + actionResults.SkipCount > 0)
                    {
                        using (var actionResultWindow = new Client.Windows.Result.BatchActionResultWindow(actionResults))
                        {
                            actionResultWindow.Run();
                        }
                    }
                }

                source.RefreshView(false);

                if (currentConnection != null)
                    UIManager.FrmMain.SelectConnection(currentConnection);
            }
            finally
            {
                addWindow.Dispose();
            }
        }

        public static void DeleteConnections(IConnectionSource source)
        {
            Connection[] connections;
            if ( string.IsNullOrEmpty( FilterManager.Filter ) )
            {
                // Entries are ordered first, then folders, because the descending key gives
                // non-groups 1 and groups 0. Ties are sorted by GroupMain. Changing this order
                // changes whether a folder is deleted before or after the entries inside it.
                connections = source.CurrentConnectionsWithGroups
                    .OrderByDescending( t => t.ConnectionType == ConnectionType.Group ? 0 : 1 )
                    .ThenBy(c => c.GroupMain).ToArray();
            }
            else
            {
                // With a filter active, the selection goes through the filter manager to get all
                // connections from the filtered list. It uses the same entries-before-folders
                // ordering as the unfiltered branch.
                connections = FilterManager
                    .GetAllConnectionsFromFilteredConnectionList( source.CurrentConnectionsWithGroups )
                    .OrderByDescending( t => t.ConnectionType == ConnectionType.Group ? 0 : 1 )
                    .ThenBy( c => c.GroupMain ).ToArray();
            }

            if ( !UIManager.ShowYesNoQuestionMessage( GetExtendedConfirmationMessage( source, connections ) ) )
            {
                return;
            }

            // When nothing is selected, the view goes back to the local root with an empty group
            // after deletion.
            var group = string.Empty;
            var rootType = ConnectionRootType.Local;
            if (source.CurrentConnection != null)
            {
                group = source.CurrentConnection.GroupMain;
                rootType = ConnectionTypeService.GetConnectionRootType(source.CurrentConnection);
            }

            if (source.IsGroupSelected)
            {
                // When a folder is selected, the view moves to that folder's parent, because the
                // folder itself may no longer exist.
                group = ConnectionEngine.FindParentGroup( source.CurrentGroup );
            }

            var engine = EngineCurrencyManager.CurrentUIEngine;
            var dataSource = engine.DataSource;

            using (new UIBeginUpdate())
            {
                dataSource.BeginBatch();
                // The data source and repository are frozen for the whole batch. The finally block
                // resets the flag before EndBatch, so an exception cannot leave it set.
                DataSourceManager.DisableDataSourceAndRepositoryChanging = true;

                try
                {
                    var errors = new List<string>();

                    if (DataSourceManager.IsHub)
                    {
                        var deleteResults = new List<Guid>();
                        var connectionsToDelete = new List<Connection>();

                        foreach (var cnx in connections)
                        {
                            var result = EngineCurrencyManager.EngineOrDefault(cnx).Security.CanDelete(cnx);

                            if (!result.Result)
                            {
                                errors.Add(cnx.Name + ": " + UIManager.GetAccessDeniedMessage(result, false));
                                continue;
                            }

                            connectionsToDelete.Add(cnx);
                        }

                        var connectionsBatch = new List<Connection>();
                        for (var i = 1; i <= connectionsToDelete.Count; i++)
                        {
                            // The loop counts from 1 so that i is the number of entries gathered
                            // so far. A batch is sent every 100 entries and once more for the
                            // remainder. For example, 250 entries go out as calls of 100, 100 and
                            // 50.
                            var connectionToDelete = connectionsToDelete[i - 1];
                            connectionsBatch.Add(connectionToDelete);

                            if (i % 100 == 0 || i == connectionsToDelete.Count)
                            {
                                UIManager.ShowWaitProgress(MsgResources.Deleting);
                                // Each returned Guid is taken as an entry that failed to delete.
                                // It is reported below, not treated as a success.
                                deleteResults.AddRange(dataSource.DeleteConnectionsBatch(connectionsBatch.ToArray()));
                                connectionsBatch.Clear();
                            }
                        }

                        if (deleteResults.Any())
                        {
                            foreach (var failedDelete in deleteResults)
                            {
                                // The ID is looked up among connectionsToDelete because only those
                                // entries were sent. Entries refused by CanDelete were already
                                // reported above.
                                errors.Add(connectionsToDelete.First(c => c.ID == failedDelete).Name + ": " + MsgResources.UnableToDeleteEntry);
                            }
                        }

                        UIManager.HideWaitProgress();
                    }
                    else
                    {
                        var atLeastOneDelete = false;
                        UIManager.ShowWaitProgress(MsgResources.Deleting);
                        foreach (var cnx in connections)
                        {
                            var result = EngineCurrencyManager.EngineOrDefault(cnx).Security.CanDelete(cnx);

                            if (!result.Result)
                            {
                                errors.Add(cnx.Name + ": " + UIManager.GetAccessDeniedMessage(result, false));
                                continue;
                            }

                            // A legacy child is not deleted here. It is detached from its parent,
                            // and the parent is saved in its place.
                            if (cnx.ParentLegacy != null)
                            {
                                var parent = cnx.ParentLegacy;
                                parent.RemoveChildLegacy(cnx);
                                ConnectionManager.SaveConnection(dataSource, parent, null, true, true);
                            }
                            else if (cnx.Groups.Length > 1)
                            {
                                // The default is No, so a user who is not an admin or vault owner
                                // deletes only this entry. Cancel from the dialog leaves the entry
                                // untouched.
                                var choice = DialogResult.No;

                                // Without virtual groups, this is always true. With them, the
                                // entry's main group must resolve to a real folder in the current
                                // engine, private vault or data source, before the choice dialog
                                // is offered.
                                var isAllowedVirtualGroups = !engine.DataSourceSettings.AllowVirtualGroups ||
                                                             (PrivateConnectionManager.IsCurrent ?
                                                                EngineCurrencyManager.PrivateVaultEngine.FindConnectionGroup( cnx.GroupMain, true ) :
                                                                EngineCurrencyManager.DataSourceEngine.FindConnectionGroup( cnx.GroupMain, true ) ) != null;

                                if (engine.IsAdminOrVaultOwner && isAllowedVirtualGroups)
                                {
                                    // The wait progress is hidden so the modal question is not
                                    // covered. It is shown again right after the dialog.
                                    UIManager.HideWaitProgress();
                                    choice = UIManager.ShowYesNoCancelMessage(ImageManager.GetLargeImage(cnx),
                                        string.Format(MsgResources.TheEntryXHasShortcutsItIsInYDifferentGroupsYouHaveToChooseToDeleteTheSelectedEntryOrAllOfThem, cnx.Name, cnx.Groups.Length),
                                        UIResources.butDeleteThemAll, UIResources.butDeleteOnlyThisEntry, UIResources.lblCancel);
                                }

                                UIManager.ShowWaitProgress(MsgResources.Deleting);
                                if (choice == DialogResult.Yes)
                                {
                                    // Yes means delete them all, going by the button order of the
                                    // dialog. The || keeps atLeastOneDelete true once any delete
                                    // has succeeded.
                                    atLeastOneDelete = ConnectionManager.DeleteConnectionShortcut(dataSource, cnx) || atLeastOneDelete;
                                }
                                else if (choice == DialogResult.No)
                                {
                                    atLeastOneDelete = ConnectionManager.DeleteConnection(dataSource, cnx) || atLeastOneDelete;
                                }
                            }
                            else
                            {
                                atLeastOneDelete = ConnectionManager.DeleteConnection(dataSource, cnx) || atLeastOneDelete;
                            }

                            UIManager.ShowWaitProgress(MsgResources.Deleting);
                        }
                    }

                    if (errors.Any())
                    {
                        var batchActionResults = new BatchActionResults();
                        foreach (var error in errors.ToArray())
                        {
                            batchActionResults.Add(new BatchActionResult {Message = error, Status = BatchActionResultStatus.Error});
                        }
                        using (var resultWindow = new Client.Windows.Result.BatchActionResultWindow(batchActionResults))
                        {
                            resultWindow.Run();
                        }
                    }

                    UIManager.HideWaitProgress();
                }
                finally
                {
                    DataSourceManager.DisableDataSourceAndRepositoryChanging = false;
                    dataSource.EndBatch();
                }
            }

            source.SelectGroup(group, rootType);
        }

        public static void ExportDocumentationToMarkdown(IConnectionSource source,bool exportAll = false)
        {
            Connection[] connections;
            var engine = EngineCurrencyManager.EngineOrDefault(source.CurrentConnection);
            if (exportAll)
                connections = PrivateConnectionManager.IsCurrent ? PrivateConnectionManager.Connections :ConnectionManager.Connections;
            else
            {
                connections = source.CurrentConnectionsWithGroups;
            
            }
            var documentationSavedSuccessCount = 0;
            // Nothing is exported when there are no connections, including null. The export window
            // never opens.
            if (connections == null || connections.Length < 1)
                return;

            // Without the export right, or without admin or vault-owner status, the method returns
            // silently unless the private vault is current.
            if (!engine.Role.CanExport && !PrivateConnectionManager.IsCurrent) //PFM are allowed to export
                return;

            if (!engine.DataSource.Handbook.IsSupported)
                return;

            if (!engine.IsAdminOrVaultOwner && !PrivateConnectionManager.IsCurrent) //PFM are allowed to export
                return;

            using (var win = new Client.Windows.Export.ExportDocumentationMarkdownWindow())
            {
                var response = win.Run();
                if (response == (int)ResponseType.Cancel || response == (int)ResponseType.DeleteEvent)
                    return;

                var failedAttachment = new List<AttachmentItem>();
                var failedHandbook = new List<ConnectionHandbookPage>();
                var failedString = string.Empty;

                foreach (var connection in connections)
                {
                    var connectionName = FileManager.ReplaceInvalidChars(connection.Name);
                    var folderPath = win.Filename;
                    var groupMain = connection.GetGroupMainWithParent();
                    if (!string.IsNullOrEmpty(groupMain))
                    {
                        // The entry's group path is appended under the chosen folder. A "/"
                        // separator is added only when the folder does not already end with one.
                        if (!folderPath.EndsWith("/"))
                            folderPath = folderPath +"/"+ groupMain;
                        else
                            folderPath = folderPath + groupMain;
                    }
                    if (win.ExportImages)
                    {
                        var attachmentItems = ConnectionManager.DataSource.Attachment
                        .GetPrivateAttachments(connection, PrivateAttachmentType.Image).ToArray();
                        foreach (var attachmentItem in attachmentItems)
                        {
                            if (AttachmentManager.ExportFileToDestination(attachmentItem, folderPath, connectionName))
                                continue;
                            failedAttachment.Add(attachmentItem);

                        }
                    }
                    // The export is logged only for entries where at least one page was written.
                    // Image failures alone do not stop the log.
                    bool isExported = false;
                    var pages = ConnectionManager.DataSource.Handbook.GetHandbookPages(connection);
                    foreach (var page in pages)
                    {
                        if (HandbookManager.ExportFileToDestination(HandbookManager.ChangeImagesToRelativePathForExport(page.Data, connection), page, folderPath, connectionName))
                        {
                            // The success count covers handbook pages only. Failures count both
                            // pages and images.
                            documentationSavedSuccessCount++;
                            isExported = true;
                        }
                        else
                        {
                            failedHandbook.Add(page);
                        }
                        
                    }

                    if (isExported)
                        LogManager.LogConnectionDocumentationExported(connection, EngineCurrencyManager.EngineOrDefault(connection));
                }

                foreach (var page in failedHandbook)
                {
                    failedString += page.DisplayName + " " + UIResources.lblFailed + "\n";
                }

                if (failedAttachment.Count > 0)
                {
                    foreach (var attachmentItem in failedAttachment)
                    {
                        failedString += attachmentItem.Filename + " " + UIResources.lblFailed + "\n";
                    }
                }
                
                using (var resultWindow = new Client.Windows.Result.GenericResultWindow(ImageResources.RibbonExportLarge, UIResources.gbDocumentationExportResult, string.Empty,
                    documentationSavedSuccessCount,
                    failedAttachment.Count + failedHandbook.Count, failedString, false, false, true))
                {
                    resultWindow.Run();
                }
            }
        }
    }
}
