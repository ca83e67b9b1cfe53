/*
 * Lists repository access requests in two tabs: requests the current user sent, and requests the
 * user may approve. The user can view messages for, approve, deny or cancel the selected request.
 * RefreshRequests fetches every request, splits them between two list stores, refilters and
 * updates the controls. Each store is shown through a filter model that applies the search text
 * and status, and through a sort model whose date column orders rows by the request's
 * CreationDate. Actions re-read the selected request by ID, call RepositoryAccessRequestManager,
 * refresh the lists and set requestsModified, which OnClose checks before reloading the root
 * dashboard overview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Utils;
using Client.Views.RepositoryAccess;
using Client.Windows.RepositoryAccess;
using Client.Windows.TemporaryAccess;

namespace Client.Windows.RepositoryAccess
{
    public class ViewRepositoryAccessRequestsWindow : BaseModalDialog
    {
        /// <summary>
        /// Column layout of both stores: columns 0 to 4 are shared. The sent store keeps the entity
        /// at 5, while the received store has two authorizer columns at 5 and 6 and the entity at
        /// 7. This is why the filter, sort and selection code take the entity column index as a
        /// parameter, and why the AppendValues calls in RefreshRequests must keep this order.
        /// </summary>
        private const int REQUESTS_MODEL_STATUS = 0;
        private const int REQUESTS_MODEL_VAULT = 1;
        private const int REQUESTS_MODEL_USERNAME = 2;
        private const int REQUESTS_MODEL_LOGGED_ON_USERNAME = 3;
        private const int REQUESTS_MODEL_REQUEST_DATE = 4;
        private const int REQUESTS_SENT_MODEL_VALUE = 5;
        private const int REQUESTS_RECEIVED_MODEL_AUTHORIZER_USERNAME = 5;
        private const int REQUESTS_RECEIVED_MODEL_AUTHORIZER_DATASOURCE_USER = 6;
        private const int REQUESTS_RECEIVED_MODEL_VALUE = 7;

        [UI] private readonly ComboBox cbStatus;
        [UI] private readonly SearchEntry txtFilter;
        [UI] private readonly Button butRefresh;

        [UI] private readonly Notebook notebook;
        [UI] private readonly ScrolledWindow scrollRequestsReceived;
        [UI] private readonly TreeView tvRequestsReceived;
        [UI] private readonly ListStore storeRequestsReceived;
        [UI] private readonly TreeModelSort sortRequestsReceived;
        [UI] private readonly TreeModelFilter filterRequestsReceived;
        [UI] private readonly ScrolledWindow scrollRequestsSent;
        [UI] private readonly TreeView tvRequestsSent;
        [UI] private readonly ListStore storeRequestsSent;
        [UI] private readonly TreeModelSort sortRequestsSent;
        [UI] private readonly TreeModelFilter filterRequestsSent;

        [UI] private readonly Button butViewMessages;
        [UI] private readonly Button butApprove;
        [UI] private readonly Button butDeny;
        [UI] private readonly Button butCancel;

        [UI] private readonly Menu menu;
        [UI] private readonly MenuItem mnuViewMessages;
        [UI] private readonly MenuItem mnuApprove;
        [UI] private readonly MenuItem mnuDeny;
        [UI] private readonly MenuItem mnuCancel;

        /// <summary>
        /// Full result of the last GetAccessRequests call, rebuilt on every refresh.
        /// </summary>
        private List<RepositoryAccessRequestEntity> requestsCache;

        /// <summary>
        /// Set after an approve, deny or cancel reaches the manager call; OnClose reads it.
        /// </summary>
        private bool requestsModified;

        public ViewRepositoryAccessRequestsWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder()) { }

        private ViewRepositoryAccessRequestsWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject("ViewRepositoryAccessRequestsWindow"))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);
            BuilderHelper.Translate(menu);

            // Filter and sort functions are installed before the first RefreshRequests, so the
            // initial load is already filtered and sorted.
            filterRequestsReceived.VisibleFunc = (model, iter) => FilterFunction(model, iter, REQUESTS_RECEIVED_MODEL_VALUE);

            filterRequestsSent.VisibleFunc = (model, iter) => FilterFunction(model, iter, REQUESTS_SENT_MODEL_VALUE);

            // Sorting column 4 uses the entity's CreationDate instead of the formatted date text,
            // so the order does not depend on the display format.
            sortRequestsReceived.SetSortFunc(REQUESTS_MODEL_REQUEST_DATE, (model, iter1, iter2) =>
                SortFunction(model, iter1, iter2, REQUESTS_RECEIVED_MODEL_VALUE));

            sortRequestsSent.SetSortFunc(REQUESTS_MODEL_REQUEST_DATE, (model, iter1, iter2) =>
                SortFunction(model, iter1, iter2, REQUESTS_SENT_MODEL_VALUE));

            // The status combo is filled before RefreshRequests because FilterFunction reads
            // Status while refiltering.
            WidgetUtils.PopulateLocalized(cbStatus, v => v == AccessRequestStatus.Approved, new[] { AccessRequestStatus.Expired });

            RefreshRequests();

            sortRequestsReceived.SetSortColumnId(REQUESTS_MODEL_REQUEST_DATE, SortType.Ascending);
            sortRequestsSent.SetSortColumnId(REQUESTS_MODEL_REQUEST_DATE, SortType.Ascending);

            SetControlStates();
        }

        public RepositoryAccessRequestEntity CurrentRequest
        {
            get
            {
                int valueIndex;
                TreeView treeView;

                // The open tab decides which tree view is read and where its entity column is; any
                // other page yields null.
                if (notebook.CurrentPageWidget == scrollRequestsSent)
                {
                    treeView = this.tvRequestsSent;
                    valueIndex = REQUESTS_SENT_MODEL_VALUE;
                }
                else if (notebook.CurrentPageWidget == scrollRequestsReceived)
                {
                    treeView = this.tvRequestsReceived;
                    valueIndex = REQUESTS_RECEIVED_MODEL_VALUE;
                }
                else
                {
                    return null;
                }

                // Only the first selected row is used, and the path is resolved on the tree view's
                // own model, the same one its selection refers to.
                var rows = treeView.Selection.GetSelectedRows();

                if (rows.Length < 1)
                {
                    return null;
                }

                TreeIter iter;

                if (!treeView.Model.GetIter(out iter, rows[0]) || !(treeView.Model.GetValue(iter, valueIndex) is RepositoryAccessRequestEntity request))
                {
                    return null;
                }

                return request;
            }
        }

        /// <summary>
        /// Gets the selected status in the status combo box.
        /// </summary>
        private AccessRequestStatus Status => WidgetUtils.GetSelectedValue<AccessRequestStatus>(cbStatus, -1);

        /// <summary>
        /// Gets the sort function comparing by CreationDate of a RepositoryAccessRequestEntity.
        /// </summary>
        private Func<ITreeModel, TreeIter, TreeIter, int, int> SortFunction =>
            (model, iter1, iter2, columnIndex) =>
            {
                DateTime? date1 = null;
                DateTime? date2 = null;

                if (model.GetValue(iter1, columnIndex) is RepositoryAccessRequestEntity request1)
                {
                    date1 = request1.CreationDate;
                }
                
                if (model.GetValue(iter2, columnIndex) is RepositoryAccessRequestEntity request2)
                {
                    date2 = request2.CreationDate;
                }

                // A row without an entity counts as DateTime.MinValue, so those rows come first in
                // the ascending order set by the constructor, and two such rows compare equal.
                return DateTime.Compare(date1 ?? DateTime.MinValue, date2 ?? DateTime.MinValue);
            };

        /// <summary>
        /// Gets the filter function matching a request depending on the selected filter text.
        /// </summary>
        private Func<ITreeModel, TreeIter, int, bool> FilterFunction =>
            (model, iter, columnIndex) =>
            {
                // Rows without an entity are hidden. A visible row must match the search text
                // through SearchPropertyValue and have the selected status, unless Any is
                // selected. A NullReferenceException during matching hides the row instead of
                // propagating.
                var request = model.GetValue(iter, columnIndex) as RepositoryAccessRequestEntity;

                if (request == null)
                {
                    return false;
                }

                try
                {
                    return request.SearchPropertyValue(txtFilter.Text) && (Status == AccessRequestStatus.Any || request.Status == Status);
                }
                catch (NullReferenceException)
                {
                    return false;
                }
            };

        private void SetControlStates()
        {
            // The Sent tab is hidden for administrators, and the Received tab is shown only to
            // administrators or vault owners. Each button and its menu item are kept in the same
            // state.
            this.scrollRequestsSent.Visible = !Engine.Context.IsAdministrator;
            
            // Approve and Deny appear only on the Received tab, and Cancel only on the Sent tab.
            this.butDeny.Visible = mnuDeny.Visible = notebook.CurrentPageWidget == scrollRequestsReceived;
            this.butApprove.Visible = mnuApprove.Visible = notebook.CurrentPageWidget == scrollRequestsReceived;

            this.butCancel.Visible = mnuCancel.Visible = notebook.CurrentPageWidget == scrollRequestsSent;

            // Approve and Deny need a pending request that CanApproveRequest allows. Cancel needs
            // a pending request whose requester ID equals the current user's ID, ignoring case.
            // CurrentRequest is re-read from the selection for each use.
            var canApproveRequest = CurrentRequest != null &&
                                    RepositoryAccessRequestManager.CanApproveRequest(Engine, CurrentRequest) &&
                                    CurrentRequest.IsPending();

            var canCancelRequest = CurrentRequest != null &&
                                    string.Equals(CurrentRequest.RequestedUserID, Engine.Context.UserInfoID, StringComparison.OrdinalIgnoreCase) &&
                                    CurrentRequest.IsPending();

            butApprove.Sensitive = mnuApprove.Sensitive = butDeny.Sensitive = mnuDeny.Sensitive = canApproveRequest;
            butCancel.Sensitive = mnuCancel.Sensitive = canCancelRequest;
            butViewMessages.Sensitive = mnuViewMessages.Sensitive = CurrentRequest != null;
            
            this.scrollRequestsReceived.Visible = Engine.IsAdminOrVaultOwner;
        }

        private void RefreshRequests()
        {
            // Each refresh fetches all requests again and rebuilds both stores from scratch.
            requestsCache = RepositoryAccessRequestManager.GetAccessRequests(Engine).ToList();

            storeRequestsSent.Clear();
            storeRequestsReceived.Clear();

            foreach (var request in requestsCache)
            {
                // This comparison ignores case, like the one used for cancel.
                if (string.Equals(request.RequestedUserID, EngineCurrencyManager.CurrentUIEngine.Context.UserInfoID, StringComparison.OrdinalIgnoreCase))
                {
                    // Values follow the column constants: status text, vault, user, logged-on
                    // user, formatted creation date and the entity at column 5.
                    storeRequestsSent.AppendValues(
                        LocalizationManager.GetEnumText(request.Status),
                        request.VaultName,
                        request.RequestedUserName,
                        request.RequestedLoggedUserName,
                        request.LocalCreationDate.ToString(FormatManager.GetDateTimeFormat(false,false)),
                        request);
                }
                else if (RepositoryAccessRequestManager.CanApproveRequest(Engine, request))
                {
                    // A request sent by someone else lands here only when CanApproveRequest allows
                    // it. The else branch keeps a request out of both tabs at once, and any other
                    // request is not shown.
                    storeRequestsReceived.AppendValues(
                        LocalizationManager.GetEnumText(request.Status),
                        request.VaultName,
                        request.RequestedUserName,
                        request.RequestedLoggedUserName,
                        request.LocalCreationDate.ToString(FormatManager.GetDateTimeFormat(false, false)),
                        request.AuthorizedUserName,
                        request.AuthorizedLoggedUserName,
                        request);
                }
            }

            // Refiltering after the reload applies the current search text and status to the new
            // rows, and SetControlStates then reflects the current selection.
            filterRequestsSent.Refilter();
            filterRequestsReceived.Refilter();

            SetControlStates();
        }

        private void OnViewMessages(object sender, EventArgs args)
        {
            // Opens the message window as a nested modal dialog; the using declaration disposes it
            // once Run returns.
            using var window = new ViewAccessRequestMessagesWindow(null, CurrentRequest);
            window.Run();
        }

        private void OnApprove(object sender, EventArgs args)
        {
            // Approval rights are checked against EngineCurrencyManager.DataSourceEngine as well
            // as against this window's Engine.
            if (!EngineCurrencyManager.DataSourceEngine.IsAdminOrVaultOwner || !RepositoryAccessRequestManager.CanApproveRequest(Engine, CurrentRequest))
            {
                return;
            }

            if (!CurrentRequest.IsPending()) return;

            if (CurrentRequest == null) return;

            // The request is fetched again by ID, and the action is skipped if it is no longer
            // found, so the manager acts on the stored record rather than the row's cached entity.
            var request = RepositoryAccessRequestManager.GetAccessRequest(Engine, CurrentRequest.ID.ToGuid());

            if (request == null)
            {
                return;
            }

            RepositoryAccessRequestManager.ApproveRequest(Engine, request);
            RefreshRequests();

            // OnClose uses this flag to decide whether the dashboard needs reloading.
            requestsModified = true;
        }

        private void OnDeny(object sender, EventArgs args)
        {
            if (!EngineCurrencyManager.DataSourceEngine.IsAdminOrVaultOwner || !RepositoryAccessRequestManager.CanApproveRequest(Engine, CurrentRequest))
            {
                return;
            }

            if (!CurrentRequest.IsPending()) return;

            if (CurrentRequest == null) return;

            var request = RepositoryAccessRequestManager.GetAccessRequest(Engine, CurrentRequest.ID.ToGuid());

            if (request == null)
            {
                return;
            }

            // Same checks and reload as OnApprove, ending in DenyRequest instead.
            RepositoryAccessRequestManager.DenyRequest(Engine, request);
            RefreshRequests();

            requestsModified = true;
        }

        private void OnCancel(object sender, EventArgs args)
        {
            // Only the requester may cancel, using the same case-insensitive ID comparison and
            // pending check that enable the Cancel button.
            if (!string.Equals(CurrentRequest.RequestedUserID, Engine.Context.UserInfoID, StringComparison.OrdinalIgnoreCase) || !CurrentRequest.IsPending())
            {
                return;
            }

            if (CurrentRequest == null) return;

            var request = RepositoryAccessRequestManager.GetAccessRequest(Engine, CurrentRequest.ID.ToGuid());

            if (request == null)
            {
                return;
            }

            RepositoryAccessRequestManager.CancelRequest(Engine, request);
            RefreshRequests();

            requestsModified = true;
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            RefreshRequests();
        }

        private void OnFilterChange(object sender, EventArgs args)
        {
            // Both tabs are refiltered because FilterFunction reads the search text and status at
            // call time.
            filterRequestsReceived.Refilter();
            filterRequestsSent.Refilter();
        }

        private void OnStatusChange(object sender, EventArgs args)
        {
            filterRequestsReceived.Refilter();
            filterRequestsSent.Refilter();
        }

        private void OnSelectedRequestChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnClose(object sender, EventArgs args)
        {
            // The root dashboard overview is reloaded only when this window changed a request and
            // the dashboard root is selected.
            if (requestsModified && EmbeddedViewManager.Dashboard.IsRootSelected)
            {
                UIManager.LoadRootDashboardOverView();
            }
        }
    }
}
