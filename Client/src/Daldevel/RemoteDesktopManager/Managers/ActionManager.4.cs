/*
 * Carries out user-triggered actions on connection entries: closing a session, collapsing the
 * tree, copying host names, URLs, user names, passwords and other fields to the clipboard, adding
 * entries to a further group as shortcuts, deleting entries, and opening the data source settings
 * and permissions windows. Most copy actions follow the same path: resolve the engine, swap the
 * entry for the one returned by DoRefreshBeforeCopyFromEntry, run permission and support checks,
 * then copy and show a tray tooltip. Shortcut creation and deletion wrap their writes in a
 * BeginBatch/EndBatch pair released in a finally block. Both collect per-entry outcomes into
 * BatchActionResults shown in a result window.
 */
using Client;
using Client.Properties;
using Client.Windows;
using Client.Windows.Main;
using Client.Windows.Result;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using MessageBox = Client.Windows.MessageBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static partial class ActionManager
    {

        public static void CloseConnection(ConnectionEngine engine, Connection connection)
        {
            // The connection is closed first, then the pause runs, and the dashboard refresh comes
            // last, so the refresh sees the state after the close.
            ConnectionManager.CloseConnection(engine, connection);
            Thread.Sleep(120); //force a delay, the parent-child is done too fast and the connected screen in the dashbord stay the parent
            UIService.FrmMain.RefreshDashboard();
        }


        public static void CollapseAll(ITreeConnectionSource owner)
        {
            // A null owner, such as when no tree is current, makes this a no-op.
            if (owner != null)
            {
                owner.CollapseAll();
            }
        }


        public static void CollapseAllInCurrentTreeView()
        {
            ActionManager.CollapseAll(UIManager.CurrentTreeConnectionSource);
        }

        public static void CopyCustomField(ConnectionEngine engine, Connection connection, int index)
        {
            // The engine is passed by ref, so this call can replace the engine that every later
            // step in the method uses.
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            // The entry returned here replaces the argument, so every later check and the copy
            // itself run against that instance.
            connection = DoRefreshBeforeCopyFromEntry(engine, null, connection);
            if (!CanCopyCustom(engine, connection))
            {
                return;
            }

            // A custom field is copied only if the password-copy check also passes, in addition to
            // the custom-copy check above.
            if (!CanCopyPassword(engine, connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(engine, connection))
            {
                return;
            }

            CopyConnectionCustom(engine, connection, index);
        }

        public static bool CopyDomain(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            connection = DoRefreshBeforeCopyFromEntry(engine, null, connection);
            // Data entries use their own domain path; every other type goes through the connection
            // domain path, and its result is returned as is.
            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                return CopyDataEntryDomain(engine, connection);
            }
            else
            {
                return CopyConnectionDomain(engine, connection);
            }
        }

        public static bool CopyHostName(ConnectionEngine engine, Connection[] connections)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            // A failed up-front check on the whole array returns false before any entry is
            // refreshed or copied.
            if (!CanCopyHostName(connections))
            {
                return false;
            }

            // The separator starts empty and becomes a new line after the first name is appended,
            // so the names are joined without a leading or trailing break. For hosts a and b the
            // text is a, new line, b.
            var hostNames = string.Empty;
            var separator = string.Empty;
            foreach (var conn in connections)
            {
                var connClone = DoRefreshBeforeCopyFromEntry(engine, null, conn);
                connClone = connClone.Copy(); //required, will update the credentials prompt and will introduct the update back! 
                // Data entries, credentials, folders and meta connections are skipped, so they add
                // nothing to the copied text.
                if (!(connClone.ConnectionType == ConnectionType.DataEntry || connClone.ConnectionType == ConnectionType.Credential || connClone.ConnectionType == ConnectionType.Folder || connClone.ConnectionType == ConnectionType.MetaConnection))
                {
                    // A host name is extracted only when ProcessStatus returns true for the cloned
                    // entry; an empty result from ExtractHostName is not appended and leaves the
                    // separator unchanged.
                    if (ConnectionStatusUIManager.ProcessStatus(engine, connClone, false))
                    {
                        var hostName = ConnectionManager.ExtractHostName(engine, connClone, false);
                        if (!string.IsNullOrEmpty(hostName))
                        {
                            hostNames += separator + hostName;
                            separator = Environment.NewLine;
                        }
                    }
                }
            }

            // The clipboard copy runs even when no host name was collected. A failed copy returns
            // false without showing a tooltip.
            if (ClipboardManager.Copy(engine, hostNames, false, true))
            {
                // The plural message is chosen when the text holds a new line, which happens only
                // once at least two names were appended.
                TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, hostNames.Contains(Environment.NewLine) ? MsgResources.HostNamesWereCopiedInTheClipboard : MsgResources.HostNameWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyUrl, ImagePaletteType.ErDarkLarge2));
            }
            else
            {
                return false;
            }

            // After a successful copy, the result still reports false when the collected text is
            // empty.
            return !string.IsNullOrEmpty(hostNames);
        }

        public static bool CopyPassword(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            connection = DoRefreshBeforeCopyFromEntry(engine, null, connection);
            // Groups, data entries and credentials take the entry password path; every other type
            // uses the connection password path.
            switch (connection.ConnectionType)
            {
                case ConnectionType.Group:
                case ConnectionType.DataEntry:
                case ConnectionType.Credential:
                    return DoCopyEntryPassword(engine, connection);
                default:
                    return CopyConnectionPassword(engine, connection);
            }
        }

        public static void CopySerial(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            connection = DoRefreshBeforeCopyFromEntry(engine, null, connection);
            if (!CanCopySerial(engine, connection))
            {
                return;
            }

            // After the checks pass, only data entries are copied; other types leave the method
            // without doing anything.
            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                DoCopyEntrySerial(engine, connection);

            }
        }

        public static void CopyUrl(ConnectionEngine engine, Connection connection)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            connection = DoRefreshBeforeCopyFromEntry(engine, null, connection);
            if (!CanCopyUrl(engine, connection))
            {
                return;
            }

            if (!ConnectionTypeService.IsSupported(engine, connection))
            {
                return;
            }

            // The URL is extracted and copied only if ProcessStatus succeeds. The tooltip appears
            // only after the clipboard copy reports success.
            if (ConnectionStatusUIManager.ProcessStatus(engine, connection, false))
            {
                var url = ConnectionManager.ExtractUrl(engine, connection, true);
                if (ClipboardManager.Copy(engine, url, false, true))
                {
                    TrayNotifierService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UrlWasCopiedInTheClipboard, ImageResources.GetSvgLargeImage(SvgNames.CopyUrl, ImagePaletteType.ErDarkLarge2));
                }
            }
        }

        public static bool CopyUserName(ConnectionEngine engine, Connection connection, OpenSessionComment prompt = null)
        {
            connection = DoRefreshBeforeCopyFromEntry(engine, null, connection);
            // Data entries use their own user-name path, which takes the connection before the
            // engine. All other types use the connection path, and both receive the optional
            // prompt.
            if (connection.ConnectionType == ConnectionType.DataEntry)
            {
                return CopyDataEntryUserName(connection, engine, prompt);
            }
            else
            {
                return CopyConnectionUserName(engine, connection, prompt);
            }
        }

        public static bool CopyUserNameAndPassword(ConnectionEngine engine, Connection connection, bool needBothPermissions = false)
        {
            connection = DoRefreshBeforeCopyFromEntry(engine, null, connection);
            var canCopyUsername = CanCopyUserName(engine, connection);
            var canCopyPassword = CanCopyPassword(engine, connection);

            // Returns false when neither value may be copied, or when both are required and either
            // is denied. For example, with needBothPermissions true, user name allowed and
            // password denied, nothing is copied.
            if ((!canCopyUsername && !canCopyPassword) || (needBothPermissions && (!canCopyUsername || !canCopyPassword)))
            {
                return false;
            }

            // Only one permission holds here, so just the allowed value is copied, and true is
            // returned whatever that copy reports.
            if (!canCopyUsername)
            {
                CopyPassword(engine, connection);
                return true;
            }

            if (!canCopyPassword)
            {
                CopyUserName(engine, connection);
                return true;
            }

            // Both values are allowed: groups and credentials use the entry path, data entries the
            // data-entry path, and all other types the connection path.
            switch (connection.ConnectionType)
            {
                case ConnectionType.Group:
                case ConnectionType.Credential:
                    return CopyEntryUserNameAndPassword(engine, connection);
                case ConnectionType.DataEntry:
                    return CopyDataEntryUserNameAndPassword(engine, connection);
                default:
                    return CopyConnectionUserNamePassword(engine, connection);
            }
        }

        public static void CreateGroupShortcut(ConnectionEngine engine, IConnectionSource source)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);

            if (source == null)
            {
                return;
            }
            
            // This function add multiple connections to a same group as Group
            // The code exclude the case where the list contains a folder.

            if (source.CurrentConnection == null && source.CurrentGroupConnection == null)
            {
                return;
            }

            // Edit permission is checked on the current entry together with its group; a denial
            // shows the reason and ends the action before any window opens.
            var currentResult = engine.Security.CanEdit(source.CurrentConnectionWithGroup);
            if (!currentResult.Result)
            {
                UIManager.ShowAccessDenied(currentResult);
                return;
            }

            SelectGroupWindow form = new(engine, false, false, false, true);
            var connections = engine.Connections;
            // The group list offered in the picker is narrowed relative to the current connection
            // before it is loaded.
            connections = GroupConnectionManager.GetAvailableGroups(engine, connections, source.CurrentConnection);
            // The current entry is kept so it can be selected again after the view refreshes at
            // the end.
            var currentItem = source.CurrentConnection;
            if (source.CurrentConnection != null)
            {
                // The picker starts on the current entry's group when there is one; otherwise it
                // is loaded with an empty group.
                form.LoadConnectionList(source.CurrentConnection.Group, connections, true, false, false, ConnectionViewMode.General);
            }
            else
            {
                form.LoadConnectionList(string.Empty, connections, true, false, false, ConnectionViewMode.General);
            }

            try
            {
                var result = form.Run();
                if (result == Client.Window.OK)
                {

                    // With no group chosen, the role must allow adding in root; otherwise an error
                    // is shown and nothing is changed.
                    if (string.IsNullOrEmpty(form.CurrentGroup) && !engine.Role.CanAddInRoot)
                    {
                        UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedInRoot, null);
                        return;
                    }

                    // Add permission in the chosen group is checked once for the whole selection
                    // before any entry is touched.
                    currentResult = engine.Security.CanAddInGroup(form.CurrentGroup);
                    if (!currentResult.Result)
                    {
                        UIManager.ShowAccessDenied(currentResult);
                        return;
                    }

                    // Each processed entry adds exactly one result: Error, Skipped or Success.
                    BatchActionResults syncResults = new();

                    // Every save in the loop runs inside this batch, and the finally block always
                    // ends it, even if a save throws.
                    ConnectionManager.DataSource.BeginBatch(engine);
                    try
                    {
                        foreach (var connection in source.CurrentConnections)
                        {
                            // Groups and meta credentials are passed over without any result being
                            // recorded, so they never appear in the result window.
                            if (connection.ConnectionType != ConnectionType.Group && connection.ConnectionType != ConnectionType.MetaCredential)
                            {
                                var cqrResult = new BatchActionResult();
                                // Checks run in order: edit rights, add rights, legacy-child
                                // status, then an existing link to the target group. The first
                                // failure records its result and moves on to the next entry.
                                if (!engine.Security.EnableEdit(connection))
                                {
                                    cqrResult.Status = BatchActionResultStatus.Error;
                                    cqrResult.Message = MsgResources.EditPermissionsAreRequiredToCreateAShortcutOfThisEntry;
                                    cqrResult.ConnectionId = connection.ID;
                                    syncResults.Add(cqrResult);
                                    continue;
                                }

                                if (!engine.Security.EnableAdd(connection))
                                {
                                    cqrResult.Status = BatchActionResultStatus.Error;
                                    cqrResult.Message = MsgResources.AddPermissionsAreRequiredInThisEntrysParentFolder;
                                    cqrResult.ConnectionId = connection.ID;
                                    syncResults.Add(cqrResult);
                                    continue;
                                }

                                if (connection.IsChildLegacy)
                                {
                                    cqrResult.Status = BatchActionResultStatus.Error;
                                    cqrResult.Message = MsgResources.AChildEntryCannotBeAShortcut;
                                    cqrResult.ConnectionId = connection.ID;
                                    syncResults.Add(cqrResult);
                                    continue;
                                }

                                // An entry already in the target group counts as Skipped, not as
                                // an error.
                                if (connection.Groups.Contains(form.CurrentGroup))
                                {
                                    cqrResult.Status = BatchActionResultStatus.Skipped;
                                    cqrResult.Message = string.Format(MsgResources.XAlreadyContainsAShortcutOfX, form.CurrentGroup, connection.Name);
                                    cqrResult.ConnectionId = connection.ID;
                                    syncResults.Add(cqrResult);
                                    continue;
                                }

                                // Success is recorded before the merge and save. The entry gains
                                // the target group, is saved, and a shortcut-added log entry is
                                // written.
                                cqrResult.Status = BatchActionResultStatus.Success;
                                cqrResult.ConnectionId = connection.ID;
                                syncResults.Add(cqrResult);
                                GroupConnectionTypeManager.MergeMultiGroups(connection, form.CurrentGroup);
                                ConnectionManager.SaveConnection(engine.DataSource, connection);
                                LogManager.LogConnectionShortcutAdded(engine, connection);
                            }
                        }
                    }
                    finally
                    {
                        ConnectionManager.DataSource.EndBatch(engine);
                        // The result window opens only when at least one entry failed or was
                        // skipped; all-success batches close silently.
                        if (syncResults.ErrorCount + syncResults.SkipCount > 0)
                        {
                            var syncResult = new BatchActionResultWindow(syncResults);
                            syncResult.Run();
                            syncResult.Dispose();
                        }
                    }


                    // The view is refreshed after the batch ends, and then the entry captured
                    // before the picker opened is reselected.
                    source.RefreshView();
                    if (currentItem != null)
                    {
                        UIManager.FrmMain.SelectConnection(currentItem);
                    }
                }
            }
            finally
            {
                form.Dispose();
            }

        }

        public static void CreateRDMOAccount(string campaign = null, string trackingCode = null, string utmId = null, string memberStatus = null)
        {
            // Opens a registration page through TrackingManager, passing the optional campaign,
            // tracking code, UTM id and member status along unchanged.
            TrackingManager.OpenUrl("https://login.daldevel.com/op/register", campaign, trackingCode, utmId, memberStatus);

        }

        public static void DeleteConnections(ConnectionEngine engine, IConnectionSource source)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            // With a filter active, the selection is expanded through FilterManager. Non-group
            // entries sort first, then groups, each ordered by main group. For example, an entry
            // and its folder become [entry, folder], so the entry is processed before its folder.
            var toBeDeleted = (string.IsNullOrEmpty(FilterManager.Filter) ? source.CurrentConnectionsWithGroups : FilterManager.GetAllConnectionsFromFilteredConnectionList(engine, source.CurrentConnectionsWithGroups)).OrderByDescending(t => t.ConnectionType == ConnectionType.Group ? 0 : 1).ThenBy(c => c.GroupMain).ToArray();

            // Nothing is deleted unless the user answers yes to the confirmation built from the
            // final list.
            if (!UIManager.ShowYesNoQuestionMessage(GetExtendedConfirmationMessage(engine, source, toBeDeleted)))
            {
                return;
            }

            // The selection is captured before deleting so the view can return to it. With a group
            // selected, its parent is used instead, since the group itself may be deleted.
            var initialGroup = string.Empty;
            ConnectionRootType initialSelectionType = ConnectionRootType.All;
            if (source.CurrentConnection != null)
            {
                initialGroup = source.CurrentConnection.GroupMain;
                initialSelectionType = ConnectionTypeManager.GetConnectionRootType(source.CurrentConnection);
            }
            if (source.IsGroupSelected)
            {
                initialGroup = ConnectionEngine.FindParentGroup(source.CurrentGroup);
            }

            var dataSource = engine.DataSource;

            using (new UIBeginUpdate())
            {
                dataSource.BeginBatch(engine);
                // The flag stays set for the whole deletion. The finally block clears it before
                // ending the batch.
                DataSourceManager.DisableDataSourceAndRepositoryChanging = true;

                try
                {
                    // Connection states are refreshed before any checkout information is read in
                    // the loops below.
                    ConnectionStateManager.RefreshConnectionStates(engine);
                    List<string> errorFailures = [];
                    // Only the first checkout lookup may prompt; the flag is cleared right after
                    // that call.
                    bool prompt = true;

                    // Hub data sources delete in server batches. Entries without delete rights are
                    // filtered out first and reported as errors.
                    if (DataSourceManager.IsHub)
                    {
                        List<Guid> failedIds = [];
                        List<Connection> connections = [];
                        foreach (Connection connection in toBeDeleted)
                        {
                            CanSaveResult security = engine.Security.CanDelete(connection);
                            if (!security.Result)
                            {
                                errorFailures.Add(connection.Name + ": " + UIManager.GetAccessDeniedMessage(security, false));
                                continue;
                            }

                            connections.Add(connection);
                        }

                        List<Connection> batch = [];
                        // The counter is 1-based so that i % 100 closes a batch every 100 entries,
                        // and the final partial batch closes at the last index. With 250 allowed
                        // entries, batches of 100, 100 and 50 are sent.
                        for (int i = 1; i <= connections.Count; i++)
                        {
                            Connection connection = connections[i - 1];
                            batch.Add(connection);

                            if (i % 100 == 0 || i == connections.Count)
                            {
                                UIManager.ShowWaitProgress(MsgResources.Deleting);

                                // The batch list is copied into an array before it is cleared, and
                                // the IDs returned for each batch are collected as failures.
                                failedIds.AddRange(dataSource.DeleteConnectionsBatch([.. batch]));
                                batch.Clear();
                            }
                        }

                        if (failedIds.Any())
                        {
                            foreach (Guid failedDelete in failedIds)
                            {
                                // Each failed ID is mapped back to its entry by ID to produce a
                                // named failure message.
                                errorFailures.Add(connections.First(c => c.ID == failedDelete).Name + ": " + MsgResources.UnableToDeleteEntry);
                            }
                        }

                        UIManager.HideWaitProgress();

                    }
                    else
                    {
                        bool updated = false;
                        UIManager.ShowWaitProgress(MsgResources.Deleting);

                        foreach (Connection connection in toBeDeleted)
                        {
                            CanSaveResult security = engine.Security.CanDelete(connection);
                            if (!security.Result)
                            {
                                errorFailures.Add(connection.Name + ": " + UIManager.GetAccessDeniedMessage(security, false));
                                continue;
                            }

                            // A legacy child is not deleted on its own: it is removed from its
                            // parent, and the parent is saved.
                            if (connection.ParentLegacy != null)
                            {
                                var parent = connection.ParentLegacy;
                                parent.RemoveChildLegacy(connection);
                                ConnectionManager.SaveConnection(dataSource, parent);
                                UIManager.ShowWaitProgress(MsgResources.Deleting);
                                continue;
                            }

                            CheckoutInfo checkoutInfo;
                            checkoutInfo = ConnectionStateManager.GetCheckoutInfo(engine, connection, prompt);
                            prompt = false;
                            //Not possible to check if children are checkout. We deny the deletion of the group, they must none of there children checkout
                            if (ConnectionDefinitionManager.IsGroupType(connection, false))
                            {
                                bool foundCheckedOutEntry = false;
                                foreach (Connection connectionInGroup in toBeDeleted)
                                {
                                    if (connectionInGroup.GroupMain == connection.GroupMain && !ConnectionDefinitionManager.IsGroupType(connectionInGroup, false) && ConnectionStateManager.GetCheckoutInfo(engine, connectionInGroup, false).IsCheckedOut)
                                    {
                                        foundCheckedOutEntry = true;
                                        break;
                                    }
                                }

                                if (foundCheckedOutEntry)
                                {
                                    errorFailures.Add(String.Format(MsgResources.FolderXWasNotDeletedBecauseItContainsCheckedOutEntries, connection.Name));
                                    continue;
                                }
                                else
                                {
                                    ConnectionManager.DeleteConnection(engine, connection);
                                }
                            }
                            else if (connection.Groups.Length > 1)
                            {
                                if (!ConnectionStateManager.VerifyCheckOutBeforeAction(engine, connection, true))
                                {
                                    continue;
                                }
                                // No is the default, so users who are not shown the dialog get a
                                // plain DeleteConnection. The dialog is offered only to admins or
                                // vault owners when virtual groups are off or the main group is
                                // found.
                                DialogResult result = DialogResult.No;
                                var isInRoot = !engine.DataSourceSettings.AllowVirtualGroups || engine.FindConnectionGroup(connection.GroupMain, true) != null;
                                if (engine.IsAdminOrVaultOwner && isInRoot)
                                {
                                    // The wait progress is hidden while the question is shown and
                                    // shown again right after the dialog closes.
                                    UIManager.HideWaitProgress();
                                    result = UIManager.ShowYesNoCancelMessage(ImageManager.GetLargeImage(engine, connection), String.Format(MsgResources.TheEntryXHasShortcutsItIsInYDifferentGroupsYouHaveToChooseToDeleteTheSelectedEntryOrAllOfThem, connection.Name, connection.Groups.Length), UIResources.butDeleteThemAll, UIResources.butDeleteOnlyThisEntry, UIResources.lblCancel);
                                }
                                UIManager.ShowWaitProgress(MsgResources.Deleting);
                                // Yes calls DeleteConnectionShortcut and No calls
                                // DeleteConnection; Cancel matches neither case, so the entry is
                                // left as it is.
                                switch (result)
                                {
                                    case DialogResult.Yes:
                                        // The delete call sits left of the OR so it always runs; a
                                        // true value already in updated cannot short-circuit it.
                                        updated = ConnectionManager.DeleteConnectionShortcut(engine, connection) || updated;
                                        break;
                                    case DialogResult.No:
                                        updated = ConnectionManager.DeleteConnection(engine, connection) || updated;
                                        break;
                                }
                            }
                            else
                            {
                                // A checked-out entry in a single group is refused and reported,
                                // using the checkout info read earlier in this iteration.
                                if (checkoutInfo.IsCheckedOut)
                                {
                                    errorFailures.Add(String.Format(MsgResources.EntryXWasNotDeletedBecauseItIsCheckedOut, connection.Name));
                                    continue;
                                }

                                updated = ConnectionManager.DeleteConnection(engine, connection) || updated;
                            }

                            UIManager.ShowWaitProgress(MsgResources.Deleting);
                        }
                    }


                    // Messages from both the hub and non-hub paths are gathered into one error
                    // result window.
                    if (errorFailures.Any())
                    {
                        var errors = new BatchActionResults();
                        foreach (var error in errorFailures.ToArray())
                        {
                            errors.Add(new BatchActionResult()
                            {
                                Message = error,
                                Status = BatchActionResultStatus.Error
                            });
                        }
                        var closeSession = new BatchActionResultWindow(errors);               
                        closeSession.Run(); 
                        closeSession.Dispose();
                    }

                    UIManager.HideWaitProgress();
                }
                finally
                {
                    DataSourceManager.DisableDataSourceAndRepositoryChanging = false;
                    dataSource.EndBatch(engine);
                }
            }

            // The selection is restored only after the batch has ended and the flag has been
            // cleared.
            source.SelectGroup(initialGroup, initialSelectionType);
        }

        public static void DataSourceSystemSettings(ConnectionEngine engine, DataSourceSettingsSections dataSourceSettingsOpenedSection = DataSourceSettingsSections.Undefined)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            using (DataSourceSettingsWindow form = new(engine))
            {
                // The section must be set before Run so the window opens on it. The Undefined
                // default is passed through as is.
                form.OpenedSection = dataSourceSettingsOpenedSection;
                if (form.Run() != Client.Window.OK)
                {
                    return;
                }
                
                // Options are saved and data sources reloaded only when the window closes with OK.
                // The form is disposed by the using block on every path.
                OptionManager.SaveOptions(false);
                UIManager.FrmMain.RefreshDataSources();
            }
        }

        public static void DataSourceSystemPermissions()
        {
            // This window gets its engine from EngineCurrencyManager.DataSourceEngine, not from a
            // caller argument.
            using var form = new DataSourcePermissionsWindow(EngineCurrencyManager.DataSourceEngine);
            if (form.Run() != Client.Window.OK)
            {
                return;
            }

            UIManager.FrmMain.RefreshDataSources();
        }

        public static void DoPromptRefreshAllVaults(ConnectionEngine engine)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);
            // An offline engine or one that is not ready ends the action without a refresh.
            if (engine.IsOffline || !engine.IsReady)
            {
                return;
            }

            // The refresh runs only when the data source's security reports that prompting for all
            // vaults on startup is supported. It is then handed to ThreadManager.Invoke with its
            // flag set to false.
            if (ConnectionManager.DataSource.Security.IsPromptRefreshAllVaultsOnStartupSupported)
            {
                ThreadManager.Invoke(delegate
                {
                    ActionManager.RefreshAllVaults(engine, false);
                });
            }
        }
    }
}
