/*
 * Edits the host and password of an AnyDesk add-on connection. The constructor wraps the builder's
 * password widgets in a visibility toggle, a password entry and a strength meter. It then loads
 * Connection.AddOn into the fields and sets their sensitivity from the repository and data-source
 * settings. SaveInConnection requires a host unless the host repository is used, and then writes
 * both values back.
 */
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using RemoteDesktopManager.AddOn;
using System;

namespace Client.Views.Connections.ConnectionSettings.AddOn
{
    [EditorForAddOnAttribute(typeof(AnyDeskAddOnDescriptor))]
    public class AnyDeskConnectionSettingsView : BaseConnectionSettingsView
    {
        #region Fields

        [Builder.Object] readonly Label lblHost;
        [Builder.Object] readonly Label lblPassword;
        [Builder.Object] readonly Entry txtHostName;
        readonly PasswordEntry txtPassword;

        #endregion

        #region Constructors

        public AnyDeskConnectionSettingsView(Connection connection) : base(connection, ConnectionEditMode.None)
        {
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword"));
            // The password entry is bound to the reveal button and the connection. The strength
            // entry on the next line takes this instance, so it has to be created first.
            this.txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), (Button) Builder.GetObject("butRevealPassword")) {TouchConnection = connection};
            new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordStrength"), this.txtPassword);
            LoadSettings();
            SetControlStates();
        }

        #endregion

        #region Base Class Overrides

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // With the host repository in use, an empty host is accepted. Otherwise the error is
            // shown on txtHostName and nothing is written.
            if (!UseHostRepository && string.IsNullOrEmpty(txtHostName.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, this.txtHostName);
                return false;
            }

            connectionToSave.AddOn.Host = txtHostName.Text;
            connectionToSave.AddOn.Password = txtPassword.Password;

            return true;
        }

        #endregion

        #region Private Methods

        private void LoadSettings()
        {
            txtHostName.Text = Connection.AddOn.Host;
            txtPassword.Password = Connection.AddOn.Password;
            SetControlStates();
        }

        private void SetControlStates()
        {
            txtHostName.Sensitive = !UseHostRepository;
            lblHost.Sensitive = txtHostName.Sensitive;

            // The password can be edited only when credentials do not come from a repository and
            // the data source allows shared passwords. Each label mirrors the sensitivity of its
            // field.
            txtPassword.Sensitive = !UseCredentialRepository && !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            lblPassword.Sensitive = txtPassword.Sensitive;
        }

        #endregion
    }
}
