/*
 * Edits the TeamViewer section of a Connection through GTK widgets loaded from a builder. The
 * constructor wraps the password widgets and then calls LoadSettings to copy the stored ID,
 * password, prompt flag, connection type and wait time into the form. OptionChanged enables or
 * disables the ID and password controls as credential and host options change. SaveInConnection
 * writes the widget values back, saving an empty ID and a false prompt flag when those widgets are
 * disabled, so the enabled state set earlier decides what is stored.
 */
using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using System;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(TeamViewerConnectionTypeDescriptor))]
    public class TeamViewerConnectionSettingsView : BaseConnectionSettingsView, IOptionChangeAware
    {
        [Builder.Object] private readonly Entry txtId;
        [Builder.Object] private readonly CheckButton chkAlwaysAskPassword;
        [Builder.Object] private readonly ComboBox cbConnectionType;
        [Builder.Object] private readonly SpinButton sbWaitTime;
        [Builder.Object] private readonly Button butShowPassword;
        [Builder.Object] private readonly Button butPasswordGen;
        private readonly PasswordEntry txtPassword;

        public TeamViewerConnectionSettingsView(Connection connection, ConnectionEditMode connectionEditMode)
            : base(connection, connectionEditMode)
        {
            new PasswordVisibilityButton(Builder.GetRawOwnedObject("butShowPassword"));
            // txtPassword is not a builder field, so it is built here; it must exist before
            // LoadSettings sets its Password below.
            this.txtPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPassword"), Builder.GetObject("butShowPassword") as Button) { TouchConnection = Connection };
            new PasswordStrengthEntry(Builder.GetRawOwnedObject("txtPasswordStrength"), txtPassword);//make instance so Strength Entry Can't be Garbage collected
            // Runs last so every wrapped widget is in place before values are copied into it.
            LoadSettings(connection);
        }

        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case "CredentialConnectionID":
                    if (option is CredentialSourceMode credentialSourceMode)
                    {
                        // Only the Self credential source enables the password controls; any other
                        // mode disables them, and SaveInConnection then stores PromptForPassword
                        // as false.
                        var active = credentialSourceMode is CredentialSourceMode.Self;
                        txtPassword.Sensitive = active;
                        butPasswordGen.Sensitive = active;
                        butShowPassword.Sensitive = active;
                        chkAlwaysAskPassword.Sensitive = active;
                    }

                    break;
                // nameof yields "UseHostRepository", so callers must signal that exact name;
                // disabling txtId makes SaveInConnection store an empty ID.
                case nameof(UseHostRepository):
                    if (option is bool useCredential)
                    {
                        UseHostRepository = useCredential;
                        txtId.Sensitive = !useCredential;
                    }
                    break;
            }
        }

        private bool UseHostRepository { get; set; }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // A disabled ID field saves an empty string instead of the text still shown in it.
            connectionToSave.TeamViewer.ID = txtId.Sensitive ? txtId.Text : string.Empty;
            // The prompt flag needs the box to be both enabled and checked.
            connectionToSave.TeamViewer.PromptForPassword = chkAlwaysAskPassword.Sensitive && chkAlwaysAskPassword.Active;
            // The password is cleared whenever the box is checked, whether or not it is enabled;
            // otherwise the entry's password is stored.
            if (chkAlwaysAskPassword.Active)
            {
                connectionToSave.TeamViewer.Password = string.Empty;
            }
            else
            {
                connectionToSave.TeamViewer.Password = txtPassword.Password;
            }

            // Column 1 of the combo model holds the enum value; if nothing is selected, the stored
            // ConnectionType is left as it was.
            if (cbConnectionType.GetActiveIter(out var iter))
            {
                connectionToSave.TeamViewer.ConnectionType = (TeamViewerConnectionType)cbConnectionType.Model.GetValue(iter, 1);
            }
            connectionToSave.TeamViewer.WaitTime = sbWaitTime.ValueAsInt;

            return true;
        }

        #region Private Methods

        private void LoadSettings(Connection connection)
        {
            // Fills the combo with the localized enum values, and the predicate selects the one
            // equal to the stored type.
            WidgetUtils.PopulateLocalized<TeamViewerConnectionType>(cbConnectionType, 
                value => value == connection.TeamViewer.ConnectionType);
            sbWaitTime.Value = connection.TeamViewer.WaitTime;

            this.txtId.Text = Connection.TeamViewer.ID;
            this.txtPassword.Password = Connection.TeamViewer.Password;
            this.chkAlwaysAskPassword.Active = connection.TeamViewer.PromptForPassword;
        }

        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            var password = UIManager.ShowPasswordGenerator();
            // A null or empty result from the generator keeps the current password.
            this.txtPassword.Password = !string.IsNullOrEmpty(password) ? password : this.txtPassword.Password;
        }

        private void OnAlwaysAskPassword(object sender, EventArgs args)
        {
            // The chained assignment gives the password entry, show button and generator button
            // the same state: enabled only while the always-ask box is unchecked.
            var active = txtPassword.Sensitive = butShowPassword.Sensitive = butPasswordGen.Sensitive = !chkAlwaysAskPassword.Active;
        }

        #endregion
    } 
}
