/*
 * Edits a connection's iLO settings: URL, credentials, browser, version, auto-submit flag and
 * optional login-form element IDs. The constructor wraps the raw password entry and sets up both
 * enum combo boxes before LoadConnection copies the stored values into the widgets.
 * SaveInConnection checks the URL in creation mode, then copies the widgets back into
 * connection.ILO. ConfigureILO5TextBox shows default element IDs as placeholder hints when the
 * selected version is iLO5.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections
{
    [EditorForTypeDescriptor(typeof(ILOConnectionTypeDescriptor))]
    public class ILOConnectionSettingsView : BaseConnectionSettingsView
    {
        #region Widgets

        [UI] private readonly Label lblUrl;
        [UI] private readonly Label lblWebBrowser;
        [UI] private readonly ComboBox cbBrowser;
        [UI] private readonly ComboBox cbVersion;
        [UI] private readonly Entry txtUrl;
        [UI] private readonly Entry txtUsername;
        [UI] private readonly Entry txtDomain;
        [UI] private readonly Entry _txtPassword;
        [UI] private readonly Box boxPasswordControls;
        [UI] private readonly PasswordStrength txtPasswordStrength;
        [UI] private readonly CheckButton chkAutoSubmit;
        [UI] private readonly Entry txtFormID;
        [UI] private readonly Entry txtUsernameID;
        [UI] private readonly Entry txtPasswordID;
        [UI] private readonly Entry txtLoginButtonID;

        /// <summary>
        /// Wraps _txtPassword and its button box; all password reads and writes in this view go
        /// through this wrapper.
        /// </summary>
        private Controls.PasswordEntry txtPassword;

        #endregion

        #region Constructors

        public ILOConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode)
            : base(engine, connection, connectionEditMode)
        {
            #region Init

            // The wrapper must exist before the strength meter is linked to it and before
            // LoadConnection sets the password.
            txtPassword = new Controls.PasswordEntry(_txtPassword.Handle, new Controls.PasswordbuttonBox(boxPasswordControls.Handle, null, null, null));
            txtPasswordStrength.PasswordEntry = txtPassword;

            // Both combos are set up as enum combos before LoadConnection fills them.
            new Controls.EnumComboBox(cbBrowser.Handle);
            new Controls.EnumComboBox(cbVersion.Handle);

            LoadConnection(connection);

            #endregion
        }

        #endregion

        #region Functions

        public override bool SaveInConnection(Connection connection)
        {
            // Any type other than ILO clears only the URL and saves without validation. The
            // other ILO fields keep their previous values.
            if (connection.ConnectionType != ConnectionType.ILO)
            {
                connection.ILO.Url = string.Empty;
                return true;
            }
            
            // URL checks run only in creation mode. An empty URL is reported against txtUrl first;
            // otherwise the format check shows its own message and blocks the save.
            if (ConnectionEditMode == ConnectionEditMode.Creation && string.IsNullOrEmpty(txtUrl.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheUrlIsRequired, txtUrl);
                return false;
            }
            

            if (ConnectionEditMode == ConnectionEditMode.Creation && ! ValidationHelper.IsValidWebUrlWithMessage(txtUrl.Text))
            {
                return false;
            }

            // Version and browser are taken from the current combo selections.
            connection.ILO.Version = WidgetUtils.GetSelectedValue<ILOVersion>(cbVersion);
            connection.ILO.AutoSubmit = chkAutoSubmit.Active;
            // Only the user name is trimmed; domain, password, URL and override IDs are saved as
            // typed.
            connection.ILO.UserName = txtUsername.Text.Trim();
            connection.ILO.Domain = txtDomain.Text;
            connection.ILO.Password = txtPassword.Password;
            connection.ILO.Url = txtUrl.Text;
            connection.ILO.WebBrowserApplication = WidgetUtils.GetSelectedValue<WebBrowserApplication>(cbBrowser);
            // The browser extension flag is switched off on every ILO save, whatever its earlier
            // value.
            connection.ILO.EnableWebBrowserExtension = false;
            
            // Placeholders set by ConfigureILO5TextBox are hints only, so an empty field saves as
            // its empty Text, not the iLO5 default.
            connection.ILO.OverrideFormId = txtFormID.Text;
            connection.ILO.OverrideUsernameControlId = txtUsernameID.Text;
            connection.ILO.OverridePasswordControlId = txtPasswordID.Text;
            connection.ILO.OverrideSubmitControlId = txtLoginButtonID.Text;

            return true;
        }

        private void LoadConnection(Connection connection)
        {
            // Each predicate marks the entry equal to the stored value as selected. The combos
            // must be filled before ConfigureILO5TextBox reads the version.
            WidgetUtils.PopulateLocalized<WebBrowserApplication>(cbBrowser, value => value == connection.ILO.WebBrowserApplication);
            WidgetUtils.PopulateLocalized<ILOVersion>(cbVersion, value => value == connection.ILO.Version);
            
            txtUrl.Text = connection.ILO.Url;
            txtUsername.Text = connection.ILO.UserName;
            txtDomain.Text = connection.ILO.Domain;
            txtPassword.Password = connection.ILO.Password;
            chkAutoSubmit.Active = connection.ILO.AutoSubmit;
            
            txtFormID.Text = connection.ILO.OverrideFormId;
            txtUsernameID.Text = connection.ILO.OverrideUsernameControlId;
            txtPasswordID.Text = connection.ILO.OverridePasswordControlId;
            txtLoginButtonID.Text = connection.ILO.OverrideSubmitControlId;
            
            ConfigureILO5TextBox();
        }
        
        
        /// <summary>
        /// Reads the version from the combo, not from the connection. iLO5 gets default element IDs
        /// as placeholders; any other version clears them.
        /// </summary>
        void ConfigureILO5TextBox()
        {
            var version = WidgetUtils.GetSelectedValue<ILOVersion>(cbVersion);
            txtFormID.PlaceholderText = version == ILOVersion.iLO5 ? "login-form" : string.Empty;
            txtUsernameID.PlaceholderText = version == ILOVersion.iLO5 ? "username" : string.Empty;
            txtPasswordID.PlaceholderText = version == ILOVersion.iLO5 ? "password" : string.Empty;
            txtLoginButtonID.PlaceholderText = version == ILOVersion.iLO5 ? "login-form__submit" : string.Empty;
        }

        #endregion
    }
}
