/*
 * A dialog that gathers the details of a temporary access request for one connection, and for its
 * child connections and groups, and writes them into the base class's Request entity. Construction
 * autoconnects the builder widgets, then runs the base Initialize, which is expected to call the
 * LoadInControls and InitializeRequest overrides. LoadInControls fills the duration, action,
 * permission-set and recipient combos according to the data source type and the authorizer mode.
 * When the send button is pressed, OnSendRequest validates the recipient, copies the time frame,
 * message, recipient and action into Request, and answers the dialog with Ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Builder = Gtk.Builder;
using static Client.ApplicationMacros;
using Action = System.Action;

namespace Client.Windows.TemporaryAccess
{
    public class TemporaryAccessRequestWindow : BaseTemporaryAccessWindow
    {
        public List<AccessRequestEntity> LinkedRequests { get; } = new List<AccessRequestEntity>();
        
        /// <summary>
        /// Both constants are the model column that holds the row's value object, next to the
        /// display text in column 0.
        /// </summary>
        private const int REQUEST_RECIPIENT_VALUE = 1;
        private const int REQUEST_DURATION_VALUE = 1;
        
#pragma warning disable 649

        [Builder.Object] private readonly TreeView tvEntries;
        [Builder.Object] Gtk.TreeStore storeEntries;
        [Builder.Object] private readonly CheckButton chkSetCustomTimeFrame;

        [Builder.Object] private readonly ComboBox cbDuration;
        [Builder.Object] private readonly ListStore storeAccessDuration;

        [Builder.Object] private readonly ComboBox cbSendRequestTo;
        [Builder.Object] private readonly ListStore storeRequestRecipient;
        
        [Builder.Object] private readonly Label lblPermissions;
        [Builder.Object] private readonly ComboBox cbAction;
        [Builder.Object] private readonly ComboBox cbPermissionSets;
        [Builder.Object] private readonly ListStore storeActions;
        [Builder.Object] private readonly ListStore storePermissionSets;

        [Builder.Object] private readonly CheckButton chkSendToAllUserRoles;
        [Builder.Object] private readonly TextView txtMessage;
        
        [Builder.Object] private readonly SizeGroup sgCustomTime;
        [Builder.Object] private readonly Button butSendRequest;
        /// <summary>
        /// The two selectors are built in the constructor from named builder objects rather than
        /// bound by Builder.Object, so they are outside the warning suppression.
        /// </summary>
        private readonly DateTimeSelector dtsStartTime;
        private readonly DateTimeSelector dtsEndTime;
        
        [Builder.Object] private readonly Image imgPermissionDetails;
        
#pragma warning restore 649
        
        /// <summary>
        /// The action passed in by the caller; it is the preselected combo entry and the initial
        /// RequestedAction until OnSendRequest overwrites it for non-hub sources.
        /// </summary>
        private readonly AccessRequestAction loadedAction;
        private readonly Popover popoverPermissionDetails;
        private readonly PermissionSetDetailsView permissionSetDetailsView;

        public TemporaryAccessRequestWindow(ConnectionEngine engine, Guid loadedConnectionID, AccessRequestAction loadedAction) : this(engine, loadedConnectionID, loadedAction, BuilderHelper.CreateBuilder())
        {
        }
        
        /// <summary>
        /// The same builder supplies the root object to the base and then autoconnects this
        /// instance's fields, so it must be created once and passed to both. Autoconnect runs first
        /// because every later step uses the bound widgets. Initialize comes before
        /// SetControlStates so that the combos are filled before the control states are computed.
        /// </summary>
        private TemporaryAccessRequestWindow(ConnectionEngine engine, Guid loadedConnectionID, AccessRequestAction loadedAction, Builder builder) : base(engine, loadedConnectionID, builder.GetRawOwnedObject(nameof(TemporaryAccessRequestWindow)))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);
            
            this.loadedAction = loadedAction;

            dtsStartTime = new DateTimeSelector(builder.GetRawOwnedObject("StartTimeSelector")) { SelectTime = true };
            dtsEndTime = new DateTimeSelector(builder.GetRawOwnedObject("EndTimeSelector")) { SelectTime = true };
            
            dtsStartTime.OnDateSelected += OnDateSelected;
            dtsEndTime.OnDateSelected += OnDateSelected;

            permissionSetDetailsView = new PermissionSetDetailsView(null, true) { Visible = true };
            popoverPermissionDetails = new Popover(imgPermissionDetails) { Visible = false };
            popoverPermissionDetails.Add(permissionSetDetailsView);
            // Hovering the info image opens the details popover for the selected permission set.
            // It returns early while the popover is already open, so the view is not reloaded on
            // every tooltip query, and it does nothing when the selected row has no set, such as a
            // separator row.
            imgPermissionDetails.QueryTooltip += (sender, args) =>
            {
                if (popoverPermissionDetails.Visible) return;
                
                var selectedPermissionSet = cbPermissionSets.GetSelectedValue<PermissionSet>();

                if (selectedPermissionSet == null) return;
				
                permissionSetDetailsView.LoadOptions(selectedPermissionSet);
                popoverPermissionDetails.Popup();
            };
            
            Initialize();

            SetControlStates();
        }

        /// <summary>
        /// Returns a set only while the action combo holds AccessRequestAction.PermissionSet; for
        /// any other action it is null, so OnSendRequest then stores null for the set ID and name.
        /// </summary>
        private PermissionSet PermissionSet
        {
            get
            {
                if (cbAction.GetSelectedValue<AccessRequestAction>() == AccessRequestAction.PermissionSet)
                {
                    return cbPermissionSets.GetSelectedValue<PermissionSet>();
                }

                return null;
            }
        }

        protected override TreeView TreeView => tvEntries;

        /// <summary>
        /// The setter lets the base class replace the tree model that the tree view shows.
        /// </summary>
        protected override TreeStore Store
        {
            get => storeEntries;
            set => storeEntries = value;
        }

        protected override void LoadInControls()
        {
            // The predicate makes the half-hour entry the preselected duration.
            cbDuration.PopulateLocalized<TemporaryAccessDurationLength>((value) => value == TemporaryAccessDurationLength.HalfHour);

            dtsStartTime.Date = DateTime.Now;
            // The default custom window starts now and ends 30 minutes later, e.g. 10:00 to 10:30.
            dtsEndTime.Date = DateTime.Now.AddMinutes(30);

            // Without a loaded connection, only the duration and date defaults are set: the action
            // and recipient combos stay empty and base.LoadInControls is not called.
            if (LoadedConnection == null) return;

            cbAction.PopulateLocalized(
                (obj) => obj == loadedAction,
                new List<AccessRequestAction> { AccessRequestAction.AccessEntry, AccessRequestAction.ViewPassword }
            );

            if (Engine.DataSource.DataSourceType == DataSourceType.Hub)
            {
                // The last role in the returned list is removed before the roles are listed as
                // actions; each row stores the role name and the role object.
                var hubRoles = Engine.DataSource.Security.GetHubEntryRoles();
                hubRoles.RemoveAt(hubRoles.Count - 1);
                
                hubRoles.ForEach(r => storeActions.AppendValues(r.Name, r));
                
                if (storeActions.GetIterFirst(out var actionItem))
                {
                    cbAction.SetActiveIter(actionItem);
                }
                else
                {
                    // With no role rows, the action combo is left with no selection.
                    cbAction.Active = -1;
                }
            }
            else
            {
                storePermissionSets.Clear();
                // Separator rows have a null value and false in the third column, while real
                // permission sets get true. The default sets come first, followed by a custom
                // header and the data source's own sets only when it has any.
                storePermissionSets.AppendValues(
                    "---" + UIResources.lblDefault + "---", null, false);

                PermissionSetManager.GenerateDefaultPermissionSets()
                    .ForEach(s => storePermissionSets.AppendValues(s.Name, s, true));
                
                var availableCustomPermissionSets = Engine.DataSourceSettings.PermissionSets;
                if (!availableCustomPermissionSets.IsNullOrEmpty())
                {
                    storePermissionSets.AppendValues(
                        "---" + UIResources.lblCustom + "---", null, false);

                    availableCustomPermissionSets
                        .ForEach(s => storePermissionSets.AppendValues(s.Name, s, true));
                }
            }

            base.LoadInControls();
            
            // The authorizer mode decides how the recipient combo is filled. In Administrator mode
            // it holds one fixed row with a null value and is disabled. In CustomSettings mode it
            // lists the resolved authorizers. With any other mode it stays empty, and
            // ValidateParameters then refuses to send.
            var temporaryAccessAuthorizer = TemporaryAccessManager.GetTemporaryAccessAuthorizer(Engine, LoadedConnection);
            switch (temporaryAccessAuthorizer)
            {
                case TemporaryAccessAuthorizer.Administrator:
                    cbSendRequestTo.Sensitive = false;

                    var administratorItem = storeRequestRecipient.AppendValues(
                        UIResources.lblAdministratorOnly, null);

                    cbSendRequestTo.SetActiveIter(administratorItem);
                    break;
                
                case TemporaryAccessAuthorizer.CustomSettings:
                    var authorizers = new List<Authorizer>();

                    // The authorizer IDs are gathered for the loaded connection together with the
                    // linked connections.
                    var customAuthorizerIDs = TemporaryAccessManager.GetTemporaryAccessCustomAuthorizers(Engine, LoadedConnection, LinkedConnections);
                    // A hub-backed manager whose current data source is not itself a hub also
                    // offers hub roles as actions here, trimmed the same way as above.
                    if (DataSourceManager.IsHub && Engine.DataSource.DataSourceType != DataSourceType.Hub)
                    {
                        var hubRoles = Engine.DataSource.Security.GetHubEntryRoles();
                        hubRoles.RemoveAt(hubRoles.Count - 1);
                        
                        hubRoles.ForEach(r => storeActions.AppendValues(r.Name, r));
                        
                        if (storeActions.GetIterFirst(out var actionItem))
                        {
                            cbAction.SetActiveIter(actionItem);
                        }
                    }
                    
                    foreach (var customAuthorizerId in customAuthorizerIDs)
                    {
                        // Each ID is first resolved as a role. If no role matches, it is compared
                        // as text against the user IDs, skipping the current user so nobody is
                        // offered as their own authorizer. IDs that match neither are dropped.
                        if (Engine.Context.Role.GetRole(customAuthorizerId, false, false) is { } roleEntity)
                        {
                            authorizers.Add(new Authorizer(roleEntity.Display, roleEntity.ID, false));
                        }
                        else
                        {
                            var userListItem = Engine.Context.User.GetUsersList().FirstOrDefault(u => string.Equals(u.ID.ToString(), customAuthorizerId) && u.ID != Engine.Context.User.UserID);
                            if (userListItem != null)
                            {
                                authorizers.Add(new Authorizer(userListItem.Name, userListItem.ID, false));
                            }
                        }
                    }

                    // Recipients are sorted by their display text, so roles and users are
                    // interleaved alphabetically, and the first one is preselected.
                    foreach (var authorizer in authorizers.OrderBy(a => a.ToString()))
                    {
                        storeRequestRecipient.AppendValues(authorizer.ToString(), authorizer);
                    }

                    if (storeRequestRecipient.GetIterFirst(out var customAuthorizerItem))
                    {
                        cbSendRequestTo.SetActiveIter(customAuthorizerItem);
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds the root request from the owner connection of EntryStructure with status Pending.
        /// The time frame, recipient and message stay unset until OnSendRequest fills them in.
        /// </summary>
        protected override void InitializeRequest()
        {
            Request = new AccessRequestEntity
            {
                ConnectionID = EntryStructure.Owner.connection.IDString,
                ConnectionNameResolved = EntryStructure.Owner.connection.GetNameExpanded(Engine),
                ConnectionName = EntryStructure.Owner.connection.Name,
                ConnectionGroupResolved = GetGroup(EntryStructure.Owner.connection),
                RequestedAction = loadedAction,
                RequestedUserID = Engine.DataSource.Context.User?.UserID?.ToString(),
                RequestedUserName = SecurityManager.CurrentWindowsUserName,
                RequestedLoggedUserName = Engine.Context.User.CurrentLoggedUserName,
                Status = AccessRequestStatus.Pending,
                ConnectionType = EntryStructure.Owner.connection.ConnectionType,
                ConnectionSubType = EntryStructure.Owner.connection.ConnectionSubType
            };

            // The children are the owner's direct connections, followed by one Group child per
            // grouped entry, each carrying its own connections as nested Connection children.
            var children = EntryStructure.Owner.children.Select(connection => CreateRequestChild(connection, AccessRequestChildType.Connection)).ToList();
            foreach (var (connection, subChildren) in EntryStructure.ConnectionsInGroup)
            {
                children.Add(CreateRequestChild(connection, AccessRequestChildType.Group, subChildren.Select(connection => CreateRequestChild(connection, AccessRequestChildType.Connection)).ToArray()));
            }
            
            Request.Children = children.ToArray();
        }

        private void OnSendRequestToChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnChkSendToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnSetCustomTimeFrameToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Only the end date is moved, so the window never ends before it starts. For example, if
        /// the start is 14:00 and the end is 13:30, the end becomes 14:00. A start moved before the
        /// end is left as it is.
        /// </summary>
        private void OnDateSelected(object sender, EventArgs args)
        {
            if (dtsEndTime.Date < dtsStartTime.Date)
                dtsEndTime.Date = dtsStartTime.Date;
        }

        private void OnSendRequest(object sender, EventArgs args)
        {
            // Any failed check simply returns, leaving the dialog open with Request unchanged.
            if (!ValidateParameters()) return;
            if (!cbDuration.GetActiveIter(out var durationIter)) return;
            if (!cbSendRequestTo.GetActiveIter(out var recipientIter)) return;
            
            var creationDate = DateTime.UtcNow;

            // A custom time frame sends UTC start and end dates with a duration of 0. Otherwise
            // both dates are null and the duration is the chosen length in minutes, rounded by
            // Convert.ToInt32, so a 1.5-hour span gives 90.
            DateTime? requestedDate = chkSetCustomTimeFrame.Active ? dtsStartTime.DateValue.ToUniversalTime() : null;
            DateTime? requestedExpirationDate = chkSetCustomTimeFrame.Active ? dtsEndTime.DateValue.ToUniversalTime() : null;

            var requestedDuration = chkSetCustomTimeFrame.Active ? 0 : Convert.ToInt32(TemporaryAccessManager.GetTimeSpanFromEnumValue((TemporaryAccessDurationLength)cbDuration.Model.GetValue(durationIter, REQUEST_DURATION_VALUE)).TotalMinutes);

            var requestMessage = txtMessage.Buffer.Text;

            string requestedToId = string.Empty;
            // The authorizer mode is read again here, so the recipient ID follows the same mode
            // used to fill the combo. In Administrator mode and in the send-to-all-roles case, a
            // fixed identifier string is sent instead of a row value.
            switch (TemporaryAccessManager.GetTemporaryAccessAuthorizer(Engine, LoadedConnection))
            {
                case TemporaryAccessAuthorizer.Administrator:
                    requestedToId = "93CEF4C5-B871-45AA-912C-A6C8C6673E62";
                    break;
                
                case TemporaryAccessAuthorizer.CustomSettings:
                    if (chkSendToAllUserRoles.Active)
                    {
                        requestedToId = "0E825E9E-5138-454C-A825-7775A8C9772B";
                    }
                    else
                    {
                        // If the row value is not an Authorizer, the ID becomes null.
                        requestedToId = (storeRequestRecipient.GetValue(recipientIter, REQUEST_RECIPIENT_VALUE) as Authorizer)?.ID.ToString();
                    }

                    break;
            }

            var permissionSet = PermissionSet;

            Request.CreationDate = creationDate;
            Request.RequestedDate = requestedDate;
            Request.RequestedExpirationDate = requestedExpirationDate;
            Request.RequestedDuration = requestedDuration;
            Request.RequestMessage = requestMessage;
            Request.RequestedToID = requestedToId;
            
            // Hub sources store only a permission derived from the HubEntryRole selected in column
            // 1 and leave RequestedAction as it was set in InitializeRequest. Other sources store
            // the selected action and the optional permission set.
            if (Engine.DataSource.IsHub)
            {
                Request.HubEntryPermission = DaldevelHubDataSourceManager.ConvertHubEntryRoleToHubEntryPermission(cbAction.GetSelectedValue<HubEntryRole>(1));
            }
            else
            {
                Request.RequestedAction = cbAction.GetSelectedValue<AccessRequestAction>();
                Request.RequestedPermissionSetID = permissionSet?.ID;
                Request.RequestedPermissionSetName = permissionSet?.DisplayName;
            }

            // Request is fully populated before Respond, so a caller reading it after the Ok
            // response sees the final values.
            Respond(ResponseType.Ok);
            Hide();
        }

        private void SetControlStates(object sender, EventArgs args)
        {
            SetControlStates();
        }
        
        /// <summary>
        /// A missing recipient is an error only when all of these hold: send-to-all is off, the
        /// mode is not Administrator, and the source is not a hub. The Administrator row holds null
        /// on purpose, which is why that mode is exempt. A combo with no active row fails silently,
        /// without a message.
        /// </summary>
        private bool ValidateParameters()
        {
            if (!cbSendRequestTo.GetActiveIter(out var recipientIter)) return false;

            var selectedRecipient = cbSendRequestTo.Model.GetValue(recipientIter, REQUEST_RECIPIENT_VALUE) as Authorizer;
            var temporaryAccessAuthorizer = TemporaryAccessManager.GetTemporaryAccessAuthorizer(Engine, LoadedConnection);
            if (!chkSendToAllUserRoles.Active && temporaryAccessAuthorizer != TemporaryAccessAuthorizer.Administrator && !Engine.DataSource.IsHub  && selectedRecipient == null)
            {
                UIManager.ShowErrorMessage(MsgResources.YouMustChooseAnAuthorizer);
                return false;
            }
            
            return true;    
        }
        
        private AccessRequestEntity CreateConnectionChild(Connection connection) => CreateRequestChild(connection, AccessRequestChildType.Connection);
        private AccessRequestEntity CreateSubConnectionChild(Connection connection) => CreateRequestChild(connection, AccessRequestChildType.Connection);
        
        /// <summary>
        /// Builds a child entry from one connection. Children stays null unless sub-children are
        /// passed, which happens only for Group entries.
        /// </summary>
        private AccessRequestEntity CreateRequestChild(Connection connection, AccessRequestChildType childType, AccessRequestEntity[] subChildren = null) => new()
        {
            ChildType = childType,
            ConnectionID = connection.IDString,
            ConnectionNameResolved = connection.GetNameExpanded(Engine),
            ConnectionName = connection.Name,
            ConnectionGroupResolved = GetGroup(connection),
            ConnectionType = connection.ConnectionType,
            ConnectionSubType = connection.ConnectionSubType,
            Children = subChildren
        };

        #region Gtk Widget setup
        
        /// <summary>
        /// Used on custom time widgets so they show only while the custom time frame box is
        /// checked.
        /// </summary>
        private void SetCustomTimeVisibility(Widget w) => w.Visible = chkSetCustomTimeFrame.Active;
        
        #endregion
    }
}
