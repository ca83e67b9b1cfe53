/*
 * Handles the session menu's edit and open commands for the connection tree. Most actions have two
 * overloads: one takes an NSObject and is exported to the Objective-C runtime under a selector
 * name, and the other takes (object, EventArgs) and holds the logic, so Cocoa menu items and
 * .NET-style event callers both reach the same path. The handlers read the current selection from
 * Source. Where an action changes or runs an entry, they check rights through SecurityManager or
 * SecurityRoleManager, then hand the work to ActionManager, ConnectionManager or another manager.
 * An empty selection usually ends a handler silently, while a refused right shows a message. A few
 * handlers first build modified copies of the selection, such as credential-swapped copies or a
 * template filled from the selected entry, and open those instead of the stored entries.
 */
using AppKit;
using Client;
using Daldevel.Images;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils;
using Foundation;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Adds the selected entry to one more group as a shortcut. Edit rights on the selection
        /// with its group are checked first. A single-choice group picker is then shown as a sheet,
        /// and add rights on the chosen group are checked. Only after both checks pass and the user
        /// makes a non-empty choice are the groups merged, the entry saved, the change logged and
        /// the tree refreshed.
        /// </summary>
        private void MnuCreateGroupShortcutClick(object sender, EventArgs e)
        {
            var selectedConnection = Source.CurrentConnection;
            var selectedGroupConnection = Source.CurrentGroupConnection;
            var selectedConnectionWithGroup = Source.CurrentConnectionWithGroup;

            // A group row alone passes this gate, so the edit check and the picker still run for
            // it; the merge further down needs an entry.
            if (selectedConnection == null && selectedGroupConnection == null)
            {
                return;
            }

            // The edit right is checked before the picker opens, so a user without it never sees
            // the dialog.
            var canSaveResult = SecurityManager.CanEdit(selectedConnectionWithGroup);

            if (!canSaveResult.Result)
            {
                DisplayCanSaveError(canSaveResult);
                return;
            }

            // Multiple selection is off because MergeMultiGroups below takes a single target from
            // CurrentGroup.
            var form = new SelectGroupController

            {
                ShowSessionGroup = true,
                AllowsMultipleSelection = false,
            };

            if (selectedConnection != null)
            {
                // An entry's own Group is passed as the starting point of the list; with only a
                // group row selected, an empty string is passed instead.
                form.LoadConnectionList(selectedConnection.Group, ConnectionManager.Connections);
            }
            else
            {
                form.LoadConnectionList(string.Empty, ConnectionManager.Connections);
            }

            
            // Return if no selection or if the selected connection list is empty for any other reason
            if (DialogHelper.RunSheetForController(form) == System.Windows.Forms.DialogResult.Cancel || form.SelectedNodes.IsNullOrEmpty())
            {
                return;
            }

            
            // This second check is on the target group picked in the dialog, not on the source
            // entry, so a user may edit an entry yet be refused here.
            canSaveResult = SecurityManager.CanAddInGroup(form.CurrentGroup);

            if (!canSaveResult.Result)
            {
                DisplayCanSaveError(canSaveResult);
                return;
            }


            // Only an entry can be merged and saved; when just a group row was selected, the
            // method ends here after the dialog and both checks.
            if (selectedConnection == null)
            {
                return;
            }

            // Order matters here: the merged group list must be on the entry before SaveConnection
            // writes it to the current data source, and RefreshView comes last so the tree shows
            // the saved state.
            GroupConnectionTypeManager.MergeMultiGroups(selectedConnection, form.CurrentGroup);
            ConnectionManager.SaveConnection(ConnectionManager.DataSource, selectedConnection);
            LogManager.LogConnectionShortcutAdded(selectedConnection);
            Source.RefreshView(false);
        }

        /// <summary>
        /// Each Export attribute binds the Objective-C selector named in its string to the NSObject
        /// overload, which forwards to the (object, EventArgs) handler with a null sender and
        /// EventArgs.Empty.
        /// </summary>
        [Export("MnuDataEntryCopyPassword_Click:")]
        private void MnuDataEntryCopyPassword_Click(Foundation.NSObject sender)
        {
            MnuDataEntryCopyPassword_Click(null, EventArgs.Empty);
        }

      

        /// <summary>
        /// The current entry is passed as it is, even when it is null; how an empty selection is
        /// handled is left to CopyPassword.
        /// </summary>
        private void MnuDataEntryCopyPassword_Click(object sender, EventArgs eventArgs)
        {
            ActionManager.CopyPassword(Source.CurrentConnection);
        }

        [Export("MnuDataEntryCopyUserName_Click:")]
        private void MnuDataEntryCopyUserName_Click(Foundation.NSObject sender)
        {
            MnuDataEntryCopyUserName_Click(null, EventArgs.Empty);
        }

        private void MnuDataEntryCopyUserName_Click(object sender, EventArgs eventArgs)
        {
            ActionManager.CopyUserName(Source.CurrentConnection);
        }

        /// <summary>
        /// This handler has no exported NSObject counterpart in this file, so only callers using
        /// the (object, EventArgs) signature reach it.
        /// </summary>
        private void MnuDataEntryCopyUserNameAndPasswordClick(object sender, EventArgs eventArgs)
        {
            ActionManager.CopyUserNameAndPassword(Source.CurrentConnection);
        }

        [Export("MnuDataEntryEmbeddedViewClick:")]
        private void MnuDataEntryEmbeddedViewClick(Foundation.NSObject sender)
        {
            MnuDataEntryEmbeddedViewClick(null, EventArgs.Empty);
        }

        private void MnuDataEntryEmbeddedViewClick(object sender, EventArgs e)
        {
            // Always asks for the embedded view, whatever display mode the entry is set to.
            // MnuDataEntryOpenUrl_Click, by contrast, picks the mode from the entry.
            ActionManager.ExecuteEntry(Source.CurrentConnection, OpenConnectionMode.EmbeddedView);
        }

        [Export("MnuDataEntryExternalViewClick:")]
        private void MnuDataEntryExternalViewClick(Foundation.NSObject sender)
        {
            MnuDataEntryExternalViewClick(null, EventArgs.Empty);
        }

        private void MnuDataEntryExternalViewClick(object sender, EventArgs e)
        {
        }

        [Export("MnuDataEntryOpenUrl_Click:")]
        private void MnuDataEntryOpenUrl_Click(Foundation.NSObject sender)
        {
            MnuDataEntryOpenUrl_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Opens the selected entry in the view that its display mode asks for. Only
        /// EmbeddedWithToolbar opens embedded, and every other mode opens in the external view. An
        /// entry must be selected and CanExecute must return Success.
        /// </summary>
        private void MnuDataEntryOpenUrl_Click(object sender, EventArgs eventArgs)
        {
            var currentConnection = Source.CurrentConnection;
            if (currentConnection == null)
            {
                return;
            }

            // Any CanExecuteResult other than Success counts as a refusal, so a new result value
            // would also block the action here.
            if (SecurityRoleManager.CanExecute(currentConnection) != CanExecuteResult.Success)
            {
                ShowInfo(Properties.MsgResources.UnableToExecuteAction);
                return;
            }

            // The comparison is made on the value that GetDataEntryDisplayMode returns, not on
            // DisplayMode directly.
            if (currentConnection.DisplayMode.GetDataEntryDisplayMode() == ConnectionDisplayMode.EmbeddedWithToolbar)
            {
                ActionManager.ExecuteEntry(currentConnection, OpenConnectionMode.EmbeddedView);
            }
            else
            {
                ActionManager.ExecuteEntry(currentConnection, OpenConnectionMode.ExternalView);
            }
        }

        [Export("MnuDataEntryViewClick:")]
        private void MnuDataEntryViewClick(Foundation.NSObject sender)
        {
            MnuDataEntryViewClick(null, EventArgs.Empty);
        }

        private void MnuDataEntryViewClick(object sender, EventArgs e)
        {
            // Uses CurrentFocusedConnection rather than CurrentConnection, so the row with focus
            // is opened. No open mode is passed here.
            ActionManager.ExecuteEntry(Source.CurrentFocusedConnection);
        }

        [Export("MnuDeleteConnection_Click:")]
        private void MnuDeleteConnection_Click(Foundation.NSObject sender)
        {
            MnuDeleteConnection_Click(null, EventArgs.Empty);
        }

        private void MnuDeleteConnection_Click(object sender, EventArgs e)
        {
            // Either an entry or a group row is enough to continue. DeleteConnections takes no
            // arguments, so it reads the selection from the manager's own state.
            if (Source.CurrentConnection == null && Source.CurrentGroupConnection == null)
                return;
            DeleteConnections();
        }

        [Export("MnuEditConnectionLocalOverride_Click:")]
        private void MnuEditConnectionLocalOverride_Click(Foundation.NSObject sender)
        {
            MnuEditConnectionLocalOverride_Click(null, EventArgs.Empty);
        }

        private void MnuEditConnectionLocalOverride_Click(object sender, EventArgs e)
        {
            // Local and shared override editing differ only in the OverrideMode passed. Both give
            // ActionManager the whole Source rather than a single entry.
            ActionManager.EditConnectionOverride(Source, OverrideMode.Local);
        }

        [Export("MnuEditConnectionOverride_Click:")]
        private void MnuEditConnectionOverride_Click(Foundation.NSObject sender)
        {
            MnuEditConnectionOverride_Click(null, EventArgs.Empty);
        }

        private void MnuEditConnectionOverride_Click(object sender, EventArgs e)
        {
            ActionManager.EditConnectionOverride(Source, OverrideMode.Shared);
        }

        private void MnuExecuteChannelTest_Click(object sender, EventArgs e)
        {
        }

        [Export("MnuEditConnection_Click:")]
        private void MnuEditConnection_Click(Foundation.NSObject sender)
        {
            MnuEditConnection_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// When the root node is selected and the private data source is not the current one, the
        /// root settings are edited instead of an entry. With the private source current, a root
        /// selection falls through to the regular EditConnection call.
        /// </summary>
        private void MnuEditConnection_Click(object sender, EventArgs e)
        {
            if (Source.IsConnectionRootSelected)
            {
                if (!PrivateConnectionManager.IsCurrent)
                {
                    ActionManager.EditRootSettings();
                    return;
                }
            }

            // The returned value is not read.
            var result = ActionManager.EditConnection(Source);
        }

        [Export("MnuExpandAll_Click:")]
        private void MnuExpandAll_Click(Foundation.NSObject sender)
        {
            MnuExpandAll_Click(null, EventArgs.Empty);
        }

        private void MnuExpandAll_Click(object sender, EventArgs e)
        {
            // ExpandAll receives the tree control from GetTreeViewOwner, not the current
            // selection.
            ActionManager.ExpandAll(this.GetTreeViewOwner());
        }

        [Export("MnuExportDocument_Click:")]
        private void MnuExportDocument_Click(Foundation.NSObject sender)
        {
            MnuExportDocument_Click(null, EventArgs.Empty);
        }

        private void MnuExportDocument_Click(object sender, EventArgs e)
        {
            // Exporting needs execute rights on the current entry; when they are refused, the
            // message is shown and nothing is exported.
            if (SecurityRoleManager.CanExecute(Source.CurrentConnection) != CanExecuteResult.Success)
            {
                ShowInfo(Properties.MsgResources.UnableToExecuteAction);
                return;
            }

            ActionManager.ExportDocumentAs(Source.CurrentConnection, true);
        }

        [Export("MnuFocus_Click:")]
        private void MnuFocus_Click(Foundation.NSObject sender)
        {
            MnuFocus_Click(null, EventArgs.Empty);
        }

        private void MnuFocus_Click(object sender, EventArgs e)
        {
            // Focusing needs a current entry; with none selected the click does nothing.
            if (Source.CurrentConnection == null)
            {
                return;
            }
            ConnectionManager.FocusConnection(Source.CurrentConnection);
        }

        [Export("MnuIntelAMTOpenKVM_Click:")]
        private void MnuIntelAMTOpenKVM_Click(Foundation.NSObject sender)
        {
            MnuIntelAMTOpenKVM_Click(null, EventArgs.Empty);
        }

        private void MnuIntelAMTOpenKVM_Click(object sender, EventArgs e)
        {
        }

        [Export("MnuIntelAMTPowerDown_Click:")]
        private void MnuIntelAMTPowerDown_Click(Foundation.NSObject sender)
        {
            MnuIntelAMTPowerDown_Click(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Each power handler asks for a state change on the current entry and passes the menu
        /// item's text along with a PowerState value. The handlers differ only in which PowerState
        /// they request.
        /// </summary>
        private void MnuIntelAMTPowerDown_Click(object sender, EventArgs e)
        {
            IntelAMTManager.RequestPowerStateChange(Source.CurrentConnection, PowerState.PowerOffHard, ((ToolStripMenuItem)sender).Text);
        }

        [Export("MnuIntelAMTPowerUp_Click:")]
        private void MnuIntelAMTPowerUp_Click(Foundation.NSObject sender)
        {
            MnuIntelAMTPowerUp_Click(sender, EventArgs.Empty);
        }

        private void MnuIntelAMTPowerUp_Click(object sender, EventArgs e)
        {
            IntelAMTManager.RequestPowerStateChange(Source.CurrentConnection, PowerState.PowerOnHard, ((ToolStripMenuItem)sender).Text);
        }

        [Export("MnuIntelAMTReboot_Click:")]
        private void MnuIntelAMTReboot_Click(Foundation.NSObject sender)
        {
            MnuIntelAMTReboot_Click(sender, EventArgs.Empty);
        }

        private void MnuIntelAMTReboot_Click(object sender, EventArgs e)
        {
            // Reboot asks for PowerCycleOffHard, which is a different value from the Reset
            // requested by MnuIntelAMTRemoteReboot_Click.
            IntelAMTManager.RequestPowerStateChange(Source.CurrentConnection, PowerState.PowerCycleOffHard, ((ToolStripMenuItem)sender).Text);
        }

        private void MnuIntelAMTRemoteRebootToBIOS_Click(object sender, EventArgs e)
        {
            // The reboot-to variants pair a power cycle with a boot target: BIOS setup here, then
            // PXE, CD and floppy in the handlers that follow.
            IntelAMTManager.RequestPowerStateChange(Source.CurrentConnection, PowerState.PowerCycleOffHardWithBiosSetup, ((ToolStripMenuItem)sender).Text);
        }

        private void MnuIntelAMTRemoteRebootToPXE_Click(object sender, EventArgs e)
        {
            IntelAMTManager.RequestPowerStateChange(Source.CurrentConnection, PowerState.PowerCycleOffHardWithUsbPxe, ((ToolStripMenuItem)sender).Text);
        }

        private void MnuIntelAMTRemoteRebootToRedirectCD_Click(object sender, EventArgs e)
        {
            IntelAMTManager.RequestPowerStateChange(Source.CurrentConnection, PowerState.PowerCycleOffHardWithUsbCdRom, ((ToolStripMenuItem)sender).Text);
        }

        private void MnuIntelAMTRemoteRebootToRedirectFloppy_Click(object sender, EventArgs e)
        {
            IntelAMTManager.RequestPowerStateChange(Source.CurrentConnection, PowerState.PowerCycleOffHardWithUsbFloppy, ((ToolStripMenuItem)sender).Text);
        }

        private void MnuIntelAMTRemoteReboot_Click(object sender, EventArgs e)
        {
            IntelAMTManager.RequestPowerStateChange(Source.CurrentConnection, PowerState.Reset, ((ToolStripMenuItem)sender).Text);
        }

        [Export("MnuIntelAMTWebInterface_Click:")]
        private void MnuIntelAMTWebInterface_Click(Foundation.NSObject sender)
        {
            MnuIntelAMTWebInterface_Click(null, EventArgs.Empty);
        }

        private void MnuIntelAMTWebInterface_Click(object sender, EventArgs e)
        {
        }

        [Export("MnuInventoryReport_Click:")]
        private void MnuInventoryReport_Click(Foundation.NSObject sender)
        {
            MnuInventoryReport_Click(null, EventArgs.Empty);
        }

        private void MnuInventoryReport_Click(object sender, EventArgs e)
        {
            // The whole Source is passed, not a single entry.
            SessionToolManager.OpenInventoryReport(this.Source);
        }

        [Export("MnuLogOffAllOn_Click:")]
        private void MnuLogOffAllOn_Click(Foundation.NSObject sender)
        {
            MnuLogOffAllOn_Click(null, EventArgs.Empty);
        }

        private void MnuLogOffAllOn_Click(object sender, EventArgs e)
        {
            // Goes through CloseAll for every session, unlike the handler below, which logs off
            // only the selected connections through LogOffManager.
            CloseAll(true);
        }

        [Export("MnuLogOffOn_Click:")]
        private void MnuLogOffOn_Click(Foundation.NSObject sender)
        {
            MnuLogOffOn_Click(null, EventArgs.Empty);
        }

        private void MnuLogOffOn_Click(object sender, EventArgs eventArgs)
        {
            // CurrentConnections is used, so a multi-selection is logged off in one call.
            LogOffManager.LogOff(Source.CurrentConnections);
        }

        [Export("MnuMoveToAnotherGroupClick:")]
        private void MnuMoveToAnotherGroupClick(Foundation.NSObject sender)
        {
            MnuMoveToAnotherGroupClick(null, EventArgs.Empty);
        }

        /// <summary>
        /// Moving needs three rights, checked in this order: the global CanMove flag, edit rights
        /// on every selected item with its group, and delete rights on each item. The first check
        /// that fails shows its message and stops the action before MoveToAnotherGroup runs.
        /// </summary>
        private void MnuMoveToAnotherGroupClick(object sender, EventArgs e)
        {
            var selectedConnection = Source.CurrentConnection;
            var selectedGroupConnection = Source.CurrentGroupConnection;
            var selectedConnectionsWithGroups = Source.CurrentConnectionsWithGroups;

            if (selectedConnection == null && selectedGroupConnection == null)
                return;

            if (!SecurityManager.CanMove)
            {
                ShowInfo(Properties.MsgResources.ShowAccessDeniedMove);
                return;
            }

            var resultCanEdit = SecurityManager.CanEdit(selectedConnectionsWithGroups);

            if (!resultCanEdit.Result)
            {
                // When edit is allowed but view is not, a warning names the missing view right.
                // Every other refusal gets the generic edit-denied message.
                if (!resultCanEdit.CanView && resultCanEdit.CanEdit)
                {
                    ShowWarning(Properties.UIResources.lblYouDontHaveTheViewRightForOneOrMoreEntries);
                }
                else
                {
                    ShowInfo(Properties.MsgResources.ShowAccessDeniedEdit);
                }

                return;
            }

            // All stops at the first item whose CanDelete result is false. An empty selection
            // passes this check.
            if (!selectedConnectionsWithGroups.All(c => SecurityManager.CanDelete(c).Result))
            {
                ShowInfo(Properties.MsgResources.ShowAccessDeniedDelete);
                return;
            }

            this.MoveToAnotherGroup();
        }

        [Export("MnuOpenAsTemplate_Click:")]
        private void MnuOpenAsTemplate_Click(Foundation.NSObject sender)
        {
            MnuOpenAsTemplate_Click(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Opens a template that has been filled with the selected entry's specific settings,
        /// rather than the entry itself. This happens only when ProcessStatus returns true for that
        /// entry. Cancelling the template picker returns null and ends the action.
        /// </summary>
        private void MnuOpenAsTemplate_Click(object sender, EventArgs e)
        {
            if (Source == null)
                return;

            var selectedConnection = Source.CurrentConnection;

            if (selectedConnection == null)
                return;

            if (ConnectionStatusUIManager.ProcessStatus(selectedConnection, true))
            {
                var selectedTemplate = TemplateService.SelectTemplate();
                if (selectedTemplate == null)
                    return;

                // Only selectedTemplate is passed to OpenConnection afterwards, so the settings
                // copied from the entry have to end up on that same object for them to take
                // effect.
                TemplateService.ApplySpecificSettingsToTemplate(selectedTemplate, selectedConnection, true, true, true, true, true, true);

                ActionManager.OpenConnection(selectedTemplate, OpenConnectionMode.Default);
            }
                  
        }

        [Export("MnuOpenConnection_Click:")]
        private void MnuOpenConnection_Click(Foundation.NSObject sender)
        {
            MnuOpenConnection_Click(null, EventArgs.Empty);
        }

        private void MnuOpenConnection_Click(object sender, EventArgs e)
        {
            // The open handlers that follow differ only in the OpenConnectionMode they pass:
            // Console, EmbeddedView, FullScreen, NoVpn and so on. In each case ActionManager reads
            // the selection from Source.
            ActionManager.OpenConnections(OpenConnectionMode.Default, Source);
        }

        [Export("MnuOpenConsoleConnection_Click:")]
        private void MnuOpenConsoleConnection_Click(Foundation.NSObject sender)
        {
            MnuOpenConsoleConnection_Click(null, EventArgs.Empty);
        }

        private void MnuOpenConsoleConnection_Click(object sender, EventArgs e)
        {
            var result = ActionManager.OpenConnections(OpenConnectionMode.Console, Source);
        }

        [Export("MnuOpenConsoleNoCredentialLogon_Click:")]
        private void MnuOpenConsoleNoCredentialLogon_Click(Foundation.NSObject sender)
        {
            MnuOpenConsoleNoCredentialLogon_Click(null, EventArgs.Empty);
        }

        private void MnuOpenConsoleNoCredentialLogon_Click(object sender, EventArgs e)
        {
            var result = ActionManager.OpenConnections(OpenConnectionMode.ConsoleNoCredentialLogon, Source);
        }

        [Export("MnuOpenEmbeddedConnection_Click:")]
        private void MnuOpenEmbeddedConnection_Click(Foundation.NSObject sender)
        {
            MnuOpenEmbeddedConnection_Click(null, EventArgs.Empty);
        }

        private void MnuOpenEmbeddedConnection_Click(object sender, EventArgs e)
        {
            var result = ActionManager.OpenConnections(OpenConnectionMode.EmbeddedView, Source);
        }

        [Export("MnuOpenExternalConnection_Click:")]
        private void MnuOpenExternalConnection_Click(Foundation.NSObject sender)
        {
            MnuOpenExternalConnection_Click(null, EventArgs.Empty);
        }

        private void MnuOpenExternalConnection_Click(object sender, EventArgs e)
        {
            var result = ActionManager.OpenConnections(OpenConnectionMode.ExternalView, Source);
        }

        [Export("MnuOpenFromCredentialEntry_Click:")]
        private void MnuOpenFromCredentialEntry_Click(Foundation.NSObject sender)
        {
            MnuOpenFromCredentialEntry_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Opens copies of every selected entry using the credentials of one picked credential
        /// entry, leaving the stored entries untouched. Null items in the selection are skipped. A
        /// NullReferenceException anywhere in the path is written to the log silently instead of
        /// reaching the user.
        /// </summary>
        private void MnuOpenFromCredentialEntry_Click(object sender, EventArgs e)
        {

            try
            {
                // Both Source and its selection list must exist before the credential picker is
                // shown; otherwise nothing happens.
                if (Source == null || Source.CurrentConnections == null) 
                    return;

                var entry = UIService.SelectCredential();

                if (entry == null)
                    return;

				     List<Connection> newconnections = new List<Connection>();

                foreach (var conn in Source.CurrentConnections) 
                {
                    if (conn == null)
                        continue;

                    // Working on a copy keeps the applied credential off the selected entry
                    // itself. The copy also gets DisableUserSpecificSettings set before the
                    // credential is applied to it.
                    var newConnection = conn.Copy();
                    newConnection.DisableUserSpecificSettings = true;


                    CredentialTypeManager.ApplyCredentialEntry(entry, newConnection);
						  
                    newconnections.Add(newConnection);
                }

                // All copies are opened in one call with the default mode. If every selected item
                // was null, an empty array is passed.
                var result = ActionManager.OpenConnections(newconnections.ToArray(), OpenConnectionMode.Default);
            }
            catch (NullReferenceException ex)
            {
                LogManager.LogSilentError(ex.ToString());
            }
        }

        [Export("MnuOpenFullScreenConnection_Click:")]
        private void MnuOpenFullScreenConnection_Click(Foundation.NSObject sender)
        {
            MnuOpenFullScreenConnection_Click(null, EventArgs.Empty);
        }

        private void MnuOpenFullScreenConnection_Click(object sender, EventArgs e)
        {
            var result = ActionManager.OpenConnections(OpenConnectionMode.FullScreen, Source);
        }

        [Export("MnuOpenNoConsoleConnection_Click:")]
        private void MnuOpenNoConsoleConnection_Click(Foundation.NSObject sender)
        {
            MnuOpenNoConsoleConnection_Click(null, EventArgs.Empty);
        }

        private void MnuOpenNoConsoleConnection_Click(object sender, EventArgs e)
        {
            var result = ActionManager.OpenConnections(OpenConnectionMode.NoConsole, Source);
        }

        [Export("MnuOpenNoCredentialLogon_Click:")]
        private void MnuOpenNoCredentialLogon_Click(Foundation.NSObject sender)
        {
            MnuOpenNoCredentialLogon_Click(null, EventArgs.Empty);
        }

        private void MnuOpenNoCredentialLogon_Click(object sender, EventArgs e)
        {
            var result = ActionManager.OpenConnections(OpenConnectionMode.NoCredentialLogon, Source);
        }

        [Export("MnuOpenNoVPN_Click:")]
        private void MnuOpenNoVPN_Click(Foundation.NSObject sender)
        {
            MnuOpenNoVPN_Click(null, EventArgs.Empty);
        }

        private void MnuOpenNoVPN_Click(object sender, EventArgs e)
        {
            ActionManager.OpenConnections(OpenConnectionMode.NoVpn, Source);
        }

        private void MnuParent_Click(object sender, EventArgs e)
        {
            // Parent and unparent each run a refactoring object over the whole Source through
            // ExecuteRefactoring; they differ only in the refactoring type.
            var refactoring = new ParentConnectionRefactoring();
            var result = ActionManager.ExecuteRefactoring(refactoring, Source);
        }

        private void MnuUnParent_Click(object sender, EventArgs e)
        {
            var refactoring = new UnParentConnectionRefactoring();
            var result = ActionManager.ExecuteRefactoring(refactoring, Source);
        }

        [Export("MnuOpenPromptAlternateHost_Click:")]
        private void MnuOpenPromptAlternateHost_Click(Foundation.NSObject sender)
        {
            MnuOpenPromptAlternateHost_Click(null, EventArgs.Empty);
        }

        private void MnuOpenPromptAlternateHost_Click(object sender, EventArgs e)
        {
            var result = ActionManager.OpenConnections(OpenConnectionMode.PromptHost, Source);
        }

        [Export("MnuOpenShareFolders_Click:")]
        private void MnuOpenShareFolders_Click(Foundation.NSObject sender)
        {
            MnuOpenShareFolders_Click(null, EventArgs.Empty);
        }

        private void MnuOpenShareFolders_Click(object sender, EventArgs e)
        {

            if (Source.CurrentConnection == null || string.IsNullOrEmpty(Source.CurrentConnection.Host))
                return;
            try
            {
                var p = System.Diagnostics.Process.Start("file://" + Source.CurrentConnection.Host);
            }
            catch
            {
                // Any exception from Process.Start is caught here and shown as a message instead
                // of propagating.
                ShowInfo(Properties.MsgResources.UnableToOpenTheShareFolders);
            }
        }

        [Export("MnuPasswordViewClick:")]
        private void MnuPasswordViewClick(Foundation.NSObject sender)
        {
            MnuPasswordViewClick(null, EventArgs.Empty);
        }



        private void MnuPasswordViewClick(object sender, EventArgs e)
        {
            // Uses the entry together with its group, as the shortcut command does, rather than
            // CurrentConnection alone.
            ActionManager.ViewPassword(Source.CurrentConnectionWithGroup);
        }

        [Export("MnuPingConnection_Click:")]
        private void MnuPingConnection_Click(Foundation.NSObject sender)
        {
            MnuPingConnection_Click(sender, EventArgs.Empty);
        }

        private void MnuPingConnection_Click(object sender, EventArgs e)
        {
            // The whole Source is passed with two fixed flags, rather than one entry.
            SessionToolManager.Ping(Source, true, false);
        }

        [Export("MnuPlayListManager_Click:")]
        private void MnuPlayListManager_Click(Foundation.NSObject sender)
        {
            MnuPlayListManager_Click(null, EventArgs.Empty);
        }

        private void MnuPlayListManager_Click(object sender, EventArgs e)
        {
            ActionManager.ShowPlayListManager();
        }

        [Export("MnuReconnect_Click:")]
        private void MnuReconnect_Click(Foundation.NSObject sender)
        {
            MnuReconnect_Click(null, EventArgs.Empty);
        }

        private void MnuReconnect_Click(object sender, EventArgs e)
        {
            // Reconnects only the single current entry, even when several rows are selected.
            ActionManager.Reconnect(Source.CurrentConnection);
        }

        /// <summary>
        /// Check-in and check-out both take the whole Source and have no exported selector in this
        /// file.
        /// </summary>
        private void MnuCheckIn_Click(object sender, EventArgs e)
        {
            ActionManager.CheckIn(Source);
        }

        private void MnuCheckOut_Click(object sender, EventArgs e)
        {
            ActionManager.CheckOut(Source);
        }

        [Export("MnuRemoveFromLocalFavorites_Click:")]
        private void MnuRemoveFromLocalFavorites_Click(Foundation.NSObject sender)
        {
            MnuRemoveFromLocalFavorites_Click(null, EventArgs.Empty);
        }

        private void MnuRemoveFromLocalFavorites_Click(object sender, EventArgs e)
        {
            // The whole Source is handed over, so ActionManager decides which selected items leave
            // the local favorites.
            ActionManager.RemoveFromLocalFavorite(Source);
        }

        [Export("MnuRenameConnection_Click:")]
        private void MnuRenameConnection_Click(Foundation.NSObject sender)
        {
            MnuRenameConnection_Click(null, EventArgs.Empty);
        }

 

        private void MnuRenameConnection_Click(object sender, EventArgs e)
        {
            // This is a direct cast, so it throws InvalidCastException when Source does not
            // implement IConnectionSourceMac. BeginRename takes that Mac interface rather than the
            // base source type.
            Forms.IConnectionSourceMac source = (Forms.IConnectionSourceMac)Source;
            ActionManager.BeginRename(source);
        }
    }
}
