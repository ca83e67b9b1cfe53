/*
 * Runs a modal dialog in which an approver answers a repository access request with a status fixed
 * when the dialog is created. The constructor shows the request's type, message, requester and
 * creation time, fills the PAM role choices, and on hub data sources fills the hub roles with the
 * requested one preselected. Sending calls SaveRequestParameters, which writes the status, the
 * reply message, the approver's identity, the UTC time and, on a hub, the chosen hub permission
 * directly onto the same Request object. It also sets PamRoleToGrant for the code that opened the
 * dialog.
 */
using System;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Server.Managers.Pam.Enums;
using Gtk;

namespace Client.Windows.RepositoryAccess
{
    public class RepositoryAccessResponseWindow : BaseModalDialog
    {
        /// <summary>
        /// The UI engine is captured once, when the window is created, and is used for both the
        /// role lookup and the approver's identity.
        /// </summary>
        readonly ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;

        #region Widgets
        [UI] private readonly Button butSendResponse = null;
        [UI] private readonly Entry txtRequestedBy = null;
        [UI] private readonly Label lblPermissions = null;
        [UI] private readonly Entry txtRoleName = null;
        [UI] private readonly Entry txtType = null;
        [UI] private readonly Entry txtRequestedOn = null;
        [UI] private readonly TextView txtMessageRequest = null;
        [UI] private readonly Label lblRole = null;
        [UI] private readonly ComboBox cbPamRole = null;
        [UI] private readonly Label lblPermissions1 = null;
        [UI] private readonly ComboBox cbHubRoles = null;
        [UI] private readonly ListStore storeHubRoles = null;
        [UI] private readonly TextView txtMessageResponse = null;
        #endregion



        public RepositoryAccessResponseWindow(RepositoryAccessRequestEntity request, AccessRequestStatus status) : this(request, status, BuilderHelper.CreateBuilder()) { }

        private RepositoryAccessResponseWindow(RepositoryAccessRequestEntity request, AccessRequestStatus status, Builder builder) : base(builder.GetRawOwnedObject("RepositoryAccessResponseWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
            Request = request;
            Status = status;

            LoadRequestInfo();

            // RDM_PAM_ROLE_SERVER_NONE is preselected, so PamRoleToGrant gets that value whenever
            // the approver leaves the combo unchanged or it is hidden.
            WidgetUtils.PopulateLocalized(cbPamRole, value => value == PamRoleType.RDM_PAM_ROLE_SERVER_NONE, new[] { default(PamRoleType) });


            LoadHubRoles();

            SetControlStates();
        }

        public RepositoryAccessRequestEntity Request { get; }

        public PamRoleType PamRoleToGrant { get; set; }

        private AccessRequestStatus Status { get; }

        private void LoadRequestInfo()
        {
            txtType.Text = LocalizationManager.GetEnumText(Request.AccessRequestType);
            txtMessageRequest.Buffer.Text = Request.RequestMessage;
            txtRequestedBy.Text = Request.RequestedLoggedUserName;
            txtRequestedOn.Text = FormatManager.FormatDateTime(Request.LocalCreationDate);
        }

        private void LoadHubRoles()
        {
            if (!DataSourceManager.IsHub)
                return;

            foreach (HubVaultRole hubRole in engine.DataSource.Security.GetHubVaultRoles())
            {
                var iter = storeHubRoles.AppendValues(hubRole.Name, hubRole);
                // Only the role whose Id matches the request's RoleId is selected and named in
                // txtRoleName. If no role matches, both stay empty. On a hub,
                // Request.HubVaultPermission is read here, so it must be set.
                if (hubRole.Id == Request.HubVaultPermission.RoleId)
                {
                    cbHubRoles.SetActiveIter(iter);
                    txtRoleName.Text = hubRole.Name;
                }
            }
        }

        private void SaveRequestParameters()
        {
            // The PAM role is read whether or not its combo is visible.
            PamRoleToGrant = cbPamRole.GetSelectedValue<PamRoleType>();
            // These assignments overwrite fields on the request passed in rather than on a copy,
            // so the caller's object carries the response.
            Request.Status = Status;
            Request.AuthorizationMessage = txtMessageResponse.Buffer.Text;
            Request.AuthorizedUserID = engine.Context.UserInfoID;
            Request.AuthorizedUserName = SecurityManager.CurrentWindowsUserName;
            Request.AuthorizedLoggedUserName = engine.Context.User.CurrentLoggedUserName;
            Request.AuthorizationDate = DateTime.UtcNow;

            if (DataSourceManager.IsHub)
            {
                // The approver's chosen hub role replaces the permission the requester asked for.
                Request.HubVaultPermission =
                    DaldevelHubDataSourceManager.ConvertHubVaultRoleToHubEntryPermission(cbHubRoles.GetSelectedValue<HubVaultRole>());
            }
        }

        private void SetControlStates()
        {
            // The PAM role choice appears only when a server request is being accepted.
            lblRole.Visible =
            cbPamRole.Visible =
                Request.AccessRequestVaultType == RepositoryAccessRequestVaultType.SERVER && Status == AccessRequestStatus.ACCEPTED;

            lblPermissions.Visible =
            txtRoleName.Visible =
            lblPermissions1.Visible =
            cbHubRoles.Visible = DataSourceManager.IsHub;
        }

        private void OnSendResponse(object sender, EventArgs args)
        {
            // Sending only saves the parameters. Nothing in this handler closes the dialog or
            // sends a response code.
            SaveRequestParameters();
        }
    }
}
