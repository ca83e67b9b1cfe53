/*
 * Shows the temporary access requests visible to the current user on two notebook pages: requests
 * received for a decision and requests the user sent. RefreshRequests fetches every request into
 * requestsCache, while the filter text and status combo only re-filter that cache. Action handlers
 * re-read the selected request by ID, apply the change, refetch and set requestsModified.
 * OnDestroyed uses that flag to refresh connection states and the main window. SetControlStates
 * keeps each button and its context-menu item in the same state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.TemporaryAccess
{
    public class ViewTemporaryAccessRequestsWindow : BaseModalDialog
    {
        /// <summary>
        /// Column of storeRequestStatus that holds the AccessRequestStatus value read by Status;
        /// PopulateLocalized fills that store.
        /// </summary>
        private const int STORE_REQUEST_STATUS_VALUE = 1;

        /// <summary>
        /// Received-list columns, in the order RefreshRequests appends them; the last one, index
        /// 10, holds the AccessRequestEntity itself and is what CurrentRequest reads.
        /// </summary>
        private const int STORE_REQUEST_RECEIVED_STATUS = 0;
        private const int STORE_REQUEST_RECEIVED_USERNAME = 1;
        private const int STORE_REQUEST_RECEIVED_DATA_SOURCE_USER = 2;
        private const int STORE_REQUEST_RECEIVED_ENTRY = 3;
        private const int STORE_REQUEST_RECEIVED_ACTION = 4;
        private const int STORE_REQUEST_RECEIVED_DATE = 5;
        private const int STORE_REQUEST_RECEIVED_REQUESTED_DURATION = 6;
        private const int STORE_REQUEST_RECEIVED_AUTHORIZED_DURATION = 7;
        private const int STORE_REQUEST_RECEIVED_AUTHORIZER_USERNAME = 8;
        private const int STORE_REQUEST_RECEIVED_AUTHJORIZER_DATA_SOURCE = 9;
        private const int STORE_REQUEST_RECEIVED_REQUEST = 10;

        /// <summary>
        /// Sent-list columns: the sent list has no requester columns, so the entity sits at index
        /// 8.
        /// </summary>
        private const int STORE_REQUEST_SENT_STATUS = 0;
        private const int STORE_REQUEST_SENT_ENTRY = 1;
        private const int STORE_REQUEST_SENT_ACTION = 2;
        private const int STORE_REQUEST_SENT_DATE = 3;
        private const int STORE_REQUEST_SENT_REQUESTED_DURATION = 4;
        private const int STORE_REQUEST_SENT_AUTHORIZED_DURATION = 5;
        private const int STORE_REQUEST_SENT_AUTHORIZER_USERNAME = 6;
        private const int STORE_REQUEST_SENT_AUTHJORIZER_DATA_SOURCE = 7;
        private const int STORE_REQUEST_SENT_REQUEST = 8;

        /// <summary>
        /// Notebook page indexes that choose the active list, its entity column and which actions
        /// are shown.
        /// </summary>
        private const int NOTEBOOK_PAGE_RECEIVED = 0;
        private const int NOTEBOOK_PAGE_SENT = 1;

        #region Widgets
        [Builder.Object] private readonly Button butViewMessages;
        [Builder.Object] private readonly Button butApprove;
        [Builder.Object] private readonly Button butCancel;
        [Builder.Object] private readonly Button butDeny;
        [Builder.Object] private readonly Button butRevoke;
        [Builder.Object] private readonly ComboBox cbStatus;
        [Builder.Object] private readonly Entry txtConnection;
        [Builder.Object] private readonly Entry txtAction;
        [Builder.Object] private readonly Entry txtAccessDuration;
        [Builder.Object] private readonly Entry txtRequestedBy;
        [Builder.Object] private readonly Entry txtRequestedOn;
        [Builder.Object] private readonly ListStore storeRequestsReceived;
        [Builder.Object] private readonly ListStore storeRequestsSent;
        [Builder.Object] private readonly ListStore storeRequestStatus;
        [Builder.Object] private readonly Menu mnuRightClickMenu;
        [Builder.Object] private readonly MenuItem mnuViewMessages;
        [Builder.Object] private readonly MenuItem mnuApprove;
        [Builder.Object] private readonly MenuItem mnuDeny;
        [Builder.Object] private readonly MenuItem mnuCancel;
        [Builder.Object] private readonly MenuItem mnuRevoke;
        [Builder.Object] private readonly Notebook nbRequests;
        [Builder.Object] private readonly SearchEntry txtFilter;
        [Builder.Object] private readonly TreeView tvRequestsReceived;
        [Builder.Object] private readonly TreeView tvRequestsSent;
        #endregion

        /// <summary>
        /// Last fetched request list; RefreshRequests(true) filters this instead of calling the
        /// manager again.
        /// </summary>
        private List<AccessRequestEntity> requestsCache = new List<AccessRequestEntity>();
        private readonly AccessRequestStatus status;

        /// <summary>
        /// Set after an approve, deny, cancel or revoke so that OnDestroyed knows the rest of the
        /// UI needs refreshing.
        /// </summary>
        private bool requestsModified;

        public ViewTemporaryAccessRequestsWindow(AccessRequestStatus status) : this(status, BuilderHelper.CreateBuilder())
        {
        }

        private ViewTemporaryAccessRequestsWindow(AccessRequestStatus status, Builder builder) : base(builder.GetRawOwnedObject(nameof(ViewTemporaryAccessRequestsWindow)))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);
            // The popup menu gets its own Translate call in addition to the dialog's.
            BuilderHelper.Translate(mnuRightClickMenu);

            this.status = status;

            this.Destroyed += OnDestroyed;

            // Fills the status combo and makes active the entry equal to the status passed to the
            // constructor.
            WidgetUtils.PopulateLocalized<AccessRequestStatus>(cbStatus, r => r == this.status);

            // Triggers each list's first column header as if clicked, which applies the sort of a
            // sortable column; column 0 is the status in both lists.
            tvRequestsReceived.Columns[0].Click();
            tvRequestsSent.Columns[0].Click();

            // Initial fetch: without it both lists stay empty, since filter and status changes
            // only read the cache.
            RefreshRequests();
        }

        public AccessRequestEntity Request { get; set; }

        public AccessRequestEntity CurrentRequest
        {
            get
            {
                // Both the list and its entity column depend on the open page, so switching pages
                // changes which request this returns.
                TreeView tv = nbRequests.CurrentPage == NOTEBOOK_PAGE_SENT ? tvRequestsSent : tvRequestsReceived;
                int column = nbRequests.CurrentPage == NOTEBOOK_PAGE_SENT ? STORE_REQUEST_SENT_REQUEST : STORE_REQUEST_RECEIVED_REQUEST;

                if (tv.Selection.CountSelectedRows() < 1)
                {
                    return null;
                }

                // GetSelected hands back the view's own model, so the value is read without
                // converting iterators even when the list is sorted.
                if (!tv.Selection.GetSelected(out ITreeModel model, out TreeIter iter))
                {
                    return null;
                }

                return model.GetValue(iter, column) as AccessRequestEntity;
            }
        }

        private AccessRequestStatus Status
        {
            get
            {
                if (!cbStatus.GetActiveIter(out TreeIter iter))
                {
                    // 0 means no entry is active, and RefreshRequests treats a status of 0 as no
                    // status filter.
                    return 0;
                }

                return (AccessRequestStatus) storeRequestStatus.GetValue(iter, STORE_REQUEST_STATUS_VALUE);
            }
        }

        public void OnDestroyed(object sender, EventArgs args)
        {
            // Refreshes the rest of the UI only when this dialog changed something; FrmMain may be
            // null, and then the dashboard refresh is skipped.
            if (requestsModified)
            {
                ConnectionStateManager.RefreshConnectionStates(null);

                UIManager.FrmMain?.RefreshDashboard();
                UIManager.RefreshView();
            }
        }

        private void OnViewMessages(object sender, EventArgs e)
        {
            // The button and menu item are disabled without a selection; the messages window is
            // disposed once its Run returns.
            using (ViewAccessRequestMessagesWindow viewAccessRequestMessagesWindow = new ViewAccessRequestMessagesWindow(CurrentRequest))
            {
                viewAccessRequestMessagesWindow.Run();
            }
        }

        private void OnApproveRequest(object sender, EventArgs args)
        {
            if (CurrentRequest == null)
            {
                return;
            }

            // Re-reads the request by ID from the current data source so the approval works on its
            // stored state rather than the cached row; a request no longer found ends the handler
            // with no change.
            AccessRequestEntity request = TemporaryAccessManager.GetAccessRequest(CurrentRequest.ID.ToGuid(), Engine.DataSource);

            if (request == null)
            {
                return;
            }
            
            TemporaryAccessManager.ApproveRequest(request, Engine);

            // Full refetch rather than the cache, so the list shows the result; the flag is set
            // only after the action and the refresh have returned.
            RefreshRequests();

            requestsModified = true;
        }

        private void OnButRefresh(object sender, EventArgs args)
        {
            RefreshRequests();
        }
        private void OnButtonRelease(object sender, ButtonReleaseEventArgs args)
        {
            // Button 3 is the right mouse button; the popup offers the same actions as the
            // buttons, whose states SetControlStates keeps in step.
            if (args.Event.Button == 3)
            {
                mnuRightClickMenu.Popup();
            }
        }

        private void OnCancelRequest(object sender, EventArgs args)
        {
            if (CurrentRequest == null)
            {
                return;
            }

            AccessRequestEntity request = TemporaryAccessManager.GetAccessRequest(CurrentRequest.ID.ToGuid(), Engine.DataSource);

            if (request == null)
            {
                return;
            }

            // Cancelling receives only the data source, whereas approve and deny receive the whole
            // Engine.
            TemporaryAccessManager.CancelRequest(request, Engine.DataSource);

            RefreshRequests();

            requestsModified = true;
        }

        private void OnDenyRequest(object sender, EventArgs args)
        {
            if (CurrentRequest == null)
            {
                return;
            }

            AccessRequestEntity request = TemporaryAccessManager.GetAccessRequest(CurrentRequest.ID.ToGuid(), Engine.DataSource);

            if (request == null)
            {
                return;
            }

            TemporaryAccessManager.DenyRequest(request, Engine);

            RefreshRequests();

            requestsModified = true;
        }

        private void OnStatusChanged(object sender, EventArgs args)
        {
            // A status change only re-filters requestsCache, with no new fetch.
            RefreshRequests(true);
        }

        private void OnTvRequestsReceivedSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnTvRequestsSentSelectionChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void RefreshRequests(bool fromCache = false)
        {
            // Callers pass true when only the filter text or status changed, so the manager is
            // queried only for a full refresh.
            if (!fromCache)
            {
                requestsCache = TemporaryAccessManager.GetAccessRequests(true, DataSourceManager.IsHub).ToList();
            }
            
            storeRequestsSent.Clear();
            storeRequestsReceived.Clear();
            
            // A request must pass the text filter and, unless Status is 0, match the chosen status
            // exactly.
            foreach (AccessRequestEntity request in requestsCache)
            {
                if (!request.SearchPropertyValue(txtFilter.Text))
                {
                    continue;
                }
                
                if (Status != 0 && request.Status != Status)
                {
                    continue;
                }
                
                // Requests created by the current user, with user IDs compared case-insensitively,
                // always go to the sent list, even if that user could approve them. Other requests
                // appear in the received list only when CanApproveRequest allows it, and the rest
                // are not shown.
                if (string.Equals(request.RequestedUserID, Engine.Context.UserInfoID, StringComparison.OrdinalIgnoreCase))
                {
                    // Values follow the STORE_REQUEST_SENT_* order; a missing LocalRequestedDate
                    // leaves the date cell null.
                    storeRequestsSent.AppendValues(LocalizationManager.GetEnumText(request.Status),
                        request.ConnectionName,
                        LocalizationManager.GetEnumText(request.RequestedAction),
                        request.LocalRequestedDate?.ToShortDateString(),
                        request.RequestedDurationDisplay,
                        request.AuthorizedDurationDisplay,
                        request.AuthorizedUserName,
                        request.AuthorizedLoggedUserName,
                        request);
                }
                else if(TemporaryAccessManager.CanApproveRequest(request, Engine))
                {
                    storeRequestsReceived.AppendValues(LocalizationManager.GetEnumText(request.Status),
                        request.RequestedUserName,
                        request.RequestedLoggedUserName,
                        request.ConnectionName,
                        LocalizationManager.GetEnumText(request.RequestedAction),
                        request.LocalRequestedDate?.ToShortDateString(),
                        request.RequestedDurationDisplay,
                        request.AuthorizedDurationDisplay,
                        request.AuthorizedUserName,
                        request.AuthorizedLoggedUserName,
                        request);
                }
            }

            // Clearing the stores dropped the selection, so the button states must be recomputed.
            SetControlStates();
        }

        private void RevokeRequest(object sender, EventArgs e)
        {
            if (CurrentRequest == null)
            {
                return;
            }
            AccessRequestEntity request = TemporaryAccessManager.GetAccessRequest(CurrentRequest.ID.ToGuid(), Engine.DataSource);

            if (request == null)
            {
                return;
            }
            // Revocation takes a collection, so the selected request is wrapped in a one-element
            // array.
            TemporaryAccessManager.RevokeTemporaryAccess(new[] { request }, Engine.DataSource);

            RefreshRequests();

            requestsModified = true;
        }

        private void OnSetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void SetControlStates()
        {
            // Administrators see only the received page.
            nbRequests.GetNthPage(NOTEBOOK_PAGE_SENT).Visible = !Engine.Context.IsAdministrator;

            // Approve, Deny and Revoke belong to the received page and Cancel to the sent page;
            // each button and its menu item share one value.
            butApprove.Visible = mnuApprove.Visible =
                butDeny.Visible = mnuDeny.Visible = nbRequests.CurrentPage == NOTEBOOK_PAGE_RECEIVED;
            
            butCancel.Visible = mnuCancel.Visible = nbRequests.CurrentPage == NOTEBOOK_PAGE_SENT;

            butRevoke.Visible = mnuRevoke.Visible = nbRequests.CurrentPage == NOTEBOOK_PAGE_RECEIVED;

            // Example: a pending request from another user that this user may approve enables
            // Approve and Deny. Once a refresh shows it as Approved, those turn off and Revoke
            // turns on. The user's own pending request enables only Cancel.
            bool canApprove = CurrentRequest != null && TemporaryAccessManager.CanApproveRequest(CurrentRequest, Engine) && CurrentRequest.IsPending();
            bool isOwned = CurrentRequest != null && string.Equals(CurrentRequest.RequestedUserID, Engine.Context.UserInfoID, StringComparison.OrdinalIgnoreCase) && CurrentRequest.IsPending();

            butApprove.Sensitive = mnuApprove.Sensitive = canApprove;
            butDeny.Sensitive = mnuDeny.Sensitive = canApprove;
            butCancel.Sensitive = mnuCancel.Sensitive = isOwned;
            butViewMessages.Sensitive = mnuViewMessages.Sensitive = CurrentRequest != null;
            butRevoke.Sensitive = mnuRevoke.Sensitive = CurrentRequest != null && TemporaryAccessManager.CanApproveRequest(CurrentRequest, Engine) && CurrentRequest.Status == AccessRequestStatus.Approved;
        }

        void OnCurrentPageChanged(object sender, FocusTabArgs args)
        {
            // A page switch changes which list CurrentRequest reads, so visibility and sensitivity
            // are recomputed.
            SetControlStates();
        }

        private void OnTxtFilterChanged(object sender, EventArgs args)
        {
            // Typing in the filter re-filters the cache only, so keystrokes never reach the data
            // source.
            RefreshRequests(true);
        }
    }
}
