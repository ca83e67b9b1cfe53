/*
 * Builds a modal dialog in which the current user asks for temporary access to one connection and
 * the connections linked to it, then turns the filled form into request entities for the caller to
 * read. The constructor binds the builder widgets, creates a parent AccessRequestEntity through
 * InitializeRequest, and fills the combo boxes and entry tree in LoadInControls before
 * SetControlStates shows or hides the custom time widgets. On send, OnSendRequest checks the
 * recipient and writes timing, message, recipient and action or permission fields onto
 * ParentRequest. It then adds one child request per linked connection to LinkedRequests, each
 * carrying the parent's ID, and responds Ok before hiding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Models;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows.TemporaryAccess
{
    public partial class TemporaryAccessRequestWindow : BaseModalDialog
    {
        /// <summary>
        /// Model column that holds the Authorizer object in the recipient store; column 0 holds its
        /// display text, as the AppendValues(text, authorizer) calls in LoadInControls show.
        /// </summary>
        private const int REQUEST_RECIPIENT_VALUE = 1;
        /// <summary>
        /// Model column read from the duration combo in OnSendRequest, whose value is cast to
        /// TemporaryAccessDurationLength.
        /// </summary>
        private const int REQUEST_DURATION_VALUE = 1;

        #region ObjectAttribute

        /// <summary>
        /// These fields are assigned by builder.Autoconnect in the constructor, so no widget field
        /// may be used before that call.
        /// </summary>
        [Builder.Object] private readonly TreeView   tvEntries;
        [Builder.Object] private readonly TreeStore  storeEntries;
        [Builder.Object] private readonly CheckButton chkSetCustomTimeFrame;
        [Builder.Object] private readonly ComboBox   cbDuration;
        [Builder.Object] private readonly ListStore  storeAccessDuration;
        [Builder.Object] private readonly ComboBox   cbSendRequestTo;
        [Builder.Object] private readonly ListStore  storeRequestRecipient;
        [Builder.Object] private readonly Label      lblPermissions;
        [Builder.Object] private readonly ComboBox   cbAction;
        [Builder.Object] private readonly ComboBox   cbPermissionSets;
        [Builder.Object] private readonly ListStore  storeActions;
        [Builder.Object] private readonly ListStore  storePermissionSets;
        [Builder.Object] private readonly CheckButton chkSendToAllUserRoles;
        [Builder.Object] private readonly TextView   txtMessage;
        [Builder.Object] private readonly SizeGroup  sgCustomTime;
        [Builder.Object] private readonly Button     butSendRequest;
        [Builder.Object] private readonly Image      imgPermissionDetails;

        #endregion
        
        /// <summary>
        /// Start and end pickers for the custom time frame; both raise OnDateSelected, which keeps
        /// the end from falling before the start.
        /// </summary>
        private readonly DateTimeSelector dtsStartTime;
        private readonly DateTimeSelector dtsEndTime;

        /// <summary>
        /// Connections linked to the loaded one; each becomes its own child request in
        /// OnSendRequest and a child row in the entry tree.
        /// </summary>
        private readonly Connection[] linkedConnections;
        private readonly Connection loadedConnection;
        /// <summary>
        /// When true, the action combo offers only loadedAction.
        /// </summary>
        private readonly bool isActionReadOnly;
        private readonly AccessRequestAction loadedAction;

        /// <summary>
        /// Popover anchored on imgPermissionDetails that shows the details of the selected
        /// permission set when a tooltip is queried on the image.
        /// </summary>
        private readonly Popover popoverPermissionDetails;
        private readonly PermissionSetDetailsView permissionSetDetailsView;

        /// <summary>
        /// Creates a fresh Builder and passes it to the private constructor, which loads the
        /// dialog's widgets from it.
        /// </summary>
        public TemporaryAccessRequestWindow(Guid loadedConnectionID, AccessRequestAction loadedAction, bool isActionReadOnly, ConnectionEngine engine) : this(loadedConnectionID, loadedAction, isActionReadOnly, engine, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Filled only by OnSendRequest, so it stays empty if the dialog closes without sending;
        /// each entry's ParentID equals ParentRequest.ID.
        /// </summary>
        public List<AccessRequestEntity> LinkedRequests { get; } = new List<AccessRequestEntity>();

        /// <summary>
        /// Order matters here: Autoconnect must fill the widget fields before anything touches
        /// them, loadedConnection must exist before InitializeRequest and LoadInControls use it,
        /// and SetControlStates runs last so the custom time widgets match the checkbox's initial
        /// state.
        /// </summary>
        TemporaryAccessRequestWindow(Guid loadedConnectionID, AccessRequestAction loadedAction, bool isActionReadOnly, ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject(nameof(TemporaryAccessRequestWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            
            // If this is null, InitializeRequest returns null for ParentRequest and LoadInControls
            // stops after setting the duration and date defaults.
            this.loadedConnection = this.Engine.FindConnection(loadedConnectionID);
            this.dtsStartTime = new DateTimeSelector(builder.GetRawOwnedObject("StartTimeSelector")) { SelectTime = true };
            this.dtsEndTime = new DateTimeSelector(builder.GetRawOwnedObject("EndTimeSelector")) { SelectTime = true };
            // Both selectors share one handler, so changing either date runs the end-after-start
            // check.
            this.dtsStartTime.OnDateSelected += this.OnDateSelected;
            this.dtsEndTime.OnDateSelected += OnDateSelected;

            this.linkedConnections = TemporaryAccessManager.GetLinkedConnections(loadedConnection, Engine);
            this.loadedAction = loadedAction;
            this.isActionReadOnly = isActionReadOnly;
            // ParentRequest is created now with the current UTC time; OnSendRequest overwrites
            // CreationDate with the send time later.
            this.ParentRequest = this.InitializeRequest(this.loadedConnection, this.loadedAction, DateTime.UtcNow);
            
            this.permissionSetDetailsView = new PermissionSetDetailsView(null, true)
            {
                Visible = true
            };
            
            this.popoverPermissionDetails = new Popover(this.imgPermissionDetails)
            {
                Visible = false
            };

            this.popoverPermissionDetails.Add(this.permissionSetDetailsView);
            // Hovering the info image opens the popover in place of a tooltip; the handler does
            // nothing while the popover is already open or when no permission set is selected.
            this.imgPermissionDetails.QueryTooltip += (sender, args) =>
            {
                if (this.popoverPermissionDetails.Visible)
                {
                    return;
                }

                var selectedPermissionSet = WidgetUtils.GetSelectedValue<PermissionSet>(this.cbPermissionSets);
                if (selectedPermissionSet == null)
                {
                    return;
                }

                // Loading the options before Popup makes the popover show the set selected at that
                // moment.
                this.permissionSetDetailsView.LoadOptions(selectedPermissionSet);
                this.popoverPermissionDetails.Popup();
            };
            
            this.LoadInControls();
            this.SetControlStates();
        }
        
        #region Properties

        public AccessRequestEntity ParentRequest { get; set; }
        
        /// <summary>
        /// Yields the selected permission set only when the action combo holds SetupCustomSession,
        /// otherwise null; OnSendRequest uses that null to leave the permission set fields empty
        /// and to give linked requests RdpShadow.
        /// </summary>
        private PermissionSet PermissionSet
        {
            get
            {
                return WidgetUtils.GetSelectedValue<AccessRequestAction>(this.cbAction) == AccessRequestAction.SetupCustomSession ?
                        WidgetUtils.GetSelectedValue<PermissionSet>(this.cbPermissionSets) :
                        null;
            }
        }
        
        #endregion


        #region Private Methods

        /// <summary>
        /// Builds a New-status request stamped with the current user's IDs and names and the
        /// connection's type and resolved name. A null connection gives null. A null parentID
        /// becomes an empty string, so the top-level request has an empty ParentID while children
        /// carry the parent's ID. Variables in the group path are replaced only when the group is
        /// found; otherwise the raw path is kept.
        /// </summary>
        private AccessRequestEntity InitializeRequest(Connection connection, AccessRequestAction action, DateTime creationDate, string parentID = null)
        {
            if (connection == null)
            {
                return null;
            }

            var connectionGroupPath = connection.GroupMain ;
            if (!string.IsNullOrEmpty(connectionGroupPath))
            {
                var group = Engine.FindConnectionGroup(connectionGroupPath, true);
                if (group != null)
                {
                    connectionGroupPath = VariableManager.ReplaceVariables(connectionGroupPath, group);
                }
            }

            return new AccessRequestEntity
            {
                ID = Guid.NewGuid().ToString(),
                ParentID = parentID ?? string.Empty,
                ConnectionID = connection.ID.ToString(),
                ConnectionNameResolved = connection.GetNameExpanded(),
                ConnectionGroupResolved = connectionGroupPath,
                RequestedAction = action,
                RequestedUserID = this.Engine.Context.UserInfoID,
                RequestedUserName = SecurityManager.CurrentWindowsUserName,
                RequestedLoggedUserName = this.Engine.DataSource.Security.CurrentLoggedUserName,
                Status = AccessRequestStatus.New,
                CreationDate = creationDate,
                ConnectionType = connection.ConnectionType,
                ConnectionSubType = connection.ConnectionSubType,
            };
        }
        
        /// <summary>
        /// Duration presets and default dates are set even without a loaded connection; actions,
        /// permission sets, entries and recipients need one.
        /// </summary>
        private void LoadInControls()
        {
            // Duration
            WidgetUtils.PopulateLocalized<TemporaryAccessDurationLength>(this.cbDuration, value => value == TemporaryAccessDurationLength.Minute30);

            // Start now and end 30 minutes later, matching the Minute30 preset selected above;
            // these are local times that OnSendRequest converts to UTC.
            this.dtsStartTime.Date = DateTime.Now;
            this.dtsEndTime.Date = DateTime.Now.AddMinutes(30d);
            
            if (this.loadedConnection == null)
            {
                return;
            }
            
            // Action
            AccessRequestAction[] actionExclusions = this.isActionReadOnly ?
                Enum.GetValues<AccessRequestAction>().Where(x => x != this.loadedAction).ToArray() : 
                [AccessRequestAction.None, AccessRequestAction.Any];
            
            // In read-only mode every action except loadedAction is excluded, so, for example, a
            // loaded RdpShadow leaves RdpShadow as the only choice; otherwise only None and Any
            // are hidden.
            WidgetUtils.PopulateLocalized(this.cbAction, obj => obj == this.loadedAction, actionExclusions);

            // With the hub data source type, the action combo is filled with hub entry roles (name
            // plus role object) instead of the permission set list, with the last role returned
            // left out; the first role is selected, or none when the list is then empty.
            if (this.Engine.DataSource.DataSourceType == DataSourceType.DaldevelHub)
            {
                var list = this.Engine.DataSource.Security.GetHubEntryRoles();
                list.RemoveAt(list.Count-1);
                list.ForEach(r =>
                {
                    this.storeActions.AppendValues(r.Name, r);
                });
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
                // Header rows carry a null set and false in the third column, while real sets
                // carry true; with two custom sets the store reads: Default header, generated
                // defaults, Custom header, then the two sets.
                this.storePermissionSets.Clear();

                // Default permission sets
                this.storePermissionSets.AppendValues("---" + UIResources.lblDefault + "---", null, false);

                PermissionSetManager.GenerateDefaultPermissionSets().ForEach(s =>
                    this.storePermissionSets.AppendValues(s.Name, s, true));

                // Custom permission sets
                var permissionSets = this.Engine.DataSourceSettings.PermissionSets;
                // The Custom header is added only when at least one custom set exists.
                if (!ArrayUtils.IsNullOrEmpty(permissionSets))
                {
                     this.storePermissionSets.AppendValues("---" + UIResources.lblCustom + "---", null, false);
                     
                     permissionSets.ForEach(s => 
                         this.storePermissionSets.AppendValues(s.Name, s, true));
                }
            }

            // Entries
            this.storeEntries.Clear();
            // The loaded connection is the single root row and each linked connection becomes its
            // child; ExpandAll then shows the children.
            var connectionIter = this.storeEntries.AppendValues(this.loadedConnection.Name, this.loadedConnection.GetSmallImage().ToPixbuf(), this.loadedConnection);
            
            if (!ArrayUtils.IsNullOrEmpty(this.linkedConnections))
            {
                foreach (Connection linkedConnection in this.linkedConnections)
                {
                    this.storeEntries.AppendValues(connectionIter, linkedConnection.Name, linkedConnection.GetSmallImage().ToPixbuf(), linkedConnection);
                }
            }
            
            tvEntries.ExpandAll();

            // Recipient
            var authorizer = TemporaryAccessManager.GetTemporaryAccessAuthorizer(this.loadedConnection, this.Engine);
            // Authorizer modes other than All and CustomRoles add no recipient rows, so no
            // recipient is active and ValidateParameters returns false.
            switch (authorizer)
            {
                case TemporaryAccessAuthorizer.All:
                    // Administrator only
                    this.cbSendRequestTo.Sensitive = false;
                    // The single row carries a null authorizer; ValidateParameters skips its null
                    // check when the mode is All, so this row still passes.
                    var iter = this.storeRequestRecipient.AppendValues(UIResources.lblAdministratorOnly, null);
                    this.cbSendRequestTo.SetActiveIter(iter);
                    break;

                case TemporaryAccessAuthorizer.CustomRoles:
                {
                    // Custom
                    var authorizers = new List<Authorizer>();
                    var authorizerIds = TemporaryAccessManager.GetTemporaryAccessCustomAuthorizers(this.loadedConnection, this.linkedConnections);

                    TreeIter iter2;
                    // Same hub-role loading as above, taken when DataSourceManager.IsHub is set
                    // while the data source type is not the hub type.
                    if (DataSourceManager.IsHub && this.Engine.DataSource.DataSourceType != DataSourceType.DaldevelHub)
                    {
                        var list = this.Engine.DataSource.Security.GetHubEntryRoles();
                        list.RemoveAt(list.Count-1);
                        list.ForEach(r =>
                        {
                            this.storeActions.AppendValues(r.Name, r);
                        });
                        if (this.storeActions.GetIterFirst(out iter2))
                        {
                            this.cbAction.SetActiveIter(iter2);
                        }
                    }
                    
                    // Each ID is tried first as a role, then as a user other than the current one;
                    // IDs matching neither are dropped. For IDs {roleA, currentUser, userB}, only
                    // roleA and userB become authorizers.
                    foreach (var id in authorizerIds)
                    {
                        var roleEntity = this.Engine.Context.Role.GetRole(id);
                        if (roleEntity != null)
                        {
                            authorizers.Add(new Authorizer(roleEntity.Display, roleEntity.ID));
                        }
                        else
                        {
                            var user = this.Engine.Context.User.GetUsersList().FirstOrDefault(u => u.ID.ToString().Equals(id) && u.ID != this.Engine.Context.User.UserID);
                            if (user != null)
                            {
                                authorizers.Add(new Authorizer(user.Name, user.ID));
                            }
                        }
                    }

                    // Recipients are listed in order of their display text and the first one is
                    // selected.
                    foreach (var sortedAuthorizer in authorizers.OrderBy(a => a.ToString()))
                    {
                        this.storeRequestRecipient.AppendValues(sortedAuthorizer.ToString(), sortedAuthorizer);
                    }

                    if (this.storeRequestRecipient.GetIterFirst(out iter2))
                    {
                        this.cbSendRequestTo.SetActiveIter(iter2);
                    }
                    break;
                }
            }
        }
        
        #endregion


        #region Event Handlers

        private void OnSendRequestToChange(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnChkSendToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void OnSetCustomTimeFrameToggle(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// Only the end date is adjusted: a start of 14:00 with an end of 13:30 moves the end to
        /// 14:00, while the start never changes.
        /// </summary>
        private void OnDateSelected(object sender, EventArgs args)
        {
            if (this.dtsEndTime.Date < this.dtsStartTime.Date)
            {
                this.dtsEndTime.Date = this.dtsStartTime.Date;
            }
        }
        
        /// <summary>
        /// Each early return leaves the dialog open with nothing changed; a duration row must be
        /// active even when the custom time frame is used.
        /// </summary>
        private void OnSendRequest(object sender, EventArgs args)
        {
            if (!this.ValidateParameters()) {
                return;
            }
            
            if (!this.cbDuration.GetActiveIter(out var durationIter))
            {
                return;
            }
            
            if (!this.cbSendRequestTo.GetActiveIter(out var requestRecipientIter))
            {
                return;
            }
            
            var requestDate = DateTime.UtcNow;
            // With the custom time frame, start and end go as UTC and the duration is 0; without
            // it both dates are null and the duration is the preset's TimeSpan in whole minutes,
            // so a 30-minute preset gives 30.
            var startDate = this.chkSetCustomTimeFrame.Active ? this.dtsStartTime.DateValue.ToUniversalTime() : null as DateTime?;
            var endDate = this.chkSetCustomTimeFrame.Active ? this.dtsEndTime.DateValue.ToUniversalTime() : null as DateTime?;
            var duration = this.chkSetCustomTimeFrame.Active ? 0 : Convert.ToInt32(TemporaryAccessManager.GetTimeSpanFromEnumValue((TemporaryAccessDurationLength)this.cbDuration.Model.GetValue(durationIter, REQUEST_DURATION_VALUE)).TotalMinutes);
            var userMessage = this.txtMessage.Buffer.Text;
            var recipient = string.Empty;

            // The recipient follows the authorizer mode; modes other than All and CustomRoles
            // leave it an empty string.
            switch (TemporaryAccessManager.GetTemporaryAccessAuthorizer(this.loadedConnection, this.Engine))
            {
                case TemporaryAccessAuthorizer.All:
                    // Administrator
                    recipient = "93CEF4C5-B871-45AA-912C-A6C8C6673E62";
                    break;

                case TemporaryAccessAuthorizer.CustomRoles:
                    // Custom
                    if (this.chkSendToAllUserRoles.Active)
                    {
                        // All user roles.
                        recipient = "0E825E9E-5138-454C-A825-7775A8C9772B";
                    }
                    else
                    {
                        // Specific user role.
                        var value = this.storeRequestRecipient.GetValue(requestRecipientIter, REQUEST_RECIPIENT_VALUE) as Authorizer;
                        // A row without an Authorizer gives a null recipient.
                        recipient = value?.ID.ToString();
                    }
                    break;
            }
            
            this.ParentRequest.CreationDate = requestDate;
            this.ParentRequest.RequestedDate = startDate;
            this.ParentRequest.RequestedExpirationDate = endDate;
            this.ParentRequest.RequestedDuration = duration;
            this.ParentRequest.RequestMessage = userMessage;
            this.ParentRequest.RequestedToID = recipient;

            // Read once here because the linked requests below also depend on it.
            var permissionSet = this.PermissionSet;
            // For a hub data source only HubEntryPermission is set, converted from the role in
            // column 1 of the action combo; RequestedAction keeps the value given at construction
            // and the permission set fields stay unset.
            if (this.Engine.DataSource.IsHub)
            {
                this.ParentRequest.HubEntryPermission =
                    DaldevelHubDataSourceManager.ConvertHubEntryRoleToHubEntryPermission(WidgetUtils.GetSelectedValue<HubEntryRole>(cbAction, 1));
            }
            else
            {
                this.ParentRequest.RequestedAction = WidgetUtils.GetSelectedValue<AccessRequestAction>(cbAction);

                this.ParentRequest.RequestedPermissionSetID = permissionSet?.ID;
                ParentRequest.RequestedPermissionSetName = permissionSet?.DisplayName;
            }

            
            // Each child uses SetupCustomSession when a permission set was chosen and RdpShadow
            // otherwise, whatever the parent's action, and copies the parent's dates, duration,
            // message, recipient and permission set.
            foreach (Connection connection in this.linkedConnections)
            {
                var action = (permissionSet != null) ? AccessRequestAction.SetupCustomSession : AccessRequestAction.RdpShadow;
                var linkedRequest = this.InitializeRequest(connection, action, this.ParentRequest.CreationDate, this.ParentRequest.ID);
                linkedRequest.CreationDate = requestDate;
                linkedRequest.RequestedDate = startDate;
                linkedRequest.RequestedExpirationDate = endDate;
                linkedRequest.RequestedDuration = duration;
                linkedRequest.RequestMessage = userMessage;
                linkedRequest.RequestedToID = recipient;
                linkedRequest.RequestedPermissionSetID = ParentRequest.RequestedPermissionSetID;
                linkedRequest.RequestedPermissionSetName = ParentRequest.RequestedPermissionSetName;
                this.LinkedRequests.Add(linkedRequest);
            }

            // The caller gets Ok and can then read ParentRequest and LinkedRequests.
            this.Respond(ResponseType.Ok);
            this.Hide();
        }

        /// <summary>
        /// Handler-shaped overload so widget signals can trigger the same state update.
        /// </summary>
        private void SetControlStates(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        /// <summary>
        /// The preset duration is chosen unless the custom time frame is checked; then the start and
        /// end times show instead.
        /// </summary>
        private void SetControlStates()
        {
            // Every widget in the custom-time size group follows the checkbox, and the preset
            // duration is disabled while it is checked.
            this.sgCustomTime.Widgets.ForEach(widget => widget.Visible = this.chkSetCustomTimeFrame.Active);
            this.cbDuration.Sensitive = !this.chkSetCustomTimeFrame.Active;
        }

        /// <summary>
        /// Returns false silently when no recipient row is active. The error message appears only
        /// when send-to-all is unchecked, the mode is not All, the data source is not a hub and the
        /// active row holds no Authorizer.
        /// </summary>
        private bool ValidateParameters()
        {
            if (!this.cbSendRequestTo.GetActiveIter(out var sendToIter))
            {
                return false;
            }

            var sendToValue = this.cbSendRequestTo.Model.GetValue(sendToIter, REQUEST_RECIPIENT_VALUE) as Authorizer;

            if (!this.chkSendToAllUserRoles.Active && TemporaryAccessManager.GetTemporaryAccessAuthorizer(this.loadedConnection, this.Engine) != TemporaryAccessAuthorizer.All
                && !this.Engine.DataSource.IsHub
                && sendToValue == null)
            {
                UIManager.ShowErrorMessage(MsgResources.YouMustChooseAnAuthorizer);
                return false;
            }
            
            return true;
        }

        #endregion

        /// <summary>
        /// Applies to one widget the same visibility rule SetControlStates applies to the whole
        /// size group.
        /// </summary>
        private void SetCustomTimeWidget(Widget w)
        {
            w.Visible = chkSetCustomTimeFrame.Active;
        }
    }
}
