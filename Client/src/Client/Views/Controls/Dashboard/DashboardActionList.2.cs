/*
 * Shows a grid of dashboard action tiles for the current connection, built on a GTK FlowBox. The
 * constructor creates one DashboardActionItem for every DashboardActionType, ties each one to a
 * state from ActionStateManager, and adds all of them in the enum's numeric order. Later,
 * RefreshActionButtons uses the Source and ActionTypes properties to decide which tiles show and
 * whether they can be used. It builds one ConnectionControlStates snapshot, and every visible
 * button updates itself from it. It then resets the titles and icons of the six clipboard tiles
 * whose text depends on the connection. Set ActionTypes before the first refresh, because it is
 * read with no null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Enums;
using Client.Extensions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gdk;
using Gtk;
using IConnectionSource = Daldevel.RemoteDesktopManager.IConnectionSource;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views.Controls.Dashboard;

public class DashboardActionList : FlowBox
{
    /// <summary>
    /// These six fields keep references to the tiles whose title or icon changes with each
    /// connection. The same instances are also stored in dashboardActions and added to the FlowBox,
    /// so the refresh changes the widgets already on screen.
    /// </summary>
    private readonly DashboardActionItem customClipboard1Item;
    private readonly DashboardActionItem customClipboard2Item;
    private readonly DashboardActionItem customClipboard3Item;
    private readonly DashboardActionItem clipboardCustomField1Item;
    private readonly DashboardActionItem clipboardCustomField2Item;
    private readonly DashboardActionItem clipboardCustomField3Item;
    /// <summary>
    /// Holds one tile per action type. The constructor looks up every enum value in this
    /// dictionary, so a new DashboardActionType member needs an entry here, or the indexer throws
    /// KeyNotFoundException while the control is being built.
    /// </summary>
    private readonly Dictionary<DashboardActionType, DashboardActionItem> dashboardActions;

    public DashboardActionList()
    {
        // Align.Start keeps the tiles at the top of the box, and MaxChildrenPerLine = 3 wraps them
        // into rows of at most three. SelectionMode.None stops a click from also selecting the
        // tile's FlowBox child.
        Valign = Align.Start;
        Orientation = Orientation.Horizontal;
        MaxChildrenPerLine = 3;
        SelectionMode = SelectionMode.None;

        // The readonly fields are still null here, so each ??= always creates the item, stores it
        // in its field and passes it into the dictionary. The three custom clipboard tiles get no
        // Title or Image, and the three custom-field tiles get no Title, because
        // RefreshActionButtons fills these in from the connection.
        dashboardActions = new Dictionary<DashboardActionType, DashboardActionItem>
        {
            { DashboardActionType.CLIPBOARD_CUSTOM1, customClipboard1Item ??= new DashboardActionItem { ActionState = ActionStateManager.ClipboardCustom1State } },
            { DashboardActionType.CLIPBOARD_CUSTOM2, customClipboard2Item ??= new DashboardActionItem { ActionState = ActionStateManager.ClipboardCustom2State } },
            { DashboardActionType.CLIPBOARD_CUSTOM3, customClipboard3Item ??= new DashboardActionItem { ActionState = ActionStateManager.ClipboardCustom3State } },
            { DashboardActionType.CLIPBOARD_MACRO_CUSTOM_FIELD1, clipboardCustomField1Item ??= new DashboardActionItem { Image = ImageResources.RibbonCopyPasswordLarge, ActionState = ActionStateManager.ClipboardCustomField1State} },
            { DashboardActionType.CLIPBOARD_MACRO_CUSTOM_FIELD2, clipboardCustomField2Item ??= new DashboardActionItem { Image = ImageResources.RibbonCopyPasswordLarge, ActionState = ActionStateManager.ClipboardCustomField2State} },
            { DashboardActionType.CLIPBOARD_MACRO_CUSTOM_FIELD3, clipboardCustomField3Item ??= new DashboardActionItem { Image = ImageResources.RibbonCopyPasswordLarge, ActionState = ActionStateManager.ClipboardCustomField3State} },
            { DashboardActionType.COPY_DOMAIN, new DashboardActionItem { Title = UIResources.mnuClipboardDomain, Image = ImageResources.RibbonCopyDomainLarge, ActionState = ActionStateManager.ClipboardDomainState } },
            { DashboardActionType.COPY_USERNAME, new DashboardActionItem { Title = UIResources.mnuClipboardUserName, Image = ImageResources.RibbonCopyUserNameLarge, ActionState = ActionStateManager.ClipboardUserNameState } },
            { DashboardActionType.COPY_PASSWORD, new DashboardActionItem { Title = UIResources.mnuClipboardPassword, Image = ImageResources.RibbonCopyPasswordLarge, ActionState = ActionStateManager.ClipboardPasswordState } },
            { DashboardActionType.COPY_USERNAME_PASSWORD, new DashboardActionItem { Title = UIResources.mnuClipboardUserNameAndPassword, Image = ImageResources.RibbonCopyUserNamePasswordLarge, ActionState = ActionStateManager.ClipboardUserNameAndPasswordState } },
            { DashboardActionType.EXECUTE, new DashboardActionItem { Title = UIResources.butExecute, Image = ImageResources.RibbonExecuteMacroLarge, ActionState = ActionStateManager.ExecuteMacroScriptState } },
            { DashboardActionType.OPEN_SESSION, new DashboardActionItem { Title = UIResources.mnuOpenConnection, Image = ImageResources.RibbonConnectLarge, ActionState = ActionStateManager.OpenSessionState } },
            { DashboardActionType.DIRECT_NO_JUMP, new DashboardActionItem { Title = UIResources.mnuOpenConnectionViaJumpNoJump, Image = ImageResources.RibbonConnectLarge, ActionState = ActionStateManager.OpenDirectSessionState } },
            { DashboardActionType.CLOSE_SESSION, new DashboardActionItem { Title = UIResources.lblClose, Image = ImageResources.RibbonDisconnectLarge, ActionState = ActionStateManager.CloseSessionState } },
            { DashboardActionType.PROPERTIES, new DashboardActionItem { Title = UIResources.lblProperties, Image = ImageResources.RibbonEditLarge, ActionState = ActionStateManager.PropertiesState } },
            { DashboardActionType.ADD_ENTRY, new DashboardActionItem { Title = UIResources.mnuAddEntry, Image = ImageResources.RibbonAddLarge, ActionState = ActionStateManager.AddEntryState } },
            { DashboardActionType.ADD_SESSION, new DashboardActionItem { Title = UIResources.mnuAddConnection, Image = ImageResources.RibbonSessionLarge, ActionState = ActionStateManager.AddConnectionState } },
            { DashboardActionType.ADD_FOLDER, new DashboardActionItem { Title = UIResources.mnuAddGroup, Image = ImageResources.RibbonGroupLarge, ActionState = ActionStateManager.AddGroupState } },
            { DashboardActionType.ADD_CREDENTIALS, new DashboardActionItem { Title = UIResources.mnuAddCredential, Image = ImageResources.RibbonCredentialsLarge,ActionState = ActionStateManager.AddCredentialState } },
            { DashboardActionType.ADD_DATA_ENTRY, new DashboardActionItem { Title = UIResources.mnuAddDataEntry, Image = ImageResources.RibbonDataEntryLarge, ActionState = ActionStateManager.AddDataEntryState } },
            { DashboardActionType.ADMIN_SYSTEM_SETTINGS, new DashboardActionItem { Title = UIResources.lblSystemSettings, Image = ImageResources.RibbonDataSourceSettingsLarge, ActionState = ActionStateManager.DatabaseSettingsState } },
            { DashboardActionType.NAVIGATE_URL, new DashboardActionItem { Title = UIResources.mnuDataEntryOpenUrl.TrimDots(), Image = ImageResources.RibbonWebLarge, ActionState = ActionStateManager.DataEntryOpenUrlState } },
            { DashboardActionType.UPDATE_DOCUMENT, new DashboardActionItem { Title = UIResources.lblUpdateDocument, Image = ImageResources.RibbonUpdateDocumentLarge, ActionState = ActionStateManager.UpdateDocumentState } },
            { DashboardActionType.SAVE_DOCUMENT_AS, new DashboardActionItem { Title = UIResources.mnuExportDocument, Image = ImageResources.RibbonSaveAsLarge, ActionState = ActionStateManager.SaveDocumentAsState } },
            { DashboardActionType.VIEW_PASSWORD, new DashboardActionItem { Title = UIResources.lblViewPassword, Image = ImageResources.RibbonViewPasswordLarge, ActionState = ActionStateManager.ViewPasswordState } },
            { DashboardActionType.ADMIN_VAULT_SETTINGS, new DashboardActionItem { Title = UIResources.gbVaultSettings, Image = ImageResources.RibbonAllEntriesLarge, ActionState = ActionStateManager.EditRootState } },
            { DashboardActionType.REVOKE_TEMPORARY_ACCESS, new DashboardActionItem { Title = UIResources.mnuRevokeTemporaryAccess.TrimDots(), Image = ImageResources.RibbonStopLarge, ActionState = ActionStateManager.RevokeTemporaryAccess } },
            { DashboardActionType.VIEW, new DashboardActionItem { Title = UIResources.lblView, Image = ImageResources.RibbonViewLarge, ActionState = ActionStateManager.ViewState } },
            { DashboardActionType.CHECK_IN, new DashboardActionItem { Title = UIResources.butCheckIn, Image = ImageResources.RibbonCheckInLarge, ActionState = ActionStateManager.CheckInState } },
            { DashboardActionType.CHECK_OUT, new DashboardActionItem { Title = UIResources.lblCheckOut, Image = ImageResources.RibbonCheckOutLarge, ActionState = ActionStateManager.CheckOutState } },
            { DashboardActionType.GRANT_CHECK_OUT, new DashboardActionItem { Title = UIResources.butGrantCheckout, Image = ImageResources.RibbonCheckOutLarge, ActionState = ActionStateManager.GrantCheckOutState } },
            { DashboardActionType.VIEW_OTP, new DashboardActionItem { Title = UIResources.mnuViewOTP, Image = ImageResources.RibbonOTPLarge, ActionState = ActionStateManager.ViewOTPState } },
            { DashboardActionType.COPY_SERIAL, new DashboardActionItem { Title = UIResources.mnuDataEntryCopySerial, Image = ImageResources.RibbonCopySerialLarge, ActionState = ActionStateManager.DataEntryCopySerialState } },
            { DashboardActionType.COPY_OTP, new DashboardActionItem { Title = UIResources.mnuClipboardOTP, Image = ImageResources.RibbonCopyPasswordLarge, ActionState = ActionStateManager.ClipboardOTPState } },
            { DashboardActionType.VIEW_DOCUMENT, new DashboardActionItem { Title = UIResources.lblView, Image = ImageResources.RibbonViewLarge, ActionState = ActionStateManager.ViewDocumentState } },
            { DashboardActionType.VIEW_SCRIPT, new DashboardActionItem { Title = UIResources.lblView, Image = ImageResources.RibbonViewLarge, ActionState = ActionStateManager.ViewScriptState } },
            { DashboardActionType.SELECT_ENTRY_IN_NAVIGATION_PANE, new DashboardActionItem { Title = UIResources.mnuSwitchConnectionRepository, Image = ImageResources.RibbonNavigationLarge, ActionState = ActionStateManager.NavigateToConnection } },
            { DashboardActionType.OPEN_WITHOUT_VPN, new DashboardActionItem { Title = UIResources.mnuOpenNoVPN, Image=ImageResources.RibbonVPNNoLarge, ActionState = ActionStateManager.OpenWithoutVPNState } },
            { DashboardActionType.OPEN_VPN, new DashboardActionItem { Title = UIResources.mnuVPNOpen, Image=ImageResources.RibbonVPNOpenLarge, ActionState = ActionStateManager.OpenVPNState } },
            { DashboardActionType.CLOSE_VPN, new DashboardActionItem { Title = UIResources.mnuVPNClose, Image=ImageResources.RibbonVPNCloseLarge, ActionState=ActionStateManager.CloseVPNState } },
            { DashboardActionType.APPROVE, new DashboardActionItem { Title=UIResources.lblApprove, Image=ImageResources.GetSvgLargeImage(SvgNames.Accept), ActionState = ActionStateManager.ApproveState} },
            { DashboardActionType.CANCEL_REQUEST, new DashboardActionItem { Title=UIResources.lblCancelRequest, Image=ImageResources.RibbonCancelLarge, ActionState = ActionStateManager.CancelRequestState} },
            { DashboardActionType.CONNECT, new DashboardActionItem { Title=UIResources.lblConnect, Image=ImageResources.RibbonConnectLarge, ActionState = ActionStateManager.ConnectState} },
            { DashboardActionType.REFRESH, new DashboardActionItem { Title=UIResources.lblRefresh, Image=ImageResources.RibbonRefreshLarge, ActionState = ActionStateManager.RefreshState} },
            { DashboardActionType.RUN_MACRO, new DashboardActionItem { Title=UIResources.butExecute, Image=ImageResources.RibbonExecuteMacroLarge, ActionState = ActionStateManager.ExecuteMacroScriptInCurrentTabState} },
            { DashboardActionType.RUN_MACRO_IN_PREVIOUS_WINDOW, new DashboardActionItem { Title=UIResources.lblExecuteInPreviousWindow, Image=ImageResources.RibbonWindowPreviousLarge, ActionState = ActionStateManager.ExecuteMacroScriptInPreviousWindowState} },
            { DashboardActionType.SELECT_CONNECTION_VAULT, new DashboardActionItem { Title=UIResources.mnuSelectVault, Image=ImageResources.RibbonVaultLarge, ActionState = ActionStateManager.SelectConnectionVaultState} },
            { DashboardActionType.SELECT_AND_OPEN, new DashboardActionItem { Title=UIResources.mnuSelectAndOpen, Image=ImageResources.RibbonConnectLarge, ActionState = ActionStateManager.SelectAndOpenState} },
            { DashboardActionType.SWITCH_TO_CONNECTON_REPOSITORY, new DashboardActionItem { Title = UIResources.mnuSwitchConnectionRepository, Image=ImageResources.RibbonNavigationLarge, ActionState = ActionStateManager.SwitchToConnectionRepositoryState} },
            { DashboardActionType.PENDING_CHECKOUTS, new DashboardActionItem { Title = UIResources.lblPendingCheckouts, Image=ImageResources.GetRibbonLarge(SvgNames.TabList), ActionState=ActionStateManager.PendingCheckoutsState } },
        };

        // The display order comes from the enum values, not from the dictionary. The comparison
        // gives 1 when t1 > t2, 0 when they are equal and -1 otherwise, which sorts from the
        // lowest underlying value to the highest. For example, a member with value 2 is added
        // before one with value 5, whatever order the dictionary above uses.
        SortableBindingList<DashboardActionType> dashboardActionList = new SortableBindingList<DashboardActionType>(Enum.GetValues<DashboardActionType>());
        dashboardActionList.Sort((t1, t2) => t1 > t2 ? 1 : t1 == t2 ? 0 : -1);
        foreach (DashboardActionType dashboardActionType in dashboardActionList)
        {
            // Every tile is added once, whether or not it will be used. RefreshActionButtons later
            // hides the tiles that ActionTypes does not list, so changing which actions appear
            // needs no new widgets.
            Add(dashboardActions[dashboardActionType]);
        }
    }

    /// <summary>
    /// Only RefreshActionButtons reads this, so setting a new Source has no effect on the tiles
    /// until the next refresh. A null Source is allowed by the sensitivity check, which treats it
    /// as not sealed.
    /// </summary>
    public IConnectionSource Source { get; set; }

    /// <summary>
    /// Only membership in this array matters: a listed type is shown and any other type is hidden.
    /// Its order and any duplicates have no effect. It must be non-null when RefreshActionButtons
    /// runs, because Contains is called on it directly.
    /// </summary>
    public DashboardActionType[] ActionTypes { get; set; }

    /// <summary>
    /// Brings every tile in line with the current Source and ActionTypes. It shows or hides each
    /// tile, sets whether it can be used, and lets each visible button set its own state. It then
    /// retitles the clipboard tiles that depend on the connection. Call it again after changing
    /// either property.
    /// </summary>
    public void RefreshActionButtons()
    {
        // The snapshot is built once for each refresh. Every visible button and the title updates
        // below read this same object, so they all agree on one view of the connection.
        ConnectionControlStates connectionControlStates = new ConnectionControlStates(Source);
        foreach ((DashboardActionType type, DashboardActionItem item) in dashboardActions)
        {
            // Contains does a linear search of the array for each of the tiles. An action type
            // missing from the array makes its tile hidden, not removed.
            bool visible = ActionTypes.Contains(type);
            item.Visible = visible;
            // Sensitivity is recomputed here on every refresh. A sealed entry
            // disables every item, and a null Source or connection counts as not sealed.
            item.Sensitive = Source?.CurrentConnection?.SealState != SealState.Sealed;
            // Only visible tiles get SetControlState. A hidden tile keeps whatever state it last
            // had until it is listed in ActionTypes again and another refresh runs.
            if (visible)
                item.ActionButton.SetControlState(Source, connectionControlStates);
        }

        // The custom clipboard tiles take both their label and their icon from the snapshot. The
        // SVG name is turned into a large image on every refresh, so the icon can change from one
        // connection to the next.
        if (customClipboard1Item != null)
        {
            customClipboard1Item.Title = connectionControlStates.CustomClipboard1Text;
            customClipboard1Item.Image = ImageResources.GetSvgLargeImage(connectionControlStates.CustomClipboard1SvgName);
        }

        if (customClipboard2Item != null)
        {
            customClipboard2Item.Title = connectionControlStates.CustomClipboard2Text;
            customClipboard2Item.Image = ImageResources.GetSvgLargeImage(connectionControlStates.CustomClipboard2SvgName);
        }

        if (customClipboard3Item != null)
        {
            customClipboard3Item.Title = connectionControlStates.CustomClipboard3Text;
            customClipboard3Item.Image = ImageResources.GetSvgLargeImage(connectionControlStates.CustomClipboard3SvgName);
        }

        if (clipboardCustomField1Item != null)
        {
            // If CurrentConnection is null, the ?. chain yields null, and null == false is false,
            // so the generic label is used. If the field has a title such as "Serial", the tile
            // reads lblCopy + " Serial". An empty or null title falls back to lblCopy followed by
            // gbCustomField1.
            clipboardCustomField1Item.Title = connectionControlStates.CurrentConnection?.MetaInformation.CustomField1Title.IsNullOrEmpty() == false ? UIResources.lblCopy + " " + connectionControlStates.CurrentConnection.MetaInformation.CustomField1Title : UIResources.lblCopy + " " + UIResources.gbCustomField1;
        }

        if (clipboardCustomField2Item != null)
        {
            // Same rule as the first custom-field tile, using CustomField2Title, with
            // gbCustomField2 as the fallback when there is no connection or no title.
            clipboardCustomField2Item.Title = connectionControlStates.CurrentConnection?.MetaInformation.CustomField2Title.IsNullOrEmpty() == false ? UIResources.lblCopy + " " + connectionControlStates.CurrentConnection.MetaInformation.CustomField2Title : UIResources.lblCopy + " " + UIResources.gbCustomField2;
        }

        if (clipboardCustomField3Item != null)
        {
            // Same rule again for the third field: CustomField3Title when it has text, otherwise
            // gbCustomField3 after the copy label.
            clipboardCustomField3Item.Title = connectionControlStates.CurrentConnection?.MetaInformation.CustomField3Title.IsNullOrEmpty() == false ? UIResources.lblCopy + " " + connectionControlStates.CurrentConnection.MetaInformation.CustomField3Title : UIResources.lblCopy + " " + UIResources.gbCustomField3;
        }
    }
}
