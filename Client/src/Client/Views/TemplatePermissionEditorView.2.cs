/*
 * Edits one security role right of a connection's template: an override choice and, for the Custom
 * override, a list of roles. The roles array is held in a field. LoadPermissionInControls fills it
 * and the combo from the template, OnBrowse replaces it from a browser window, and
 * SavePermissionFromControls writes it back with the selected override. The roles link is shown
 * only while Custom is selected, kept up to date by the combo's Changed handler.
 */
using System;
using Client.Views.Extensions;
using Client.Helpers;
using Client.Utils;
using Client.Windows;
using Gtk;
using SecurityRoleOverride = Daldevel.Hub.Interoperability.Common.SecurityRoleOverride;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

using Daldevel.RemoteDesktopManager.Properties;
namespace Client.Views
{
    public class TemplatePermissionEditorView : Grid
    {
        [UI] private readonly LinkButton lblRoles = null;
        [UI] private readonly Label lblValue = null;
        [UI] private readonly ComboBox cbSecurityRoleOverride = null;
        
        /// <summary>
        /// Taken once at construction; the browser window and the role label both use this engine.
        /// </summary>
        private readonly ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;
        private SecurityRoleRight roleRight;
        private bool loading;
        private string[] roles;
        
        public TemplatePermissionEditorView(SecurityRoleRight roleRight)
            : this(roleRight, BuilderHelper.CreateBuilder())
        {
        }
        
        private TemplatePermissionEditorView(SecurityRoleRight roleRight, Builder builder)
            : base(BuilderHelper.GetRootWidget(builder))
        {
            builder.Autoconnect(this);
            Helpers.BuilderHelper.Translate(this);

            // Keeps the roles link's visibility in step with every change of the combo, including
            // the change made while it is populated on load.
            cbSecurityRoleOverride.Changed += delegate
            {
                SetControlStates();
            };

            lblRoles.Clicked += OnBrowse;

            RoleRight = roleRight;
        }

        private SecurityRoleOverride CurrentOverride => WidgetUtils.GetSelectedValue<SecurityRoleOverride>(cbSecurityRoleOverride);

        public SecurityRoleRight RoleRight
        {
            get => roleRight;
            set
            {
                roleRight = value;
                // Setting the right also relabels the view with the right's localized name.
                lblValue.Text = LocalizationManager.GetEnumText(value);
            }
        }

        public bool CanSaveFromControls()
        {
            // Only Custom requires roles; a null or empty array fails. The right's name is
            // appended in brackets so the user can tell which right failed. Other overrides pass
            // with no roles.
            if (CurrentOverride == SecurityRoleOverride.Custom && ArrayUtils.IsNullOrEmpty(roles))
            {
                UIService.ShowValidationMessage(MsgResources.SelectRoleOrUserForCustomSecurity + " [" + LocalizationManager.GetEnumText(RoleRight) + "]");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Shows the template's permission for this right: its override and its roles.
        /// </summary>
        public void LoadPermissionInControls(Connection connection)
        {
            // A null connection leaves the controls empty.
            if (connection is null)
            {
                ResetControls();
                return;
            }

            var permission = connection.Template.GetPermissions(RoleRight);
            roles = permission.Roles;
            // The override choices are filled here, with the stored one active.
            (cbSecurityRoleOverride.Model as ListStore)?.Clear();
            cbSecurityRoleOverride.PopulateLocalized<SecurityRoleOverride>(value => value == permission.Override);
            RefreshRoleLabel();
            SetControlStates();
        }

        public void SavePermissionFromControls(Connection connection)
        {
            if (connection is null)
                return;

            // The roles are saved even when the override is not Custom.
            var permission = new PermissionSecurityRoleInfo(RoleRight)
            {
                Roles = roles,
                Override = CurrentOverride,
            };

            connection.Template.SetPermissions(permission);
        }

        private void SetControlStates()
        {
            lblRoles.Visible = CurrentOverride == SecurityRoleOverride.Custom;
        }

        private void RefreshRoleLabel() 
        { 
            this.lblRoles.Label = engine.Context.Role.FormatRoles(this.roles);
        }
        
        private void ResetControls()
        {
            this.lblRoles.Label = string.Empty;
            // The roles field keeps its previous value; only the widgets are cleared.
            WidgetUtils.SelectNone(this.cbSecurityRoleOverride);
        }

        private void OnBrowse(object sender, EventArgs args)
        {
            // The using declaration disposes the window when the method returns, on both the OK
            // and cancel paths.
            using var browser = new SecurityRoleBrowserWindow(this.engine, null, null)
            {
                Role = LocalizationManager.GetEnumText(this.RoleRight)
            };
            
            browser.LoadUserRolesToSelection(roles);

            // Any response other than OK leaves the roles unchanged.
            if (browser.Run() != (int)ResponseType.Ok)
                return;

            roles = browser.Roles;
            RefreshRoleLabel();
            SetControlStates();
        }
    }
}
