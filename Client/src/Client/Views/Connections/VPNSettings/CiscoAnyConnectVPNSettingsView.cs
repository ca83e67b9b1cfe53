/*
 * Edits the settings of a Cisco AnyConnect VPN add-on through GTK widgets bound from a builder
 * definition. LoadInControls parses the add-on's XML properties into a
 * CiscoAnyConnectVPNConfiguration and fills every control from it. SaveInConnection builds a new
 * configuration from the controls and writes it back as XML, replacing the stored properties.
 * SetControlStates enables or disables dependent controls based on the check boxes, the combo
 * selections and the credential-repository flag. It runs at the end of every load and from each
 * toggle or selection handler.
 */
using Client.Views.Controls;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using RemoteDesktopManager.AddOn.VPNAddOn;

namespace Client.Views.Connections.VPNSettings
{
    [EditorForAddOn(typeof(CiscoAnyConnectVPNAddOn))]
    public class CiscoAnyConnectVPNSettingsView : BaseVPNSettingsView
    {
        [UI] private readonly Entry txtHost;

        [UI] private readonly Entry txtUserName;

        [UI] private readonly Entry txtDomain;

        [UI] private readonly SpinButton sbWaitPriorCredential;

        [UI] private readonly Entry txtSecondUsername;

        /// <summary>
        /// Its selected mode decides whether sbSecondPasswordModeDeviceNumber is enabled.
        /// </summary>
        [UI] private readonly ComboBox cbSecondPassword;

        [UI] private readonly SpinButton sbSecondPasswordModeDeviceNumber;

        [UI] private readonly SpinButton sbAfterSecondPasswordWaitTime;

        [UI] private readonly CheckButton chkConnectAnywayConfirmation;

        [UI] private readonly CheckButton chkKillVpnCliExeBeforeOpen;

        [UI] private readonly CheckButton chkKillAnyConnectExecutableBeforeOpen;

        [UI] private readonly CheckButton chkDigitalCertificateAnswer;

        /// <summary>
        /// Enables sbGroupNumber, and together with chkDigitalCertificateAnswer it also enables
        /// cbSecondPrompt.
        /// </summary>
        [UI] private readonly CheckButton chkSpecifyGroupNumber;

        [UI] private readonly CheckButton chkLegacyKillMethod;

        [UI] private readonly ComboBox cbConnectAnywayMode;

        /// <summary>
        /// Filled with Yes and then No, so index 0 means yes and index 1 means no, both when
        /// loading and when saving.
        /// </summary>
        [UI] private readonly ComboBox cbDigitalCertificateAnswer;

        [UI] private readonly SpinButton sbGroupNumber;

        [UI] private readonly SpinButton sbWaitDelay;

        [UI] private readonly PasswordEntry txtPassword;

        [UI] private readonly PasswordStrength txtPasswordStrength;

        [UI] private readonly ComboBox cbSecondPrompt;

        [UI] private readonly ComboBox cbWindowConfirmationConnectAnyway;

        [UI] private readonly CheckButton chkSendPin;

        [UI] private readonly ComboBox cbSendPinMode;

        [UI] private readonly SpinButton sbAfterPinDelay;

        [UI] private readonly PasswordEntry txtPin;

        public override VPNApplication Application => VPNApplication.CiscoAnyConnect;

        public CiscoAnyConnectVPNSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            // The reveal buttons are taken from builder objects named butRevealPassword and
            // butRevealPIN, and the strength indicator follows txtPassword.
            txtPassword.VisibilityWidget = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPassword"));
            txtPassword.TouchConnection = connection;
            txtPasswordStrength.PasswordEntry = txtPassword;
            
            txtPin.VisibilityWidget = new PasswordVisibilityButton(Builder.GetRawOwnedObject("butRevealPIN"));
            txtPin.TouchConnection = connection;

            // Each enum-backed combo is filled from its enum's localized names. This lets load and
            // save use SelectValue and GetSelectedValue with enum values instead of indexes. Both
            // connect-anyway combos share the same enum.
            WidgetUtils.PopulateLocalized<CiscoAnyConnectVPNConfiguration.CiscoAnyConnectSecondPasswordMode>(cbSecondPassword, null);
            WidgetUtils.PopulateLocalized<CiscoAnyConnectVPNConfiguration.CiscoAnyConnectConnectAnywayAuthenticationMode>(cbConnectAnywayMode, null);
            WidgetUtils.PopulateFromList(cbDigitalCertificateAnswer, new [] { UIResources.lblYes, UIResources.lblNo });
            WidgetUtils.PopulateLocalized<CiscoAnyConnectVPNConfiguration.CiscoAnyConnectCertificateSecondPromptMode>(cbSecondPrompt, null);
            WidgetUtils.PopulateLocalized<CiscoAnyConnectVPNConfiguration.CiscoAnyConnectConnectAnywayAuthenticationMode>(cbWindowConfirmationConnectAnyway, null);
            WidgetUtils.PopulateLocalized<CiscoAnyConnectVPNConfiguration.CiscoAnyConnectSendPinMode>(cbSendPinMode, null);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Validation stops before anything is written. With an empty host, an error is shown
            // on txtHost and the stored add-on properties stay untouched.
            if (String.IsNullOrEmpty(txtHost.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheHostIsRequired, txtHost);
                return false;
            }

            // When UseCredentialRepository is set, the user name, password and domain are stored
            // as empty strings, while the second user name and the PIN are saved in every case.
            // The group number is kept only when chkSpecifyGroupNumber is checked: unchecked with
            // 5 in the spin button saves 0. The device number is likewise 0 whenever its spin
            // button is hidden. DigitalCertificateAnswerYes is true only for combo index 0; no
            // selection (-1) saves false.
            var om = new CiscoAnyConnectVPNConfiguration
            {
                Host = txtHost.Text.Trim(),
                WaitDelay = sbWaitDelay.ValueAsInt,
                WaitPriorCredential = sbWaitPriorCredential.ValueAsInt,
                ConnectAnywayConfirmation = chkConnectAnywayConfirmation.Active,
                KillVpnCliProcess = chkKillVpnCliExeBeforeOpen.Active,
                KillVpnUiProcess = chkKillAnyConnectExecutableBeforeOpen.Active,
                LegacyKillMethod = chkLegacyKillMethod.Active,
                UserName = UseCredentialRepository ? String.Empty : txtUserName.Text.Trim(),
                Password = UseCredentialRepository ? String.Empty : txtPassword.Password,
                Domain = UseCredentialRepository ? String.Empty : txtDomain.Text,
                DigitalCertificateAnswer = chkDigitalCertificateAnswer.Active,
                DigitalCertificateAnswerYes = cbDigitalCertificateAnswer.Active == 0,
                CertificateSecondPromptMode = cbSecondPrompt.GetSelectedValue<CiscoAnyConnectVPNConfiguration.CiscoAnyConnectCertificateSecondPromptMode>(),
                ConnectAnywayAuthenticationMode = cbConnectAnywayMode.GetSelectedValue<CiscoAnyConnectVPNConfiguration.CiscoAnyConnectConnectAnywayAuthenticationMode>(),
                ConnectAnywayAuthenticationWindow = cbWindowConfirmationConnectAnyway.GetSelectedValue<CiscoAnyConnectVPNConfiguration.CiscoAnyConnectConnectAnywayAuthenticationMode>(),

                SecondUserName = txtSecondUsername.Text.Trim(),
                SecondPasswordMode = cbSecondPassword.GetSelectedValue<CiscoAnyConnectVPNConfiguration.CiscoAnyConnectSecondPasswordMode>(),
                SecondPasswordDeviceNumber = sbSecondPasswordModeDeviceNumber.Visible ? sbSecondPasswordModeDeviceNumber.ValueAsInt : 0,
                AfterSecondPasswordWaitTime = sbAfterSecondPasswordWaitTime.ValueAsInt,
                SpecifyGroupNumber = chkSpecifyGroupNumber.Active,
                GroupNumber = chkSpecifyGroupNumber.Active ? sbGroupNumber.ValueAsInt : 0,

                SendPin = chkSendPin.Active,
                Pin = txtPin.Password,
                SendPinMode = cbSendPinMode.GetSelectedValue<CiscoAnyConnectVPNConfiguration.CiscoAnyConnectSendPinMode>(),
                AfterPinWaitTime = sbAfterPinDelay.ValueAsInt,
            };

            // The whole XML string replaces the add-on properties. Any setting not assigned above
            // takes its value from a newly constructed configuration, not from the previous
            // properties.
            connectionToSave.VPN.AddOn.Properties = om.ToXml();
            return true;
        }

        public override void LoadInControls(Connection connection)
        {
            // Properties holds the XML that SaveInConnection writes, and FromXml turns it back
            // into a configuration object.
            var configuration = CiscoAnyConnectVPNConfiguration.FromXml(connection.VPN.AddOn.Properties);

            txtHost.Text = configuration.Host;
            sbWaitDelay.Value = configuration.WaitDelay;
            sbWaitPriorCredential.Value = configuration.WaitPriorCredential;
            txtUserName.Text = configuration.UserName;
            txtPassword.Password = configuration.Password;
            txtDomain.Text = configuration.Domain;
            txtSecondUsername.Text = configuration.SecondUserName;
            

            chkConnectAnywayConfirmation.Active = configuration.ConnectAnywayConfirmation;
            // The mode combo shows the stored authentication mode only when
            // ConnectAnywayBeforeAuthentication is set, and shows Automatically otherwise. For
            // example, a stored mode other than Automatically with that flag false is loaded as
            // Automatically.
            cbConnectAnywayMode.SelectValue(configuration.ConnectAnywayBeforeAuthentication ? configuration.ConnectAnywayAuthenticationMode : CiscoAnyConnectVPNConfiguration.CiscoAnyConnectConnectAnywayAuthenticationMode.Automatically);
            cbWindowConfirmationConnectAnyway.SelectValue(configuration.ConnectAnywayAuthenticationWindow);
            
            cbSecondPassword.SelectValue(configuration.SecondPasswordMode);  
            sbSecondPasswordModeDeviceNumber.Value = configuration.SecondPasswordDeviceNumber;
            sbAfterSecondPasswordWaitTime.Value = configuration.AfterSecondPasswordWaitTime;

            chkKillVpnCliExeBeforeOpen.Active = configuration.KillVpnCliProcess;
            chkKillAnyConnectExecutableBeforeOpen.Active = configuration.KillVpnUiProcess;
            chkLegacyKillMethod.Active = configuration.LegacyKillMethod;

            chkDigitalCertificateAnswer.Active = configuration.DigitalCertificateAnswer;
            // This reverses the save mapping: true selects Yes at index 0, and false selects No at
            // index 1.
            cbDigitalCertificateAnswer.Active = configuration.DigitalCertificateAnswerYes ? 0 : 1;
            cbSecondPrompt.SelectValue(configuration.CertificateSecondPromptMode);

            chkSpecifyGroupNumber.Active = configuration.SpecifyGroupNumber;
            sbGroupNumber.Value = configuration.GroupNumber;

            chkSendPin.Active = configuration.SendPin;
            txtPin.Password = configuration.Pin;
            cbSendPinMode.SelectValue(configuration.SendPinMode);
            sbAfterPinDelay.Value = configuration.AfterPinWaitTime;

            // Runs after all values are set, so sensitivity matches the loaded configuration
            // rather than the earlier control state.
            SetControlStates();
        }

        public override void SetControlStates()
        {
            base.SetControlStates();

            // Credential fields are disabled while the credential repository is in use, which
            // matches the empty values SaveInConnection stores in that case.
            txtUserName.Sensitive = !UseCredentialRepository;
            txtPassword.Sensitive = !UseCredentialRepository;
            txtDomain.Sensitive = !UseCredentialRepository;
            
            cbConnectAnywayMode.Sensitive = chkConnectAnywayConfirmation.Active;
            // cbConnectAnywayMode.Sensitive was just set from the same check box. So this combo is
            // enabled exactly when chkConnectAnywayConfirmation is checked.
            cbWindowConfirmationConnectAnyway.Sensitive = chkConnectAnywayConfirmation.Active && cbConnectAnywayMode.Sensitive;
            cbDigitalCertificateAnswer.Sensitive = chkDigitalCertificateAnswer.Active;

            sbGroupNumber.Sensitive = chkSpecifyGroupNumber.Active;
            // The second-prompt combo needs both boxes checked, group number specified and
            // certificate answer enabled; if either is unchecked it is disabled.
            cbSecondPrompt.Sensitive = chkSpecifyGroupNumber.Active && chkDigitalCertificateAnswer.Active;

            txtPin.Sensitive = chkSendPin.Active;
            cbSendPinMode.Sensitive = chkSendPin.Active;
            sbAfterPinDelay.Sensitive = chkSendPin.Active;


            // The device number applies only to second-password modes other than Unspecified and
            // PushCookie. Selecting either of those two disables the spin button, and any other
            // mode enables it.
            var selectedSecondPasswordMode = cbSecondPassword.GetSelectedValue<CiscoAnyConnectVPNConfiguration.CiscoAnyConnectSecondPasswordMode>();
            sbSecondPasswordModeDeviceNumber.Sensitive = !(selectedSecondPasswordMode == CiscoAnyConnectVPNConfiguration.CiscoAnyConnectSecondPasswordMode.Unspecified || selectedSecondPasswordMode == CiscoAnyConnectVPNConfiguration.CiscoAnyConnectSecondPasswordMode.PushCookie);
        }

        private void OnBrowseHost(object sender, EventArgs args)
        {
            // A null or empty result leaves the current host text as it was.
            string host = UIManager.SelectHost(null);

            if (!String.IsNullOrEmpty(host))
            {
                txtHost.Text = host;
            }
        }

        /// <summary>
        /// Each handler below recomputes every dependent control state, not only the one linked to
        /// the widget that changed.
        /// </summary>
        private void OnSecondPasswordChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnConnectAnywaysToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnDigitalCertificateAnswerToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnSendPinChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnSpecifyGroupNumberToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
