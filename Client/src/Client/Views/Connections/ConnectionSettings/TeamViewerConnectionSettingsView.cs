/*
 * Edits the TeamViewer part of a connection. Fields are filled from the connection when the view
 * is built, enabled or disabled as other option pages report changes through OptionChanged, and
 * copied back by SaveInConnection. Widget sensitivity is the state that links these steps, because
 * saving reads it to decide whether the ID, password and prompt flag are kept or blanked.
 */
using System;

using Gtk;
using GLib;

using Client.Interfaces;
using Client.Utils;
using Client.Views.Controls;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Uri = System.Uri;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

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
        [Builder.Object] private readonly PasswordStrength txtPasswordStrength;
        
        private readonly PasswordEntry txtPassword;
        
        public TeamViewerConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            new PasswordVisibilityButton(this.Builder.GetRawOwnedObject("butShowPassword"));
            
            // Built before LoadSettings runs, since LoadSettings writes txtPassword.Password and
            // would otherwise hit an unset field. The strength meter is then bound to this same
            // entry.
            this.txtPassword = new PasswordEntry(this.Builder.GetRawOwnedObject("txtPassword"), this.Builder.GetObject("butShowPassword") as Button) { TouchConnection = this.Connection };
            this.txtPasswordStrength.PasswordEntry = txtPassword;
            LoadSettings(connection);
        }
        
        private bool UseHostRepository { get; set; }
        
        /// <summary>
        /// Reacts to options changed on other pages. The password controls stay enabled only when
        /// credentials come from this connection itself (InstanceCredential). The ID box is
        /// disabled while a host repository is in use.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName) {
                case "CredentialConnectionID": {
                    if (option is CredentialSourceMode credentialConnectionIdOption) {
                        var state = credentialConnectionIdOption == CredentialSourceMode.InstanceCredential;

                        this.txtPassword.Sensitive = state;
                        this.butPasswordGen.Sensitive = state;
                        this.butShowPassword.Sensitive = state;
                        this.chkAlwaysAskPassword.Sensitive = state;
                    }
                    break;
                }
                case "UseHostRepository": {
                    if (option is bool useHostRepositoryOption) {
                        this.UseHostRepository = useHostRepositoryOption;
                        this.txtId.Sensitive = !useHostRepositoryOption;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Writes the form back, and a disabled ID box saves an empty ID. The prompt flag needs the
        /// checkbox both enabled and ticked, but the password is cleared whenever the box is
        /// ticked. So a ticked but disabled checkbox saves PromptForPassword as false with an empty
        /// password. With no row selected, ConnectionType keeps its previous value. Always returns
        /// true.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.TeamViewer.ID = this.txtId.Sensitive ? this.txtId.Text : string.Empty;
            connectionToSave.TeamViewer.PromptForPassword = chkAlwaysAskPassword.Sensitive && chkAlwaysAskPassword.Active;

            if (chkAlwaysAskPassword.Active) {
                connectionToSave.TeamViewer.Password = string.Empty;
            } else {
                connectionToSave.TeamViewer.Password = this.txtPassword.Password;
            }

            if (cbConnectionType.GetActiveIter(out var iter)) {
                connectionToSave.TeamViewer.ConnectionType = (TeamViewerConnectionType) cbConnectionType.Model.GetValue(iter, 1);
            }

            connectionToSave.TeamViewer.WaitTime = sbWaitTime.ValueAsInt;
            return true;
        }

        private void LoadSettings(Connection connection)
        {
            // Fills the combo with the localized enum values and selects the row equal to the
            // stored connection type.
            cbConnectionType.PopulateLocalized<TeamViewerConnectionType>(value => value == connection.TeamViewer.ConnectionType);
            sbWaitTime.Value = connection.TeamViewer.WaitTime;
            txtId.Text = Connection.TeamViewer.ID;
            txtPassword.Password = Connection.TeamViewer.Password;
            chkAlwaysAskPassword.Active = connection.TeamViewer.PromptForPassword;
        }
        
        private void ShowPasswordGenerator(object sender, EventArgs args)
        {
            // Uses the complexity rule referenced by the connection's security settings. An empty
            // or null result keeps the current password.
            var password = UIManager.ShowPasswordGenerator(Engine, true, PasswordComplexityManager.GetPasswordComplexity(Engine, Connection.Security.PasswordComplexityId));
            txtPassword.Password = !string.IsNullOrEmpty(password) ? password : txtPassword.Password;
        }

        private void OnAlwaysAskPassword(object sender, EventArgs args)
        {
            // Ticking always-ask disables the password entry and both of its buttons, because the
            // stored password is cleared on save in that case anyway.
            txtPassword.Sensitive = butShowPassword.Sensitive = butPasswordGen.Sensitive = !chkAlwaysAskPassword.Active;
        }
    }
}
