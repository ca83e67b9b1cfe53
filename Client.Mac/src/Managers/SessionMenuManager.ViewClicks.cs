/*
 * Menu actions for sessions in the macOS client: each Foundation.Export method is the Objective-C
 * action a menu item invokes, and it forwards to a same-named (object, EventArgs) handler that
 * holds the logic. The handlers read the selection from Source, and the tree through TreeSource,
 * then pass the work to ActionManager, VPNManager, SessionToolManager, EmbeddedViewManager and
 * ConnectionManager, which saves changed entries. Edits are gated by SecurityManager checks whose
 * refusing result is shown in a message box. Moving to another group runs a sheet, then moves
 * selected group nodes before single entries, sharing one list of moved connections between both
 * passes. PrepareBatchEdit refreshes, filters, clones and validates the selection for batch
 * editing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Macro;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        /// <summary>
        /// The export string is the Objective-C selector that AppKit sends when the menu item
        /// fires; its trailing colon matches the single NSObject argument. The wrapper forwards a
        /// null sender and EventArgs.Empty, so the managed overload must not rely on either.
        /// </summary>
        [Foundation.Export("MnuRunTypingMacroFromList_Click:")]
        private void MnuRunTypingMacroFromList_Click(Foundation.NSObject sender)
        {
            MnuRunTypingMacroFromList_Click(null, EventArgs.Empty);
        }

        private void MnuRunTypingMacroFromList_Click(object sender, EventArgs eventArgs)
        {
            
        }

        [Foundation.Export("MnuRunTypingMacroInTabPage_Click:")]
        private void MnuRunTypingMacroInTabPage_Click(Foundation.NSObject sender)
        {
            MnuRunTypingMacroInTabPage_Click(null, EventArgs.Empty);
        }

        private void MnuRunTypingMacroInTabPage_Click(object sender, EventArgs eventArgs)
        {
            
        }

        [Foundation.Export("MnuRunTypingMacro_Click:")]
        private void MnuRunTypingMacro_Click(Foundation.NSObject sender)
        {
            MnuRunTypingMacro_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// The typing macro runs for Source.CurrentConnection; no null check is made here, so
        /// ActionManager receives whatever the selection holds.
        /// </summary>
        private void MnuRunTypingMacro_Click(object sender, EventArgs eventArgs)
        {
            ActionManager.ExecuteTypingMacro(Source.CurrentConnection);
        }

        [Foundation.Export("MnuSaveAsTemplate_Click:")]
        private void MnuSaveAsTemplate_Click(Foundation.NSObject sender)
        {
            MnuSaveAsTemplate_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Returns with no prompt when there is no source or no current connection. It checks
        /// permission before asking anything, so a refused user never sees the share question.
        /// </summary>
        private void MnuSaveAsTemplate_Click(object sender, EventArgs e)
        {
            if (Source == null)
                return;

            Connection currentConnection = Source.CurrentConnection;
            // The list that becomes the template is read before the null check; it is the
            // selection with groups, while the permission check below looks only at the single
            // current connection.
            Connection[] currentConnections = Source.CurrentConnectionsWithGroups;

            if (currentConnection == null)
                return;

            bool bShare = true;
            // Only the current connection is checked; a failed result is shown in a message box
            // and nothing is saved.
            CanSaveResult canSaveResult = SecurityManager.CanEdit(currentConnection);
            if (!canSaveResult.Result)
            {
                MessageBoxUtils.Show(canSaveResult);
                return;
            }

            // Three answers are possible: Cancel stops, Yes requests a shared template, and any
            // other answer gives a local one.
            DialogResult result = MessageBoxUtils.Show(ImageResources.RibbonTemplateLarge, MsgResources.DoYouWantToShareThisTemplate, UIResources.butLocalTemplate, UIResources.butSharedTemplate, UIResources.butCancel, null);
            if (result == DialogResult.Cancel)
                return;

            bShare = result == DialogResult.Yes;

            // The share flag, the full selection with groups and the current group go to
            // ActionManager together.
            ActionManager.SaveAsTemplate(currentConnections, bShare, Source.CurrentGroup);
        }

        private void MnuSelectAndOpen_Click(object sender, EventArgs e)
        {
            // The repository switch runs first, then OpenConnections works from Source in default
            // mode, passing whether a group is selected.
            ActionManager.SwitchConnectionRepository(Source.CurrentConnection);
            ConnectionResult result = ActionManager.OpenConnections(OpenConnectionMode.Default, Source, Source.IsGroupSelected);
        }

        private void MnuServerHomePage_Click(object sender, EventArgs e)
        {
            // Returns unless there is a source, a current connection and a non-empty home page
            // address, so the event read and variable replacement below always have a URL to work
            // on.
            if (Source == null || Source.CurrentConnection == null || string.IsNullOrEmpty(Source.CurrentConnection.MetaInformation.ServerHomePageUrl))
                return;

            // The AppKit event that triggered the menu item is read so its modifier keys can be
            // tested.
            AppKit.NSEvent evt = AppKit.NSApplication.SharedApplication.CurrentEvent;

            // Variables in the stored address are expanded against the current connection before
            // the URL is used.
            string url = VariableManager.ReplaceVariables(Source.CurrentConnection.MetaInformation.ServerHomePageUrl, Source.CurrentConnection, 0, true);

            if ((evt.ModifierFlags & AppKit.NSEventModifierMask.CommandKeyMask) == AppKit.NSEventModifierMask.CommandKeyMask)
            {
                WebBrowserService.OpenBrowser(url);
            }

            ConnectionResult result = WebBrowserConnector.OpenEmbeddedBrowser(url, Source.CurrentConnection.Name);
        }

        private void MnuServerRemoteManagement_Click(object sender, EventArgs e)
        {
        }

        private void MnuTerminalSessions_Click(object sender, EventArgs e)
        {
        }

        private void MnuSwitchConnectionRepository_Click(object sender, EventArgs e)
        {
            // Only the repository switch from MnuSelectAndOpen; nothing is opened.
            ActionManager.SwitchConnectionRepository(Source.CurrentConnection);
        }

        [Foundation.Export("MnuTraceRouteConnection_Click:")]
        private void MnuTraceRouteConnection_Click(Foundation.NSObject sender)
        {
            // Unlike the other wrappers, this one forwards the NSObject sender; the managed
            // handler does not read it.
            MnuTraceRouteConnection_Click(sender, EventArgs.Empty);
        }

        private void MnuTraceRouteConnection_Click(object sender, EventArgs e)
        {
            // Both flags are passed as false to SessionToolManager.Ping, with the whole source
            // rather than a single connection.
            SessionToolManager.Ping(Source, false, false);
        }

        private void MnuUnhideCurrent_Click(object sender, EventArgs e)
        {
            if (Source.CurrentConnection == null)
                return;

            // Finds the tab container already open for the current connection; if none exists or
            // it is not an EmbeddedContainerViewController, nothing is shown.
            EmbeddedContainerViewController ctrl = EmbeddedViewManager.GetFormConnectionContainer(Source.CurrentConnection) as EmbeddedContainerViewController;
            if (ctrl == null)
                return;

            ctrl.ShowTab();
        }

        [Foundation.Export("MnuUpdateDocument_Click:")]
        private void MnuUpdateDocument_Click(Foundation.NSObject sender)
        {
            MnuUpdateDocument_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Replaces the document behind the current entry with a file picked in an open panel.
        /// Embedded documents return before the panel opens.
        /// </summary>
        private void MnuUpdateDocument_Click(object sender, EventArgs e)
        {
            if (Source == null)
                return;

            Connection currentConnection = Source.CurrentConnection;
            if (currentConnection == null)
                return;

            if (currentConnection.Document.DocumentDataMode == DocumentDataMode.Embedded)
                return;

            // The panel filter comes from the entry's document type. The callback runs after the
            // user picks, so the permission check inside it is made at that moment, not when the
            // menu was chosen.
            DialogHelper.ShowOpenPanel(DocumentTypeService.GetFilter(currentConnection), false, (files) => {
                // A cancelled or empty pick leaves the entry untouched and shows nothing.
                if (files == null || files.Length == 0)
                    return;

                // A linked document points at the picked file; a stored one takes its content.
                var res = SecurityManager.CanEdit(currentConnection);
                if (res.Result == true)
                {
                    // Only the first picked file is used. Link and File modes store its path; any
                    // other non-embedded mode reads the whole file into Data.
                    if (currentConnection.Document.DocumentDataMode is DocumentDataMode.Link or DocumentDataMode.File)
                        currentConnection.Document.Filename = files[0];
                    else
                        currentConnection.Document.Data = System.IO.File.ReadAllBytes(files[0]);

                    // The entry is saved to ConnectionManager.DataSource before the confirmation,
                    // so the message appears only after the save call returns.
                    ConnectionManager.SaveConnection(ConnectionManager.DataSource, currentConnection);
                    MessageBoxUtils.Show(MsgResources.DocumentUpdated);
                }

                // An entry the user may not edit shows why.
                if (res.Result == false)
                    MessageBoxUtils.Show(res);

            }, true, true);
        }

        [Foundation.Export("MnuVPNClose_Click:")]
        private void MnuVPNClose_Click(Foundation.NSObject sender)
        {
            MnuVPNClose_Click(null, EventArgs.Empty);
        }

        private void MnuVPNClose_Click(object sender, EventArgs e)
        {
            // The VPN is closed for the current connection; the second argument is true.
            VPNManager.CloseVPN(Source.CurrentConnection, true);
        }

        [Foundation.Export("MnuVPNOpen_Click:")]
        private void MnuVPNOpen_Click(Foundation.NSObject sender)
        {
            MnuVPNOpen_Click(null, EventArgs.Empty);
        }

        private void MnuVPNOpen_Click(object sender, EventArgs e)
        {
            // The connection goes through ConnectionManager.Prepare first, and the VPN opens on
            // the prepared result. The third flag is the negation of AlternalteHostVPNBefore; the
            // other flags are fixed.
            Business.VpnResult result = VPNManager.OpenVPN(ConnectionManager.Prepare(Source.CurrentConnection, true, !Source.CurrentConnection.AlternalteHostVPNBefore, true, true, true, false), null);
        }

        [Foundation.Export("MnuViewAttachments_Click:")]
        private void MnuViewAttachments_Click(Foundation.NSObject sender)
        {
            MnuViewAttachments_Click(null, EventArgs.Empty);
        }

        private void MnuViewAttachments_Click(object sender, EventArgs args)
        {
            // Proceeds when either a connection or a group is selected. With only a group,
            // CurrentConnectionWithGroup supplies the object that the model and the tab are built
            // on.
            if (Source.CurrentConnection == null && !Source.IsGroupSelected)
                return;

            // The controller receives its model before EmbeddedViewManager opens it.
            AttachmentListViewController ctrl = new AttachmentListViewController(true);
            ctrl.ConnectionModel = new ConnectionModel(Source.CurrentConnectionWithGroup);

            EmbeddedViewManager.OpenEmbeddedForm(Source.CurrentConnectionWithGroup, ctrl);
        }

        [Foundation.Export("MnuViewConnectionHistoryClick:")]
        private void MnuViewConnectionHistoryClick(Foundation.NSObject sender)
        {
            MnuViewConnectionHistoryClick(null, EventArgs.Empty);
        }

        private void MnuViewConnectionHistoryClick(object sender, EventArgs e)
        {
            // History is requested for the current connection only, even when several are
            // selected.
            ActionManager.ViewConnectionHistory(Source.CurrentConnection);
        }

        private void MnuViewDetails_Click(object sender, EventArgs args)
        {
        }

        [Foundation.Export("MnuViewHyperVServer_Click:")]
        private void MnuViewHyperVServer_Click(Foundation.NSObject sender)
        {
            MnuViewHyperVServer_Click(null, EventArgs.Empty);
        }

        private void MnuViewHyperVServer_Click(object sender, EventArgs args)
        {
            // Works on the current connection; with none selected nothing opens.
            Connection con = Source.CurrentConnection;

            if (con == null)
                return;

            // The controller and the tab both receive the object returned by ApplyVariables, so
            // the view sees expanded values instead of the stored entry.
            Connection cloneConnection = VariableManager.ApplyVariables(false, false, con);

            EmbeddedHyperVVirtualMachinesViewController ctrl = new EmbeddedHyperVVirtualMachinesViewController(cloneConnection);

            EmbeddedViewManager.Open(cloneConnection, ctrl);
        }

        private void MnuViewInformation_Click(object sender, EventArgs args)
        {
        }

        [Foundation.Export("MnuViewPasswordHistory_Click:")]
        private void MnuViewPasswordHistory_Click(Foundation.NSObject sender)
        {
            MnuViewPasswordHistory_Click(null, EventArgs.Empty);
        }

        private void MnuViewPasswordHistory_Click(object sender, EventArgs args)
        {
            // Uses the connection-with-group form, so a selected group also reaches the password
            // history view.
            UIService.ShowPasswordHistory(this.Source.CurrentConnectionWithGroup);
        }

        [Foundation.Export("MnuViewRemoteEvent_Click:")]
        private void MnuViewRemoteEvent_Click(Foundation.NSObject sender)
        {
            MnuViewRemoteEvent_Click(null, EventArgs.Empty);
        }

        private void MnuViewRemoteEvent_Click(object sender, EventArgs args)
        {
            if (Source.CurrentConnection == null)
                return;

            // Each remote-tool handler follows this shape: return when no connection is selected,
            // build the tool's controller for it, then open it as an embedded tab with its own
            // small ribbon image. The returned container is not used afterwards.
            EmbeddedRemoteEventsViewController ctrl = new EmbeddedRemoteEventsViewController(Source.CurrentConnection);
            IFormConnectionContainer formConnectionTabPage = EmbeddedViewManager.Open(Source.CurrentConnection, ctrl, false, OpenConnectionMode.Default, false, ImageResources.RibbonRemoteEventSmall);
        }

        [Foundation.Export("MnuViewRemotePrinter_Click:")]
        private void MnuViewRemotePrinter_Click(Foundation.NSObject sender)
        {
            MnuViewRemotePrinter_Click(null, EventArgs.Empty);
        }

        private void MnuViewRemotePrinter_Click(object sender, EventArgs args)
        {
            if (Source.CurrentConnection == null)
                return;

            EmbeddedRemotePrintersViewController ctrl = new EmbeddedRemotePrintersViewController(Source.CurrentConnection);

            EmbeddedViewManager.Open(Source.CurrentConnection, ctrl, false, OpenConnectionMode.Default, false, ImageResources.RibbonRemotePrinterSmall);
        }

        [Foundation.Export("MnuViewRemoteProcess_Click:")]
        private void MnuViewRemoteProcess_Click(Foundation.NSObject sender)
        {
            MnuViewRemoteProcess_Click(null, EventArgs.Empty);
        }

        private void MnuViewRemoteProcess_Click(object sender, EventArgs args)
        {
            if (Source.CurrentConnection == null)
                return;

            EmbeddedRemoteProcessesViewController ctrl = new EmbeddedRemoteProcessesViewController(Source.CurrentConnection);

            EmbeddedViewManager.Open(Source.CurrentConnection, ctrl, false, OpenConnectionMode.Default, false, ImageResources.RibbonRemoteProcessSmall);
        }

        [Foundation.Export("MnuViewRemoteProgram_Click:")]
        private void MnuViewRemoteProgram_Click(Foundation.NSObject sender)
        {
            MnuViewRemoteProgram_Click(null, EventArgs.Empty);
        }

        private void MnuViewRemoteProgram_Click(object sender, EventArgs args)
        {
            if (Source.CurrentConnection == null)
                return;

            EmbeddedRemoteProgramsViewController ctrl = new EmbeddedRemoteProgramsViewController(Source.CurrentConnection);

            EmbeddedViewManager.Open(Source.CurrentConnection, ctrl, false, OpenConnectionMode.Default, false, ImageResources.RibbonRemoteProgramSmall);
        }

        [Foundation.Export("MnuViewRemoteRegistry_Click:")]
        private void MnuViewRemoteRegistry_Click(Foundation.NSObject sender)
        {
            MnuViewRemoteRegistry_Click(null, EventArgs.Empty);
        }

        private void MnuViewRemoteRegistry_Click(object sender, EventArgs args)
        {
            if (Source.CurrentConnection == null)
                return;

            EmbeddedRemoteRegistryViewController ctrl = new EmbeddedRemoteRegistryViewController(Source.CurrentConnection);
            EmbeddedViewManager.Open(Source.CurrentConnection, ctrl, false, OpenConnectionMode.Default, false, ImageResources.RibbonRemoteRegistrySmall);
        }

        [Foundation.Export("MnuViewRemoteService_Click:")]
        private void MnuViewRemoteService_Click(Foundation.NSObject sender)
        {
            MnuViewRemoteService_Click(null, EventArgs.Empty);
        }

        private void MnuViewRemoteService_Click(object sender, EventArgs args)
        {
            if (Source.CurrentConnection == null)
                return;

            EmbeddedRemoteServicesViewController ctrl = new EmbeddedRemoteServicesViewController(Source.CurrentConnection);
            EmbeddedViewManager.Open(Source.CurrentConnection, ctrl, false, OpenConnectionMode.Default, false, ImageResources.RibbonRemoteServiceSmall);
        }

        [Foundation.Export("MnuViewRemoteShare_Click:")]
        private void MnuViewRemoteShare_Click(Foundation.NSObject sender)
        {
            MnuViewRemoteShare_Click(null, EventArgs.Empty);
        }

        private void MnuViewRemoteShare_Click(object sender, EventArgs args)
        {
            if (Source.CurrentConnection == null)
                return;

            EmbeddedRemoteSharesViewController ctrl = new EmbeddedRemoteSharesViewController(Source.CurrentConnection);
            IFormConnectionContainer formConnectionTabPage = EmbeddedViewManager.Open(Source.CurrentConnection, ctrl, false, OpenConnectionMode.Default, false, ImageResources.RibbonRemoteShareSmall);
        }

        [Foundation.Export("MnuViewRemoteTask_Click:")]
        private void MnuViewRemoteTask_Click(Foundation.NSObject sender)
        {
            MnuViewRemoteTask_Click(null, EventArgs.Empty);
        }

        private void MnuViewRemoteTask_Click(object sender, EventArgs args)
        {
            if (Source.CurrentConnection == null)
                return;

            // Unlike the other remote tools, this controller receives the result of
            // SessionToolManager.PrepareConnection, while the tab is still opened for the
            // unprepared current connection.
            EmbeddedRemoteTasksViewController ctrl = new EmbeddedRemoteTasksViewController(SessionToolManager.PrepareConnection(Source.CurrentConnection, true));
            EmbeddedViewManager.Open(Source.CurrentConnection, ctrl, false, OpenConnectionMode.Default, false, ImageResources.RibbonTaskSchedulerSmall);
        }

        private void MnuViewSessionLogClick(object sender, EventArgs args)
        {
        }

        [Foundation.Export("MnuViewTerminalServer_Click:")]
        private void MnuViewTerminalServer_Click(Foundation.NSObject sender)
        {
            MnuViewTerminalServer_Click(null, EventArgs.Empty);
        }

        private void MnuViewTerminalServer_Click(object sender, EventArgs args)
        {
            // Terminal sessions are opened from the whole source, not just the current connection.
            SessionToolManager.OpenTerminalSessions(Source);
        }

        [Foundation.Export("MnuViewTodo_Click:")]
        private void MnuViewTodo_Click(Foundation.NSObject sender)
        {
            MnuViewTodo_Click(null, EventArgs.Empty);
        }

        private void MnuViewTodo_Click(object sender, EventArgs e)
        {
            if (Source.CurrentConnection == null)
                return;

            EmbeddedTodoViewController ctrl = new EmbeddedTodoViewController(Source.CurrentConnection);
            // The tab opens first, so the controller's table view is available to refresh
            // afterwards when it exists.
            IFormConnectionContainer formConnectionTabPage = EmbeddedViewManager.Open(Source.CurrentConnection, ctrl);

            //Refresh todo connection data
            if (ctrl.TodoTableView != null)
                ctrl.TodoTableView.RefreshData(new TodoFilter { ConnectionID = ctrl.Connection.ID }, false);
        }

        private void MnuViewVMwareHostSystem_Click(object sender, EventArgs args)
        {
        }

        private void MnuViewXenServer_Click(object sender, EventArgs args)
        {
        }

        [Foundation.Export("MnuWakeOnLan_Click:")]
        private void MnuWakeOnLan_Click(Foundation.NSObject sender)
        {
            MnuWakeOnLan_Click(null, EventArgs.Empty);
        }

        private void MnuWakeOnLan_Click(object sender, EventArgs e)
        {
            // Wake-on-LAN is given the whole source, so the manager chooses which selected entries
            // to wake.
            SessionToolManager.WakeOnLan(Source);
        }

        /// <summary>
        /// Moves one group node and every connection under it into newGroup, saving each and
        /// recording it in movedConnections. The node's tag holds its full group path and its text
        /// holds the last path segment. newGroup is a local string, so rebuilding it here does not
        /// change the caller's value.
        /// </summary>
        private void MoveGroupToAnotherGroup(string newGroup, Client.ITreeListNode sourceNode, List<Connection> movedConnections)
        {
            if (TreeSource == null)
                return;

            // The true argument asks for the group's connections, and each entry's Group is
            // expected to start with the node's tag.
            Connection[] connections = TreeSource.GetGroupConnections(sourceNode, true);

            string oldGroupName = GetText(sourceNode);
            // The tag is read as text before the node is rewritten, because the loop below needs
            // the old path as the prefix to replace.
            string tag = sourceNode.Tag.ToString();

            if (!string.IsNullOrEmpty(tag))
            {
                // The node's own name is appended to the target only when the tag is non-empty and
                // differs from the target. When the target is the node's current path, nothing is
                // appended.
                if (tag != newGroup)
                {
                    if (string.IsNullOrEmpty(newGroup))
                    {
                        newGroup += oldGroupName;
                    }
                    else
                    {
                        // Example, writing the separator as /: tag "Servers/Web", text "Web",
                        // target "Prod" gives "Prod/Web". An empty target gives plain "Web", so
                        // the group lands at the root.
                        newGroup += DmMacStrings.GroupSeparator + oldGroupName;
                    }
                }
            }

            // The node takes its new path at once, so later lookups by tag see the moved group.
            sourceNode.Tag = newGroup;

            foreach (Connection connection in connections)
            {
                // The shared list stops an entry already moved, by an earlier selected node or
                // pass, from being moved and saved a second time.
                if (movedConnections.Contains(connection))
                    continue;

                if (connection.Group == tag)
                {
                    connection.Group = newGroup;
                }
                else
                {
                    // Keeps the part after the old prefix and places it under the new path.
                    // Example: Group "Servers/Web/Linux" with tag "Servers/Web" gives "Prod/Web" +
                    // "/Linux" = "Prod/Web/Linux".
                    connection.Group = newGroup + connection.Group.Substring(tag.NullToEmpty().Length, connection.Group.Length - tag.NullToEmpty().Length);
                }

                // Each entry is saved right after its group changes, before the next one, and is
                // then added to the moved list.
                ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, null, ConnectionDataSourceDestination.Any, true);
                movedConnections.Add(connection);
            }
        }

        /// <summary>
        /// Asks for a target group in a sheet and moves the selection there. It returns silently
        /// when there is no source, when the sheet is not confirmed, or when the tree has no
        /// selected nodes.
        /// </summary>
        private void MoveToAnotherGroup()
        {
            if (Source == null)
                return;

            SelectGroupController ctrl = new SelectGroupController {
                ShowSessionGroup = true,
                AllowsMultipleSelection = false
            };

            // The candidate list comes from the private connection service when it is current, and
            // from ConnectionManager otherwise.
            Connection[] connections = PrivateConnectionService.IsCurrent ? PrivateConnectionService.Connections : ConnectionManager.Connections;

            Connection connection = Source.CurrentConnection;
            Connection[] sourceConnections = Source.CurrentConnections;
            // Tree nodes are captured before the sheet runs, so the move uses the selection as it
            // was when the command started.
            Client.ITreeListNode[] nodes = null;

            if (IsTreeSource)
            {
                if (TreeSource != null)
                {
                    nodes = TreeSource.CurrentSelectedNodes;
                }
            }

            if (connection != null)
            {
                // The sheet opens on the current connection's group; with no connection it starts
                // at the root, shown as the empty string.
                ctrl.LoadConnectionList(connection.Group, connections);
            }
            else
            {
                ctrl.LoadConnectionList(string.Empty, connections);
            }

            if (DialogHelper.RunSheetForController(ctrl) != DialogResult.OK)
                return;

            string newGroup = ctrl.CurrentGroup.NullToEmpty();

            // An empty target means the root, which needs RootConnectionManager.CanAddInRoot; a
            // refusal shows a message and ends the move.
            if (string.IsNullOrEmpty(newGroup) && !RootConnectionManager.CanAddInRoot)
            {
                MessageBoxUtils.Show(MsgResources.ShowAccessDeniedInRoot, null, null);
                return;
            }

            // The target group itself must accept new entries, or the refusing result is shown and
            // nothing moves.
            CanSaveResult canSaveResult = SecurityManager.CanAddInGroup(newGroup);
            if (!canSaveResult.Result)
            {
                MessageBoxUtils.Show(canSaveResult);
                return;
            }

            List<Connection> movedConnections = new List<Connection>();

            // In the tree, groups move in a first pass and single entries in a second. Both passes
            // share movedConnections, so an entry already carried with its group is passed to
            // MoveSessionToAnotherGroup marked as moved.
            if (IsTreeSource && TreeSource != null)
            {
                if (nodes == null || nodes.Length == 0)
                    return;

                foreach (Client.TreeListNode selectedNode in nodes)
                {
                    if (selectedNode == null)
                        continue;

                    // Nodes tagged with an int or a Connection are not groups, so they are skipped
                    // in the group pass.
                    if (selectedNode.Tag is int)
                        continue;
                    if (selectedNode.Tag is Connection)
                        continue;

                    MoveGroupToAnotherGroup(newGroup, selectedNode, movedConnections);
                }

                foreach (Client.TreeListNode selectedNode in nodes)
                {
                    Connection moveConnection = selectedNode.Tag as Connection;
                    if (moveConnection == null)
                        continue;

                    MoveSessionToAnotherGroup(newGroup, moveConnection, movedConnections);
                }
            }
            else
            {
                // Outside the tree, the selected connections are moved one by one, with the same
                // shared list.
                foreach (Connection sourceConnection in sourceConnections)
                {
                    MoveSessionToAnotherGroup(newGroup, sourceConnection, movedConnections);
                }
            }

            // The view is refreshed after all saves, then the target group is selected and
            // expanded in the tree. When this manager has no tree source, the main form's tree is
            // used.
            Source.RefreshView(false);

            ITreeConnectionSource source = TreeSource ?? GlobalManager.MainForm.TreeSource;
            if (source != null)
            {
                source.SelectGroup(newGroup);
                source.ExpandGroup(newGroup);
            }
        }

        private void OnOpenedProcessActionMenuItemOnClick(object menu, EventArgs e)
        {
        }

        private void OnSessionActionMenuItemOnClick(object menu, EventArgs e)
        {
        }


        /// <summary>
        /// Returns null when nothing is selected or when no visible entry supports batch edit, an
        /// empty array when the refresh yields nothing or validation fails, and otherwise the
        /// entries to edit. useSelection is not read.
        /// </summary>
        private Connection[] PrepareBatchEdit(bool checkSupport, IConnectionSource source, bool useSelection = false, bool batchEditInformation = false)
        {
            Connection[] selections = source.CurrentConnections;
            if (selections.IsNullOrEmpty())
                return null;

            // The selection is reloaded through ConnectionManager so the checks below run on
            // current data.
            Connection[] containers = ConnectionManager.RefreshConnections(selections).Connections;
            if (containers.IsNullOrEmpty())
                return new Connection[] { };

            // The root-view default is read once and passed to each CanView call; entries the user
            // cannot view are left out.
            bool viewRootDefault = SecurityRoleManager.CanViewRootDefault;

            List<Connection> listConnections = new List<Connection>();
            foreach (Connection connection in containers)
            {
                if (SecurityRoleManager.CanView(connection, viewRootDefault))
                    listConnections.Add(connection);
            }
            // Visible entries are cloned with both flags set, so later batch changes apply to the
            // copies and not to the stored connections.
            containers = listConnections.Select(c => c.Clone(true, true)).ToArray();

            // Without a support check, every visible clone is returned and no validation runs.
            if (!checkSupport)
                return containers;

            //Check if there is at least one connection that supports batch edit
            listConnections.Clear();

            // Support is decided per connection type and subtype. Example: five visible clones of
            // which two support batch edit give a final array of two.
            foreach (Connection container in containers)
            {
                if (ConnectionTypeManager.SupportBatchEdit(container.ConnectionType, container.ConnectionSubType))
                    listConnections.Add(container);
            }

            if (listConnections.Count == 0)
            {
                MessageBoxUtils.Show(MsgResources.BatchEditIsNotSupportedForAnySelectedTypeOfSession);
                return null;
            }

            Connection[] finalBatchEditConnections = listConnections.ToArray();

            // Validation runs on all visible clones, not just the supported ones, and
            // batchEditInformation chooses which validator is used. A failure returns an empty
            // array rather than null.
            if (batchEditInformation)
            {
                if (!ValidateBatchEditInformation(containers))
                    return new Connection[] { };
            }
            else
            {
                if (!ValidateBatchEdit(containers))
                    return new Connection[] { };
            }

            return finalBatchEditConnections;
        }
    }
}
