/*
 * Lets the current user grant another user time-limited access to a loaded connection and its
 * linked entries. The constructor builds the window from a Gtk builder and wires up the date
 * selectors and a permission-details popover. It then runs Initialize, ValidateGrant,
 * LoadPermissions and SetControlStates in that order. InitializeRequest builds a Request tree from
 * EntryStructure. OnGrantAccess copies the chosen user, action, time window, message and
 * permission set onto that Request, then responds Ok and hides the window. Hub data sources fill
 * the action list with hub roles; other data sources use localized actions plus default and custom
 * permission sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Utils;
using Client.Helpers;
using Daldevel.Utils;

namespace Client.Windows.TemporaryAccess
{
    public class GrantTemporaryAccessWindow : BaseTemporaryAccessWindow
    {
        /// <summary>
        /// The [UI] fields start null and are assigned by builder.Autoconnect in the constructor,
        /// so none of them may be used before that call.
        /// </summary>
        [UI] private readonly TreeView tvEntries = null;
        /// <summary>
        /// Not readonly because the Store property setter replaces it.
        /// </summary>
        [UI] private TreeStore storeEntries = null;
        [UI] private readonly ComboBox cbUsers = null;
        [UI] private readonly ListStore storeUsers = null;
        [UI] private readonly ComboBox cbDuration = null;
        [UI] private readonly ListStore storeAccessDuration = null;
        [UI] private readonly CheckButton chkSetCustomTimeFrame = null;
        [UI] private readonly Label lblPermissions = null;
        [UI] private readonly ComboBox cbAction = null;
        [UI] private readonly ComboBox cbPermissionSets = null;
        [UI] private readonly ListStore storeActions = null;
        [UI] private readonly ListStore storePermissionSets = null;
        [UI] private readonly TextView txtMessage = null;
        [UI] private readonly Button butGrantAccess = null;
        [UI] private readonly SizeGroup sgCustomTime = null;
        [UI] private readonly Image imgPermissionDetails = null;

        /// <summary>
        /// These wrap builder-owned objects and are created after Autoconnect, inside the
        /// constructor.
        /// </summary>
        private readonly DateTimeSelector dtsStart;
        private readonly DateTimeSelector dtsEnd;
        private readonly Popover popoverPermissionDetails;
        private readonly PermissionSetDetailsView permissionSetDetailsView;

        public GrantTemporaryAccessWindow(ConnectionEngine engine, Connection connection) : this(engine, connection, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// One builder instance supplies both the base window object and the Autoconnect source, so
        /// the window and its controls come from the same builder.
        /// </summary>
        private GrantTemporaryAccessWindow(ConnectionEngine engine, Connection connection, Builder builder) : base(engine, connection, builder.GetRawOwnedObject("GrantTemporaryAccessWindow"))
        {
            // Must run before any [UI] field is touched, including imgPermissionDetails, which
            // anchors the popover below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.dtsStart = new DateTimeSelector(builder.GetRawOwnedObject("StartTimeSelector"))
            {
                SelectTime = true
            };
            this.dtsEnd = new DateTimeSelector(builder.GetRawOwnedObject("EndTimeSelector"))
            {
                SelectTime = true
            };
            // Only the start selector has a handler; it pulls the end date forward so that
            // changing the start never leaves the end earlier.
            dtsStart.OnDateSelected += OnStartDateSelected;

            // Created without a permission set; its content is loaded each time the popover is
            // opened from the tooltip handler.
            this.permissionSetDetailsView = new PermissionSetDetailsView(null, true)
            {
                Visible = true
            };
            this.popoverPermissionDetails = new Popover(this.imgPermissionDetails)
            {
                Visible = false
            };
            this.popoverPermissionDetails.Add(this.permissionSetDetailsView);
            // A tooltip query on the details image opens the popover for the selected permission
            // set. It does nothing if the popover is already showing, or if the selected row holds
            // null, as the header rows in storePermissionSets do.
            this.imgPermissionDetails.QueryTooltip += (sender, args) =>
            {
                if (this.popoverPermissionDetails.Visible)
                {
                    return;
                }

                PermissionSet permissionSet = this.cbPermissionSets.GetSelectedValue<PermissionSet>();
                if (permissionSet == null)
                {
                    return;
                }

                this.permissionSetDetailsView.LoadOptions(permissionSet);
                this.popoverPermissionDetails.Popup();
            };

            // ValidateGrant runs after Initialize and before the permission lists are filled, so a
            // hub grant the user cannot authorize stops construction by throwing.
            this.Initialize();

            this.ValidateGrant();
            this.LoadPermissions();
            this.SetControlStates();
        }

        #region Properties
        protected override TreeView TreeView => this.tvEntries;
        protected override TreeStore Store { get => this.storeEntries; set => this.storeEntries = value; }
        public AccessRequestAction Action => this.cbAction.GetSelectedValue<AccessRequestAction>();
        public TemporaryAccessDurationLength Duration => this.cbDuration.GetSelectedValue<TemporaryAccessDurationLength>();
        /// <summary>
        /// Without a custom time frame, the end is now plus the span for the chosen duration; a
        /// duration whose span is one hour, taken at 10:00 UTC, gives 11:00 UTC.
        /// </summary>
        public DateTime EndTime => this.chkSetCustomTimeFrame.Active ? this.dtsEnd.DateValue.ToUniversalTime() : DateTime.UtcNow.Add(TemporaryAccessManager.GetTimeSpanFromEnumValue(this.Duration));
        /// <summary>
        /// Column 1 of storeActions holds the HubEntryRole object appended in LoadPermissions. Null
        /// outside hub mode.
        /// </summary>
        public HubEntryPermission HubEntryPermission => !DataSourceManager.IsHub ? null : DaldevelHubDataSourceManager.ConvertHubEntryRoleToHubEntryPermission(this.cbAction.GetSelectedValue<HubEntryRole>(1));
        public string Message => this.txtMessage.Buffer.Text;
        /// <summary>
        /// A permission set is returned only when the action is Override; otherwise the request
        /// carries no permission set ID or name.
        /// </summary>
        public PermissionSet PermissionSet
        {
            get
            {
                if (this.cbAction.GetSelectedValue<AccessRequestAction>(1) != AccessRequestAction.Override)
                {
                    return null;
                }

                return this.cbPermissionSets.GetSelectedValue<PermissionSet>();
            }
        }
        /// <summary>
        /// With a custom time frame the start selector's value is converted to UTC; otherwise it is
        /// the current UTC time.
        /// </summary>
        public DateTime StartTime => this.chkSetCustomTimeFrame.Active ? this.dtsStart.DateValue.ToUniversalTime() : DateTime.UtcNow;
        public UserEntity User => this.cbUsers.GetSelectedValue<UserEntity>();
        #endregion

        #region Methods
        protected override void LoadInControls()
        {
            this.cbDuration.PopulateLocalized(value => value == TemporaryAccessDurationLength.None);

            // Default custom window runs from now to 30 minutes later, for example 14:00 to 14:30
            // local time.
            this.dtsStart.Date = DateTime.Now;
            this.dtsEnd.Date = DateTime.Now.AddMinutes(30);
            this.storeEntries.Clear();
            // If Engine is null, users is null and the method returns before the entry tree is
            // loaded. storeEntries has already been cleared at that point, so the tree stays
            // empty.
            UserEntity[] users = Engine?.DataSource.Security.GetUsers();
            this.storeUsers.Clear();
            if (users == null)
            {
                return;
            }
            foreach (UserEntity user in users)
            {
                // The current user is left out so they cannot grant access to themselves.
                if (user.ID != Engine.Context.User.UserID)
                {
                    this.storeUsers.AppendValues(user.Display, user);
                }
            }
            // The entry tree is filled only when a connection is loaded; ExpandAll then shows
            // every nested child.
            if (LoadedConnection != null)
            {
                base.LoadInControls();
                this.tvEntries.ExpandAll();
            }
        }

        /// <summary>
        /// The root request comes from EntryStructure.Owner.Item1. Its status is Accepted and its
        /// authorizer fields name the current user, since the granting user authorizes it directly.
        /// </summary>
        protected override void InitializeRequest()
        {
            this.Request = new AccessRequestEntity
            {
                ConnectionID = EntryStructure.Owner.Item1.IDString,
                ConnectionNameResolved = EntryStructure.Owner.Item1.GetNameExpanded(Engine),
                ConnectionName = EntryStructure.Owner.Item1.Name,
                ConnectionGroupResolved = GetGroup(EntryStructure.Owner.Item1),
                RequestedUserName = string.Empty,
                Status = AccessRequestStatus.Accepted,
                ConnectionType = EntryStructure.Owner.Item1.ConnectionType,
                ConnectionSubType = EntryStructure.Owner.Item1.ConnectionSubType,
                RequestMessage = string.Empty,
                RequestedToID = Engine.DataSource.Context.User.UserID.ToString(),
                AuthorizedUserID = Engine.DataSource.Context.User.UserID.ToString(),
                AuthorizedUserName = SecurityManager.CurrentWindowsUserName,
                AuthorizedLoggedUserName = Engine.Context.User.CurrentLoggedUserName,
                Locked = false
            };
            // Owner.Item2 connections become Connection children. Each group in ConnectionsInGroup
            // becomes a Group child whose connections are nested Connection children. An owner
            // with two linked connections and one group of three gives three top-level children,
            // and the group child has three nested children.
            List<AccessRequestEntity> children = EntryStructure.Owner.Item2.Select(connection => this.CreateRequestFromConnection(connection, AccessRequestChildType.Connection)).ToList();
            children.AddRange(EntryStructure.ConnectionsInGroup.Select(connection => this.CreateRequestFromConnection(connection.Item1, AccessRequestChildType.Group, connection.Item2.Select(conn => this.CreateRequestFromConnection(conn, AccessRequestChildType.Connection)).ToArray())));
            this.Request.Children = children.ToArray();
        }

        /// <summary>
        /// Event-handler signature that forwards to the parameterless SetControlStates.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// Applies only to hub data sources.
        /// </summary>
        private void ValidateGrant()
        {
            if (!DataSourceManager.IsHub)
            {
                return;
            }

            // Builds a newline-separated list of linked connection names whose
            // TemporaryAccessAuthorizerIDs lack the current user's ID; two such entries A and B
            // give "A\nB\n". An empty string means every linked entry allows this user to grant
            // access.
            var restrictedLinkedEntries = this.LinkedConnections.Where(linkedConnection => !linkedConnection.Security.TemporaryAccessAuthorizerIDs.Contains(Engine.Context.User.UserID.ToString())).Aggregate(string.Empty, (current, linkedConnection) => current + linkedConnection.Name + Environment.NewLine);
            if (!string.IsNullOrEmpty(restrictedLinkedEntries))
            {
                UIManager.ShowErrorMessage(string.Format(MsgResources.YouDoNotHaveSufficientPermissionsToGrantAccessForDueToRestrictedLinkedEntries, this.LoadedConnection.Name), restrictedLinkedEntries ?? "");
                // The error is shown first, then the exception aborts opening the window; callers
                // must handle UserCancelConnectionException.
                throw new UserCancelConnectionException();
            }
        }

        private void LoadPermissions()
        {
            if (Engine.DataSource.DataSourceType == DataSourceType.DaldevelHub)
            {
                // The last role returned is dropped before the list is filled.
                List<HubEntryRole> permissions = Engine.DataSource.Security.GetHubEntryRoles();
                permissions.RemoveAt(permissions.Count - 1);
                permissions.ForEach(r => this.storeActions.AppendValues(r.Name, r));
                // Selects the first role, or clears the selection when no role remains.
                if (this.storeActions.GetIterFirst(out TreeIter iter))
                {
                    this.cbAction.SetActiveIter(iter);
                }
                else
                {
                    this.cbAction.Active = -1;
                }
            }
            else
            {
                // Rows in storePermissionSets are name, set and a selectable flag; header rows
                // carry a null set and false.
                this.cbAction.PopulateLocalized(obj => obj == AccessRequestAction.Simple, new[] { AccessRequestAction.Block, AccessRequestAction.Allow });
                this.storePermissionSets.Clear();
                this.storePermissionSets.AppendValues("---" + UIResources.lblDefault + "---", null, false);
                PermissionSetManager.GenerateDefaultPermissionSets().ForEach(s => this.storePermissionSets.AppendValues(s.Name, s, true));
                PermissionSet[] permissionSets = this.Engine.DataSourceSettings.PermissionSets;
                if (!ArrayUtils.IsNullOrEmpty(permissionSets))
                {
                    // The custom header and custom sets are added only when the data source
                    // settings define at least one permission set.
                    this.storePermissionSets.AppendValues("---" + UIResources.lblCustom + "---", null, false);
                    permissionSets.ForEach(s => this.storePermissionSets.AppendValues(s.Name, s, true));
                }
            }
        }

        /// <summary>
        /// Checks run only with a custom time frame. DateTime.MinValue marks an unset selector. A
        /// start equal to the end passes; only a start later than the end fails.
        /// </summary>
        private bool ValidateParameters()
        {
            if (this.chkSetCustomTimeFrame.Active)
            {
                if (this.dtsStart.Date == DateTime.MinValue)
                {
                    UIManager.ShowValidationErrorMessage(MsgResources.TheStartTimeIsRequired, this.dtsStart);
                    return false;
                }

                if (this.dtsEnd.Date == DateTime.MinValue)
                {
                    UIManager.ShowValidationErrorMessage(MsgResources.TheStartTimeIsRequired, this.dtsEnd);
                    return false;
                }

                if (this.dtsStart.Date > this.dtsEnd.Date)
                {
                    UIManager.ShowValidationErrorMessage(MsgResources.TheStartTimeMustBeLowerThanTheEndTime, this.dtsStart);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Validation runs before any Request field is written, so a rejected time frame leaves the
        /// Request unchanged.
        /// </summary>
        private void OnGrantAccess(object sender, EventArgs args)
        {
            if (!this.ValidateParameters())
            {
                return;
            }
            // Same start and end logic as the StartTime and EndTime properties, computed once so
            // both request date pairs share identical values.
            DateTime startTime = this.chkSetCustomTimeFrame.Active ? this.dtsStart.DateValue.ToUniversalTime() : DateTime.UtcNow;
            DateTime endTime = this.chkSetCustomTimeFrame.Active ? this.dtsEnd.DateValue.ToUniversalTime() : DateTime.UtcNow.Add(TemporaryAccessManager.GetTimeSpanFromEnumValue(this.cbDuration.GetSelectedValue<TemporaryAccessDurationLength>()));
            this.Request.CreationDate = DateTime.UtcNow;
            this.Request.AuthorizedAction = this.cbAction.GetSelectedValue<AccessRequestAction>();
            this.Request.RequestedDate = startTime;
            this.Request.RequestedExpirationDate = endTime;
            this.Request.RequestedUserID = User.ID.ToString();
            this.Request.RequestedLoggedUserName = User.Display;
            // The authorization dates mirror the requested dates because the grant is accepted as
            // asked.
            this.Request.AuthorizationDate = startTime;
            this.Request.AuthorizationExpirationDate = endTime;
            this.Request.AuthorizationMessage = this.txtMessage.Buffer.Text;
            this.Request.HubEntryPermission = Engine.DataSource.IsHub ? DaldevelHubDataSourceManager.ConvertHubEntryRoleToHubEntryPermission(this.cbAction.GetSelectedValue<HubEntryRole>()) : null;

            PermissionSet permissionSet = this.PermissionSet;
            this.Request.AuthorizedPermissionSetID = permissionSet?.ID;
            this.Request.AuthorizedPermissionSetName = permissionSet?.DisplayName;

            // Responds Ok, then hides the window rather than destroying it, so the Request and the
            // properties can still be read.
            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        /// <summary>
        /// If the start is moved to 15:00 while the end is 14:30, the end becomes 15:00.
        /// </summary>
        private void OnStartDateSelected(object sender, EventArgs args)
        {
            if (this.dtsEnd.Date < this.dtsStart.Date)
            {
                this.dtsEnd.Date = this.dtsStart.Date;
            }
        }

        /// <summary>
        /// Child entries carry only identity, type and optional nested children. Status and
        /// authorizer fields stay at their defaults; only the root request sets them.
        /// </summary>
        private AccessRequestEntity CreateRequestFromConnection(Connection connection, AccessRequestChildType childType, AccessRequestEntity[] children = null)
        {
            return new AccessRequestEntity()
            {
                ChildType = childType,
                ConnectionID = connection.IDString,
                ConnectionNameResolved = connection.GetNameExpanded(Engine),
                ConnectionName = connection.Name,
                ConnectionGroupResolved = GetGroup(connection),
                ConnectionType = connection.ConnectionType,
                ConnectionSubType = connection.ConnectionSubType,
                Children = children
            };
        }

        /// <summary>
        /// Sets the widget's visibility, not its sensitivity, to match the custom time frame
        /// checkbox.
        /// </summary>
        private void SetSensitiveCustomTimes(Widget w)
        {
            w.Visible = this.chkSetCustomTimeFrame.Active;
        }
        #endregion
    }
}
