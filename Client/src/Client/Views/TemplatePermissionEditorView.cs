/*
 * Edits one template permission. It shows the permission right's localized name, an override
 * choice, and a link for choosing roles. Changing the combo box shows the roles link only when
 * Custom is selected, and the link opens a role browser that fills the roles array.
 * CanSaveFromControls rejects Custom with no roles, and SavePermissionFromControls writes the
 * right, the roles and the override into the connection's template.
 */
using System;
using Client.Helpers;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Client.Utils;

namespace Client.Views
{
    public class TemplatePermissionEditorView : Grid
    {
        [UI] private readonly LinkButton lblRoles;
        [UI] private readonly Label lblValue;
        [UI] private readonly ComboBox cbSecurityRoleOverride;

        private SecurityRoleRight roleRight;
        private bool loading;
        private string[] roles;
        /// <summary>
        /// Captured once per instance from the current UI engine and used both for formatting roles
        /// and for the browser window.
        /// </summary>
        readonly ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;

        public TemplatePermissionEditorView(SecurityRoleRight roleRight) : this(roleRight, BuilderHelper.CreateBuilder())
        {
        }

        private TemplatePermissionEditorView(SecurityRoleRight roleRight, Builder builder) : base(BuilderHelper.GetRootWidget(builder))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            cbSecurityRoleOverride.Changed += (_, _) =>
            {
                SetControlStates();
            };
            lblRoles.Clicked += OnBrowse;
            // Goes through the setter so the value label shows the right's localized name right
            // away.
            RoleRight = roleRight;
        }

        private SecurityRoleOverride CurrentOverride => cbSecurityRoleOverride.GetSelectedValue<SecurityRoleOverride>();

        public SecurityRoleRight RoleRight
        {
            get => roleRight;
            set
            {
                roleRight = value;
                lblValue.Text = LocalizationManager.GetEnumText(value);
            }
        }

        public bool CanSaveFromControls()
        {
            // Roles stay null until the browser returns OK, so choosing Custom without browsing
            // fails here.
            if (CurrentOverride == SecurityRoleOverride.Custom && roles.IsNullOrEmpty())
            {
                UIService.ShowValidationMessage(MsgResources.SelectRoleOrUserForCustomSecurity + " [" + LocalizationManager.GetEnumText(RoleRight) + "]");
                return false;
            }
            return true;
        }
        public void SavePermissionFromControls(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            // Roles are stored with any override, not only Custom.
            var permission = new PermissionSecurityRoleInfo(RoleRight)
            {
                Roles = roles,
                Override = CurrentOverride
            };

            connection.Template.SetPermissions(permission);
        }

        private void SetControlStates()
        {
            lblRoles.Visible = CurrentOverride == SecurityRoleOverride.Custom;
        }

        private void RefreshRoleLabel()
        {
            lblRoles.Label = engine.Context.Role.FormatRoles(roles);
        }

        private void ResetControls()
        {
            lblRoles.Label = string.Empty;
            cbSecurityRoleOverride.SelectNone();
        }


        /// <summary>
        /// The browser opens with the current roles preselected; any result other than OK leaves
        /// the roles as they were, and the window is disposed either way.
        /// </summary>
        private void OnBrowse(object sender, EventArgs args)
        {
            using var window = new SecurityRoleBrowserWindow(engine, false);
            window.Role = LocalizationManager.GetEnumText(RoleRight);
            window.LoadUserRolesToSelection(roles);
            if (window.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            roles = window.Roles;
            RefreshRoleLabel();
            SetControlStates();
        }
    }
}
