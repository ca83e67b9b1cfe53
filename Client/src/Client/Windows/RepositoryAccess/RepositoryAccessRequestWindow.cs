/*
 * Runs a modal dialog in which the current user asks for access to a repository, and turns the
 * choices into a pending access request. The constructor connects the builder widgets and fills
 * them in order: the repository name, the duration presets, a default custom range of now to
 * thirty minutes later and, on hub data sources only, the owner and hub role lists. Both date
 * selectors share one handler that keeps the end from falling before the start. Sending builds a
 * new RepositoryAccessRequestEntity, stores it in VaultAccessRequest, answers Ok and hides the
 * dialog, so whoever shows the dialog reads the request from that property.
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
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Windows.RepositoryAccess
{
    public partial class RepositoryAccessRequestWindow : BaseModalDialog
    {
        #region Widgets

        [UI] private readonly Entry txtName = null;
        
        [UI] private readonly ComboBox cbOwner = null;

        [UI] private readonly ComboBox cbDuration = null;

        [UI] private readonly CheckButton chkSetCustomTimeFrame = null;
        
        [UI] private readonly ComboBox cbHubRoles = null;

        [UI] private readonly ListStore storeHubRoles = null;
        
        [UI] private readonly TextView txtMessage = null;
        
        [UI] private readonly SizeGroup sgOwner = null;

        [UI] private readonly SizeGroup sgDuration = null;

        [UI] private readonly SizeGroup sgCustomTime = null;

        [UI] private readonly SizeGroup sgRoles = null;

        #endregion

        private readonly DateTimeSelector dtsStartTime;
        private readonly DateTimeSelector dtsEndTime;

        private readonly RepositoryAccessRequestType accessRequestType;
        
        private readonly RepositoryEntity accessRequestVault;

        public RepositoryAccessRequestWindow(RepositoryEntity vault, RepositoryAccessRequestType accessRequestType) : this(vault, accessRequestType, BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// The [UI] fields stay null until Autoconnect fills them from the builder, so it must run
        /// before anything touches a widget.
        /// </summary>
        private RepositoryAccessRequestWindow(RepositoryEntity vault, RepositoryAccessRequestType accessRequestType, Builder builder) : base(EngineCurrencyManager.CurrentUIEngine, builder.GetRawOwnedObject("RepositoryAccessRequestWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.dtsStartTime = new DateTimeSelector(builder.GetRawOwnedObject("dtsStartTime")) { SelectTime = true };
			this.dtsEndTime = new DateTimeSelector(builder.GetRawOwnedObject("dtsEndTime")) { SelectTime = true };
			// One handler serves both selectors, so moving either the start or the end reruns the
			// same range check.
			dtsStartTime.OnDateSelected += OnDateSelected;
            dtsEndTime.OnDateSelected += OnDateSelected;
            this.accessRequestVault = vault;
            this.accessRequestType = accessRequestType;

            txtName.Text = accessRequestVault.Name;
            
            // The shortest preset is chosen first, so a preset request always asks for some length
            // of time.
            WidgetUtils.PopulateLocalized<TemporaryAccessDurationLength>(cbDuration, (value) => value == TemporaryAccessDurationLength.Minute30);

            // The custom range starts at thirty minutes, the same length as the preselected
            // preset.
            dtsStartTime.Date = DateTime.Now;
            dtsEndTime.Date = DateTime.Now.AddMinutes(30);
            
            LoadOwners();
            LoadHubRoles();
            SetControlStates();
        }

        public RepositoryAccessRequestEntity VaultAccessRequest { get; set; }

        private void LoadOwners()
        {
            // Owners are listed only for hub data sources; otherwise the owner combo stays empty.
            if (!DataSourceManager.IsHub)
                return;
            
            List<Authorizer> owners = new List<Authorizer>();

            // Each stored ID is tried first as a role and then as a user, and a match on a role
            // skips the user lookup.
            foreach (var id in accessRequestVault.RepositorySettings.VaultOwnerUsersAndRolesIDs)
            {
                var role = Engine.Context.Role.GetRole(id);

                if (role != null)
                {
                    owners.Add(new Authorizer(role.Display, role.ID));
                    continue;
                }
                
                // User IDs are compared as strings against the stored ID, and the signed-in user
                // is left out so they are never offered as the owner of their own request.
                var user = Engine.Context.User.GetUsersList(false).FirstOrDefault(u => string.Equals(u.ID.ToString(), id) && u.ID != Engine.Context.User.UserID);

                if (user != null)
                {
                    owners.Add(new Authorizer(user.Name, user.ID));
                }
            }
            
            // Owners are sorted by the Authorizer's string form, whether they came from a role or
            // a user.
            foreach (var owner in owners.OrderBy(a => a.ToString()))
            {
                WidgetUtils.AppendValues(cbOwner.Model, owner.Name, owner);
            }

            // The first owner is preselected whenever the list has any entries.
            if (cbOwner.Model.GetIterFirst(out var iter))
            {
                cbOwner.SetActiveIter(iter);
            }
        }

        private void LoadHubRoles()
        {
            if (!DataSourceManager.IsHub)
                return;

            foreach (HubVaultRole hubRole in EngineCurrencyManager.CurrentUIEngine.DataSource.Security.GetHubVaultRoles())
            {
                storeHubRoles.AppendValues(hubRole.Name, hubRole);
            }

            if (storeHubRoles.GetIterFirst(out var iter))
            {
                cbHubRoles.SetActiveIter(iter);
            }
        }

        /// <summary>
        /// For example, if the start is 14:00 and the end is moved to 13:30, the end is reset to
        /// 14:00. Moving the start past the end also pulls the end forward to the start.
        /// </summary>
        private void OnDateSelected(object sender, EventArgs args)
        {
            if (dtsEndTime.Date < dtsStartTime.Date)
            {
                dtsEndTime.Date = dtsStartTime.Date;
            }
        }

        private void OnSetCustomTimeFrame(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnSendRequest(object sender, EventArgs args)
        {
            DateTime creationDate = DateTime.UtcNow;
            // Without a custom time frame the start is null, so the request carries only a length
            // and no start.
            DateTime? startTime = chkSetCustomTimeFrame.Active == false ? null : dtsStartTime.DateValue.ToUniversalTime();
            string message = txtMessage.Buffer.Text;

            // For a preset, the duration is the preset's time span in whole minutes, so Minute30
            // gives 30. For a custom frame it is the end minus the start, both in UTC, so 10:00 to
            // 11:30 gives 90, and it falls back to 0 if there is no end date.
            VaultAccessRequest = new RepositoryAccessRequestEntity
            {
                ID = Guid.NewGuid().ToString(),
                VaultName = accessRequestVault.Name,
                RepositoryID = accessRequestVault.ID.ToString(),
                AccessRequestType = accessRequestType,
                RequestMessage = message,
                RequestedDate = startTime,
                RequestedDuration = chkSetCustomTimeFrame.Active == false ? Convert.ToInt32(TemporaryAccessManager.GetTimeSpanFromEnumValue(cbDuration.GetSelectedValue<TemporaryAccessDurationLength>()).TotalMinutes) : Convert.ToInt32((dtsEndTime.Date?.ToUniversalTime() - startTime)?.TotalMinutes ?? 0),
                RequestedUserID = Engine.Context.UserInfoID,
                RequestedUserName = SecurityManager.CurrentWindowsUserName,
                RequestedLoggedUserName = Engine.Context.User.CurrentLoggedUserName,
                Status = AccessRequestStatus.PENDING,
                CreationDate = creationDate,
                AuthorizedUserID = cbOwner.GetSelectedValue<Authorizer>()?.ID.ToString()
            };
            
            // On a hub, the selected hub role becomes the permission being requested.
            if (DataSourceManager.IsHub)
            {
                VaultAccessRequest.HubVaultPermission =
                    DaldevelHubDataSourceManager.ConvertHubVaultRoleToHubEntryPermission(cbHubRoles.GetSelectedValue<HubVaultRole>());
            }
            
			// The Ok response comes before the dialog hides, so VaultAccessRequest is already set
			// when the caller sees Ok.
			Respond(ResponseType.Ok);
			Hide();
        }
    }
}
