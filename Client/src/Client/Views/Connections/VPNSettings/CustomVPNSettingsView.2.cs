/*
 * Edits a custom VPN that runs a chosen executable with open and close arguments. LoadInControls
 * copies the connection's VPN host, credentials, arguments, wait interval and taskkill flag into
 * the controls, and SaveInConnection validates the input and writes the same fields back. The
 * constructor wraps the raw password widgets in a PasswordEntry with a visibility toggle and a
 * strength indicator. It then disables host, password or credential input when the host
 * repository, the data source's shared-password setting or the credential repository applies. Two
 * button handlers fill the executable path from a file picker and the password from the generator.
 */
using Client.Core.Views.Controls;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using System.IO;

namespace Client.Views.Connections.VPNSettings
{
    [EditorForTypeDescriptor(typeof(CustomVPNTypeDescriptor))]
    public class CustomVPNSettingsView : BaseVPNSettingsView
    {
		[Builder.Object] private readonly Entry txtHost;

		[Builder.Object] private readonly Entry txtExecutableFileName;

		[Builder.Object] private readonly Button butApplication;

		[Builder.Object] private readonly Entry txtOpenArguments;

		[Builder.Object] private readonly Entry txtCloseArguments;

		[Builder.Object] private readonly SpinButton sbWaitInterval;

		[Builder.Object] private readonly CheckButton chkRun64BitsMode;

		[Builder.Object] private readonly CheckButton chkWaitForExit;

		[Builder.Object] private readonly CheckButton chkRunInBackground;

		[Builder.Object] private readonly CheckButton chkUseTaskkillToClose;

		[Builder.Object] private readonly Box boxCredentials;

		[Builder.Object] private readonly Entry txtUserName;

		[Builder.Object] private readonly Entry txtDomain;

		private readonly PasswordEntry txtPassword;

        public CustomVPNSettingsView(Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            // txtPassword is not builder-bound: it wraps the raw entry and visibility button, and
            // the strength entry on the next line is attached to it without being kept in a field.
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility")));
            new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordQuality"), txtPassword);

            txtHost.Sensitive = !this.UseHostRepository;
            txtPassword.Sensitive = !Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSourceSettings.DisableSharedPassword;
            boxCredentials.Sensitive = !UseCredentialRepository;
        }

        #region IBaseVPNSettingsView

        public override VPNApplication Application { get { return VPNApplication.Custom; } }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // All three checks run before any field is written, so a failed save shows one
            // validation message and leaves connectionToSave unchanged. The host is required only
            // when it does not come from the host repository, and the executable must exist on
            // disk.
            if (!UseHostRepository && string.IsNullOrEmpty(txtHost.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(txtExecutableFileName.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheFilenameIsRequired);
                return false;
            }

            if (!File.Exists(txtExecutableFileName.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.UnableToFindExecutable);
                return false;
            }

            connectionToSave.VPN.Domain = txtDomain.Text;
            connectionToSave.VPN.UserName = txtUserName.Text;
            connectionToSave.VPN.Password = txtPassword.Password;

            connectionToSave.VPN.OpenArguments = txtOpenArguments.Text;
            connectionToSave.VPN.CloseArguments = txtCloseArguments.Text;
            connectionToSave.VPN.ExecutableFileName = txtExecutableFileName.Text;
            // The host text is stored as the VPN Name, and LoadInControls reads it back from the
            // same property.
            connectionToSave.VPN.Name = txtHost.Text;

            connectionToSave.VPN.WaitInterval = (int)sbWaitInterval.ValueAsInt;

            connectionToSave.VPN.UseTaskkillToClose = chkUseTaskkillToClose.Active;

            return true;
        }

        public override void LoadInControls(Connection connection)
        {
            txtDomain.Text = connection.VPN.Domain;
            txtUserName.Text = connection.VPN.UserName;
            txtPassword.Password = connection.VPN.Password;

            txtOpenArguments.Text = connection.VPN.OpenArguments;
            txtCloseArguments.Text = connection.VPN.CloseArguments;
            txtExecutableFileName.Text = connection.VPN.ExecutableFileName;
            txtHost.Text = connection.VPN.Name;

            sbWaitInterval.Value = connection.VPN.WaitInterval;

            chkUseTaskkillToClose.Active = connection.VPN.UseTaskkillToClose;
        }
        #endregion IBaseVPNSettingsView

        private void OnApplicationClick(object sender, System.EventArgs args)
        {
            UIManager.ShowOpenPanel(FilterConsts.NO_EXTENSION_FILTER, false, (files) =>
            {
                // Only the first selected path is used; a null or empty result, as on cancel,
                // leaves the current path in place.
                if (files != null && !files.IsEmpty())
                {
                    txtExecutableFileName.Text = files[0];
                }
            }, txtExecutableFileName.Text);
        }

        private void OnPasswordGenerator(object sender, System.EventArgs args)
        {
            var pwd = UIManager.ShowPasswordGenerator(true);
            // A null or empty result from the generator keeps the existing password.
            if (string.IsNullOrEmpty(pwd))
            {
                return;
            }
            txtPassword.Password = pwd;
        }
    }
}
