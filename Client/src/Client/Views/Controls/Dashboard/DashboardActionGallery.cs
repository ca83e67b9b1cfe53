/*
 * Builds a single-section gallery of dashboard action tiles, one per DashboardActionType, and
 * keeps each tile's visibility, enabled state, text and icon in step with the current connection.
 * The constructor creates every tile with its ActionState rules, title function and icon, adds the
 * tiles to the view model in enum order and sets their titles. Callers choose which actions apply
 * through ActionTypes and then call RefreshActionButtons with the current control states. A tile
 * shows only when it is listed there and its rules allow it. Clicking a tile runs its rules'
 * command against the current UI engine and the connection source, which falls back to the main
 * form when Source is unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Enums;
using Daldevel.CynoNor.ViewModels;
using Daldevel.Images;
using Daldevel.MvvmToolkit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Views.Controls.Dashboard
{
    /// <summary>
    /// Owns the tiles dictionary and the view model for its whole lifetime; tiles are only added in
    /// the constructor, so every refresh works on the same fixed set.
    /// </summary>
    public class DashboardActionGallery
    {
        /// <summary>
        /// Gallery item that carries the per-action rules and a deferred title, so Translate can
        /// read the resource string again on each call. Both properties are set only through
        /// CreateTile.
        /// </summary>
        private sealed class ActionTile : ActionGalleryItemViewModel
        {
            public ActionState Rules { get; init; }
            /// <summary>
            /// Null for tiles whose text depends on the connection; RefreshDynamicTiles sets their
            /// text instead.
            /// </summary>
            public Func<string> TitleProvider { get; init; }
        }

        /// <summary>
        /// Index of the gallery's only section, which is created from the one title passed to the
        /// view model constructor. It is used both when adding items and when retitling the
        /// section.
        /// </summary>
        private const int ActionGroupIndex = 0;
        /// <summary>
        /// Holds one tile per action type and is filled once by CreateTiles. The constructor
        /// indexes it by every enum value, so a value without an entry throws KeyNotFoundException
        /// there.
        /// </summary>
        private readonly Dictionary<DashboardActionType, ActionTile> tiles;

        /// <summary>
        /// Lists the actions this gallery offers. With the empty default, every tile is hidden and
        /// disabled after a refresh, and a new value takes effect only on the next
        /// RefreshActionButtons call.
        /// </summary>
        public DashboardActionType[] ActionTypes { get; set; } = [];

        public DashboardActionGallery()
        {
            ViewModel = new DashboardActionGalleryViewModel([UIResources.lblActions]);
            tiles = CreateTiles();
            // Items are added by walking the enum values, so the enum's declaration order sets the
            // tile order in the gallery.
            foreach (var type in Enum.GetValues<DashboardActionType>())
            {
                ViewModel.AddItem(tiles[type], ActionGroupIndex);
            }
            // Sets the initial text of each tile that has a title function; the other tiles stay
            // without text until the first refresh.
            Translate();
        }

        /// <summary>
        /// Connection source used for rules and commands. When it is null, both
        /// RefreshActionButtons and Execute use UIManager.FrmMain instead.
        /// </summary>
        public IConnectionSource Source { get; set; }
        public DashboardActionGalleryViewModel ViewModel { get; }

        /// <summary>
        /// Recomputes every tile from the given states. For example, with ActionTypes set to
        /// [CONNECT], the CONNECT tile is visible when ConnectState.Visible(source, states) is true
        /// and enabled when its Enabled check returns true. Every other tile is hidden and
        /// disabled, whatever its rules say.
        /// </summary>
        public void RefreshActionButtons(ConnectionControlStates states)
        {
            var source = Source ?? UIManager.FrmMain;
            // A null source or a missing current connection compares as not sealed, which leaves
            // the gallery enabled; only a sealed current connection disables the gallery as a
            // whole.
            ViewModel.IsEnabled = source?.CurrentConnection?.SealState != SealState.Sealed;

            foreach ((var type, var tile) in tiles)
            {
                var active = ActionTypes.Contains(type);
                // A tile without rules follows ActionTypes alone. Visibility and enablement are
                // evaluated separately, so a tile can be visible but disabled.
                tile.IsVisible = active && (tile.Rules is not { } visibleRules || visibleRules.Visible(source, states));
                tile.IsEnabled = active && (tile.Rules is not { } enabledRules || enabledRules.Enabled(source, states));
            }

            // Dynamic text and icons are set for every tile, hidden or not. Section visibility is
            // refreshed last, after every tile's IsVisible has been set for this pass.
            RefreshDynamicTiles(states);
            ViewModel.RefreshSectionVisibility();
        }

        /// <summary>
        /// Rereads every title function and updates each tile's text and tooltip, and resets the
        /// section heading. Tiles with a null TitleProvider keep whatever RefreshDynamicTiles last
        /// set.
        /// </summary>
        public void Translate()
        {
            ViewModel.SetSectionText(ActionGroupIndex, UIResources.lblActions);
            foreach (var tile in tiles.Values)
            {
                if (tile.TitleProvider is { } titleProvider)
                {
                    SetText(tile, titleProvider());
                }
            }
        }

        /// <summary>
        /// The tooltip always mirrors the text, including when the text is null.
        /// </summary>
        private static void SetText(ActionTile tile, string text)
        {
            tile.Text = text;
            tile.ToolTip = text;
        }

        /// <summary>
        /// Returns null for a null or empty string, or for any string that is not an SvgNamesEnum
        /// member name. A bad icon name therefore leaves the tile without an icon instead of
        /// throwing. The generic TryParse overload used here is case-sensitive.
        /// </summary>
        private static SvgNamesEnum? ToSvgName(string svgName)
        {
            return string.IsNullOrEmpty(svgName) || !Enum.TryParse<SvgNamesEnum>(svgName, out var result) ? null : result;
        }

        /// <summary>
        /// Every tile starts hidden and stays hidden until RefreshActionButtons evaluates it.
        /// </summary>
        private ActionTile CreateTile(ActionState rules, Func<string> title, string svgName, ImagePaletteType palette = ImagePaletteType.Foreground)
        {
            var tile = new ActionTile
            {
                IconPalette = palette,
                IsVisible = false,
                Rules = rules,
                SvgName = ToSvgName(svgName),
                TitleProvider = title
            };
            // The command is assigned after construction because the lambda must capture the
            // finished tile. The tile's Rules are read when the command runs, not when it is
            // created.
            tile.Command = new RelayCommand(() => Execute(tile));
            return tile;
        }

        /// <summary>
        /// Maps each action to its rules, title function, icon name and palette. Several actions
        /// share one ActionState: OPEN_SESSION and OPEN_SELECTION both use OpenSessionState, so
        /// they show and enable together and differ only in title. A null title marks text that
        /// RefreshDynamicTiles sets. COPY_CUSTOM_1 to 3 also pass a null icon, which they receive
        /// there. ADD_FOLDER and ADD_DATA_ENTRY pass SvgNames strings rather than nameof values;
        /// these still go through ToSvgName and yield null if they match no enum name.
        /// </summary>
        private Dictionary<DashboardActionType, ActionTile> CreateTiles()
        {
            return new()
            {
                [DashboardActionType.EXECUTE] = CreateTile(ActionStateManager.ExecuteMacroScriptState, () => UIResources.lblExecute, nameof(SvgNamesEnum.ExecuteMacro)),
                [DashboardActionType.CONNECT] = CreateTile(ActionStateManager.ConnectState, () => UIResources.lblConnect, nameof(SvgNamesEnum.Connect), ImagePaletteType.SuccessForeground),
                [DashboardActionType.OPEN_SESSION] = CreateTile(ActionStateManager.OpenSessionState, () => UIResources.lblOpenConnection, nameof(SvgNamesEnum.Connect), ImagePaletteType.SuccessForeground),
                [DashboardActionType.OPEN_SELECTION] = CreateTile(ActionStateManager.OpenSessionState, () => UIResources.lblOpenSelection, nameof(SvgNamesEnum.Connect), ImagePaletteType.SuccessForeground),
                [DashboardActionType.RUN_MACRO] = CreateTile(ActionStateManager.ExecuteMacroScriptInCurrentTabState, () => UIResources.lblExecuteInCurrentTab, nameof(SvgNamesEnum.ExecuteMacro)),
                [DashboardActionType.RUN_MACRO_IN_PREVIOUS_WINDOW] = CreateTile(ActionStateManager.ExecuteMacroScriptInPreviousWindowState, () => UIResources.lblExecuteInPreviousWindow, nameof(SvgNamesEnum.WindowPrevious)),
                [DashboardActionType.DIRECT_NO_JUMP] = CreateTile(ActionStateManager.OpenDirectSessionState, () => UIResources.lblOpenConnectionViaJumpNoJump, nameof(SvgNamesEnum.Connect), ImagePaletteType.SuccessForeground),
                [DashboardActionType.CLOSE_SESSION] = CreateTile(ActionStateManager.CloseSessionState, () => UIResources.lblClose, nameof(SvgNamesEnum.Disconnect), ImagePaletteType.WarningForeground),
                [DashboardActionType.OPEN_WITHOUT_VPN] = CreateTile(ActionStateManager.OpenWithoutVPNState, () => UIResources.lblOpenNoVPN, nameof(SvgNamesEnum.VPNNo)),
                [DashboardActionType.OPEN_VPN] = CreateTile(ActionStateManager.OpenVPNState, () => UIResources.lblVPNOpen, nameof(SvgNamesEnum.VPNOpen)),
                [DashboardActionType.CLOSE_VPN] = CreateTile(ActionStateManager.CloseVPNState, () => UIResources.lblVPNClose, nameof(SvgNamesEnum.VPNClose)),
                [DashboardActionType.APPROVE] = CreateTile(ActionStateManager.ApproveState, () => UIResources.lblApprove, nameof(SvgNamesEnum.Accept)),
                [DashboardActionType.PENDING_CHECKOUTS] = CreateTile(ActionStateManager.PendingCheckoutsState, () => UIResources.lblPendingCheckouts, nameof(SvgNamesEnum.TabList)),
                [DashboardActionType.HEARTBEAT] = CreateTile(ActionStateManager.HeartbeatState, () => UIResources.lblHeartbeat, nameof(SvgNamesEnum.PAMHeartbeat)),
                [DashboardActionType.RESET_PASSWORD] = CreateTile(ActionStateManager.ResetPasswordState, () => UIResources.lblResetPassword, nameof(SvgNamesEnum.ResetPassword)),
                [DashboardActionType.CHECK_IN] = CreateTile(ActionStateManager.CheckInState, () => UIResources.lblCheckIn, nameof(SvgNamesEnum.CheckIn), ImagePaletteType.SuccessForeground),
                [DashboardActionType.CHECK_OUT] = CreateTile(ActionStateManager.CheckOutState, () => UIResources.lblCheckOut, nameof(SvgNamesEnum.CheckOut), ImagePaletteType.SuccessForeground),
                [DashboardActionType.CHECK_IN_OTHER_USERS] = CreateTile(ActionStateManager.CheckinOtherUsersState, () => UIResources.lblCheckinOtherUsers, nameof(SvgNamesEnum.CheckIn), ImagePaletteType.SuccessForeground),
                [DashboardActionType.GRANT_CHECK_OUT] = CreateTile(ActionStateManager.GrantCheckOutState, () => UIResources.lblGrantCheckout, nameof(SvgNamesEnum.GrantCheckout), ImagePaletteType.SuccessForeground),
                [DashboardActionType.ACCOUNT_DETAILS] = CreateTile(ActionStateManager.PamAccountDetailsState, () => UIResources.lblAccountDetails, nameof(SvgNamesEnum.Information)),
                [DashboardActionType.VIEW] = CreateTile(ActionStateManager.ViewState, () => UIResources.lblViewEntry, nameof(SvgNamesEnum.View), ImagePaletteType.SuccessForeground),
                [DashboardActionType.VIEW_DOCUMENT] = CreateTile(ActionStateManager.ViewDocumentState, () => UIResources.lblViewContent, nameof(SvgNamesEnum.View), ImagePaletteType.SuccessForeground),
                [DashboardActionType.VIEW_SCRIPT] = CreateTile(ActionStateManager.ViewScriptState, () => UIResources.lblViewScript, nameof(SvgNamesEnum.View), ImagePaletteType.SuccessForeground),
                [DashboardActionType.VIEW_OTP] = CreateTile(ActionStateManager.ViewOTPState, () => UIResources.lblViewOTP, nameof(SvgNamesEnum.OTP), ImagePaletteType.SuccessForeground),
                [DashboardActionType.VIEW_PASSWORD] = CreateTile(ActionStateManager.ViewPasswordState, () => UIResources.lblViewPassword, nameof(SvgNamesEnum.ViewPassword), ImagePaletteType.SuccessForeground),
                [DashboardActionType.COPY_CUSTOM_1] = CreateTile(ActionStateManager.ClipboardCustom1State, null, null),
                [DashboardActionType.COPY_CUSTOM_2] = CreateTile(ActionStateManager.ClipboardCustom2State, null, null),
                [DashboardActionType.COPY_CUSTOM_3] = CreateTile(ActionStateManager.ClipboardCustom3State, null, null),
                [DashboardActionType.COPY_CUSTOM_FIELD_1] = CreateTile(ActionStateManager.ClipboardCustomField1State, null, nameof(SvgNamesEnum.CopyPassword)),
                [DashboardActionType.COPY_CUSTOM_FIELD_2] = CreateTile(ActionStateManager.ClipboardCustomField2State, null, nameof(SvgNamesEnum.CopyPassword)),
                [DashboardActionType.COPY_CUSTOM_FIELD_3] = CreateTile(ActionStateManager.ClipboardCustomField3State, null, nameof(SvgNamesEnum.CopyPassword)),
                [DashboardActionType.COPY_USERNAME] = CreateTile(ActionStateManager.ClipboardUserNameState, () => UIResources.lblCopyUserName, nameof(SvgNamesEnum.CopyUserName)),
                [DashboardActionType.COPY_PASSWORD] = CreateTile(ActionStateManager.ClipboardPasswordState, () => UIResources.lblCopyPassword, nameof(SvgNamesEnum.CopyPassword)),
                [DashboardActionType.COPY_OTP] = CreateTile(ActionStateManager.ClipboardOTPState, () => UIResources.lblClipboardOTP, nameof(SvgNamesEnum.CopyPassword)),
                [DashboardActionType.COPY_SERIAL] = CreateTile(ActionStateManager.DataEntryCopySerialState, () => UIResources.lblDataEntryCopySerial, nameof(SvgNamesEnum.CopySerial)),
                [DashboardActionType.COPY_USERNAME_PASSWORD] = CreateTile(ActionStateManager.ClipboardUserNameAndPasswordState, () => UIResources.lblClipboardUserNameAndPassword, nameof(SvgNamesEnum.CopyUserNamePassword)),
                [DashboardActionType.COPY_DOMAIN] = CreateTile(ActionStateManager.ClipboardDomainState, () => UIResources.lblClipboardDomain, nameof(SvgNamesEnum.CopyDomain)),
                [DashboardActionType.NAVIGATE_URL] = CreateTile(ActionStateManager.DataEntryOpenUrlState, () => UIResources.lblNavigateURL.TrimDots(), nameof(SvgNamesEnum.Web), ImagePaletteType.SuccessForeground),
                [DashboardActionType.UPDATE_DOCUMENT] = CreateTile(ActionStateManager.UpdateDocumentState, () => UIResources.lblUpdateDocument, nameof(SvgNamesEnum.UpdateDocument)),
                [DashboardActionType.SEND_DOCUMENT] = CreateTile(ActionStateManager.SendDocumentState, () => UIResources.lblSendDocument, nameof(SvgNamesEnum.DaldevelSend)),
                [DashboardActionType.VIEW_CERTIFICATE] = CreateTile(ActionStateManager.ViewCertificateState, () => UIResources.lblViewCertificate, nameof(SvgNamesEnum.Certificate)),
                [DashboardActionType.SEND_CERTIFICATE] = CreateTile(ActionStateManager.SendCertificateState, () => UIResources.lblSendCertificate, nameof(SvgNamesEnum.DaldevelSend)),
                [DashboardActionType.SAVE_DOCUMENT_AS] = CreateTile(ActionStateManager.SaveDocumentAsState, null, nameof(SvgNamesEnum.SaveAs)),
                [DashboardActionType.REVOKE_TEMPORARY_ACCESS] = CreateTile(ActionStateManager.RevokeTemporaryAccess, () => UIResources.lblRevokeTemporaryAccess.TrimDots(), nameof(SvgNamesEnum.Stop), ImagePaletteType.SuccessForeground),
                [DashboardActionType.SELECT_ENTRY_IN_NAVIGATION_PANE] = CreateTile(ActionStateManager.NavigateToConnection, () => UIResources.lblSwitchConnectionRepository, nameof(SvgNamesEnum.Navigation), ImagePaletteType.SuccessForeground),
                [DashboardActionType.CANCEL_REQUEST] = CreateTile(ActionStateManager.CancelRequestState, () => UIResources.lblCancelRequest, nameof(SvgNamesEnum.Cancel)),
                [DashboardActionType.REFRESH] = CreateTile(ActionStateManager.RefreshState, () => UIResources.lblRefresh, nameof(SvgNamesEnum.Refresh)),
                [DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY] = CreateTile(ActionStateManager.SwitchToConnectionRepositoryState, () => UIResources.lblSwitchConnectionRepository, nameof(SvgNamesEnum.Navigation), ImagePaletteType.SuccessForeground),
                [DashboardActionType.SELECT_AND_OPEN] = CreateTile(ActionStateManager.SelectAndOpenState, () => UIResources.lblSelectAndOpen, nameof(SvgNamesEnum.Connect), ImagePaletteType.SuccessForeground),
                [DashboardActionType.SELECT_CONNECTION_VAULT] = CreateTile(ActionStateManager.SelectConnectionVaultState, () => UIResources.lblSelectVault, nameof(SvgNamesEnum.Vault), ImagePaletteType.SuccessForeground),
                [DashboardActionType.ADD_ENTRY] = CreateTile(ActionStateManager.AddEntryState, () => UIResources.lblAddEntry, nameof(SvgNamesEnum.Add), ImagePaletteType.SuccessForeground),
                [DashboardActionType.ADD_SESSION] = CreateTile(ActionStateManager.AddConnectionState, () => UIResources.lblAddConnection, nameof(SvgNamesEnum.Session), ImagePaletteType.SuccessForeground),
                [DashboardActionType.ADD_FOLDER] = CreateTile(ActionStateManager.AddGroupState, () => UIResources.lblAddFolder, SvgNames.Group, ImagePaletteType.SuccessForeground),
                [DashboardActionType.FOLDER_PROPERTIES] = CreateTile(ActionStateManager.FolderPropertiesState, () => UIResources.lblGroupProperties, nameof(SvgNamesEnum.EditGroup), ImagePaletteType.SuccessForeground),
                [DashboardActionType.ADD_DATA_ENTRY] = CreateTile(ActionStateManager.AddDataEntryState, () => UIResources.lblAddDataEntry, SvgNames.DataEntry, ImagePaletteType.SuccessForeground),
                [DashboardActionType.ADD_CREDENTIALS] = CreateTile(ActionStateManager.AddCredentialState, () => UIResources.lblAddCredential, nameof(SvgNamesEnum.Credentials), ImagePaletteType.SuccessForeground),
                [DashboardActionType.ADMIN_VAULT_SETTINGS] = CreateTile(ActionStateManager.EditRootState, () => UIResources.lblVaultSettings, nameof(SvgNamesEnum.Root)),
                [DashboardActionType.ADMIN_SYSTEM_SETTINGS] = CreateTile(ActionStateManager.DatabaseSettingsState, () => UIResources.lblSystemSettings, nameof(SvgNamesEnum.DataSourceSettings)),
                [DashboardActionType.PROPERTIES] = CreateTile(ActionStateManager.PropertiesState, () => UIResources.lblProperties, nameof(SvgNamesEnum.Edit), ImagePaletteType.SuccessForeground)
            };
        }

        /// <summary>
        /// Ignores the click while LockService reports locked, or when the tile has no rules.
        /// Otherwise it hands the current UI engine and the resolved source to the rules. The lock
        /// is checked here, when the command runs, separately from IsEnabled.
        /// </summary>
        private void Execute(ActionTile tile)
        {
            if (LockService.IsLocked || tile.Rules is not { } rules)
            {
                return;
            }

            rules.ExecuteCommand(EngineCurrencyManager.CurrentUIEngine, Source ?? UIManager.FrmMain);
        }

        /// <summary>
        /// Fills in the tiles whose text or icon comes from the states rather than from a fixed
        /// resource.
        /// </summary>
        private void RefreshDynamicTiles(ConnectionControlStates states)
        {
            SetCustomClipboard(DashboardActionType.COPY_CUSTOM_1, states.CustomClipboard1Text, states.CustomClipboard1SvgName);
            SetCustomClipboard(DashboardActionType.COPY_CUSTOM_2, states.CustomClipboard2Text, states.CustomClipboard2SvgName);
            SetCustomClipboard(DashboardActionType.COPY_CUSTOM_3, states.CustomClipboard3Text, states.CustomClipboard3SvgName);

            // This is null when there is no current connection, and each custom field then uses
            // its fallback label.
            var metaInformation = states.CurrentConnection?.MetaInformation;
            SetCustomField(DashboardActionType.COPY_CUSTOM_FIELD_1, metaInformation?.CustomField1Title, UIResources.lblCustomField1);
            SetCustomField(DashboardActionType.COPY_CUSTOM_FIELD_2, metaInformation?.CustomField2Title, UIResources.lblCustomField2);
            SetCustomField(DashboardActionType.COPY_CUSTOM_FIELD_3, metaInformation?.CustomField3Title, UIResources.lblCustomField3);
            // SAVE_DOCUMENT_AS has no title function, so its label is chosen here on every
            // refresh. It gets the certificate wording when IsCredentialCertificateExport(states)
            // is true, and the export-document wording otherwise.
            SetText(tiles[DashboardActionType.SAVE_DOCUMENT_AS], ActionStateManager.IsCredentialCertificateExport(states) ? UIResources.lblSaveCertificateAs : UIResources.lblExportDocument);
        }

        /// <summary>
        /// Text and icon come straight from the states. A null text clears the label and tooltip,
        /// and a null or unknown icon name clears the icon.
        /// </summary>
        private void SetCustomClipboard(DashboardActionType type, string text, string svgName)
        {
            var tile = tiles[type];
            SetText(tile, text);
            tile.SvgName = ToSvgName(svgName);
        }

        /// <summary>
        /// Builds the copy label from the field's title, or from the fallback when the title is
        /// null or empty. For example, a title of PIN gives lblCopy + " PIN". With no current
        /// connection, the first field gives lblCopy + " " + lblCustomField1.
        /// </summary>
        private void SetCustomField(DashboardActionType type, string fieldTitle, string fallback)
        {
            SetText(tiles[type], UIResources.lblCopy + " " + (string.IsNullOrEmpty(fieldTitle) ? fallback : fieldTitle));
        }
    }
}
