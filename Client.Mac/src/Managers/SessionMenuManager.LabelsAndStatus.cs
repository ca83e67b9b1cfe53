/*
 * Drives the session context menu: it sets item captions and visibility from the current
 * selection, enables or disables edit actions from permission and offline state, and handles
 * clicks for session tools, sorting, playlists, statuses and folder import. Each click handler
 * exposed to AppKit through an Export selector forwards to an overload that takes object and
 * EventArgs, and that overload does the work. The handlers read the selection from Source each
 * time they run and refresh the view or connections after they change data. The label and state
 * methods only assign menu item properties and use no state of their own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using AppKit;
using Foundation;

using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        #region Private Methods
        /// <summary>
        /// Checks the edit-information permission on each connection in order. It stops at the
        /// first denial, shows that denial's access-denied message and returns false. A null or
        /// empty array also returns false, so an empty selection never counts as valid.
        /// </summary>
        private bool ValidateBatchEditInformation(Business.Connection[] connections)
        {
            if (connections.IsNullOrEmpty()) return false;

            foreach (var c in connections)
            {
                var result = SecurityManager.CanEditInformation(c);
                if (!result.Result)
                {
                    Kernel.UIService.ShowErrorMessage(Kernel.UIService.GetAccessDeniedMessage(result));
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Methods events
        /// <summary>
        /// The Export selector lets the AppKit menu call this handler; it passes the real sender on
        /// because the tool to run is read from the sender's Tag.
        /// </summary>
        [Export("SessionTool_Click:")]
        private void SessionTool_Click(NSObject sender)
        {
            SessionTool_Click(sender, EventArgs.Empty);
        }
        /// <summary>
        /// Runs the tool stored in the menu item's Tag. A tool run inside a group whose type is not
        /// MultiRemoteDesktopConnection goes straight to the current connection. Otherwise the tool
        /// runs on the selected connections that can show it: an error if there are none, a direct
        /// run if there is one, and a selection sheet if there are several.
        /// </summary>
        private void SessionTool_Click(object sender, EventArgs e)
        {                        
            var mnu = sender as Client.IToolStripMenuItem;
            if (mnu == null) return;

            var currentConnection = Source.CurrentConnection;
            var currentConnectionGroup = Source.CurrentConnectionWithGroup;
            var currentConnections = Source.CurrentConnections;

            var tool = mnu.Tag as Business.Connection;
            
            if (tool == null)
                return;

            // Only console tools flagged to prompt ask for a command line, and cancelling that
            // sheet runs nothing.
            if (tool.Tools.ConnectionType == SessionToolConnectionType.Console)
            {
                if (tool.Terminal.PromptForCommandLine)
                {
                    PromptCommandLineViewController controller = new PromptCommandLineViewController(tool.CommandLine);

                    if (DialogHelper.RunSheetForController(controller) != System.Windows.Forms.DialogResult.OK)
                        return;

                    // The edited command line is set on the result of Clone, not on the tool held
                    // in the menu Tag, so the next click starts again from the stored command
                    // line.
                    tool = tool.Clone(false, false);
                    tool.CommandLine = controller.CommandLine;
                }
            }

            // A null group falls through to the batch path below, as does a
            // MultiRemoteDesktopConnection group.
            if (currentConnectionGroup != null && currentConnectionGroup.ConnectionType != ConnectionType.MultiRemoteDesktopConnection)
            {
                ActionManager.ExecuteMacroScript(currentConnection, tool);
                return;
            }
            
            var connectionList = new List<Business.Connection>();
            foreach (var connection in currentConnections)
            {
                if (SessionToolManager.IsSessionToolVisible(connection, tool))
                {
                    connectionList.Add(connection);
                }
            }

            if (connectionList.Count == 0)
            {
                Kernel.UIService.ShowErrorMessage(Properties.MsgResources.NoValidConnectionFound);
                return;
            }

            // With a single eligible connection the selection sheet would offer no real choice, so
            // the batch runs at once.
            if (connectionList.Count == 1)
            {
                ActionManager.ExecuteMacroScriptBatch(connectionList.ToArray(), tool);
                return;
            }   

            SelectBatchMacroScriptSessionsViewController controller2 = new SelectBatchMacroScriptSessionsViewController(tool.Name, connectionList.ToArray());
            if (DialogHelper.RunSheetForController(controller2) != System.Windows.Forms.DialogResult.OK)
                return;

            ActionManager.ExecuteMacroScriptBatch(controller2.SelectedConnections, tool);
        }
        #endregion

        /// <summary>
        /// Set the Controls Label correctly (Plural)
        /// </summary>
        private void SetControlLabels(Business.Connection[] currentConnections, Business.ConnectionControlStates states)
        {
            // The playlist items start visible and are hidden below only when one item or none is
            // selected.
            MnuPlayList.Visible = VisiblePlayListOption();
            MnuCreatePlayList.Visible = true;
            MnuAddToPlayList.Visible = true;

            // A selected root counts as non-group here, so it gets the plain Edit caption.
            if (states.IsGroupSelected && !states.IsRootSelected)
            {
                MnuEditConnection.Text = Properties.UIResources.mnuEditConnection_Group;
                MnuEditConnectionOverride.Text = Properties.UIResources.mnuEditConnectionOverride;
                MnuEditConnectionLocalOverride.Text = Properties.UIResources.mnuEditConnectionLocalOverride;
            }
            else
            {
                MnuEditConnection.Text = Properties.UIResources.mnuEditConnection;
                MnuEditConnectionOverride.Text = Properties.UIResources.mnuEditConnectionOverride;
                MnuEditConnectionLocalOverride.Text = Properties.UIResources.mnuEditConnectionLocalOverride;
            }

            var selectedConnectionCount = currentConnections.Length;
            // Counts selected connections that OpenedConnectionManager does not report as open;
            // only the group multi-select Open caption uses this count.
            var notOpenConnectionsCount = (from c in currentConnections where OpenedConnectionManager.IsOpened(c) == false select c).Count();
        
            if (selectedConnectionCount > 1)
            {
                MnuSaveAsTemplate.Text = Properties.UIResources.mnuSaveAsTemplateGroup;
                MnuAddToPlayList.Text = string.Format(Properties.UIResources.mnuAddToPlayList_MultiSelect, selectedConnectionCount);
                MnuAddToPlayList.Visible = true;

                if (states.IsGroupSelected)
                {
                    MnuOpenConnection.Text = string.Format(Properties.UIResources.mnuOpenConnection_GroupMultiSelect, notOpenConnectionsCount);
                    MnuDeleteConnection.Text = string.Format(Properties.UIResources.mnuDeleteConnection_GroupMultiSelect, selectedConnectionCount);
                    MnuRenameConnection.Text = Properties.UIResources.mnuRenameConnection_Group;
                    MnuExportRDMConnection.Text = Properties.UIResources.mnuExportRDMConnection_Group;
                }
                else
                {
                    MnuOpenConnection.Text = string.Format(Properties.UIResources.mnuOpenConnection_MultiSelect, selectedConnectionCount);
                    MnuDeleteConnection.Text = string.Format(Properties.UIResources.mnuDeleteConnection_MultiSelect, selectedConnectionCount);
                    MnuRenameConnection.Text = Properties.UIResources.mnuRenameConnection;
                    MnuExportRDMConnection.Text = string.Format(Properties.UIResources.mnuExportRDMConnection_MultiSelect, selectedConnectionCount);
                }
            }
            else
            {
                MnuSaveAsTemplate.Text = Properties.UIResources.mnuSaveAsTemplate;
                MnuOpenConnection.Text = Properties.UIResources.mnuOpenConnection;
                MnuExportRDMConnection.Text = Properties.UIResources.mnuExportRDMConnection;

                // Create and Add to playlist stay visible for exactly one selected item and are
                // hidden when nothing is selected.
                MnuCreatePlayList.Visible = (selectedConnectionCount == 1);
                MnuAddToPlayList.Text = Properties.UIResources.mnuAddToPlayListOneEntry;
                MnuAddToPlayList.Visible = (selectedConnectionCount == 1);

                // An empty selection with a current group means the group itself is the target, so
                // Delete and Rename use the group captions.
                if ((selectedConnectionCount == 0) && (Source.CurrentGroupConnection != null))
                {
                    MnuDeleteConnection.Text = Properties.UIResources.mnuDeleteConnection_Group;
                    MnuRenameConnection.Text = Properties.UIResources.mnuRenameConnection_Group;
                }
                else
                {
                    MnuDeleteConnection.Text = Properties.UIResources.mnuDeleteConnection;
                    MnuRenameConnection.Text = Properties.UIResources.mnuRenameConnection;
                }
            }
        }

        /// <summary>
        /// Decides whether Edit and Properties can be used, and hides Edit for external
        /// repositories.
        /// </summary>
        private void SetControlStatesForEditAndPropertiesMenuItems(IConnectionSource connectionSource, Business.ConnectionControlStates states, bool enabledOffline,
            bool isActionAllowedByCheckOut, bool isActionAllowedInOfflineMode)
        {
            MnuEditConnection.Visible = !states.IsExternalRepository;

            bool isEditReadyForAction;

            // Because && binds tighter than ||, the middle term reads as "(single non-root, group
            // non-root, or root editable) and CanEdit, or root selected and root editable". The
            // whole test also needs a supported connection, enabledOffline, and a check-out that
            // allows the action, a selected group or an administrator. For example, a single
            // non-root connection with CanEdit, not checked out, selected by a non-administrator,
            // stays disabled.
            if (states.CurrentConnectionSupported && enabledOffline && (((states.IsSingle && !connectionSource.IsConnectionRootSelected) || (states.IsGroupSelected && !connectionSource.IsConnectionRootSelected) || (states.CanEditRoot)) && states.CanEdit || (connectionSource.IsConnectionRootSelected && states.CanEditRoot)) && (isActionAllowedByCheckOut || states.IsGroupSelected || SecurityManager.IsAdministrator))
                isEditReadyForAction = true;
            else
                isEditReadyForAction = false;

            // Offline mode can still veto the action even when every other test passed.
            isEditReadyForAction = isEditReadyForAction && isActionAllowedInOfflineMode;

            MnuEditConnection.Enabled = isEditReadyForAction;
            MnuProperties.Enabled = isEditReadyForAction;

            // Properties and its separator are shown or hidden together so that no separator is
            // left alone in the menu.
            var visible = VisiblePropertiesOption();
            SepProperties.Visible = visible;
            MnuProperties.Visible = visible;
        }

        #region SortEntries click
        [Export("SortEntriesClick:")]
        private void SortEntriesClick(NSObject sender)
        {
            SortEntriesClick(null, EventArgs.Empty);
        }

        private void SortEntriesClick(object sender, EventArgs e)
        {
            // The controller works out ConnectionsOverflow when it is built, so the error is shown
            // before any sheet opens.
            var controller = new SortEntriesViewController(Source.CurrentConnections, Source.CurrentGroupConnection);
            if (controller.ConnectionsOverflow)
            {
                var _t = Kernel.UIService.ShowErrorMessage(Properties.MsgResources.ThereAreTooManyConnectionsToSortInThisGroup, false);
                return;
            }
            var result = DialogHelper.RunSheetForController(controller);
            // The view is refreshed whatever the sheet returned.
            Source.RefreshView(false);
        }
        #endregion SortEntries click

        /// <summary>
        /// Outside the extension menu the item is always shown; inside it, a user option decides.
        /// </summary>
        private bool VisibleFavoriteOption()
        {
            if (Mode != SessionMenuMode.ExtensionMenu)
                return true;
            return OptionManager.Options.ContextMenuIncludeFavorite;
        }

        private bool VisiblePropertiesOption()
        {
            if (Mode != SessionMenuMode.ExtensionMenu)
                return true;
            return OptionManager.Options.ContextMenuIncludeProperties;
        }

        #region mnuCreatePlayList click
        [Export("mnuCreatePlayList_Click:")]
        private void mnuCreatePlayList_Click(NSObject sender)
        {
            mnuCreatePlayList_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Does nothing when no connection is selected.
        /// </summary>
        private void mnuCreatePlayList_Click(object sender, EventArgs e)
        {
            if (Source.CurrentConnections.Length == 0)
                return;

            CreatePlayList();
        }
        #endregion mnuCreatePlayList click

        #region mnuStatusEdit click
        [Export("mnuStatusEdit_Click:")]
        private void mnuStatusEdit_Click(NSObject sender)
        {
            mnuStatusEdit_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Permission is checked only on the current connection or group, yet the status editor
        /// gets the whole selection, groups included.
        /// </summary>
        private void mnuStatusEdit_Click(object sender, EventArgs e)
        {
            var connection = Source.CurrentConnectionWithGroup;
            var connections = Source.CurrentConnectionsWithGroups;

            var result = SecurityManager.CanEdit(connection);

            if (!result.Result)
            {
                Kernel.UIService.ShowErrorMessage(Kernel.UIService.GetAccessDeniedMessage(result));
                return;
            }
            ConnectionStatusUIManager.StatusEdit(connections, Source.IsGroupSelected);
            ActionManager.RefreshConnections();
        }
        #endregion mnuStatusEdit click

        #region mnuStatus click
        [Export("mnuStatus_Click:")]
        private void mnuStatus_Click(NSObject sender)
        {
            mnuStatus_Click(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Applies the status descriptor held in the clicked item's Tag to every selected
        /// connection and group, after the same single-item edit check as the status editor.
        /// </summary>
        private void mnuStatus_Click(object sender, EventArgs e)
        {
            var connection = Source.CurrentConnectionWithGroup;
            var connections = Source.CurrentConnectionsWithGroups;

            var result = SecurityManager.CanEdit(connection);

            if (!result.Result)
            {
                Kernel.UIService.ShowErrorMessage(Kernel.UIService.GetAccessDeniedMessage(result));
                return;
            }
            ConnectionStatusUIManager.StatusClick(((Client.IToolStripMenuItem)(sender as Client.ToolStripMenuItem)).Tag as Business.ConnectionStatusDescriptor, connections);
            ActionManager.RefreshConnections();
        }        
        #endregion mnuStatus click

        private bool VisiblePlayListOption()
        {
            // Only apply to context menu as it use to be visible everytime
            if (Mode != SessionMenuMode.ExtensionMenu)
                return true;
            return OptionManager.Options.ContextMenuIncludePlayList;            
        }

        /// <summary>
        /// Only the first folder name is used. A null or empty array, a blank name or a missing
        /// folder returns without importing.
        /// </summary>
        private void ImportFilesFromFolder(string[] folderNames)
        {
            if (folderNames.IsNullOrEmpty() || String.IsNullOrWhiteSpace(folderNames[0]) || !Directory.Exists(folderNames[0]))
                return;

            // This Directory.GetFiles overload takes a search pattern and lists only the top
            // folder, not its subfolders.
            var files = Directory.GetFiles(folderNames[0], A.ae9796a813c5b4e370300d34c52fed221._(138309));

            if (files.IsNullOrEmpty())
                return;

            // Files are imported or linked into the current group, and the view is then refreshed
            // with true, where sorting refreshes with false.
            Kernel.ImportExportService.ImportOrLinkFiles(files, true, Source.CurrentGroup);
            Source.RefreshView(true);
        }
    }
}
