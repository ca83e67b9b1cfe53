/*
 * Lists repository access requests in two tables: those the current user sent, and received ones
 * the user is allowed to approve. RefreshList reloads every request from the manager, filters by
 * the selected status and the search text, and fills one array controller per table; assigning
 * either filter property reruns it. The selection handlers set four exported flags, raising change
 * notifications so bound controls can follow them. Menu actions map the selected row back to an
 * entity from the last load, fetch it again by GUID, then approve, deny or cancel it and refresh
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager;

[Register("ViewRepositoryAccessRequestsViewController")]
public class ViewRepositoryAccessRequestsViewController : BaseViewController
{
    #region Constructors

    public ViewRepositoryAccessRequestsViewController(NativeHandle handle) : base(handle)
    {
    }

    [Export("initWithCoder:")]
    public ViewRepositoryAccessRequestsViewController(NSCoder coder) : base(coder)
    {
    }

    public ViewRepositoryAccessRequestsViewController(ConnectionEngine engine) : base(engine, "ViewRepositoryAccessRequestsView", NSBundle.MainBundle)
    {
    }

    #endregion

    #region Properties

    public new ViewRepositoryAccessRequestsView View => (ViewRepositoryAccessRequestsView)base.View;

    /// <summary>
    /// Lazily built list of status choices for the popup, created on first read and reused after
    /// that.
    /// </summary>
    private NSArray availableAccessRequestStatus;
    private bool canDoActionReceived;
    private bool canDoActionSent;
    private bool canViewMessagesReceived;
    private bool canViewMessagesSent;
    [Export("availableAccessRequestStatus")]
    private NSArray AvailableAccessRequestStatus
    {
        get
        {
            if (availableAccessRequestStatus is null)
            {
                availableAccessRequestStatus = UIHelper.GetEnumValues<AccessRequestStatus>();
            }

            return availableAccessRequestStatus;
        }
    }

    [Export("canDoActionReceived")]
    private bool CanDoActionReceived
    {
        get => canDoActionReceived;
        set
        {
            // nameof on the field gives "canDoActionReceived", the same string as the Export key,
            // so observers of the bound key get the notification; the three flags below follow the
            // same pattern.
            WillChangeValue(nameof(canDoActionReceived));
            canDoActionReceived = value;
            DidChangeValue(nameof(canDoActionReceived));
        }
    }

    [Export("canDoActionSent")]
    private bool CanDoActionSent
    {
        get => canDoActionSent;
        set
        {
            WillChangeValue(nameof(canDoActionSent));
            canDoActionSent = value;
            DidChangeValue(nameof(canDoActionSent));
        }
    }

    [Export("canViewMessagesReceived")]
    private bool CanViewMessagesReceived
    {
        get => canViewMessagesReceived;
        set
        {
            WillChangeValue(nameof(canViewMessagesReceived));
            canViewMessagesReceived = value;
            DidChangeValue(nameof(canViewMessagesReceived));
        }
    }

    [Export("canViewMessagesSent")]
    private bool CanViewMessagesSent
    {
        get => canViewMessagesSent;
        set
        {
            WillChangeValue(nameof(canViewMessagesSent));
            canViewMessagesSent = value;
            DidChangeValue(nameof(canViewMessagesSent));
        }
    }

    private string searchString;
    [Export("searchString")]
    private string SearchString
    {
        get => searchString;
        set
        {
            WillChangeValue(nameof(searchString));
            searchString = value;
            DidChangeValue(nameof(searchString));
            // Each assignment reloads the whole list from the manager instead of only re-filtering
            // what is already loaded.
            RefreshList();
        }
    }

    private AccessRequestStatus selectedAccessRequestStatus;
    [Export("selectedAccessRequestStatus")]
    private EnumValueModel SelectedAccessRequestStatus
    {
        // The popup binding reads the matching entry and writes the new one. A null or undefined
        // value falls back to Pending rather than Any, so clearing the popup shows only pending
        // requests.
        get => NSArray.FromArray<EnumValueModel>(AvailableAccessRequestStatus).FirstOrDefault(model => (AccessRequestStatus)model.Value == selectedAccessRequestStatus);
        set
        {
            WillChangeValue(nameof(selectedAccessRequestStatus));

            selectedAccessRequestStatus = value is not null && Enum.IsDefined(typeof(AccessRequestStatus), value.Value) ? (AccessRequestStatus)value.Value : AccessRequestStatus.Pending;

            DidChangeValue(nameof(selectedAccessRequestStatus));
            // The list is rebuilt right after the status changes, so the tables follow the popup
            // at once.
            RefreshList();
        }
    }

    /// <summary>
    /// Holds the last full, unfiltered load; the selection properties look up entities here by ID,
    /// so RefreshList always replaces it before it rebuilds the controllers.
    /// </summary>
    private List<RepositoryAccessRequestEntity> requestList = new();

    private RepositoryAccessRequestEntity SelectedReceivedRequest
    {
        get
        {
            // Returns null when the table is empty or nothing is selected; otherwise only the
            // first selected row is used.
            if (acReceivedRequest.ArrangedObjects().Length == 0)
            {
                return null;
            }
            
            if (acReceivedRequest.SelectedObjects.Length == 0)
            {
                return null;
            }

            // The controller holds model wrappers, so the selected model is matched by ID against
            // requestList to return the entity from the last load, or null if none matches.
            var model = acReceivedRequest.SelectedObjects[0] as RepositoryAccessRequestEntityModel;
            return requestList.FirstOrDefault(request => request.ID == model.ID);
        }
    }

    private RepositoryAccessRequestEntity SelectedSentRequest
    {
        get
        {
            if (acSentRequest.ArrangedObjects().Length == 0)
            {
                return null;
            }
            
            if (acSentRequest.SelectedObjects.Length == 0)
            {
                return null;
            }

            var model = acSentRequest.SelectedObjects[0] as RepositoryAccessRequestEntityModel;
            return requestList.FirstOrDefault(request => request.ID == model.ID);
        }
    }

    #endregion

    #region Outlets

    [Outlet]
    private ActionBar acBarReceived { get; set; }

    [Outlet]
    private ActionBar acBarSent { get; set; }

    [Outlet]
    private NSArrayController acReceivedRequest { get; set; }

    [Outlet]
    private NSArrayController acSentRequest { get; set; }

    [Outlet]
    private HeaderView hvHeader { get; set; }

    [Outlet]
    private NSTabViewItem tabItemSent { get; set; }

    [Outlet]
    private NSTabView tabVRequest { get; set; }

    [Outlet]
    private NSTableView tvReceived { get; set; }

    [Outlet]
    private NSTableView tvSent { get; set; }

    /// <summary>
    /// Disposes each outlet that is set and clears its reference.
    /// </summary>
    private void ReleaseDesignerOutlets()
    {
        if (tabItemSent != null)
        {
            tabItemSent.Dispose();
            tabItemSent = null;
        }

        if (tvSent != null)
        {
            tvSent.Dispose();
            tvSent = null;
        }

        if (acBarSent != null)
        {
            acBarSent.Dispose();
            acBarSent = null;
        }

        if (tvReceived != null)
        {
            tvReceived.Dispose();
            tvReceived = null;
        }

        if (acBarReceived != null)
        {
            acBarReceived.Dispose();
            acBarReceived = null;
        }

        if (tabVRequest != null)
        {
            tabVRequest.Dispose();
            tabVRequest = null;
        }

        if (acReceivedRequest != null)
        {
            acReceivedRequest.Dispose();
            acReceivedRequest = null;
        }

        if (acSentRequest != null)
        {
            acSentRequest.Dispose();
            acSentRequest = null;
        }

        if (hvHeader != null)
        {
            hvHeader.Dispose();
            hvHeader = null;
        }
    }

    #endregion

    #region Controls events

    [Export("menu:willHighlightItem:")]
    public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
    {
        
    }

    [Export("menuWillOpen:")]
    public void MenuWillOpen(NSMenu menu)
    {
        // ClickedRow is negative when the menu does not open over a row; when it does, selecting
        // that row (without extending the selection) makes the menu actions, which read the
        // controller selection, act on the row that was right-clicked.
        var rowIndexReceived = tvReceived.ClickedRow;
        var rowIndexSent = tvSent.ClickedRow;

        if (rowIndexReceived >= 0)
        {
            tvReceived.SelectRow(rowIndexReceived, false);
        }

        if (rowIndexSent >= 0)
        {
            tvSent.SelectRow(rowIndexSent, false);   
        }
    }

    private void butRefresh_Click(object sender, EventArgs args)
    {
        RefreshList();
    }

    [Action("mnuApprove_Click:")]
    private void mnuApprove_Click(NSObject sender)
    {
        if (SelectedReceivedRequest is null)
        {
            return;
        }

        // Fetches the request again by GUID so approval works on the manager's current copy; if
        // the request can no longer be found, nothing happens.
        var request = RepositoryAccessRequestManager.GetAccessRequest(Engine, SelectedReceivedRequest.ID.ToGuid());
        if (request is null)
        {
            return;
        }

        RepositoryAccessRequestManager.ApproveRequest(Engine, request);
        // Refreshing afterwards makes the tables show the new status, and drops the request from
        // view when the status filter no longer matches.
        RefreshList();
    }

    [Action("mnuCancel_Click:")]
    private void mnuCancel_Click(NSObject sender)
    {
        if (SelectedSentRequest is null)
        {
            return;
        }

        var request = RepositoryAccessRequestManager.GetAccessRequest(Engine, SelectedSentRequest.ID.ToGuid());
        if (request is null)
        {
            return;
        }

        // Cancel works only on the Sent table's selection, while approve and deny work only on the
        // Received table's.
        RepositoryAccessRequestManager.CancelRequest(Engine, request);
        RefreshList();
    }

    [Action("mnuDeny_Click:")]
    private void mnuDeny_Click(NSObject sender)
    {
        if (SelectedReceivedRequest is null)
        {
            return;
        }

        var request = RepositoryAccessRequestManager.GetAccessRequest(Engine, SelectedReceivedRequest.ID.ToGuid());
        if (request is null)
        {
            return;
        }

        RepositoryAccessRequestManager.DenyRequest(Engine, request);
        RefreshList();
    }

    [Action("mnuViewReceivedMessage_Click:")]
    private void mnuViewReceivedMessage_Click(NSObject sender)
    {
        if (SelectedReceivedRequest is null)
        {
            return;
        }

        ShowRequestMessages(SelectedReceivedRequest);
    }

    [Action("mnuViewSentMessage_Click:")]
    private void mnuViewSentMessage_Click(NSObject sender)
    {
        if (SelectedSentRequest is null)
        {
            return;
        }

        ShowRequestMessages(SelectedSentRequest);
    }

    private void ReceivedSelectionIndexesChanged()
    {
        if (acReceivedRequest.SelectedObjects.Length == 0)
        {
            CanDoActionReceived = false;
            CanViewMessagesReceived = false;
        }
        else
        {
            var request = acReceivedRequest.SelectedObjects[0] as RepositoryAccessRequestEntityModel;
            CanViewMessagesReceived = request != null;
            // Messages can be viewed for any selected request, but actions are enabled only while
            // its status is Pending.
            CanDoActionReceived = request != null && request.RepositoryAccessRequestEntity.Status == AccessRequestStatus.Pending;
        }
    }

    private void RefreshList(bool fromCache = false)
    {
        // With fromCache set the method returns without changes; every caller shown here uses the
        // default false, so each call reloads from the manager.
        if (fromCache)
        {
            return;
        }
        
        requestList = RepositoryAccessRequestManager.GetAccessRequests(Engine).ToList();
        
        var sentRequests = new List<RepositoryAccessRequestEntityModel>();
        var receivedRequests = new List<RepositoryAccessRequestEntityModel>();
        
        foreach (var request in requestList)
        {
            // Any turns the status filter off; otherwise a request is kept only when its status
            // matches, e.g. with Approved selected a Pending request is skipped.
            if (selectedAccessRequestStatus != AccessRequestStatus.Any && request.Status != selectedAccessRequestStatus)
            {
                continue;
            }
            
            // An empty or null search string matches everything.
            if (!string.IsNullOrEmpty(searchString))
            {
                if (!request.SearchPropertyValue(searchString))
                {
                    continue;
                }
            }
            
            // Requests whose requested user ID equals the current user's ID, ignoring case, go to
            // Sent; the others go to Received only if the user may approve them, so requests that
            // fit neither list are shown in neither table.
            if (string.Equals(request.RequestedUserID, Engine.DataSource.Context.User?.UserID.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                sentRequests.Add(new RepositoryAccessRequestEntityModel(Engine, request));
            }
            else if (RepositoryAccessRequestManager.CanApproveRequest(Engine, request))
            {
                receivedRequests.Add(new RepositoryAccessRequestEntityModel(Engine, request));
            }
        }
        
        // Both controllers get new arrays, so rows from the previous load are replaced entirely.
        acSentRequest.Content = NSArray.FromNSObjects(sentRequests.ToArray());
        acReceivedRequest.Content = NSArray.FromNSObjects(receivedRequests.ToArray());
    }

    private void SentSelectionIndexesChanged()
    {
        if (acSentRequest.SelectedObjects.Length == 0)
        {
            CanDoActionSent = false;
            CanViewMessagesSent = false;
        }
        else
        {
            var request = acSentRequest.SelectedObjects[0] as RepositoryAccessRequestEntityModel;
            CanViewMessagesSent = request != null;
            CanDoActionSent = request != null && request.RepositoryAccessRequestEntity.Status == AccessRequestStatus.Pending;
        }
    }

    private void ShowRequestMessages(RepositoryAccessRequestEntity request)
    {
        // Shows the request's own message and its authorization message in a sheet; the finally
        // block releases the controller even if showing the sheet throws.
        var viewController = new ViewAccessRequestMessagesViewController(Engine, request.RequestMessage, request.AuthorizationMessage);
        try
        {
            DialogHelper.RunSheetForController(viewController);
        }
        finally
        {
            viewController.Release();
        }
    }
    #endregion
}
