/*
 * Edits a custom VPN that runs an executable: host, executable path, open and close arguments,
 * wait interval, taskkill flag and credentials. LoadInControls copies Connection.VPN into the
 * widgets, and SaveInConnection checks the host and executable before copying the values back. The
 * constructor only wires the password widgets and sets which controls are enabled.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Views.Connections.VPNSettings
{
    [EditorForTypeDescriptor(typeof(CustomVPNTypeDescriptor))]
    public class CustomVPNSettingsView : BaseVPNSettingsView
    {
#pragma warning disable 169, 649
        [Gtk.Builder.Object] private readonly Gtk.Entry txtHost;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtExecutableFileName;
        [Gtk.Builder.Object] private readonly Gtk.Button butApplication;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtOpenArguments;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtCloseArguments;
        [Gtk.Builder.Object] private readonly Gtk.SpinButton sbWaitInterval;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkRun64BitsMode;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkWaitForExit;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkRunInBackground;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkUseTaskkillToClose;
        [Gtk.Builder.Object] private readonly Gtk.Box boxCredentials;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtUserName;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtDomain;
        [Gtk.Builder.Object] private readonly PasswordStrength txtPasswordQuality;
#pragma warning restore 169, 649
        /// <summary>
        /// Built in the constructor by wrapping two raw builder objects, the entry and its
        /// visibility button, so it has no Gtk.Builder.Object attribute.
        /// </summary>
        private readonly PasswordEntry txtPassword;

        public CustomVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(connection, connectionEditMode)
        {
            txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(Builder.GetRawOwnedObject("butPasswordVisibility")));
            // Hands the strength widget the wrapped entry, so it has to follow the line above that
            // creates it.
            txtPasswordQuality.PasswordEntry = txtPassword;
            // These sensitivities are set once, from values read during construction; nothing in
            // this class reapplies them if UseHostRepository, UseCredentialRepository or the data
            // source setting change later.
            txtHost.Sensitive = !UseHostRepository;
            txtPassword.Sensitive = !ConnectionManager.DataSourceSettings.DisableSharedPassword;
            boxCredentials.Sensitive = !UseCredentialRepository;
        }

        public override VPNApplication Application => VPNApplication.CustomVPN;

        /// <summary>
        /// The checks run in order, and the first failure shows its message and returns false
        /// before any field is written, so a rejected save leaves connectionToSave unchanged. The
        /// host is required only when no host repository is used, and the executable must be given
        /// and must exist on disk.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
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
            // The host text is stored in VPN.Name, which LoadInControls reads back into txtHost.
            connectionToSave.VPN.Name = txtHost.Text;
            connectionToSave.VPN.WaitInterval = sbWaitInterval.ValueAsInt;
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

        #region Event

        private void OnApplicationClick(object sender, EventArgs args)
        {
            // Only the first selected file is used; a null or empty result keeps the current path,
            // which is also passed to the panel.
            UIManager.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, files =>
            {
                if (files != null && !files.IsEmpty())
                {
                    txtExecutableFileName.Text = files[0];
                }
            }, txtExecutableFileName.Text);
        }

        private void OnPasswordGenerator(object sender, EventArgs args)
        {
            var generatedPassword = UIManager.ShowPasswordGenerator(Engine, true);

            // A null or empty result keeps the existing password.
            if (string.IsNullOrEmpty(generatedPassword))
            {
                return;
            }

            txtPassword.Password = generatedPassword;
        }

        #endregion
    }
}
