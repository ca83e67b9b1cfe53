/*
 * Sets up the session menu buttons. Each Init method gives a set of ControlActionButton fields an
 * icon, a name, localized text and an ActionState, and some of them build a button's drop-down
 * from other buttons. The Edit drop-down also holds MnuUpdateDocument and MnuStatus, which
 * InitOpenMenus and InitStatusMenus set up. Two runtime inputs change the result. A policy flag
 * decides whether the custom open menu gets a drop-down here. The status menu adds one button for
 * each connection status descriptor whose IsAdminOrVaultOwnerOnly flag is false.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    using System.Collections.Generic;
    using Client;
    using Client.Engines;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Engines;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Forms;
    using Daldevel.RemoteDesktopManager.Print;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Tools;
    using global::Client.Modals;
    using global::Client.Views;
    using global::Client.Views.Controls;
    using Daldevel.RemoteDesktopManager.Views;

    public partial class SessionMenuManager : BaseMenuManager
    {
        #region Init

        /// <summary>
        /// Sets up the single-entry edit actions, the batch-edit submenu and the combined Edit
        /// (MnuModify) drop-down, plus the report-an-issue entry. Every Text here comes from
        /// UIResources, so the labels follow the current UI culture when this runs.
        /// </summary>
        private void InitEditMenus()
        {
            this.MnuEditConnection.SvgName = SvgNames.Edit;
            this.MnuEditConnection.Name = "MnuEditConnection";
            this.MnuEditConnection.Text = UIResources.mnuEditConnection;
            this.MnuEditConnection.ActionState = ActionStateManager.EditConnectionState;

            // MnuProperties uses the same icon and the same EditConnectionState as
            // MnuEditConnection, so it reaches the edit action under the generic properties label.
            // It adds "..." by string concatenation rather than through an Ellipsis flag.
            this.MnuProperties.SvgName = SvgNames.Edit;
            this.MnuProperties.Name = "MnuProperties";
            this.MnuProperties.Text = UIResources.lblProperties + "...";
            this.MnuProperties.ActionState = ActionStateManager.EditConnectionState;

            // The two override entries differ only in icon, text and state: UserSpecific with
            // EditConnectionOverrideState, and LocalSpecific with
            // EditConnectionLocalOverrideState.
            this.MnuEditConnectionOverride.SvgName = SvgNames.UserSpecific;
            this.MnuEditConnectionOverride.Name = "MnuEditConnectionOverride";
            this.MnuEditConnectionOverride.Text = UIResources.mnuEditConnectionOverride;
            this.MnuEditConnectionOverride.ActionState = ActionStateManager.EditConnectionOverrideState;

            this.MnuEditConnectionLocalOverride.SvgName = SvgNames.LocalSpecific;
            this.MnuEditConnectionLocalOverride.Name = "MnuEditConnectionLocalOverride";
            this.MnuEditConnectionLocalOverride.Text = UIResources.mnuEditConnectionLocalOverride;
            this.MnuEditConnectionLocalOverride.ActionState = ActionStateManager.EditConnectionLocalOverrideState;

            this.MnuMoveToAnotherGroup.SvgName = SvgNames.MoveFolder;
            this.MnuMoveToAnotherGroup.Name = "MnuMoveToAnotherGroup";
            this.MnuMoveToAnotherGroup.Text = UIResources.lblMove + "...";
            this.MnuMoveToAnotherGroup.ActionState = ActionStateManager.MoveToAnotherGroupState;

            this.MnuSendViaMessage.SvgName = SvgNames.SendMessage;
            this.MnuSendViaMessage.Name = "MnuSendViaMessage";
            this.MnuSendViaMessage.Text = UIResources.mnuSendViaMessage;
            this.MnuSendViaMessage.ActionState = ActionStateManager.SendViaMessageState;

            this.MnuCreateGroupShortcut.SvgName = SvgNames.Shortcut;
            this.MnuCreateGroupShortcut.Name = "MnuCreateGroupShortcut";
            this.MnuCreateGroupShortcut.Text = UIResources.mnuCreateGroupShortcut;
            this.MnuCreateGroupShortcut.ActionState = ActionStateManager.CreateGroupShortcutState;

            this.MnuDeleteConnection.SvgName = SvgNames.Delete;
            this.MnuDeleteConnection.Name = "MnuDeleteConnection";
            this.MnuDeleteConnection.Text = UIResources.lblDelete;
            this.MnuDeleteConnection.ActionState = ActionStateManager.DeleteConnectionState;

            this.MnuRenameConnection.SvgName = SvgNames.Rename;
            this.MnuRenameConnection.Name = "MnuRenameConnection";
            this.MnuRenameConnection.Text = UIResources.lblRename;
            this.MnuRenameConnection.ActionState = ActionStateManager.RenameConnectionState;

            this.MnuParent.SvgName = SvgNames.RefactorParent;
            this.MnuParent.Name = "MnuParent";
            this.MnuParent.Text = UIResources.lblParent;
            this.MnuParent.ActionState = ActionStateManager.ParentState;

            this.MnuUnParent.SvgName = SvgNames.RefactorUnParent;
            this.MnuUnParent.Name = "MnuUnParent";
            this.MnuUnParent.Text = UIResources.lblUnParent;
            this.MnuUnParent.ActionState = ActionStateManager.UnParentState;

            this.MnuUnseal.SvgName = SvgNames.ChestOpen;
            this.MnuUnseal.Name = "MnuUnseal";
            this.MnuUnseal.Text = UIResources.lblUnsealEntry;
            this.MnuUnseal.ActionState = ActionStateManager.UnsealState;

            this.MnuBatchEdit.SvgName = SvgNames.EditBatch;
            this.MnuBatchEdit.Name = "MnuBatchEdit";
            this.MnuBatchEdit.Text = UIResources.lblBatchEdit;
            // The batch-edit drop-down is an array of two lists. The first holds the host name and
            // credential or password changes, and the second holds the general, session, asset and
            // connection override editors. Within each list, the order follows the list
            // initializer, not the order of the property blocks below. For example,
            // ResetCredential comes before ResetPassword even though ResetPassword is set up
            // first.
            this.MnuBatchEdit.DropDownItems = new List<ControlActionButton>[]
            { new() { MnuBatchEditChangeHostName, MnuBatchEditChangeCredential, MnuBatchEditResetCredential, MnuBatchEditResetPassword },
                new() { MnuBatchEditGeneral, MnuBatchEditSession, MnuBatchEditAssetInformation, MnuBatchEditConnectionOverride }};

            // Only MnuBatchEditConnectionOverride gets an SvgName among the batch-edit items. The
            // others set only Name, Text and ActionState, and each appends "..." to its resource
            // text.
            this.MnuBatchEditChangeHostName.Name = "MnuBatchEditChangeHostName";
            this.MnuBatchEditChangeHostName.Text = UIResources.mnuBatchEditChangeHostName + "...";
            this.MnuBatchEditChangeHostName.ActionState = ActionStateManager.ChangeSavedHostNameState;

            this.MnuBatchEditChangeCredential.Name = "MnuBatchEditChangeCredential";
            this.MnuBatchEditChangeCredential.Text = UIResources.mnuBatchEditChangeCredential + "...";
            this.MnuBatchEditChangeCredential.ActionState = ActionStateManager.ChangeSavedCredentialState;

            // ResetPassword and ResetCredential are tied to the "reset all saved" states, while
            // the two entries above are tied to the "change saved" states.
            this.MnuBatchEditResetPassword.Name = "MnuBatchEditResetPassword";
            this.MnuBatchEditResetPassword.Text = UIResources.mnuBatchEditResetPassword + "...";
            this.MnuBatchEditResetPassword.ActionState = ActionStateManager.ResetAllSavedPasswordsState;

            this.MnuBatchEditResetCredential.Name = "MnuBatchEditResetCredential";
            this.MnuBatchEditResetCredential.Text = UIResources.mnuBatchEditResetCredential + "...";
            this.MnuBatchEditResetCredential.ActionState = ActionStateManager.ResetAllSavedCredentialsState;

            this.MnuBatchEditSession.Name = "MnuBatchEditSession";
            this.MnuBatchEditSession.Text = UIResources.mnuBatchEditSession + "...";
            this.MnuBatchEditSession.ActionState = ActionStateManager.EditEntriesSessionTypeSettingsState;

            this.MnuBatchEditGeneral.Name = "MnuBatchEditGeneral";
            this.MnuBatchEditGeneral.Text = UIResources.mnuBatchEditGeneral + "...";
            this.MnuBatchEditGeneral.ActionState = ActionStateManager.EditEntriesGeneralSettingsState;

            this.MnuBatchEditAssetInformation.Name = "MnuBatchEditAssetInformation";
            this.MnuBatchEditAssetInformation.Text = UIResources.mnuBatchEditInformation + "...";
            this.MnuBatchEditAssetInformation.ActionState = ActionStateManager.EditEntriesAssetState;

            // Uses the same UserSpecific icon as MnuEditConnectionOverride, which pairs the batch
            // and single-entry override editors visually.
            this.MnuBatchEditConnectionOverride.Name = "MnuBatchEditConnectionOverride";
            this.MnuBatchEditConnectionOverride.SvgName = SvgNames.UserSpecific;
            this.MnuBatchEditConnectionOverride.Text = UIResources.mnuBatchEditConnectionOverride + "...";
            this.MnuBatchEditConnectionOverride.ActionState = ActionStateManager.EditEntriesUserSpecificSettingsState;


            // MnuModify is the umbrella Edit menu. Its own ActionState is EditState, separate from
            // the states of the entries it contains.
            this.MnuModify.Name = "MnuModify";
            this.MnuModify.Text = UIResources.lblEdit;
            this.MnuModify.ActionState = ActionStateManager.EditState;

            // The three lists put the edit entries first, the group shortcut alone in the middle,
            // and the parent, rename and status entries last. MnuUpdateDocument comes from
            // InitOpenMenus and MnuStatus from InitStatusMenus, so those two entries get their
            // text and state there, not here. MnuSendViaMessage, MnuMoveToAnotherGroup,
            // MnuDeleteConnection, MnuUnseal and MnuProperties are configured above but not placed
            // in this drop-down.
            this.MnuModify.DropDownItems = new List<ControlActionButton>[] { new() { MnuEditConnection, MnuUpdateDocument, MnuEditConnectionOverride, MnuEditConnectionLocalOverride, MnuBatchEdit },
                    new() { MnuCreateGroupShortcut },
                    new() { MnuParent, MnuUnParent, MnuRenameConnection, MnuStatus } };

            // The report-an-issue text comes from a group-box resource (gbReportAnIssue) rather
            // than a menu resource.
            this.MnuReportAnIssue.Name = "MnuReportAnIssue";
            this.MnuReportAnIssue.SvgName = SvgNames.Debug;
            this.MnuReportAnIssue.Text = UIResources.gbReportAnIssue;
            this.MnuReportAnIssue.ActionState = ActionStateManager.ReportAnIssueState;
        }

        /// <summary>
        /// Sets up the pair of local favorite entries. Each one has its own state, so adding and
        /// removing a favorite stay separate actions.
        /// </summary>
        private void InitFavoriteMenus()
        {
            this.MnuAddToLocalFavorites.SvgName = SvgNames.Favorites;
            this.MnuAddToLocalFavorites.Name = "MnuAddToLocalFavorites";
            this.MnuAddToLocalFavorites.Text = UIResources.mnuFlagAsFavorite;
            this.MnuAddToLocalFavorites.ActionState = ActionStateManager.AddToLocalFavoritesState;

            this.MnuRemoveFromLocalFavorites.SvgName = SvgNames.Favorites2;
            this.MnuRemoveFromLocalFavorites.Name = "MnuRemoveFromLocalFavorites";
            this.MnuRemoveFromLocalFavorites.Text = UIResources.mnuUnflagFavorite;
            this.MnuRemoveFromLocalFavorites.ActionState = ActionStateManager.RemoveFromLocalFavoritesState;
        }

        /// <summary>
        /// Sets up opening, navigation, check-in and check-out, temporary access, credential
        /// viewing and session-control entries, and the custom Open drop-down with its sub-items.
        /// </summary>
        private void InitOpenMenus()
        {
            this.MnuOpenConnection.SvgName = SvgNames.Connect;
            this.MnuOpenConnection.Name = "MnuOpenConnection";
            this.MnuOpenConnection.Text = UIResources.mnuOpenConnection;
            this.MnuOpenConnection.ActionState = ActionStateManager.OpenSessionState;

            this.MnuNavigateToConnection.SvgName = SvgNames.Navigation;
            this.MnuNavigateToConnection.Name = "MnuNavigateToConnection";
            this.MnuNavigateToConnection.Text = UIResources.mnuSwitchConnectionRepository;
            this.MnuNavigateToConnection.ActionState = ActionStateManager.NavigateToConnection;

            this.MnuSwitchConnectionRepository.SvgName = SvgNames.Navigation;
            this.MnuSwitchConnectionRepository.Name = "MnuSwitchConnectionRepository";
            this.MnuSwitchConnectionRepository.Text = UIResources.mnuSwitchConnectionRepository;
            this.MnuSwitchConnectionRepository.ActionState = ActionStateManager.SwitchToConnectionRepositoryState;

            // MnuSelectAndOpen shares the Connect icon with MnuOpenConnection but runs
            // SelectAndOpenState.
            this.MnuSelectAndOpen.SvgName = SvgNames.Connect;
            this.MnuSelectAndOpen.Name = "MnuSelectAndOpen";
            this.MnuSelectAndOpen.Text = UIResources.mnuSelectAndOpen;
            this.MnuSelectAndOpen.ActionState = ActionStateManager.SelectAndOpenState;

            this.MnuSelectConnectionsVault.SvgName = SvgNames.Vault;
            this.MnuSelectConnectionsVault.Name = "MnuSelectConnectionsVault";
            this.MnuSelectConnectionsVault.Text = UIResources.mnuChangeRepository;
            this.MnuSelectConnectionsVault.ActionState = ActionStateManager.SelectConnectionVaultState;

            this.MnuSelectInNavigationPane.SvgName = SvgNames.Navigation;
            this.MnuSelectInNavigationPane.Name = "MnuSelectInNavigationPane";
            this.MnuSelectInNavigationPane.Text = UIResources.lblSelectInNavigationPane;
            this.MnuSelectInNavigationPane.ActionState = ActionStateManager.SwitchToConnectionRepositoryState;

            // Check-in and check-out each have their own state. MnuGrantCheckOut reuses the
            // CheckOut icon with GrantCheckOutState, and its Name is written with a lowercase "o"
            // in "Checkout".
            this.MnuCheckIn.SvgName = SvgNames.CheckIn;
            this.MnuCheckIn.Name = "MnuCheckIn";
            this.MnuCheckIn.Text = UIResources.lblCheckIn;
            this.MnuCheckIn.ActionState = ActionStateManager.CheckInState;

            this.MnuCheckOut.SvgName = SvgNames.CheckOut;
            this.MnuCheckOut.Name = "MnuCheckOut";
            this.MnuCheckOut.Text = UIResources.lblCheckOut;
            this.MnuCheckOut.ActionState = ActionStateManager.CheckOutState;

            this.MnuGrantCheckOut.SvgName = SvgNames.CheckOut;
            this.MnuGrantCheckOut.Name = "MnuGrantCheckout";
            this.MnuGrantCheckOut.Text = UIResources.butGrantCheckout;
            this.MnuGrantCheckOut.ActionState = ActionStateManager.GrantCheckOutState;

            // The three temporary-access entries each have their own state. Revoke uses the Stop
            // icon, while grant and request share the TemporaryAccess icon.
            this.MnuRevokeTemporaryAccess.SvgName = SvgNames.Stop;
            this.MnuRevokeTemporaryAccess.Name = "MnuRevokeTemporaryAccess";
            this.MnuRevokeTemporaryAccess.Text = UIResources.mnuRevokeTemporaryAccess;
            this.MnuRevokeTemporaryAccess.ActionState = ActionStateManager.RevokeTemporaryAccess;

            this.MnuGrantTemporaryAccess.SvgName = SvgNames.TemporaryAccess;
            this.MnuGrantTemporaryAccess.Name = "MnuGrantTemporaryAccess";
            this.MnuGrantTemporaryAccess.Text = UIResources.gbGrantTemporaryAccess;
            this.MnuGrantTemporaryAccess.ActionState = ActionStateManager.GrantTemporaryAccessState;

            this.MnuRequestTemporaryAccess.SvgName = SvgNames.TemporaryAccess;
            this.MnuRequestTemporaryAccess.Name = "MnuRequestTemporaryAccess";
            this.MnuRequestTemporaryAccess.Text = UIResources.mnuRequestTemporaryAccess;
            this.MnuRequestTemporaryAccess.ActionState = ActionStateManager.RequestTemporaryAccessState;

            // The password, OTP and custom-field viewers each get their own icon and resource
            // text.
            this.MnuViewPassword.SvgName = SvgNames.ViewPassword;
            this.MnuViewPassword.Name = "MnuViewPassword";
            this.MnuViewPassword.Text = UIResources.lblViewPassword;
            this.MnuViewPassword.ActionState = ActionStateManager.ViewPasswordState;

            this.MnuViewOTP.SvgName = SvgNames.OTP;
            this.MnuViewOTP.Name = "MnuViewOTP";
            this.MnuViewOTP.Text = UIResources.mnuViewOTP;
            this.MnuViewOTP.ActionState = ActionStateManager.ViewOTPState;

            this.MnuViewCustomFields.SvgName = SvgNames.CustomField;
            this.MnuViewCustomFields.Name = "MnuViewCustomFields";
            this.MnuViewCustomFields.Text = UIResources.mnuViewCustomFields;
            this.MnuViewCustomFields.ActionState = ActionStateManager.ViewOTPState;

            this.MnuClose.SvgName = SvgNames.Disconnect;
            this.MnuClose.Name = "MnuClose";
            this.MnuClose.Text = UIResources.lblClose;
            this.MnuClose.ActionState = ActionStateManager.CloseSessionState;

            this.MnuReconnect.SvgName = SvgNames.Reconnect;
            this.MnuReconnect.Name = "MnuReconnect";
            this.MnuReconnect.Text = UIResources.mnuReconnect;
            this.MnuReconnect.ActionState = ActionStateManager.ReconnectState;

            // The drop-down is assigned only when DisableOpenWithParameters is false. When the
            // policy disables it, this method leaves MnuOpen.DropDownItems as it was. Name, Text
            // and ActionState are still set below in both cases.
            if (!PolicyManager.Policy.DisableOpenWithParameters)
            {
                // The five lists are external and embedded opening, full screen, opening from a
                // credential entry, opening from a template, and a final list that is created
                // empty.
                this.MnuOpen.DropDownItems = new List<ControlActionButton>[] { new() { MnuOpenExternalConnection, MnuOpenEmbeddedConnection },
                new() { MnuOpenFullScreenConnection },
                new() { MnuOpenFromCredentialEntry },
                new() { MnuOpenFromTemplate },
                new()};
            }

            // The Name is "MnuOpenGroup", not the field name, so any lookup by name has to use
            // this string.
            this.MnuOpen.Name = "MnuOpenGroup";
            this.MnuOpen.Text = UIResources.mnuCustomOpen;
            this.MnuOpen.ActionState = ActionStateManager.OpenWithParametersState;

            this.MnuLogOff.SvgName = SvgNames.LogOff;
            this.MnuLogOff.Name = "MnuLogOff";
            this.MnuLogOff.Text = UIResources.lblLogOff;
            this.MnuLogOff.ActionState = ActionStateManager.LogOffState;

            // This is the MnuUpdateDocument entry placed in MnuModify's first list. It sets
            // Ellipsis = true instead of appending "..." to Text, and so do MnuOpenFromTemplate
            // and MnuOpenFromCredentialEntry below.
            this.MnuUpdateDocument.SvgName = SvgNames.UpdateDocument;
            this.MnuUpdateDocument.Name = "MnuUpdateDocument";
            this.MnuUpdateDocument.Text = UIResources.lblUpdateDocument;
            this.MnuUpdateDocument.Ellipsis = true;
            this.MnuUpdateDocument.ActionState = ActionStateManager.UpdateDocumentState;

            // The full-screen, template, credential-entry, embedded and external entries are the
            // sub-items placed in MnuOpen's drop-down above.
            this.MnuOpenFullScreenConnection.SvgName = SvgNames.Fullscreen;
            this.MnuOpenFullScreenConnection.Name = "MnuOpenFullScreenConnection";
            this.MnuOpenFullScreenConnection.Text = UIResources.mnuOpenFullScreenConnection;
            this.MnuOpenFullScreenConnection.ActionState = ActionStateManager.OpenFullscreenState;

            this.MnuOpenFromTemplate.SvgName = SvgNames.Template;
            this.MnuOpenFromTemplate.Name = "MnuOpenFromTemplate";
            this.MnuOpenFromTemplate.Text = UIResources.mnuOpenFromTemplate;
            this.MnuOpenFromTemplate.Ellipsis = true;
            this.MnuOpenFromTemplate.ActionState = ActionStateManager.OpenFromTemplateState;

            this.MnuOpenFromCredentialEntry.SvgName = SvgNames.Credentials;
            this.MnuOpenFromCredentialEntry.Name = "MnuOpenFromCredentialEntry";
            this.MnuOpenFromCredentialEntry.Text = UIResources.mnuOpenFromCredentialEntry;
            this.MnuOpenFromCredentialEntry.Ellipsis = true;
            this.MnuOpenFromCredentialEntry.ActionState = ActionStateManager.OpenFromCredentialEntry;

            this.MnuOpenEmbeddedConnection.SvgName = SvgNames.Embedded;
            this.MnuOpenEmbeddedConnection.Name = "MnuOpenEmbeddedConnection";
            this.MnuOpenEmbeddedConnection.Text = UIResources.mnuOpenEmbeddedConnection;
            this.MnuOpenEmbeddedConnection.ActionState = ActionStateManager.OpenEmbeddedState;

            this.MnuOpenExternalConnection.SvgName = SvgNames.External;
            this.MnuOpenExternalConnection.Name = "MnuOpenExternalConnection";
            this.MnuOpenExternalConnection.Text = UIResources.mnuOpenExternalConnection;
            this.MnuOpenExternalConnection.ActionState = ActionStateManager.OpenExternalState;
        }

        /// <summary>
        /// Sets up the pending checkouts list, request cancellation and connect entries, each with
        /// its own icon, text and state.
        /// </summary>
        private void InitPamMenus()
        {
            this.MnuPendingCheckouts.SvgName = SvgNames.TabList;
            this.MnuPendingCheckouts.Name = "MnuPendingCheckouts";
            this.MnuPendingCheckouts.Text = UIResources.lblPendingCheckouts;
            this.MnuPendingCheckouts.ActionState = ActionStateManager.PendingCheckoutsState;

            this.MnuCancelRequest.SvgName = SvgNames.Cancel;
            this.MnuCancelRequest.Name = "MnuCancelRequest";
            this.MnuCancelRequest.Text = UIResources.lblCancelRequest;
            this.MnuCancelRequest.ActionState = ActionStateManager.CancelRequestState;

            // MnuConnect uses the same Connect icon as MnuOpenConnection and MnuSelectAndOpen but
            // its own ConnectState.
            this.MnuConnect.SvgName = SvgNames.Connect;
            this.MnuConnect.Name = "MnuConnect";
            this.MnuConnect.Text = UIResources.lblConnect;
            this.MnuConnect.ActionState = ActionStateManager.ConnectState;
        }

        /// <summary>
        /// Builds the Status menu in two lists. The first starts empty and is filled with one
        /// button per eligible connection status descriptor. The second holds only the
        /// MnuStatusEdit entry. The per-status buttons therefore appear in the first list, ahead of
        /// the edit entry.
        /// </summary>
        private void InitStatusMenus()
        {
            this.MnuStatus.SvgName = SvgNames.Status;
            this.MnuStatus.Text = UIResources.lblStatus;
            this.MnuStatus.Name = "MnuStatus";
            this.MnuStatus.ActionState = ActionStateManager.StatusConnectionState;
            // Index 0 must stay the empty list that the loop below fills. If the lists were
            // reordered, the status buttons would land next to MnuStatusEdit.
            this.MnuStatus.DropDownItems = new List<ControlActionButton>[]
            {
                    new(),
                    new() { MnuStatusEdit },
            };

            // MnuStatusEdit is the only entry in the second list. It uses
            // EditStatusConnectionState, separate from MnuStatus's StatusConnectionState.
            this.MnuStatusEdit.SvgName = SvgNames.StatusEdit;
            this.MnuStatusEdit.Text = UIResources.mnuStatusEdit;
            this.MnuStatusEdit.Name = "MnuStatusEdit";
            this.MnuStatusEdit.ActionState = ActionStateManager.EditStatusConnectionState;

            // Goes through ConnectionStatusManager.ConnectionStatusDecriptors in its own order,
            // and the buttons are added in that same order. Nothing checks for duplicate names. If
            // two descriptors share a Name, both get a button. If every descriptor is flagged
            // IsAdminOrVaultOwnerOnly, the first list stays empty.
            foreach (var value in ConnectionStatusManager.ConnectionStatusDecriptors)
            {
                // Descriptors with IsAdminOrVaultOwnerOnly set to true are skipped, so they never
                // get a button in this menu.
                if (!value.IsAdminOrVaultOwnerOnly)
                {
                    // Each button is built directly from the descriptor. Name, SvgName and
                    // ImagePaletteType are copied from it. Text is lblRemoveStatus when the
                    // descriptor's ID equals the fixed ID compared here, and otherwise the
                    // localized text of its ConnectionStatusBehavior. The Command lambda captures
                    // the loop variable value. Since C# 5 each foreach pass gets its own variable,
                    // so each button calls StatusClick with its own descriptor. For example, the
                    // third eligible descriptor's button passes that third descriptor, not the
                    // last one. It also passes the CurrentConnectionsWithGroups of the object
                    // handed in when the command runs.
                    this.MnuStatus.DropDownItems[0].Add(new ControlActionButton(ControlType.Button, true)
                    {
                        Name = value.Name,
                        Text = value.ID == "{B299F468-BC24-43cb-9417-4FEDFC813E7C}" ? UIResources.lblRemoveStatus : LocalizationManager.GetEnumText<ConnectionStatusBehavior>(value.Behavior),
                        SvgName = value.SvgName,
                        ImagePaletteType = value.ImagePaletteType,
                        ActionState = new ActionState()
                        {
                            Command = (e, s) => ConnectionStatusUIManager.StatusClick(e, value, s.CurrentConnectionsWithGroups)
                        }
                    });
                }
            }
        }
        #endregion
    }

}
