/*
 * A modal dialog that lists repository access requests on two tabs: requests made by the current
 * user (sent) and requests the user may approve (received). RefreshRequests fetches the requests,
 * splits them into two ListStores, refilters them and updates the buttons. Each store sits under a
 * filter model and a sort model. The filter keeps rows that match the search text and the status
 * combo, and the sort orders the date column by the entity's creation date. Approve, Deny and
 * Cancel fetch the request again by ID, call the manager, reload, and set a flag that makes
 * closing the dialog reload the root dashboard overview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Dialogs;
using Client.Windows.TemporaryAccess;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Windows.RepositoryAccess {
	public class ViewRepositoryAccessRequestsWindow : BaseModalDialog {
		/// <summary>
		/// Columns 0 to 4 share these indexes in both stores. The entity sits in column 5 of the
		/// sent store and in column 7 of the received store, after the two authorizer columns.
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

		#region Widgets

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

		#endregion

		#region fields

		/// <summary>
		/// Replaced by each refresh and read only inside RefreshRequests.
		/// </summary>
		private List<RepositoryAccessRequestEntity> requestsCache;
		/// <summary>
		/// Set after approve, deny or cancel, and read by OnClose.
		/// </summary>
		private bool requestsModified;

		#endregion

		#region constructor and private init functions

		public ViewRepositoryAccessRequestsWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder()) { }

		private ViewRepositoryAccessRequestsWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject("ViewRepositoryAccessRequestsWindow")) {
			builder.Autoconnect(this);
			this.Translate();
			this.Translate(this.menu);

			// Each filter and sort lambda passes the entity column of its own store.
			filterRequestsReceived.VisibleFunc = (model, iter) => {
				return FilterFunction(model, iter, REQUESTS_RECEIVED_MODEL_VALUE);
			};
			filterRequestsSent.VisibleFunc = (model, iter) => {
				return FilterFunction(model, iter, REQUESTS_SENT_MODEL_VALUE);
			};
			// The date column sorts on the entity's CreationDate, not on the formatted text it
			// displays.
			sortRequestsReceived.SetSortFunc(REQUESTS_MODEL_REQUEST_DATE, (model, iter1, iter2) => {
				return SortFunction(model, iter1, iter2, REQUESTS_RECEIVED_MODEL_VALUE);
			});
			sortRequestsSent.SetSortFunc(REQUESTS_MODEL_REQUEST_DATE, (model, iter1, iter2) => {
				return SortFunction(model, iter1, iter2, REQUESTS_SENT_MODEL_VALUE);
			});

			cbStatus.PopulateLocalized<AccessRequestStatus>(
								value => value == AccessRequestStatus.Pending, new []
								{
									AccessRequestStatus.Cancelled
								});

			RefreshRequests();

			sortRequestsReceived.SetSortColumnId(REQUESTS_MODEL_REQUEST_DATE, SortType.Ascending);
			sortRequestsSent.SetSortColumnId(REQUESTS_MODEL_REQUEST_DATE, SortType.Ascending);

			SetControlStates();
		}

		#endregion

		#region properties

		/// <summary>
		/// The tree view comes from the current tab, and any other tab gives null. The first
		/// selected path belongs to the view's own model, so the iter is resolved there and the
		/// entity is read from that store's value column.
		/// </summary>
		public RepositoryAccessRequestEntity CurrentRequest {
			get {
				Gtk.TreeIter iteratorSort;
				Gtk.TreeView treeView;
				int valueIndex;
				if (notebook.CurrentPageWidget == scrollRequestsSent) {
					treeView = tvRequestsSent;
					valueIndex = REQUESTS_SENT_MODEL_VALUE;
				} else if (notebook.CurrentPageWidget == scrollRequestsReceived) {
					treeView = tvRequestsReceived;
					valueIndex = REQUESTS_RECEIVED_MODEL_VALUE;
				} else {
					return null;
				}

				Gtk.TreePath[] filterPathSelected = treeView.Selection.GetSelectedRows();
				if (filterPathSelected.Length < 1) {
					return null;
				}

				if (treeView.Model.GetIter(out iteratorSort, filterPathSelected[0]) && 
				    treeView.Model.GetValue(iteratorSort, valueIndex) is RepositoryAccessRequestEntity entity) {
					return entity;
				}
				
				return null;
			}
		}
		
		private AccessRequestStatus Status => cbStatus.GetSelectedValue<AccessRequestStatus>(-1);
		
		/// <summary>
		/// A missing entity or a null date counts as DateTime.MinValue, so in ascending order a row
		/// without a date sorts before any dated row.
		/// </summary>
		private Func<ITreeModel, TreeIter, TreeIter, int, int> SortFunction {
			get {
				return (model, iter1, iter2, columnIndex) => {
					var isEntity1 = (DateTime?) null;
					if (model.GetValue(iter1, columnIndex) is RepositoryAccessRequestEntity entity1) {
						isEntity1 = entity1.CreationDate;
					}

					var isEntity2 = (DateTime?) null;
					if (model.GetValue(iter2, columnIndex) is RepositoryAccessRequestEntity entity2) {
						isEntity2 = entity2.CreationDate;
					}

					return DateTime.Compare(isEntity1 ?? DateTime.MinValue, isEntity2 ?? DateTime.MinValue);
				};
			}
		}

		/// <summary>
		/// Rows without an entity are hidden. A row must match the search text and, unless the
		/// combo reads Unknown, the selected status. A NullReferenceException during the match
		/// hides the row.
		/// </summary>
		private Func<ITreeModel, TreeIter, int, bool> FilterFunction {
			get {
				return (model, iter, columnIndex) => {
					var accessRequest = model.GetValue(iter, columnIndex) as RepositoryAccessRequestEntity;
					if (accessRequest == null) {
						return false;
					}

					try {
						return accessRequest.SearchPropertyValue(this.txtFilter.Text)
						       && (Status == AccessRequestStatus.Unknown || accessRequest.Status == this.Status);
					} catch (NullReferenceException) {
						return false;
					}
				};
			}
		}

		#endregion
		
		private void SetControlStates() {
			// Administrators never see the sent tab, and the received tab is shown only to
			// administrators or vault owners.
			scrollRequestsSent.Visible = !Engine.Context.IsAdministrator;
			// Approve and Deny appear only on the received tab, and Cancel only on the sent tab.
			butApprove.Visible = 
				mnuApprove.Visible = 
					butDeny.Visible =
						mnuDeny.Visible = (notebook.CurrentPageWidget == scrollRequestsReceived);
						
			butCancel.Visible = mnuCancel.Visible = (notebook.CurrentPageWidget == scrollRequestsSent);
			
			// Approve and Deny need a pending request that the manager lets this engine approve.
			// Cancel needs a pending request whose requester ID matches the current user, ignoring
			// case.
			var canApprove = CurrentRequest != null 
			                 && RepositoryAccessRequestManager.CanApproveRequest(Engine, CurrentRequest) 
			                 && CurrentRequest.IsPending();
			
			var canCancel = CurrentRequest != null 
			                && string.Equals(CurrentRequest.RequestedUserID, Engine.Context.UserInfoID, StringComparison.OrdinalIgnoreCase)
			                && CurrentRequest.IsPending();

			butApprove.Sensitive = mnuApprove.Sensitive = canApprove;
			butDeny.Sensitive = mnuDeny.Sensitive = canApprove;
			butCancel.Sensitive = mnuCancel.Sensitive = canCancel;
			// Messages can be viewed for any selected request, whatever its status.
			butViewMessages.Sensitive = mnuViewMessages.Sensitive = (CurrentRequest != null);
			
			scrollRequestsReceived.Visible = Engine.IsAdminOrVaultOwner;
		}

		private void RefreshRequests() {
			// clear model and add the requests for this datasource/creator
			requestsCache = RepositoryAccessRequestManager
				.GetAccessRequests(Engine, true, DataSourceManager.IsHub).ToList();

			storeRequestsSent.Clear();
			storeRequestsReceived.Clear();

			// A request from the current user always goes to the sent store, even if that user
			// could approve it. Other requests go to the received store only when they can be
			// approved, and the rest are not shown. A null local creation date leaves the date
			// cell null.
			foreach (var accessRequest in requestsCache.ToArray()) {
				if (string.Equals(accessRequest.RequestedUserID, Engine.Context.UserInfoID, StringComparison.OrdinalIgnoreCase)) {
					this.storeRequestsSent.AppendValues(
						LocalizationManager.GetEnumText(accessRequest.Status),
						accessRequest.VaultName,
						accessRequest.RequestedUserName,
						accessRequest.RequestedLoggedUserName,
						accessRequest.LocalCreationDate?.ToString(FormatManager.GetDateTimeFormat(false)),
						accessRequest);
				} else if (RepositoryAccessRequestManager.CanApproveRequest(Engine, accessRequest)) {
					this.storeRequestsReceived.AppendValues(
						LocalizationManager.GetEnumText(accessRequest.Status),
						accessRequest.VaultName,
						accessRequest.RequestedUserName,
						accessRequest.RequestedLoggedUserName,
						accessRequest.LocalCreationDate?.ToString(FormatManager.GetDateTimeFormat(false)),
						accessRequest.AuthorizedUserName,
						accessRequest.AuthorizedLoggedUserName,
						accessRequest);
				}
			}
			
			// Refiltering applies the current search and status to the new rows. The control
			// update then follows, because the previous selection may be gone.
			filterRequestsSent.Refilter();
			filterRequestsReceived.Refilter();

			SetControlStates();
		}

		#region events

		private void OnViewMessages(object sender, EventArgs args) {
			// The messages window is disposed once Run returns.
			using (ViewAccessRequestMessagesWindow window = new ViewAccessRequestMessagesWindow(null, CurrentRequest)) {
				window.Run();
			}
		}

		private void OnApprove(object sender, EventArgs args) {
			// The administrator check reads the data source engine from EngineCurrencyManager,
			// while the approval check uses this dialog's Engine.
			if (!EngineCurrencyManager.DataSourceEngine.IsAdminOrVaultOwner
			    || !RepositoryAccessRequestManager.CanApproveRequest(Engine, CurrentRequest)
			    || !CurrentRequest.IsPending()) {
				return;
			}

			if (CurrentRequest == null) {
				return;
			}

			// The request is fetched again by ID instead of using the row's entity, and nothing
			// happens when the lookup returns null.
			var request = RepositoryAccessRequestManager.GetAccessRequest(Engine, this.CurrentRequest.ID.ToGuid());
			if (request == null) {
				return;
			}
			
			RepositoryAccessRequestManager.ApproveRequest(Engine, request);
			// The reload rebuilds both lists, and the flag tells OnClose to refresh the dashboard.
			this.RefreshRequests();
			requestsModified = true;
		}

		private void OnDeny(object sender, EventArgs args) {
			// Deny uses exactly the same guards as approve.
			if (!EngineCurrencyManager.DataSourceEngine.IsAdminOrVaultOwner
			    || !RepositoryAccessRequestManager.CanApproveRequest(Engine, CurrentRequest)
			    || !CurrentRequest.IsPending()) {
				return;
			}

			if (CurrentRequest == null) {
				return;
			}
			
			var request = RepositoryAccessRequestManager.GetAccessRequest(Engine, this.CurrentRequest.ID.ToGuid());
			if (request == null) {
				return;
			}
			
			RepositoryAccessRequestManager.DenyRequest(Engine, request);
			this.RefreshRequests();
			requestsModified = true;
		}
		
		private void OnCancel(object sender, EventArgs args) {
			// Only the requester's own pending request can be cancelled.
			if (!string.Equals(CurrentRequest.RequestedUserID, Engine.Context.UserInfoID, StringComparison.OrdinalIgnoreCase)
			    || !CurrentRequest.IsPending()) {
				return;
			}

			if (CurrentRequest == null) {
				return;
			}
			
			var request = RepositoryAccessRequestManager.GetAccessRequest(Engine, this.CurrentRequest.ID.ToGuid());
			if (request == null) {
				return;
			}
			
			RepositoryAccessRequestManager.CancelRequest(Engine, request);
			this.RefreshRequests();
			requestsModified = true;
		}
		
		private void OnRefresh(object sender, EventArgs args) {
			RefreshRequests();
		}

		private void OnFilterChange(object sender, EventArgs args) {
			// Both filters rerun whichever tab is shown, so switching tabs needs no refilter.
			filterRequestsReceived.Refilter();
			filterRequestsSent.Refilter();
		}
		
		private void OnStatusChange(object sender, EventArgs args) {
			filterRequestsReceived.Refilter();
			filterRequestsSent.Refilter();
		}

		private void OnSelectedRequestChange(object sender, EventArgs args) {
			SetControlStates();
		}

		private void OnClose(object sender, EventArgs args) {
			// The root dashboard overview is reloaded only if a request changed and the root is
			// currently selected.
			if (requestsModified && EmbeddedViewManager.Dashboard.IsRootSelected) {
				UIManager.LoadRootDashboardOverView();
			}
		}

		#endregion
	}
}
