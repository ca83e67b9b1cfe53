/*
 * Lets an approver answer a temporary-access request on a connection with the decision passed in
 * as status. The request's own values fill one set of fields, and the approver picks the response
 * in combos and date selectors. The constructor calls its loaders in a fixed order.
 * LoadPermissions fills the action combo first, because LoadRequestInfo and SetControlStates read
 * it. LoadRequestInfo sets isFixedDuration, which decides both which rows are shown and how
 * SaveRequestParameters computes the authorization dates. Sending only copies the chosen answer
 * into Request.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Gdk;
using Client.Utils;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.Utils;
using Client.Views.Controls;
using Client.Windows.TemporaryAccess;

namespace Client.Windows.TemporaryAccess
{
    public partial class TemporaryAccessResponseWindow : BaseTemporaryAccessWindow
    {
        private const Int32 REQUEST_EXPIRATION_VALUE = 1;

        [UI] private readonly Button butSendResponse = null;
        [UI] private readonly TreeView tvEntries = null;
        /// <summary>
        /// Not readonly because the Store property setter replaces this store.
        /// </summary>
        [UI] private TreeStore storeEntries = null;

        [UI] private readonly Entry txtRequestedBy = null;
        [UI] private readonly Entry txtStartTime = null;
        [UI] private readonly Entry txtEndTime = null;
        [UI] private readonly Entry txtAccessDuration = null;
        [UI] private readonly Entry txtPermission = null;
        [UI] private readonly Entry txtAction = null;
        [UI] private readonly Entry txtRequestedOn = null;
        [UI] private readonly TextView txtMessageRequest = null;
        [UI] private readonly SizeGroup sgRequestDuration = null;
        [UI] private readonly SizeGroup sgRequestTimeFrame = null;
        [UI] private readonly SizeGroup sgRequestPermissions = null;
        [UI] private readonly SizeGroup sgResponsePermissions = null;
        [UI] private readonly SizeGroup sgAction = null;
        [UI] private readonly SizeGroup sgRequestedOn = null;

        [UI] private readonly ComboBox cbDurationResponse = null;
        [UI] private readonly ComboBox cbAction = null;
        [UI] private readonly ComboBox cbPermissionSets = null;
        [UI] private readonly ListStore storeActions = null;
        [UI] private readonly ListStore storePermissionSets = null;
        [UI] private readonly TextView txtMessageResponse = null;
        [UI] private readonly SizeGroup sgResponseDuration = null;
        [UI] private readonly SizeGroup sgResponseTimeFrame = null;
        [UI] private readonly Image imgPermissionDetails = null;

        private readonly DateTimeSelector dtsStartTimeResponse = null;
        private readonly DateTimeSelector dtsEndTimeResponse = null;
        private readonly Connection connection = null;
        private readonly Popover popoverPermissionDetails = null;
        private readonly PermissionSetDetailsView permissionSetDetailsView = null;

        /// <summary>
        /// The decision this window gives: an Approved status labels the send button Approve, and
        /// any other status labels it Deny; it is copied into Request.Status on send.
        /// </summary>
        private readonly AccessRequestStatus status;

        /// <summary>
        /// True when the request asked for a length in minutes (nonzero RequestedDuration), false
        /// when it asked for a start and end time; set in LoadRequestInfo.
        /// </summary>
        private Boolean isFixedDuration = false;

        /// <summary>
        /// Chains to the private constructor with a fresh builder, so the builder can be used for
        /// autoconnecting and lookups there.
        /// </summary>
        public TemporaryAccessResponseWindow(ConnectionEngine engine, AccessRequestEntity request, AccessRequestStatus status)
            : this(engine, request, status, BuilderHelper.CreateBuilder())
        {
        }

        protected override TreeView TreeView { get { return this.tvEntries; } }
        protected override TreeStore Store { get { return this.storeEntries; } set { this.storeEntries = value; } }

        /// <summary>
        /// Null unless the selected action is RequestPermission, so SaveRequestParameters writes a
        /// null permission set ID and name for every other action.
        /// </summary>
        private PermissionSet PermissionSet 
        { 
            get
            {
                if (this.cbAction.GetSelectedValue<AccessRequestAction>() != AccessRequestAction.RequestPermission)
                    return null;

                return this.cbPermissionSets.GetSelectedValue<PermissionSet>();
            }
        }

        /// <summary>
        /// new Guid throws if the request's ConnectionID is not a valid GUID string.
        /// </summary>
        private TemporaryAccessResponseWindow(ConnectionEngine engine, AccessRequestEntity request, AccessRequestStatus status, Builder builder)
            : base(engine, new Guid(request.ConnectionID), builder.GetRawOwnedObject("TemporaryAccessResponseWindow"))
        {
            // The [UI] fields stay null until Autoconnect fills them, so every step below that
            // touches a widget must come after it.
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.dtsStartTimeResponse = new DateTimeSelector(builder.GetRawOwnedObject("dtsStartTime"))
            {
                ClearSupported = true,
                SelectTime = true
            };

            this.dtsEndTimeResponse = new DateTimeSelector(builder.GetRawOwnedObject("dtsEndTime"))
            {
                ClearSupported = true,
                SelectTime = true
            };

            // Only the start selector is watched; changing the end date does not move the start
            // back.
            dtsStartTimeResponse.OnDateSelected += this.OnStartTimeChange;
            // Must be set before LoadPermissions and LoadRequestInfo, which read it.
            Request = request;

            this.status = status;
            
            // Built without a permission set; the tooltip handler loads the selected set into it
            // just before showing the popover.
            this.permissionSetDetailsView = new PermissionSetDetailsView(null, true)
            {
                Visible  = true
            };

            this.popoverPermissionDetails = new Popover(this.imgPermissionDetails)
            {
                Visible = false
            };

            this.popoverPermissionDetails.Add(this.permissionSetDetailsView);

            // Hovering the info image opens the details popover. It returns early while the
            // popover is open, so the view is not reloaded, and also for the header rows, whose
            // stored value is null.
            this.imgPermissionDetails.QueryTooltip += (sender, args) =>
            {
                if (this.popoverPermissionDetails.Visible)
                    return;

                var selectedPermissionSet = this.cbPermissionSets.GetSelectedValue<PermissionSet>();

                if (selectedPermissionSet == null)
                    return;

                this.permissionSetDetailsView.LoadOptions(selectedPermissionSet);
                this.popoverPermissionDetails.Popup();
            };

            // LoadPermissions fills the action combo before LoadRequestInfo and SetControlStates
            // read its selection.
            Initialize();
            LoadPermissions();
            LoadRequestInfo();
            SetControlStates();
        }

        private void LoadPermissions()
        {
            // On a gateway hub the action combo lists hub entry roles instead of
            // AccessRequestAction values, and the permission set combo is left empty.
            if (Engine.DataSource.DataSourceType == DataSourceType.GatewayHub)
            {
                var roles = Engine.DataSource.Security.GetHubEntryRoles();

                // The last role returned is left out of the choices.
                roles.RemoveAt(roles.Count - 1);

                // Column 0 holds the shown name, column 1 the role object, which
                // SaveRequestParameters reads back.
                roles.ForEach(r => this.storeActions.AppendValues(r.Name, r));

                if (this.storeActions.GetIterFirst(out TreeIter iter))
                {
                    this.cbAction.SetActiveIter(iter);
                    // The permission text shows the first role's name, the same row that was just
                    // preselected.
                    this.txtPermission.Text = (this.storeActions.GetValue(iter, 1) as HubEntryRole)?.Name ?? String.Empty;
                }
            }
            else
            {
                // The predicate preselects the row whose value equals the requested action.
                this.cbAction
                    .PopulateLocalized<AccessRequestAction>(obj => obj == this.Request.RequestedAction, new List<AccessRequestAction>() { AccessRequestAction.Unknown, AccessRequestAction.CheckoutPassword });

                this.txtPermission.Text = this.Request.RequestedPermissionDisplayName;

                this.storePermissionSets.Clear();
                // Header rows store a null set and false in the third column, while real sets
                // store true. A null set makes the tooltip handler and PermissionSet treat a
                // header as no selection.
                this.storePermissionSets.AppendValues($"---{UIResources.lblDefault}---", null, false);
                PermissionSetManager.GenerateDefaultPermissionSets(PermissionSetType.Password).ForEach(s => this.storePermissionSets.AppendValues(s.Name, s, true));

                var permissionsets = Engine.DataSourceSettings.PermissionSets;

                // The Custom header is added only when the data source settings define at least
                // one set.
                if (!permissionsets.IsNullOrEmpty())
                {
                    this.storePermissionSets.AppendValues($"---{UIResources.lblCustom}---", null, false);
                    permissionsets.ForEach(s => this.storePermissionSets.AppendValues(s.Name, s, true));
                }

                if (this.Request.RequestedAction == AccessRequestAction.RequestPermission)
                {
                    // Foreach stops at the first row returning true. Header rows fail the type
                    // test, and IDs match case-insensitively. If nothing matches, no set is
                    // selected and PermissionSet stays null.
                    this.storePermissionSets.Foreach((model, _, iter) =>
                    {
                        if (!(model.GetValue(iter, 1) is PermissionSet permissionSet) || !permissionSet.ID.Equals(this.Request.RequestedPermissionSetID, StringComparison.OrdinalIgnoreCase))
                            return false;

                        this.cbPermissionSets.SetActiveIter(iter);

                        return true;
                    });
                }
            }
        }

        private void LoadRequestInfo()
        {
            this.butSendResponse.Label = this.status == AccessRequestStatus.Approved ? UIResources.lblApprove : UIResources.lblDeny;

            this.isFixedDuration = this.Request.RequestedDuration != 0;

            this.txtAction.Text = LocalizationManager.GetEnumText(this.Request.RequestedAction);
            this.txtMessageRequest.Buffer.Text = this.Request.RequestMessage;
            this.txtRequestedBy.Text = this.Request.RequestedLoggedUserName;
            this.txtRequestedOn.Text = FormatManager.FormatDateTime(this.Request.LocalCreationDate);

            // Preselects Minute30 as the default; for a fixed-duration request it is replaced just
            // below.
            this.cbDurationResponse.PopulateLocalized<TemporaryAccessDurationLength>(value => value == TemporaryAccessDurationLength.Minute30);

            if (this.isFixedDuration)
            {
                // The requested minutes become a TimeSpan, then the matching duration value. That
                // value is shown as text and also preselected as the response, so approving
                // unchanged grants what was asked.
                this.txtAccessDuration.Text = LocalizationManager.GetEnumText(TemporaryAccessManager.GetEnumValueTimeSpan(TimeSpan.FromMinutes(this.Request.RequestedDuration)));

                this.cbDurationResponse.SelectValue<TemporaryAccessDurationLength>(value => value == TemporaryAccessManager.GetEnumValueTimeSpan(TimeSpan.FromMinutes(this.Request.RequestedDuration)));
            }
            else
            {
                // A date the request lacks leaves its selector empty, and SaveRequestParameters
                // then writes DateTime.MinValue for it.
                if (this.Request.LocalRequestedDate.HasValue)
                {
                    this.txtStartTime.Text = FormatManager.FormatDateTime(this.Request.LocalRequestedDate);
                    this.dtsStartTimeResponse.Date = this.Request.LocalRequestedDate.Value;
                }

                if (this.Request.LocalRequestedExpirationDate.HasValue)
                {
                    this.txtEndTime.Text = FormatManager.FormatDateTime(this.Request.LocalRequestedExpirationDate);
                    this.dtsEndTimeResponse.Date = this.Request.LocalRequestedExpirationDate.Value;
                }
            }

            // LoadInControls fills the entries tree, which is expanded only after it is filled.
            LoadInControls();
            this.tvEntries.ExpandAll();
        }

        /// <summary>
        /// Returns without touching Request when the duration combo has no active row, even for a
        /// time-frame request, whose dates don't use that combo.
        /// </summary>
        private void SaveRequestParameters()
        {
            if (!this.cbDurationResponse.GetActiveIter(out TreeIter iter))
                return;

            var dataSource = Engine.DataSource;

            this.Request.Status = this.status;
            this.Request.AuthorizationMessage = this.txtMessageResponse.Buffer.Text;
            this.Request.AuthorizedUserID = dataSource.Context.UserInfoID;
            // Two identities are stored: the operating system user here and the data source's
            // logged user on the next line.
            this.Request.AuthorizedUserName = SecurityManager.CurrentWindowsUserName;
            this.Request.AuthorizedLoggedUserName = dataSource.Context.User.CurrentLoggedUserName;
            if (this.isFixedDuration)
            {
                // A fixed duration starts when the response is saved, not at any requested time.
                // For example, if the chosen value maps to 30 minutes and the save runs at 10:00
                // UTC, the access runs until 10:30 UTC.
                this.Request.AuthorizationDate = DateTime.UtcNow;
                // Column 1 of the duration model holds the TemporaryAccessDurationLength value.
                this.Request.AuthorizationExpirationDate = DateTime.UtcNow + TemporaryAccessManager.GetTimeSpanFromEnumValue((TemporaryAccessDurationLength)this.cbDurationResponse.Model.GetValue(iter, 1));
            }
            else
            {
                // Selector dates are converted with ToUniversalTime; a cleared selector gives
                // DateTime.MinValue.
                this.Request.AuthorizationDate = this.dtsStartTimeResponse.Date?.ToUniversalTime() ?? DateTime.MinValue;
                this.Request.AuthorizationExpirationDate = this.dtsEndTimeResponse.Date?.ToUniversalTime() ?? DateTime.MinValue;
            }

            if (Engine.DataSource.IsHub)
            {
                // On a hub the combo holds HubEntryRole objects, which are converted to a hub
                // entry permission. The action and permission set fields of Request are left as
                // they were.
                this.Request.HubEntryPermission = DaldevelHubDataSourceManager.ConvertHubEntryRoleToHubEntryPermission(this.cbAction.GetSelectedValue<HubEntryRole>());
            }
            else
            {
                this.Request.AuthorizedAction = this.cbAction.GetSelectedValue<AccessRequestAction>();
                this.Request.AuthorizedPermissionSetID = this.PermissionSet?.ID;
                this.Request.AuthorizedPermissionSetName = this.PermissionSet?.DisplayName;
            }
        }

        /// <summary>
        /// Event-handler signature that forwards to the parameterless overload.
        /// </summary>
        private void SetControlStates(Object sender, EventArgs e)
        {
            SetControlStates();
        }

        /// <summary>
        /// A request for a fixed duration is answered with a duration, one for a time frame with
        /// its start and end; the permission sets show while the chosen action asks for one.
        /// </summary>
        private void SetControlStates()
        {
            // Request and response rows switch together, so only the duration rows or only the
            // time-frame rows show.
            this.sgRequestDuration.Widgets.ForEach(widget => widget.Visible = this.isFixedDuration);
            this.sgResponseDuration.Widgets.ForEach(widget => widget.Visible = this.isFixedDuration);
            this.sgRequestTimeFrame.Widgets.ForEach(widget => widget.Visible = !this.isFixedDuration);
            this.sgResponseTimeFrame.Widgets.ForEach(widget => widget.Visible = !this.isFixedDuration);
            // Reads the current selection on each call, so it follows the action combo whenever
            // this runs again.
            this.sgResponsePermissions.Widgets.ForEach(widget => widget.Visible = this.cbAction.GetSelectedValue<AccessRequestAction>() == AccessRequestAction.RequestPermission);
        }

        /// <summary>
        /// Pulls the start back to the end when it is later. For example, with the end at 12:00,
        /// picking 13:00 sets the start to 12:00. If either date is empty, the lifted comparison is
        /// false and nothing changes.
        /// </summary>
        private void OnStartTimeChange(Object sender, EventArgs args)
        {
            if (this.dtsStartTimeResponse.Date > this.dtsEndTimeResponse.Date)
                this.dtsStartTimeResponse.Date = this.dtsEndTimeResponse.Date;
        }

        private void OnChkChangeAccessDurationToggle(Object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnChangeTimeFrameToggle(Object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnSendResponse(Object sender, EventArgs args)
        {
            // Only copies the response into Request.
            SaveRequestParameters();
        }
    }
}
