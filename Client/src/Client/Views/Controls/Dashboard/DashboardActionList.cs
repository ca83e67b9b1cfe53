/*
 * Builds a dashboard grid of action tiles, one for each DashboardActionType value, and refreshes
 * them whenever the selected connection changes. The constructor creates every tile with its
 * title, large icon and action state. It keeps the tiles in a map keyed by action type and adds
 * them to the flow box in ascending enum order. RefreshActionButtons shows only the types listed
 * in ActionTypes and starts each tile's sensitivity from the current connection's seal. It then
 * lets each visible tile's button apply the ConnectionControlStates, and rewrites the text of the
 * six clipboard tiles that depends on that state. ActionTypes and a non-null states object must be
 * in place before each refresh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Client.Enums;
using Client.Models;
using Client.ViewModels;
using Client.ViewModels.Controls.Dashboard;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Controls.Dashboard;

public class DashboardActionList : FlowBox
{
    /// <summary>
    /// Tiles whose titles, and for the first three also icons, are rewritten on every refresh. Each
    /// field holds the same instance that is stored in dashboardActions, so a change made through
    /// the field changes the tile already shown.
    /// </summary>
    private readonly DashboardActionItem customClipboard1Item;
    private readonly DashboardActionItem customClipboard2Item;
    private readonly DashboardActionItem customClipboard3Item;
    /// <summary>
    /// Tiles for copying a connection's custom fields. They get a fixed icon at construction and
    /// receive a title only from RefreshActionButtons.
    /// </summary>
    private readonly DashboardActionItem clipboardCustomField1Item;
    private readonly DashboardActionItem clipboardCustomField2Item;
    private readonly DashboardActionItem clipboardCustomField3Item;
    /// <summary>
    /// One tile per action type. It is the single source for both the children added to the flow
    /// box and the loop in RefreshActionButtons, so a tile missing here is neither shown nor
    /// refreshed.
    /// </summary>
    private readonly Dictionary<DashboardActionType, DashboardActionItem> dashboardActions;

    /// <summary>
    /// Initializes a new instance of the <see cref="DashboardActionList"/> class.
    /// </summary>
    public DashboardActionList()
    {
        // Tiles are packed from the top, left to right, at most three per row, and cannot be
        // selected. For example, five tiles fill one row of three and a second row of two.
        this.Valign = Align.Start;
        this.Orientation = Orientation.Horizontal;
        this.MaxChildrenPerLine = 3;
        this.SelectionMode = SelectionMode.None;
        // Each DashboardActionType value needs exactly one entry. The collection initializer calls
        // Add, so a repeated key throws ArgumentException, and the lookup in the loop below throws
        // KeyNotFoundException for a value left out. The fields start null, so each ??= creates
        // the tile, stores it in the field and passes that same instance into the map. The custom
        // clipboard tiles get no title or icon here, and the custom field tiles get only an icon;
        // RefreshActionButtons fills in the rest.
        this.dashboardActions = new()
        {
            { DashboardActionType.CLIPBOARD_CUSTOM1, this.customClipboard1Item ??= new() { ActionState = ActionStateManager.ClipboardCustom1State } },
            { DashboardActionType.CLIPBOARD_CUSTOM2, this.customClipboard2Item ??= new() { ActionState = ActionStateManager.ClipboardCustom2State } },
            { DashboardActionType.CLIPBOARD_CUSTOM3, this.customClipboard3Item ??= new() { ActionState = ActionStateManager.ClipboardCustom3State } },
            {
                DashboardActionType.CLIPBOARD_CUSTOMFIELD1,
                this.clipboardCustomField1Item ??= new()
                {
                    Image = ImageResources.GetSvgLargeImage(SvgNames.CopyPassword, ImagePaletteType.Font), ActionState = ActionStateManager.ClipboardCustomField1State
                }
            },
            {
                DashboardActionType.CLIPBOARD_CUSTOMFIELD2,
                this.clipboardCustomField2Item ??= new()
                {
                    Image = ImageResources.GetSvgLargeImage(SvgNames.CopyPassword, ImagePaletteType.Font), ActionState = ActionStateManager.ClipboardCustomField2State
                }
            },
            {
                DashboardActionType.CLIPBOARD_CUSTOMFIELD3,
                this.clipboardCustomField3Item ??= new()
                {
                    Image = ImageResources.GetSvgLargeImage(SvgNames.CopyPassword, ImagePaletteType.Font), ActionState = ActionStateManager.ClipboardCustomField3State
                }
            },
            { DashboardActionType.COPY_DOMAIN, new() { Title = UIResources.mnuClipboardDomain, Image = ImageResources.GetSvgLargeImage(SvgNames.CopyDomain, ImagePaletteType.Font), ActionState = ActionStateManager.ClipboardDomainState } },
            { DashboardActionType.COPY_USERNAME, new() { Title = UIResources.mnuClipboardUserName, Image = ImageResources.GetSvgLargeImage(SvgNames.CopyUserName, ImagePaletteType.Font), ActionState = ActionStateManager.ClipboardUserNameState } },
            { DashboardActionType.COPY_PASSWORD, new() { Title = UIResources.mnuClipboardPassword, Image = ImageResources.GetSvgLargeImage(SvgNames.CopyPassword, ImagePaletteType.Font), ActionState = ActionStateManager.ClipboardPasswordState } },
            { DashboardActionType.COPY_USERNAME_PASSWORD, new() { Title = UIResources.mnuClipboardUserNameAndPassword, Image = ImageResources.GetSvgLargeImage(SvgNames.CopyUserNamePassword, ImagePaletteType.Font), ActionState = ActionStateManager.ClipboardUserNameAndPasswordState } },
            { DashboardActionType.EXECUTE, new() { Title = UIResources.lblExecute, Image = ImageResources.GetSvgLargeImage(SvgNames.ExecuteMacro, ImagePaletteType.Font), ActionState = ActionStateManager.ExecuteMacroScriptState } },
            { DashboardActionType.OPEN_SESSION, new() { Title = UIResources.mnuOpenConnection, Image = ImageResources.GetSvgLargeImage(SvgNames.Connect, ImagePaletteType.Font), ActionState = ActionStateManager.OpenSessionState } },
            { DashboardActionType.DIRECT_NO_JUMP, new() { Title = UIResources.mnuOpenConnectionViaJumpNoJump, Image = ImageResources.GetSvgLargeImage(SvgNames.Connect, ImagePaletteType.Font), ActionState = ActionStateManager.OpenDirectSessionState } },
            { DashboardActionType.CLOSE_SESSION, new() { Title = UIResources.lblClose, Image = ImageResources.GetSvgLargeImage(SvgNames.Disconnect, ImagePaletteType.Font), ActionState = ActionStateManager.CloseSessionState } },
            { DashboardActionType.PROPERTIES, new() { Title = UIResources.lblProperties, Image = ImageResources.GetSvgLargeImage(SvgNames.Edit, ImagePaletteType.Font), ActionState = ActionStateManager.PropertiesState } },
            { DashboardActionType.ADD_ENTRY, new() { Title = UIResources.mnuAddEntry, Image = ImageResources.GetSvgLargeImage(SvgNames.Add, ImagePaletteType.Font), ActionState = ActionStateManager.AddEntryState } },
            { DashboardActionType.ADD_SESSION, new() { Title = UIResources.mnuAddConnection, Image = ImageResources.GetSvgLargeImage(SvgNames.Session, ImagePaletteType.Font), ActionState = ActionStateManager.AddConnectionState } },
            { DashboardActionType.ADD_FOLDER, new() { Title = UIResources.mnuAddGroup, Image = ImageResources.GetSvgLargeImage(SvgNames.Group, ImagePaletteType.Font), ActionState = ActionStateManager.AddGroupState } },
            { DashboardActionType.ADD_CREDENTIALS, new() { Title = UIResources.mnuAddCredential, Image = ImageResources.GetSvgLargeImage(SvgNames.Credentials, ImagePaletteType.Font), ActionState = ActionStateManager.AddCredentialState } },
            { DashboardActionType.ADD_DATA_ENTRY, new() { Title = UIResources.mnuAddDataEntry, Image = ImageResources.GetSvgLargeImage(SvgNames.DataEntry, ImagePaletteType.Font), ActionState = ActionStateManager.AddDataEntryState } },
            { DashboardActionType.ADMIN_SYSTEM_SETTINGS, new() { Title = UIResources.lblSystemSettings, Image = ImageResources.GetSvgLargeImage(SvgNames.DataSourceSettings, ImagePaletteType.Font), ActionState = ActionStateManager.DatabaseSettingsState } },
            { DashboardActionType.NAVIGATE_URL, new() { Title = StringUtils.TrimDots(UIResources.lblNavigateURL), Image = ImageResources.GetSvgLargeImage(SvgNames.Web, ImagePaletteType.Font), ActionState = ActionStateManager.DataEntryOpenUrlState } },
            { DashboardActionType.UPDATE_DOCUMENT, new() { Title = UIResources.lblUpdateDocument, Image = ImageResources.GetSvgLargeImage(SvgNames.UpdateDocument, ImagePaletteType.Font), ActionState = ActionStateManager.UpdateDocumentState } },
            { DashboardActionType.SAVE_DOCUMENT_AS, new() { Title = UIResources.mnuExportDocument, Image = ImageResources.GetSvgLargeImage(SvgNames.SaveAs, ImagePaletteType.Font), ActionState = ActionStateManager.SaveDocumentAsState } },
            { DashboardActionType.VIEW_PASSWORD, new() { Title = UIResources.lblViewPassword, Image = ImageResources.GetSvgLargeImage(SvgNames.ViewPassword, ImagePaletteType.Font), ActionState = ActionStateManager.ViewPasswordState } },
            { DashboardActionType.ADMIN_VAULT_SETTINGS, new() { Title = UIResources.gbVaultSettings, Image = ImageResources.GetSvgLargeImage(SvgNames.Root, ImagePaletteType.Font), ActionState = ActionStateManager.EditRootState } },
            { DashboardActionType.REVOKE_TEMPORARY_ACCESS, new() { Title = StringUtils.TrimDots(UIResources.mnuRevokeTemporaryAccess), Image = ImageResources.GetSvgLargeImage(SvgNames.Stop, ImagePaletteType.Font), ActionState = ActionStateManager.RevokeTemporaryAccess } },
            { DashboardActionType.VIEW, new() { Title = UIResources.lblView, Image = ImageResources.GetSvgLargeImage(SvgNames.View, ImagePaletteType.Font), ActionState = ActionStateManager.ViewState } },
            { DashboardActionType.CHECK_IN, new() { Title = UIResources.lblCheckIn, Image = ImageResources.GetSvgLargeImage(SvgNames.CheckIn, ImagePaletteType.Font), ActionState = ActionStateManager.CheckInState } },
            { DashboardActionType.CHECK_OUT, new() { Title = UIResources.lblCheckOut, Image = ImageResources.GetSvgLargeImage(SvgNames.CheckOut, ImagePaletteType.Font), ActionState = ActionStateManager.CheckOutState } },
            { DashboardActionType.GRANT_CHECK_OUT, new() { Title = UIResources.butGrantCheckout, Image = ImageResources.GetSvgLargeImage(SvgNames.CheckOut, ImagePaletteType.Font), ActionState = ActionStateManager.GrantCheckOutState } },
            { DashboardActionType.VIEW_OTP, new() { Title = UIResources.mnuViewOTP, Image = ImageResources.GetSvgLargeImage(SvgNames.OTP, ImagePaletteType.Font), ActionState = ActionStateManager.ViewOTPState} },
            { DashboardActionType.COPY_SERIAL, new() { Title = UIResources.mnuDataEntryCopySerial, Image = ImageResources.GetSvgLargeImage(SvgNames.CopySerial, ImagePaletteType.Font), ActionState = ActionStateManager.DataEntryCopySerialState} },
            { DashboardActionType.COPY_OTP, new() { Title = UIResources.mnuClipboardOTP, Image = ImageResources.GetSvgLargeImage(SvgNames.CopyPassword, ImagePaletteType.Font), ActionState = ActionStateManager.ClipboardOTPState} },
            { DashboardActionType.VIEW_DOCUMENT, new() { Title = UIResources.lblView, Image = ImageResources.GetSvgLargeImage(SvgNames.View, ImagePaletteType.Font), ActionState = ActionStateManager.ViewDocumentState} },
            { DashboardActionType.VIEW_SCRIPT, new() { Title = UIResources.lblView, Image = ImageResources.GetSvgLargeImage(SvgNames.View, ImagePaletteType.Font), ActionState = ActionStateManager.ViewScriptState} },
            {
                DashboardActionType.SELECT_ENTRY_IN_NAVIGATION_PANE,
                new() { Title = UIResources.mnuSwitchConnectionRepository, Image = ImageResources.GetSvgLargeImage(SvgNames.Navigation, ImagePaletteType.Font), ActionState = ActionStateManager.NavigateToConnection }
            },
            { DashboardActionType.OPEN_WITHOUT_VPN, new() { Title = UIResources.mnuOpenNoVPN, Image = ImageResources.GetSvgLargeImage(SvgNames.VPNNo, ImagePaletteType.Font), ActionState = ActionStateManager.OpenWithoutVPNState } },
            { DashboardActionType.OPEN_VPN, new() { Title = UIResources.mnuVPNOpen, Image = ImageResources.GetSvgLargeImage(SvgNames.VPNOpen, ImagePaletteType.Font), ActionState = ActionStateManager.OpenVPNState } },
            { DashboardActionType.CLOSE_VPN, new() { Title = UIResources.mnuVPNClose, Image = ImageResources.GetSvgLargeImage(SvgNames.VPNClose, ImagePaletteType.Font), ActionState = ActionStateManager.CloseVPNState } },
            { DashboardActionType.APPROVE, new() { Title = UIResources.lblApprove, Image = ImageResources.GetSvgLargeImage(SvgNames.Accept, ImagePaletteType.Font), ActionState = ActionStateManager.ApproveState } },
            { DashboardActionType.CANCEL_REQUEST, new() { Title = UIResources.lblCancelRequest, Image = ImageResources.GetSvgLargeImage(SvgNames.Cancel, ImagePaletteType.Font), ActionState = ActionStateManager.CancelRequestState } },
            { DashboardActionType.CONNECT, new() { Title = UIResources.lblConnect, Image = ImageResources.GetSvgLargeImage(SvgNames.Connect, ImagePaletteType.Font), ActionState = ActionStateManager.ConnectState } },
            { DashboardActionType.REFRESH, new() { Title = UIResources.lblRefresh, Image = ImageResources.GetSvgLargeImage(SvgNames.Refresh, ImagePaletteType.Font), ActionState = ActionStateManager.RefreshState } },
            { DashboardActionType.RUN_MACRO, new() { Title = UIResources.lblExecute, Image = ImageResources.GetSvgLargeImage(SvgNames.ExecuteMacro, ImagePaletteType.Font), ActionState = ActionStateManager.ExecuteMacroScriptInCurrentTabState} },
            { DashboardActionType.RUN_MACRO_IN_PREVIOUS_WINDOW, new() { Title = UIResources.lblExecuteInPreviousWindow, Image = ImageResources.GetSvgLargeImage(SvgNames.WindowPrevious, ImagePaletteType.Font), ActionState = ActionStateManager.ExecuteMacroScriptInPreviousWindowState} },
            { DashboardActionType.SELECT_CONNECTION_VAULT, new() { Title = UIResources.mnuSelectVault, Image = ImageResources.GetSvgLargeImage(SvgNames.Vault, ImagePaletteType.Font), ActionState = ActionStateManager.SelectConnectionVaultState} },
            { DashboardActionType.SELECT_AND_OPEN, new() { Title = UIResources.mnuSelectAndOpen, Image = ImageResources.GetSvgLargeImage(SvgNames.Connect, ImagePaletteType.Font), ActionState = ActionStateManager.SelectAndOpenState} },
            { DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY, new() { Title = UIResources.mnuSwitchConnectionRepository, Image = ImageResources.GetSvgLargeImage(SvgNames.Navigation, ImagePaletteType.Font), ActionState = ActionStateManager.SwitchToConnectionRepositoryState} },
            { DashboardActionType.PENDING_CHECKOUTS, new() { Title = UIResources.lblPendingCheckouts, Image = ImageResources.GetRibbonLarge(SvgNames.TabList), ActionState = ActionStateManager.PendingCheckoutsState} }
        };

        // Display order comes from the numeric enum values, not from the order of the entries
        // above. The comparer returns 1, 0 or -1 by comparing underlying values, so a type with
        // value 2 lands before one with value 5.
        var actions = new SortableBindingList<DashboardActionType>(Enum.GetValues<DashboardActionType>());
        actions.Sort((t1, t2) => t1 > t2 ? 1 : t1 == t2 ? 0 : -1);
        
        foreach (var dashboardAction in actions)
        {
            // The tile is taken from the map, so the child widget and the map entry, and the field
            // where there is one, are the same object. Each tile is added once here and never
            // removed; later refreshes only hide or show it.
            this.Add(this.dashboardActions[dashboardAction]);
        }
    }

    /// <summary>
    /// Connection source whose current connection's seal state drives sensitivity. It may be null:
    /// the seal test then counts as unlocked, and the null is passed on to each visible tile's
    /// SetControlState.
    /// </summary>
    public IConnectionSource Source { get; set; }
    /// <summary>
    /// Types whose tiles are visible. Only membership matters, since the layout order was fixed in
    /// the constructor. It must be set before RefreshActionButtons, because Contains on a null
    /// array throws ArgumentNullException; an empty array hides every tile.
    /// </summary>
    public DashboardActionType[] ActionTypes { get; set; }

    /// <summary>
    /// Sets the sensitivity of the action buttons based on the selected connection.
    /// </summary>
    /// <param name="states">A <see cref="ConnectionControlStates"/> object representing the status of the action buttons.</param>
    public void RefreshActionButtons(ConnectionControlStates states)
    {
        // The loop covers every tile, hidden ones included, so a type dropped from ActionTypes is
        // hidden on the next refresh instead of keeping its earlier visibility.
        foreach (var (t, item) in this.dashboardActions)
        {
            // For example, if ActionTypes holds only COPY_PASSWORD and OPEN_SESSION, those two
            // tiles are shown and every other tile is hidden.
            bool isVisible = ActionTypes.Contains(t);
            
            item.Visible = isVisible;
            // This line sets sensitivity from the lock alone. It runs before SetControlState below,
            // so each refresh starts afresh from the lock. A locked seal
            // on the current connection makes it false for every tile, hidden or not.
            item.Sensitive = Source?.CurrentConnection?.SealState != SealState.locked;

            // Only visible tiles receive the control states, so a hidden tile keeps whatever state
            // its button last applied.
            if (isVisible)
            {
                item.ActionButton.SetControlState(Source, states);    
            }
        }

        // The custom clipboard text and icon come straight from states, so states must not be
        // null. They are rewritten for all three tiles whether those tiles are shown or not.
        if (this.customClipboard1Item is not null)
        {
            this.customClipboard1Item.Title = states.CustomClipboard1Text;
            // A large icon is looked up again on each refresh from the svg name held in states.
            this.customClipboard1Item.Image = ImageResources.GetSvgLargeImage(states.CustomClipboard1SvgName, ImagePaletteType.Font);
        }

        if (this.customClipboard2Item is not null)
        {
            // Same as the first custom clipboard tile, using the second text and svg name.
            this.customClipboard2Item.Title = states.CustomClipboard2Text;
            this.customClipboard2Item.Image = ImageResources.GetSvgLargeImage(states.CustomClipboard2SvgName, ImagePaletteType.Font);
        }

        if (this.customClipboard3Item is not null)
        {
            // Same as the first custom clipboard tile, using the third text and svg name.
            this.customClipboard3Item.Title = states.CustomClipboard3Text;
            this.customClipboard3Item.Image = ImageResources.GetSvgLargeImage(states.CustomClipboard3SvgName, ImagePaletteType.Font);
        }

        // A custom field title falls back to the generic field label when there is no current
        // connection or its title is null or empty. For example, a title of Badge yields lblCopy,
        // a space and Badge, while an empty title yields lblCopy, a space and gbCustomField1.
        if (this.clipboardCustomField1Item is not null)
        {
            this.clipboardCustomField1Item.Title = string.IsNullOrEmpty(states.CurrentConnection?.MetaInformation.CustomField1Title) ? $"{UIResources.lblCopy} {UIResources.gbCustomField1}" : $"{UIResources.lblCopy} {states.CurrentConnection.MetaInformation.CustomField1Title}";
        }

        if (this.clipboardCustomField2Item is not null)
        {
            // Same rule as the first field, using the second field's title and fallback label.
            this.clipboardCustomField2Item.Title = string.IsNullOrEmpty(states.CurrentConnection?.MetaInformation.CustomField2Title) ? $"{UIResources.lblCopy} {UIResources.gbCustomField2}": $"{UIResources.lblCopy} {states.CurrentConnection.MetaInformation.CustomField2Title}";
        }

        if (this.clipboardCustomField3Item is not null)
        {
            // Same rule as the first field, using the third field's title and fallback label.
            this.clipboardCustomField3Item.Title = string.IsNullOrEmpty(states.CurrentConnection?.MetaInformation.CustomField3Title) ? $"{UIResources.lblCopy} {UIResources.gbCustomField3}" : $"{UIResources.lblCopy} {states.CurrentConnection.MetaInformation.CustomField3Title}";
        }
    }
}
