/*
 * Recomputes the Visible and Enabled state of every item in the session context menu for the
 * entries currently selected in Source. The override builds one ConnectionControlStates snapshot
 * of the selection and combines it with global state read from static managers: offline mode,
 * license, repository lock, security roles, policy and data source settings. Two readiness gates
 * are computed first and reused by most items; one is strict and one also accepts offline mode.
 * Some items read the Enabled value already assigned to another item, so those assignments must
 * stay in their current order. The pass ends by tidying separators in three submenus.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Writes only menu item properties and one Tag value; it keeps no state of its own between
        /// calls, so each call fully replaces the states set by the previous one.
        /// </summary>
        protected override void InternalSetControlStates()
        {
            // With no source or no data source, the method returns before touching any menu item,
            // so every item keeps whatever state the last complete pass gave it.
            if (this.Source == null || ConnectionManager.DataSource == null)
            {
                return;
            }

            // Single snapshot of the selection. Every selection-dependent test below reads from
            // it, so all items judge the same selection.
            ConnectionControlStates infos = new ConnectionControlStates(this.Source);
            // Strict gate: ready, license valid and repository unlocked. It is used for actions
            // that need a live connection, such as check in, check out, updating documents, import
            // and adding documents or attachments.
            bool IsReady_AndLicenseNotExpired_AndRepoNotLocked = this.IsReady && this.LicenseNotExpired && !RepositoryManager.IsLocked;
            // Looser gate: the same as the strict one, but offline mode also counts as ready. It
            // is used by most items.
            bool IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked = this.IsReadyOrOffline && this.LicenseNotExpired && !RepositoryManager.IsLocked;
            // Rename and the second edition separator depend on the source being a tree.
            bool IsExpandEnabled = this.IsTreeSource;

            // The credential copy option drives two flags. With NoCredentialCopy, the combined
            // copy items are hidden and the separate items stay. With NormalCredentialCopy, the
            // separate items are hidden and the combined item stays. Any other value shows both
            // sets.
            bool dataEntryGlobalCopy = OptionManager.Options.CredentialCopyOption != CredentialCopyOptionMode.NoCredentialCopy;
            bool dataEntryFormCopy = OptionManager.Options.CredentialCopyOption != CredentialCopyOptionMode.NormalCredentialCopy;
            bool aConnectionSelectedIsCheckedOut = infos.ContainsCheckedOut;
            // Shared check-out test. Many Enabled values below AND it in, so changing
            // IsActionAllowedByCheckOut affects most actions at once.
            bool isActionAllowedByNotCheckedOut = IsActionAllowedByCheckOut(infos);
            bool isActionAllowedInOfflineMode = IsActionAllowedInOfflineMode(infos);
            // True only when the current connection's CredentialConnectionID equals the fixed GUID
            // written in its parsed and reformatted form: lowercase, hyphenated, with no braces.
            // The comparison is exact. When it is true, the password view and the clipboard
            // credential items are hidden.
            bool isPasswordHistorySelected = infos.CurrentConnection != null && infos.CurrentConnection.CredentialConnectionID == Guid.Parse("CA5ABF8D-CE45-402F-BC3B-C49A697C8979").ToString();

            // Decides the group shortcut item. The selection must be non-root and contain entries
            // or a current group. The user needs edit and add rights. No child and no group may be
            // selected. Shortcuts must be allowed both by the root connection manager and by the
            // data source settings.
            bool BreakIndividualFormEditing =
                    !infos.IsRootSelected &&
                    (infos.CurrentConnections.Length != 0 || this.Source.CurrentGroupConnection != null) &&
                    infos.CanEdit &&
                    infos.CanAdd &&
                    !infos.IsChildSelected &&
                    !infos.IsGroupSelected &&
                    RootConnectionManager.IsShortcutAllowed &&
                    ConnectionManager.DataSourceSettings.AllowShortcuts;


            // Gates the batch actions item and the batch edit separator. An entry must be present,
            // the root must not be selected, and the user needs edit rights.
            bool CanEditEntry = infos.HasConnection && !infos.IsRootSelected && infos.CanEdit;
            bool IncludeBatchEdit = infos.BatchEditEnabled && !infos.IsSessionScriptTools;

            // Lets a credential entry of this resolver type use Open URL even though it is not a
            // data entry and has no data entry URL.
            bool IsCredential = infos.IsCredentials && infos.Connection.Credentials.CredentialType == CredentialResolverConnectionType.OnePasswordManagement2;

            MnuDataEntryOpenUrl.Visible = infos.CanOpenUrl || IsCredential;
            // A data entry needs a single selection with a non-empty URL. A matching credential
            // entry skips the URL test. Both also need the required check-out fulfilled, the
            // check-out test and the looser gate.
            MnuDataEntryOpenUrl.Enabled = infos.CurrentConnectionSupported && (infos.IsDataEntry || IsCredential) && infos.IsSingle && (!String.IsNullOrEmpty(infos.SingleConnection.DataEntry.Url) || IsCredential) && infos.IsRequiredCheckOutFulfilled && isActionAllowedByNotCheckedOut && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            // The combined copy needs both user name and password to be copyable. It is not
            // offered for MacKeyChain data entries or when a group is selected.
            MnuDataEntryCopyUserNameAndPassword.Visible = dataEntryGlobalCopy && infos.CanCopyUserName && infos.CanCopyPassword && infos.IsDataEntry && infos.Connection.DataEntry.CommonConnectionType() != DataEntryConnectionType.MacKeyChain && !infos.IsGroupSelected;
            MnuDataEntryCopyUserNameAndPassword.Enabled = isActionAllowedByNotCheckedOut && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            MnuDataEntryCopyUserName.Visible = dataEntryFormCopy && infos.CanCopyUserName && infos.IsDataEntry && !infos.IsGroupSelected;
            MnuDataEntryCopyUserName.Enabled = isActionAllowedByNotCheckedOut && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            // Connection is null-checked before its data entry type is read. The && chain stops at
            // the first false term, so the dereference runs only on a non-null connection.
            MnuDataEntryCopyPassword.Visible = dataEntryFormCopy && infos.CanCopyPassword && infos.IsDataEntry && infos.Connection != null && infos.Connection.DataEntry.CommonConnectionType() != DataEntryConnectionType.MacKeyChain && !infos.IsGroupSelected;
            MnuDataEntryCopyPassword.Enabled = isActionAllowedByNotCheckedOut && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            // Running the data entry typing macro requires the snapshot to allow it. Running from
            // a list is offered only in the Remote Desktop Manager application.
            MnuDataEntryRunTypingMacro.Visible = infos.CanExecuteDataEntryMacro;
            MnuDataEntryRunTypingMacro.Enabled = infos.CanExecuteDataEntryMacro && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            SepDataEntryRunTypingMacro.Visible = infos.CanExecuteDataEntryMacro && infos.IsDataEntry;
            MnuDataEntryRunTypingMacroFromList.Visible = ApplicationManager.IsRemoteDesktopManager && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            MnuDataEntryRunTypingMacroFromList.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            // Clipboard Connection String ...
            this.MnuClipboardConnectionString.Visible = Kernel.ConnectionTypeService.SupportConnectionString(infos.ConnectionWithGroup) && ActionManager.CanCopyConnectionString(infos.ConnectionWithGroup);

            // Open is hidden for contacts even when the entry type supports opening.
            MnuOpenConnection.Visible = infos.SupportOpen && !infos.IsContact;
            // Any one of four grants is enough: the check-out test passes, the user is an
            // administrator, the entry is a document whose required check-out is fulfilled, or
            // temporary access is allowed. The entry must also support opening, and the looser
            // gate must pass.
            MnuOpenConnection.Enabled = ((isActionAllowedByNotCheckedOut || SecurityManager.IsAdministrator || (infos.IsDocument && infos.IsRequiredCheckOutFulfilled) || TemporaryAccessManager.IsTemporaryAccessAllowed(infos.CurrentConnection)) && infos.SupportOpen) && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            MnuSwitchConnectionRepository.Visible = infos.IsExternalRepository;
            MnuSwitchConnectionRepository.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            // Select-and-open applies only to one entry from an external repository whose
            // connection type and subtype support opening.
            MnuSelectAndOpen.Visible = infos.IsExternalRepository && infos.IsSingle && infos.Connection != null && ConnectionTypeManager.SupportOpen(infos.Connection.ConnectionType, infos.Connection.ConnectionSubType);
            MnuSelectAndOpen.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            // Check-in and check-out need the strict gate and explicitly not offline. They also
            // need the connection state manager to be supported and a selection that allows
            // check-out.
            bool IsCheckOutSupported = IsReady_AndLicenseNotExpired_AndRepoNotLocked && ConnectionStateManager.IsSupported() && infos.HasConnection && infos.CanCheckOut && !OfflineManager.IsOffline;
            // Check-in shows when something selected is checked out and either the current user
            // holds a check-out, or the user may check in other users' entries and exactly one
            // non-group entry is selected.
            MnuCheckIn.Visible = !infos.IsRootSelected && IsCheckOutSupported && aConnectionSelectedIsCheckedOut && (infos.ContainsCurrentUserCheckOut || (SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.AllowCheckInCheckOutOtherUser) && infos.CurrentConnections.Length == 1 && !infos.IsGroupSelected));
            MnuCheckIn.Enabled = (infos.ContainsCurrentUserCheckOut || SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.AllowCheckInCheckOutOtherUser)) && IsReady_AndLicenseNotExpired_AndRepoNotLocked;
            // Check-out hides when the selection is already checked out and either at most one
            // non-group entry is selected or the user holds one of the check-outs. Example: two
            // entries, one checked out by someone else, none by the user; neither hiding clause is
            // true, so the item can still show if a check-out-ready entry exists.
            MnuCheckOut.Visible = !infos.IsRootSelected && IsCheckOutSupported && !(aConnectionSelectedIsCheckedOut && ((infos.CurrentConnections.Length <= 1 && !infos.IsGroupSelected) || infos.ContainsCurrentUserCheckOut)) && infos.ContainsCheckOutReadyEntry(infos.Engine) && infos.CanCheckOutChildConnectionManually;
            MnuCheckOut.Enabled = IsReady_AndLicenseNotExpired_AndRepoNotLocked;
            MnuDefaultOpenConnection.Enabled = infos.HasConnection;
            // Export needs the document to allow export, unless the user is an administrator.
            MnuExportDocument.Visible = infos.IsSingle && infos.IsDocument && (infos.SingleConnection.Document.AllowExport || SecurityManager.IsAdministrator);
            MnuUpdateDocument.Visible = IsReady_AndLicenseNotExpired_AndRepoNotLocked && infos.IsSingle && infos.IsDocument;
            // A single document whose data is embedded in an attachment cannot be updated while
            // offline. Documents whose data mode is None are never updatable here.
            MnuUpdateDocument.Enabled = IsReady_AndLicenseNotExpired_AndRepoNotLocked && infos.CanEdit && (!infos.IsSingle || !infos.HasEmbeddedDataInAttachment || !OfflineManager.IsOffline) && infos.Connection != null && infos.Connection.Document.DocumentDataMode != DocumentDataMode.None && isActionAllowedByNotCheckedOut;

            // The data entry separator appears only when at least one of password, serial or user
            // name can be copied.
            SepDataEntry.Visible = infos.IsDataEntry && infos.HasConnection && !infos.IsRootSelected && (infos.CanCopyPassword || infos.CanCopySerial || infos.CanCopyUserName);

            MnuDataEntryView.Visible = (infos.IsDataEntry || infos.IsContact) && !infos.IsGroupSelected && !infos.IsRootSelected;

            MnuDataEntryView.Enabled = (IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && (infos.IsDataEntry || infos.IsGroupSelected || infos.IsContact));
            MnuDataEntryExternalView.Visible = infos.CanOpenUrl;
            MnuDataEntryExternalView.Enabled = infos.CurrentConnectionSupported && infos.IsDataEntry && infos.IsSingle && !String.IsNullOrEmpty(infos.SingleConnection.DataEntry.Url);
            MnuDataEntryEmbeddedView.Visible = infos.CanOpenUrl;
            MnuDataEntryEmbeddedView.Enabled = infos.CurrentConnectionSupported && infos.IsDataEntry && infos.IsSingle && !String.IsNullOrEmpty(infos.SingleConnection.DataEntry.Url);
            // The data entry password view is limited to one selected data entry. MnuPasswordView
            // below covers the other entry kinds.
            MnuDataEntryPasswordView.Visible = infos.IsDataEntry && infos.IsSingle && infos.CanCopyPassword;
            MnuDataEntryPasswordView.Enabled = (infos.CurrentConnectionSupported && infos.CanCopyPassword) && isActionAllowedByNotCheckedOut && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            // && binds tighter than ||, so three alternatives are tested: one credential with a
            // copyable password; one session entry, not a playlist, with a copyable password; or a
            // group whose password can be copied. The last term then excludes the matched
            // credential.
            bool IsPasswordViewAllowedForConnectionType = (infos.IsCredentials && infos.IsSingle && infos.CanCopyPassword || ((infos.IsSessionType && infos.IsSingle && infos.CanCopyPassword && !infos.IsPlayList) || (infos.IsGroupSelected && infos.CanCopyGroupPassword))) && !isPasswordHistorySelected;
            // Hidden for data entries so that it never appears alongside MnuDataEntryPasswordView.
            MnuPasswordView.Visible = !infos.IsDataEntry && IsPasswordViewAllowedForConnectionType;
            MnuPasswordView.Enabled = IsPasswordViewAllowedForConnectionType && isActionAllowedByNotCheckedOut && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            MnuActions.Visible = false;
            MnuActions.Enabled = infos.SupportOpen && infos.IsSingle && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            SepLoggedActions.Visible = true;
            // The policy flag hides the item and also disables it, so the item stays disabled even
            // if it is shown some other way.
            MnuOpen.Visible = infos.IsSessionType && !PolicyManager.Policy.DisableOpenWithParameters;
            MnuOpen.Enabled = (infos.SupportOpen && !PolicyManager.Policy.DisableOpenWithParameters) && isActionAllowedByNotCheckedOut && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            // Run typing macro needs one session entry whose AfterConnectionTypingMacro text is
            // not empty.
            MnuRunTypingMacro.Visible = infos.IsSessionType && infos.IsSingle && !String.IsNullOrEmpty(infos.SingleConnection.Events.AfterConnectionTypingMacro);
            MnuRunTypingMacro.Enabled = infos.IsSessionType && infos.IsSingle && !String.IsNullOrEmpty(infos.SingleConnection.Events.AfterConnectionTypingMacro) && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            // True only when more than one entry is selected and the option is on. For example,
            // three entries with the option on hide both Log Off and Log Off All, while one entry
            // leaves them to the other tests.
            bool logOffGroupEnabled = infos.CurrentConnections.Length > 1 && OptionManager.Options.RDPLogOffDisableOnMultipleSelection;
            MnuLogOff.Visible = infos.SupportLogOff && infos.CanCloseConnection && infos.LogOffEnabled && !logOffGroupEnabled && !infos.IsDataEntry;

            // When the opened connections of the selection can be unhidden, Unhide replaces Focus,
            // so the two items are never visible together.
            bool isUnhideMenu = !infos.IsDataEntry && OpenedConnectionManager.HasOpenedConnection(infos.CurrentConnections) && ConnectionManager.CanUnhideConnection(infos.CurrentConnections);
            MnuFocus.Visible = infos.CurrentConnectionSupported && !infos.IsDataEntry && infos.CanFocusConnection && !isUnhideMenu;
            MnuUnhideCurrent.Visible = isUnhideMenu;

            MnuClose.Visible = !infos.IsDataEntry && infos.CanCloseConnection;
            MnuClose.Enabled = (!infos.IsDataEntry && infos.CanCloseConnection);

            // Close All and Log Off All apply to a selected group in the Remote Desktop Manager
            // application. The connection manager decides whether its connections can be closed or
            // logged off.
            MnuCloseAll.Visible = ApplicationManager.IsRemoteDesktopManager && infos.IsGroupSelected && ConnectionManager.CanCloseConnections(infos.CurrentConnections);
            MnuLogOffAll.Visible = ApplicationManager.IsRemoteDesktopManager && infos.IsGroupSelected && ConnectionManager.CanLogOffConnections(infos.CurrentConnections) && !logOffGroupEnabled;

            // Reconnect is shown for an entry opened in embedded mode.
            MnuReconnect.Visible = !infos.IsDataEntry && OpenedConnectionManager.IsOpenedEmbedded(infos.Connection);
            // Reads MnuClose.Enabled, which was set just above, and the separator then reads
            // MnuReconnect.Enabled. Moving either assignment above the value it reads would use a
            // stale value from the previous pass.
            MnuReconnect.Enabled = MnuClose.Enabled && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            SepReconnect.Visible = MnuReconnect.Enabled;

            SepActions.Visible = false;

            SetControlLabels(infos.CurrentConnections, infos);
            MnuEditConnectionOverride.Visible = ConnectionOverrideManager.ConnectionUserOverrideEnabled() && ConnectionManager.DataSourceSettings.AllowUserSpecificSettings;
            // User-specific overrides need the feature enabled and allowed by the data source.
            // They also need an override-capable selection, an offline-permitted action and a
            // resolved entry or group that is not private.
            MnuEditConnectionOverride.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && ConnectionOverrideManager.ConnectionUserOverrideEnabled() && infos.HasOverrideAvailableSelection && ConnectionManager.DataSourceSettings.AllowUserSpecificSettings && isActionAllowedInOfflineMode && infos.ConnectionWithGroup != null && !infos.ConnectionWithGroup.IsPrivate;

            MnuEditConnectionLocalOverride.Visible = ConnectionOverrideManager.ConnectionLocalOverrideEnabled() && ConnectionManager.DataSourceSettings.AllowLocalSpecificSettings;
            // Local overrides have the same base conditions as user overrides plus the check-out
            // test. They are refused whenever the private vault is the current data source.
            MnuEditConnectionLocalOverride.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && ConnectionOverrideManager.ConnectionLocalOverrideEnabled() && infos.HasOverrideAvailableSelection && ConnectionManager.DataSourceSettings.AllowLocalSpecificSettings && isActionAllowedByNotCheckedOut && isActionAllowedInOfflineMode && !PrivateConnectionManager.IsCurrent;

            MnuView.Enabled = infos.IsSingle || infos.IsGroupSelected;

            // Write access to the data source here means: not root, a non-empty selection
            // including groups, not an external repository, writable (online or writable offline),
            // and the form configuration right. It gates only Save As Template.
            bool dataSourceWriteAccess = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && !infos.IsRootSelected && !ArrayUtils.IsNullOrEmpty(infos.CurrentConnectionsWithGroups) && !infos.IsExternalRepository && OfflineManager.IsOnlineOrWritableOffline && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.AllowEditFormConfiguration);
            
            MnuSaveAsTemplate.Visible = dataSourceWriteAccess;
            MnuViewDetails.Enabled = infos.CurrentConnectionSupported && OfflineManager.IsOnlineOrWritableOffline;

            // To-do items need to-do support and a single entry or a group. They are hidden for
            // child entries, and disabled in the private vault or when offline without write
            // access.
            MnuViewTodo.Visible = TodoManager.IsSupported() && !infos.IsExternalRepository && (infos.IsSingle || infos.IsGroupSelected) && !infos.IsChildSelected;
            MnuViewTodo.Enabled = OfflineManager.IsOnlineOrWritableOffline && (infos.IsSingle || infos.IsGroupSelected) && TodoManager.IsSupported() && !PrivateConnectionManager.IsCurrent;
            MnuAddTodo.Visible = TodoManager.IsSupported() && infos.IsSingle && !infos.IsChildSelected;
            MnuAddTodo.Enabled = OfflineManager.IsOnlineOrWritableOffline && infos.IsSingle && TodoManager.IsSupported() && !PrivateConnectionManager.IsCurrent;
            
            // View Information is hidden for external repositories. It is enabled only for one
            // entry or a group and never for session script tools.
            MnuViewInformation.Visible = infos.CurrentConnectionSupported && SecurityManager.CanViewInformations && !infos.IsExternalRepository;
            MnuViewInformation.Enabled = (infos.IsSingle || infos.IsGroupSelected) && !infos.IsSessionScriptTools;
            SepViewConsole.Visible =  !infos.IsDataEntry && infos.IsSingle;

            // Three role-based flags for remote, web and SSH console tools. Each is false for
            // external repositories.
            bool IsReadTools = !infos.IsExternalRepository && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.AllowViewRemoteTools);
            bool IsWebTools = !infos.IsExternalRepository && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.AllowViewWebTools);
            bool IsSSHConsoleTools = !infos.IsExternalRepository && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.AllowViewSshConsoleTools);

            MnuWebManagement.Visible = IsWebTools;
            MnuWebManagement.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            MnuViewConsoleManagement.Visible = IsSSHConsoleTools;
            MnuViewConsoleManagement.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            SepViewManagement.Visible = IsReadTools && !infos.IsDataEntry && infos.IsSingle;

            var MnuViewRemoteTermal_Enabled = infos.HasConnection && CheckTerminalServiceSupport(infos.CurrentConnections);

            // Every remote tool's Enabled value below includes this check on the selected
            // connection.
            var canUseRemoteCommand = RemoteCommandManager.SupportsRemoteCommands(infos.Connection);

            MnuViewTerminalServer.Enabled = MnuViewRemoteTermal_Enabled && canUseRemoteCommand;
            // Visibility is derived from Enabled, so the terminal server item shows only when it
            // is also usable. Enabled must be assigned first. The hypervisor items follow the same
            // pattern.
            MnuViewTerminalServer.Visible = IsSSHConsoleTools && infos.AllowRemoteTools && !infos.IsDataEntry && MnuViewTerminalServer.Enabled;

            // IsSingle and HasConnection come before Connection.MetaInformation, so the metadata
            // is read only when a connection exists. Each hypervisor item tests its own
            // server-kind flag.
            MnuViewHyperVServer.Enabled = infos.IsSingle && infos.HasConnection && infos.Connection.MetaInformation.IsHyperVServer && infos.AllowRemoteTools && canUseRemoteCommand;
            MnuViewHyperVServer.Visible = IsSSHConsoleTools && !infos.IsDataEntry && infos.IsSingle && MnuViewHyperVServer.Enabled;

            MnuViewXenServer.Enabled = infos.IsSingle && infos.HasConnection && infos.Connection.MetaInformation.IsXenServer && infos.AllowRemoteTools && canUseRemoteCommand;
            MnuViewXenServer.Visible = IsSSHConsoleTools && !infos.IsDataEntry && infos.IsSingle && MnuViewXenServer.Enabled;

            MnuViewVMwareHostSystem.Enabled = infos.IsSingle && infos.HasConnection && infos.Connection.MetaInformation.IsVMwareServer && infos.AllowRemoteTools && canUseRemoteCommand;
            MnuViewVMwareHostSystem.Visible = IsSSHConsoleTools && !infos.IsDataEntry && infos.IsSingle && MnuViewVMwareHostSystem.Enabled;

            // The remote event, process, task, registry, printer, program, service and share items
            // share one Enabled rule: one connection, remote commands supported and remote tools
            // allowed.
            MnuViewRemoteEvent.Enabled = infos.IsSingle && infos.HasConnection  && canUseRemoteCommand && infos.AllowRemoteTools;
            MnuViewRemoteEvent.Visible = IsReadTools && !infos.IsDataEntry && infos.IsSingle;

            MnuViewRemoteProcess.Enabled = infos.IsSingle && infos.HasConnection && canUseRemoteCommand && infos.AllowRemoteTools;
            MnuViewRemoteProcess.Visible = IsReadTools && !infos.IsDataEntry && infos.IsSingle;

            MnuViewRemoteTask.Enabled = infos.IsSingle && infos.HasConnection && canUseRemoteCommand && infos.AllowRemoteTools;
            MnuViewRemoteTask.Visible = IsReadTools && !infos.IsDataEntry && infos.IsSingle;

            MnuViewRemoteRegistry.Enabled = infos.IsSingle && infos.HasConnection && canUseRemoteCommand && infos.AllowRemoteTools;
            MnuViewRemoteRegistry.Visible = IsReadTools && !infos.IsDataEntry && infos.IsSingle && infos.AllowRemoteTools;

            // The remote tools parent item needs the looser gate, the remote tools right and a
            // session-type selection.
            MnuViewRemoteTools.Visible = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && IsReadTools && infos.IsSessionType;

            MnuViewRemotePrinter.Enabled = infos.IsSingle && infos.HasConnection && canUseRemoteCommand && infos.AllowRemoteTools;
            MnuViewRemotePrinter.Visible = IsReadTools && !infos.IsDataEntry && infos.IsSingle;

            MnuViewRemoteProgram.Enabled = infos.IsSingle && infos.HasConnection && canUseRemoteCommand && infos.AllowRemoteTools;
            MnuViewRemoteProgram.Visible = IsReadTools && !infos.IsDataEntry && infos.IsSingle;

            MnuViewRemoteService.Enabled = infos.IsSingle && infos.HasConnection && canUseRemoteCommand && infos.AllowRemoteTools;
            MnuViewRemoteService.Visible = IsReadTools && !infos.IsDataEntry && infos.IsSingle;

            MnuViewRemoteShare.Enabled = infos.IsSingle && infos.HasConnection && canUseRemoteCommand && infos.AllowRemoteTools;
            MnuViewRemoteShare.Visible = IsReadTools && !infos.IsDataEntry && infos.IsSingle;

            MnuServerRemoteManagement.Enabled = infos.IsSingle && infos.HasConnection && ServerManagementAvailable(infos.Connection);
            // The menu's Tag is read as the tool key string. A non-string Tag becomes null through
            // the as cast.
            MnuServerRemoteManagement.Visible = IsWebTools && SessionToolManager.IsNativeSessionToolVisible(infos.Connection, MnuServerRemoteManagement.Tag as string);

            MnuServerHomePage.Enabled = infos.IsSingle && infos.HasConnection && ServerHomePageAvailable(infos.Connection);
            MnuServerHomePage.Visible = IsWebTools && SessionToolManager.IsNativeSessionToolVisible(infos.Connection, MnuServerHomePage.Tag as string);

            // Password history needs a positive PasswordHistory setting, plus the role check on
            // the connection. The DataSourceSettings null test runs before the setting is read.
            MnuViewPasswordHistory.Visible = ConnectionManager.DataSourceSettings != null && SecurityRoleManager.CanViewPasswordHistory(infos.Connection) && ConnectionManager.DataSourceSettings.PasswordHistory > 0;
            MnuViewPasswordHistory.Enabled = ActionManager.CanViewPasswordHistory(infos.ConnectionWithGroup);

            MnuViewConnectionHistory.Visible = SecurityRoleManager.CanViewConnectionHistory(infos.Connection) && ConnectionManager.DataSource.Log.IsVersionHistorySupported;
            // Connection history is unavailable offline and in the private vault. Otherwise it
            // needs one connection or a selected group.
            MnuViewConnectionHistory.Enabled = ((infos.IsSingle && infos.HasConnection) || infos.IsGroupSelected) && !OfflineManager.IsOffline && !PrivateConnectionManager.IsCurrent;

            MnuViewAttachments.Visible = AttachmentManager.IsSupported;
            // Attachments need attachment support, online mode and a data source other than the
            // private vault. The selection must be one openable entry, data entry or credential,
            // or a group.
            MnuViewAttachments.Enabled = AttachmentManager.IsSupported && !OfflineManager.IsOffline && !PrivateConnectionManager.IsCurrent && (infos.SupportOpen || infos.IsDataEntry || infos.IsCredentials || infos.IsGroupSelected) && (infos.IsSingle || infos.IsGroupSelected);

            MnuViewSessionLog.Visible = ConnectionManager.DataSource.Log.IsSupported;
            // The session log also needs a resolved entry or group that is not a virtual group and
            // the view log right.
            MnuViewSessionLog.Enabled = ConnectionManager.DataSource.Log.IsSupported && !OfflineManager.IsOffline && infos.ConnectionWithGroup != null && !infos.ConnectionWithGroup.GroupDetails.IsVirtual && !PrivateConnectionManager.IsCurrent && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.AllowViewLog);

            // Always true here, so each open variant below depends only on its remaining terms.
            bool IsConnectionSelectionSupported = true;

            MnuOpenEmbeddedConnection.Visible = IsConnectionSelectionSupported && infos.SupportOpenEmbedded && isActionAllowedByNotCheckedOut;
            // The console and no-console items exclude each other through the connection's Console
            // flag. Each also needs the connection type and subtype to support that mode.
            MnuOpenConsoleConnection.Visible = IsConnectionSelectionSupported && infos.IsSingle && infos.HasConnection && !infos.Connection.Console && Kernel.ConnectionTypeService.SupportConsole(infos.Connection.ConnectionType, infos.Connection.ConnectionSubType) && isActionAllowedByNotCheckedOut;
            MnuOpenNoConsoleConnection.Visible = IsConnectionSelectionSupported && infos.IsSingle && infos.HasConnection && infos.Connection.Console && ConnectionTypeManager.SupportNoConsole(infos.Connection.ConnectionType, infos.Connection.ConnectionSubType) && isActionAllowedByNotCheckedOut;
            MnuOpenExternalConnection.Visible = IsConnectionSelectionSupported && infos.SupportOpenExternal && isActionAllowedByNotCheckedOut;
            MnuOpenFullScreenConnection.Visible = IsConnectionSelectionSupported && infos.IsSingle && infos.HasConnection && ConnectionTypeManager.SupportFullScreen(infos.Connection.ConnectionType, infos.Connection.ConnectionSubType) && isActionAllowedByNotCheckedOut;
            // The no-credential logon check runs over every selected connection. The console
            // variant below checks only a single connection.
            MnuOpenNoCredentialLogon.Visible = IsConnectionSelectionSupported && infos.CurrentConnections != null && Kernel.ConnectionTypeService.SupportNoCredentialLogon(infos.CurrentConnections) && isActionAllowedByNotCheckedOut;
            MnuOpenConsoleNoCredentialLogon.Visible = IsConnectionSelectionSupported && infos.IsSingle && infos.HasConnection && Kernel.ConnectionTypeService.SupportNoCredentialLogon(infos.Connection.ConnectionType, infos.Connection.ConnectionSubType) && Kernel.ConnectionTypeService.SupportConsole(infos.Connection.ConnectionType, infos.Connection.ConnectionSubType) && isActionAllowedByNotCheckedOut;
            // Prompt for alternate host appears only when the connection lists at least one
            // alternate host.
            MnuOpenPromptAlternateHost.Visible = IsConnectionSelectionSupported && infos.IsSingle && infos.HasConnection && !ArrayUtils.IsNullOrEmpty(infos.Connection.AlternateHostList) && isActionAllowedByNotCheckedOut;
            MnuOpenFromTemplate.Visible = IsConnectionSelectionSupported && infos.IsSingle && infos.HasConnection && infos.IsSessionType && infos.SupportOpen && isActionAllowedByNotCheckedOut;
            MnuOpenFromCredentialEntry.Visible = IsConnectionSelectionSupported && infos.CurrentConnections != null && infos.IsSessionType && infos.SupportOpen && isActionAllowedByNotCheckedOut;

            // Open Shared Folders needs a non-empty host, and its Enabled value copies its Visible
            // value.
            MnuOpenShareFolders.Visible = IsConnectionSelectionSupported && infos.IsSingle && infos.HasConnection && !String.IsNullOrEmpty(infos.Connection.Host) && isActionAllowedByNotCheckedOut;
            MnuOpenShareFolders.Enabled = MnuOpenShareFolders.Visible;

            // Precedence groups this as IsVPNVisible AND (an openable non-document entry OR a
            // selected group whose VPN mode is defined).
            bool CanVPNsubMenus_Visible = infos.IsVPNVisible && (infos.SupportOpen && !infos.IsDocument || (infos.IsGroupSelected && (infos.ConnectionWithGroup != null && infos.ConnectionWithGroup.VPN.Mode != VPNMode.NotDefined)));
            MnuVPN.Visible = CanVPNsubMenus_Visible && IsConnectionSelectionSupported && isActionAllowedByNotCheckedOut;
            MnuVPN.Enabled = infos.CurrentConnectionSupported && CanVPNsubMenus_Visible;
            MnuOpenNoVPN.Visible = CanVPNsubMenus_Visible;
            // Opening without a VPN is refused when the resolved entry or group forces the VPN on,
            // or when the entry's own VPN mode is not defined.
            MnuOpenNoVPN.Enabled = infos.CurrentConnectionSupported && infos.HasConnection && infos.ConnectionWithGroup != null && infos.ConnectionWithGroup.VPN.Mode != VPNMode.ForceEnabled && infos.Connection.VPN.Mode != VPNMode.NotDefined;
            MnuVPNOpen.Visible = CanVPNsubMenus_Visible;
            MnuVPNOpen.Enabled = infos.CurrentConnectionSupported && infos.HasConnection && infos.ConnectionWithGroup != null && infos.ConnectionWithGroup.VPN.Mode != VPNMode.NotDefined && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            MnuVPNClose.Visible = CanVPNsubMenus_Visible;
            MnuVPNClose.Enabled = infos.CurrentConnectionSupported && infos.HasConnection && infos.ConnectionWithGroup != null && infos.ConnectionWithGroup.VPN.Mode != VPNMode.NotDefined && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            // Cloning requires add rights on a non-root entry or group. It is refused for entries
            // with data embedded in attachments, for cross-department groups and for unavailable
            // entry types.
            MnuCloneConnection.Visible = !infos.IsRootSelected && infos.ConnectionWithGroup != null && infos.CanAdd && !infos.HasEmbeddedDataInAttachment && !infos.HasCrossDepartmentGroup && infos.IsTypeAvailable;
            MnuCloneConnection.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            // Edit and Properties items are handled by a helper that receives the same gate values
            // computed here, so both stay consistent.
            SetControlStatesForEditAndPropertiesMenuItems(this.Source, infos, IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked, isActionAllowedByNotCheckedOut, isActionAllowedInOfflineMode);

            MnuCreateGroupShortcut.Visible = BreakIndividualFormEditing;
            MnuCreateGroupShortcut.Enabled = BreakIndividualFormEditing && isActionAllowedByNotCheckedOut && isActionAllowedInOfflineMode && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            MnuRenameConnection.Enabled = ((infos.IsSingle && infos.HasConnection) || infos.IsGroupSelected) && infos.CanEdit && isActionAllowedByNotCheckedOut && isActionAllowedInOfflineMode && IsExpandEnabled && !infos.IsRootSelected && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            // Move is refused when the root is selected or when any selected entry is checked out
            // by another user.
            MnuMoveToAnotherGroup.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && (infos.CurrentConnections.Length != 0 || this.Source.CurrentGroupConnection != null) && infos.CanEdit && SecurityManager.CanMove && !this.Source.IsConnectionRootSelected && !infos.ContainsCheckedOutByOtherUser;
            // Delete refuses selections holding another user's check-out unless a group or the
            // root is selected. Cross-department groups are always refused.
            MnuDeleteConnection.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && (infos.CurrentConnections.Length != 0 || this.Source.CurrentGroupConnection != null) && SecurityManager.EnableDelete(infos.ConnectionWithGroup) && !infos.HasCrossDepartmentGroup && (!infos.ContainsCheckedOutByOtherUser || (infos.IsGroupSelected || infos.IsRootSelected));

            MnuToolsGroup.Enabled = infos.CurrentConnectionSupported && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            SepEditionGroup1.Visible = infos.HasConnection;
            // Parent and Unparent need administrator rights or the private vault. Parent is
            // offered for a top-level entry with no children when sub connections are supported,
            // and Unparent for a child entry.
            MnuParent.Visible = (SecurityManager.IsAdministrator || PrivateConnectionManager.IsCurrent) && infos.HasConnection && !infos.Connection.IsChild && infos.Connection.Children.Length == 0 && SubConnectionManager.IsSupported;
            MnuParent.Enabled = infos.HasConnection && isActionAllowedByNotCheckedOut && isActionAllowedInOfflineMode && infos.CanEdit;
            MnuUnParent.Visible = (SecurityManager.IsAdministrator || PrivateConnectionManager.IsCurrent) && infos.HasConnection && infos.Connection.IsChild;
            MnuUnParent.Enabled = infos.HasConnection && isActionAllowedByNotCheckedOut && isActionAllowedInOfflineMode && infos.CanEdit;

            MnuBatchEditBatchActions.Visible = CanEditEntry;
            MnuBatchEditBatchActions.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && CanEditEntry && !infos.ContainsCheckedOutByOtherUser;

            MnuBatchEditConnectionOverride.Visible = !infos.IsDataEntry;
            // Batch edit needs an entry, the looser gate, the check-out test and offline
            // permission.
            MnuBatchEdit.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && infos.HasConnection && isActionAllowedByNotCheckedOut && isActionAllowedInOfflineMode && isActionAllowedInOfflineMode;

            // The credential, host name, reset and general batch items all use IncludeBatchEdit.
            // The security group item also needs security support and a data source other than the
            // private vault.
            MnuBatchEditChangeCredential.Enabled = IncludeBatchEdit;
            MnuBatchEditChangeHostName.Enabled = IncludeBatchEdit;
            MnuBatchEditResetCredential.Enabled = IncludeBatchEdit;
            MnuBatchEditResetPassword.Enabled = IncludeBatchEdit;
            MnuBatchEditSecurityGroup.Enabled = IncludeBatchEdit && ConnectionManager.DataSource.Security.IsSupported && !PrivateConnectionManager.IsCurrent;

            MnuBatchEditSession.Visible = !infos.IsDataEntry;
            // The batch session item uses its own snapshot flag and is disabled for session script
            // tools.
            MnuBatchEditSession.Enabled = infos.BatchEditOpenEnabled && !infos.IsSessionScriptTools;

            MnuBatchEditGeneral.Visible = !infos.IsDataEntry;
            MnuBatchEditGeneral.Enabled = IncludeBatchEdit;

            SepBatchAction.Visible = ApplicationManager.IsRemoteDesktopManager;
            SepBatchEdit.Visible = CanEditEntry;

            // User and local batch overrides need their feature and data source setting. They also
            // need a non-empty selection that supports user settings. The user variant rejects
            // private entries in the selection, and the local variant rejects the private vault.
            MnuBatchEditConnectionOverride.Enabled = ConnectionOverrideManager.ConnectionUserOverrideEnabled() && ConnectionManager.DataSourceSettings.AllowUserSpecificSettings && infos.CurrentConnections.Length != 0 && infos.HasConnection && infos.SupportUserSettings && ConnectionManager.DataSourceSettings != null && !infos.CurrentConnectionsContainsPrivateEntry && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            MnuBatchEditConnectionLocalOverride.Enabled = ConnectionOverrideManager.ConnectionLocalOverrideEnabled() && ConnectionManager.DataSourceSettings.AllowLocalSpecificSettings && infos.CurrentConnections.Length != 0 && infos.HasConnection && infos.SupportUserSettings && ConnectionManager.DataSourceSettings != null && !PrivateConnectionManager.IsCurrent && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            // Sorting is offered only on a selected group that has entries, and it respects the
            // check-out test.
            MnuSortEntries.Visible = infos.IsGroupSelected;
            MnuSortEntries.Enabled = infos.CurrentConnections.Length != 0 && isActionAllowedByNotCheckedOut;

            MnuPlayListManager.Visible = ApplicationManager.IsRemoteDesktopManager;
            MnuPlayListManager.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            SepPlayList2.Visible = ApplicationManager.IsRemoteDesktopManager;
            // Playlist items appear only in the Remote Desktop Manager application. Creating a
            // playlist needs add rights, and adding to one needs edit rights and a non-empty
            // selection.
            MnuPlayList.Visible = ApplicationManager.IsRemoteDesktopManager && VisiblePlayListOption() && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            MnuCreatePlayList.Enabled = infos.CanAdd;
            MnuCreatePlayList.Visible = ApplicationManager.IsRemoteDesktopManager;
            MnuAddToPlayList.Enabled = infos.CurrentConnections.Length != 0 && infos.CanEdit;
            MnuAddToPlayList.Visible = ApplicationManager.IsRemoteDesktopManager;
            
            // Adding a server log needs log support, an entry, online mode, a data source other
            // than the private vault and a non-root selection.
            bool isLogAllowed = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && ConnectionManager.DataSource.Log.IsSupported && infos.HasConnection && !PrivateConnectionManager.IsCurrent && !OfflineManager.IsOffline && !infos.IsRootSelected;
            MnuAddServerLog.Visible = isLogAllowed;
            MnuAddServerLog.Enabled = isLogAllowed;

            SepEditionGroup2.Visible = IsExpandEnabled;

            // Template and import items are shown according to the gates and rights. They are
            // enabled only when the engine passes the private vault credential policy.
            MnuAddFromTemplate.Visible = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && infos.CanAdd && TemplateManager.Templates.Count != 0;
            MnuAddFromTemplate.Enabled = ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(infos.Engine);
            // Import uses the strict gate, while its separator uses the looser one.
            MnuAddFromImport.Visible = IsReady_AndLicenseNotExpired_AndRepoNotLocked && infos.CanAdd && SecurityManager.CanImport;
            MnuAddFromImport.Enabled = ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(infos.Engine);
            SepAddImport.Visible = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && infos.CanAdd && SecurityManager.CanImport;

            MnuAddConnection.Visible = true;
            // Adding entries requires a writable data source and add rights. Entries, items and
            // groups cannot be added while a child entry is selected.
            MnuAddConnection.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && OfflineManager.IsOnlineOrWritableOffline && infos.CanAdd && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(infos.Engine);
            MnuAddEntry.Visible = !infos.IsExternalRepository;
            MnuAddEntry.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && OfflineManager.IsOnlineOrWritableOffline && infos.CanAdd && !infos.IsChildSelected;
            MnuAdd.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && OfflineManager.IsOnlineOrWritableOffline && infos.CanAdd && !infos.IsChildSelected;
            MnuAddGroup.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && OfflineManager.IsOnlineOrWritableOffline && infos.CanAdd && !infos.IsChildSelected;
            MnuAddCredential.Visible = true;
            MnuAddCredential.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && OfflineManager.IsOnlineOrWritableOffline && infos.CanAdd;

            MnuAddDocument.Visible = true;
            // Adding a document uses the strict gate and is refused in the private vault.
            MnuAddDocument.Enabled = IsReady_AndLicenseNotExpired_AndRepoNotLocked && OfflineManager.IsOnlineOrWritableOffline && !PrivateConnectionManager.IsCurrent && infos.CanAdd && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(infos.Engine);

            MnuAddContact.Visible = true;
            MnuAddContact.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && OfflineManager.IsOnlineOrWritableOffline && infos.CanAdd && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(infos.Engine);

            MnuAddDataEntry.Visible = true;
            MnuAddDataEntry.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && OfflineManager.IsOnlineOrWritableOffline && infos.CanAdd && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(infos.Engine);

            MnuAddAttachment.Visible = !infos.IsRootSelected;
            // Precedence makes this (one connection whose attachments can be edited) OR a selected
            // group. Both branches also need attachment support, online mode, a data source other
            // than the private vault and the credential policy.
            MnuAddAttachment.Enabled = IsReady_AndLicenseNotExpired_AndRepoNotLocked && (infos.IsSingle && infos.HasConnection && AttachmentManager.CanAddEditDelete(infos.SingleConnection) || infos.IsGroupSelected) && AttachmentManager.IsSupported && !PrivateConnectionManager.IsCurrent && !OfflineManager.IsOffline && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(infos.Engine);

            MnuAddSessionScriptTool.Visible = true;
            MnuAddSessionScriptTool.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && OfflineManager.IsOnlineOrWritableOffline && infos.CanAdd && ConnectionControlStates.IsAllowedByPrivateVaultCredentialPolicy(infos.Engine);
            MnuAddApplicationTool.Visible = false;

            SepAddItemTools.Visible = true;
            SepAddDocument.Visible = true;
            SepAddData.Visible = true;
            SepAddItemTemplates.Visible = true;

            SetControlStatesForImportExport(infos);

            // The script-variable right gates the built-in tools below, and the network tools
            // right gates the dynamic tool menus. The tools group shows if either right is held,
            // except for data entries.
            bool scriptvariableAccess = SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.AllowExecuteSshScript);
            bool networkToolsAccess = SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.AllowExecuteNetworkTools);

            MnuToolsGroup.Visible = (scriptvariableAccess || networkToolsAccess) && !infos.IsDataEntry;
            MnuContinuousPingConnection.Enabled = infos.ToolMultiExecuteAreAvailable;
            // The multi-execute tools share one availability flag from the snapshot. Each item's
            // visibility also needs its own tool key in Tag.
            MnuContinuousPingConnection.Visible = scriptvariableAccess && SessionToolManager.IsNativeSessionToolVisible(infos.Connection, MnuContinuousPingConnection.Tag as string);

            MnuPingConnection.Enabled = infos.ToolMultiExecuteAreAvailable;
            MnuPingConnection.Visible = scriptvariableAccess && SessionToolManager.IsNativeSessionToolVisible(infos.Connection, MnuPingConnection.Tag as string);

            MnuTraceRouteConnection.Enabled = infos.ToolMultiExecuteAreAvailable;
            MnuTraceRouteConnection.Visible = scriptvariableAccess && SessionToolManager.IsNativeSessionToolVisible(infos.Connection, MnuTraceRouteConnection.Tag as string);

            MnuInventoryReport.Enabled = infos.ToolSingleExecuteAreAvailable;
            // The inventory report uses the single-execute flag and needs the snapshot to allow
            // inventory reports.
            MnuInventoryReport.Visible = scriptvariableAccess && SessionToolManager.IsNativeSessionToolVisible(infos.Connection, MnuInventoryReport.Tag as string) && infos.AllowInventoryReport;

            // Wake-on-LAN needs a non-empty selection of openable entries.
            MnuWakeOnLan.Enabled = infos.CurrentConnections.Length != 0 && infos.HasConnection && infos.SupportOpen;
            MnuWakeOnLan.Visible = scriptvariableAccess && SessionToolManager.IsNativeSessionToolVisible(infos.Connection, MnuWakeOnLan.Tag as string);

            var currentConnection = this.Source.CurrentConnectionWithGroup;

            // Only dynamic menus whose Tag holds a Connection are updated. Any other menu keeps
            // its previous visibility.
            foreach (var mnu in this.dynamicSessionToolMenus)
            {
                var connection = mnu.Tag as Connection;

                if (connection != null)
                {
                    // When the current entry or group is itself a session tool, every dynamic tool
                    // passes the visibility test without asking the session tool manager.
                    bool isQuickScript = currentConnection != null && currentConnection.ConnectionType == ConnectionType.SessionTool;
                    // A private tool shows only in the private vault or when the data source
                    // allows tool usage from the private vault. Non-private tools always pass this
                    // term.
                    mnu.Visible = networkToolsAccess && (isQuickScript || SessionToolManager.IsSessionToolVisible(infos.Connection, connection)) && (PrivateConnectionManager.IsCurrent || ConnectionManager.DataSourceSettings.AllowMacroScriptToolUsageFromPrivateVault || !connection.IsPrivate);
                }
            }

            bool isFavorite = FavoriteManager.IsLocalFavorite(infos.ConnectionWithGroup);
            bool addMenu = VisibleFavoriteOption() && !infos.IsRootSelected && !infos.IsChildSelected && infos.CurrentConnectionsWithGroups.Length != 0 && FavoriteManager.AllowLocalFavorites && !ConnectionManager.DataSourceSettings.DisableLocalFavorites && !PrivateConnectionManager.IsCurrent && !OfflineManager.IsOffline;
            // Stores the remove-from-favorites state in the Tag as the text True or False.
            this.MnuRemoveFromLocalFavorites.Tag = (isFavorite && addMenu).ToString();
            // Add and Remove are mutually exclusive through isFavorite. Both hide when the shared
            // conditions fail, for example offline or in the private vault.
            MnuAddToLocalFavorites.Visible = !isFavorite && addMenu;
            MnuAddToLocalFavorites.Enabled = infos.CurrentConnectionSupported && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            MnuRemoveFromLocalFavorites.Visible = isFavorite && addMenu;
            MnuRemoveFromLocalFavorites.Enabled = infos.CurrentConnectionSupported && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            // Status needs an entry or a group, no root selection, edit rights, the check-out test
            // and offline permission.
            MnuStatus.Visible = (infos.HasConnection || infos.IsGroupSelected) && !infos.IsRootSelected && isActionAllowedByNotCheckedOut && isActionAllowedInOfflineMode && infos.CanEdit;
            MnuStatusEdit.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && (infos.HasConnection || infos.IsGroupSelected) && infos.CanEdit && !infos.IsRootSelected;

            // Expand and Collapse also show in the private vault, but their separator shows only
            // for a tree source.
            MnuExpandAll.Visible = IsTreeSource || PrivateConnectionManager.IsCurrent;
            MnuExpandAll.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            MnuCollapseAll.Visible = IsTreeSource || PrivateConnectionManager.IsCurrent;
            MnuCollapseAll.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            SepTreeView.Visible = IsTreeSource;

            // Clipboard credential items apply only to one ordinary session entry. Data entries,
            // script tools, groups, contacts, documents and playlists are excluded.
            bool IncludeClipboard = infos.ConnectionWithGroup != null && !infos.IsDataEntry && !infos.IsSessionScriptTools && infos.IsSingle && !infos.IsGroupSelected && !infos.IsContact && !infos.IsDocument && !infos.IsPlayList && isActionAllowedByNotCheckedOut;

            MnuClipboard.Enabled = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            MnuClipboardConnectionString.Enabled = infos.CurrentConnectionSupported && ActionManager.CanCopyConnectionString(infos.ConnectionWithGroup);
            MnuClipboardConnectionString.Visible = Kernel.ConnectionTypeService.SupportConnectionString(infos.ConnectionWithGroup);
            MnuClipboardHost.Enabled = infos.CurrentConnectionSupported;
            // Copy Host needs a non-empty host on the connection, a non-empty selection and the
            // action manager's host name check across all selected connections.
            MnuClipboardHost.Visible = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && isActionAllowedByNotCheckedOut && !infos.IsDataEntry && !infos.IsRootSelected && !infos.IsDocument && !infos.IsContact && !infos.IsSessionScriptTools && infos.HasConnection && !String.IsNullOrEmpty(infos.Connection.Host) && !infos.IsPlayList && !ArrayUtils.IsNullOrEmpty(infos.CurrentConnections) && ActionManager.CanCopyHostName(infos.CurrentConnections);

            MnuClipboardUrl.Enabled = infos.CurrentConnectionSupported;
            // Copy URL needs one connection that the action manager allows, and either an openable
            // URL or a non-empty web browser URL.
            MnuClipboardUrl.Visible = (infos.IsSingle && ActionManager.CanCopyUrl(infos.SingleConnection) && infos.HasConnection && (infos.CanOpenUrl || !string.IsNullOrEmpty(infos.Connection.WebBrowserUrl))) && isActionAllowedByNotCheckedOut;
            MnuClipboardUserNameAndPassword.Visible = dataEntryGlobalCopy && IncludeClipboard && infos.CanCopyUserName && infos.CanCopyPassword && !isPasswordHistorySelected;
            MnuClipboardUserNameAndPassword.Enabled = infos.CurrentConnectionSupported && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            MnuClipboardPassword.Visible = dataEntryFormCopy && IncludeClipboard && infos.CanCopyPassword && !isPasswordHistorySelected;
            MnuClipboardPassword.Enabled = infos.CurrentConnectionSupported && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;

            MnuClipboardUserName.Visible = dataEntryFormCopy && IncludeClipboard && infos.CanCopyUserName && !isPasswordHistorySelected;
            MnuClipboardUserName.Enabled = infos.CurrentConnectionSupported && IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked;
            MnuClipboardDomain.Enabled = infos.CurrentConnectionSupported;
            // Copy Domain needs both the action manager's check and the snapshot flag, and it
            // follows the same restriction on the fixed credential ID.
            MnuClipboardDomain.Visible = IsReadyOrOffline_AndLicenseNotExpired_AndRepoNotLocked && isActionAllowedByNotCheckedOut && !infos.IsContact && !infos.IsSessionScriptTools && infos.ConnectionWithGroup != null && ActionManager.CanCopyDomain(infos.ConnectionWithGroup) && infos.CanCopyDomain && !isPasswordHistorySelected;
            SepClipboardCredentials.Visible = !infos.IsRootSelected && !infos.IsDataEntry && infos.HasConnection;

            // For data entries this separator shows only when the first custom clipboard text
            // exists. Other entries need only a non-root selection with a connection.
            SepClipboardCopyEntry.Visible = !infos.IsRootSelected && infos.HasConnection && (!infos.IsDataEntry || !string.IsNullOrEmpty(infos.CustomClipboard1Text));
            SepClipboardCustom.Visible = !infos.IsRootSelected && !string.IsNullOrEmpty(infos.CustomClipboard1Text);

            // Each custom clipboard item shows only when its text is non-empty. Its Text and
            // SvgName are assigned even when it is hidden.
            MnuClipboardCustom1.Visible = !string.IsNullOrEmpty(infos.CustomClipboard1Text);
            MnuClipboardCustom1.Text = infos.CustomClipboard1Text;
            MnuClipboardCustom1.SvgName = infos.CustomClipboard1SvgName;

            MnuClipboardCustom2.Visible = !string.IsNullOrEmpty(infos.CustomClipboard2Text);
            MnuClipboardCustom2.Text = infos.CustomClipboard2Text;
            MnuClipboardCustom2.SvgName = infos.CustomClipboard2SvgName;

            MnuClipboardCustom3.Visible = !string.IsNullOrEmpty(infos.CustomClipboard3Text);
            MnuClipboardCustom3.Text = infos.CustomClipboard3Text;
            MnuClipboardCustom3.SvgName = infos.CustomClipboard3SvgName;

            // Intel AMT items need the connection's tool support and the snapshot flag; the same
            // test drives visibility, enabling and the separator.
            MnuIntelAMT.Visible = infos.HasConnection && infos.Connection.Tools.IntelAMTIsSupported && infos.IsIntelEnabled;
            MnuIntelAMT.Enabled = infos.HasConnection && infos.Connection.Tools.IntelAMTIsSupported && infos.IsIntelEnabled;
            MnuIntelAMTSep.Visible = infos.HasConnection && infos.Connection.Tools.IntelAMTIsSupported && infos.IsIntelEnabled;

            AddActionNone();

            // Called last, after every Visible value in this pass has been set, for the Open,
            // Tools and Clipboard menus.
            EnsureNoDoubleSeparator(MnuOpen);
            EnsureNoDoubleSeparator(MnuToolsGroup);
            EnsureNoDoubleSeparator(MnuClipboard);
        }
    }
}
