/*
 * A modal dialog for editing one ProxySettings value. LoadSettings copies a value into the
 * controls. CanSaveFromControls checks the required fields. GetProxySettingsFromControls builds a
 * fresh value from the controls. Changes to the two combos re-run SetControlStates, which enables
 * or disables the address and credential areas based on the selected modes and the
 * ForceSystemProxy policy. The Save button validates before answering Ok. The Test button sends
 * one HTTP request through the settings currently on screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Preferences.GeneralPreferences
{
    public class ProxySettingsWindow : BaseModalDialog
    {
        [UI] private readonly ComboBox     cbProxyMode;
        [UI] private readonly ComboBox     cbCredentialMode;
        [UI] private readonly SpinButton   sbPort;
        [UI] private readonly CheckButton  chkBypassProxyServerForLocalAddresses;
        [UI] private readonly TextView     txtNoProxy;
        [UI] private readonly Entry        txtAddress;
        [UI] private readonly Entry        txtUsername;
        [UI] private readonly Entry        txtDomain;
        [UI] private readonly Grid         gridProxy;
        [UI] private readonly Grid         gridCredentials;
        [UI] private readonly Frame        frameCredentials;
        [UI] private readonly Box          boxNoProxy;
        /// <summary>
        /// Not builder-bound like the other controls; the constructor wraps the raw builder object
        /// by hand.
        /// </summary>
        private readonly      PasswordEntry txtPassword;
        
        public ProxySettingsWindow() : base()
        {
            // When the policy forces the system proxy, only System and Manual are put in the
            // source list for the mode combo; otherwise the list stays empty.
            var enumSource = new List<ProxySettingType>();
            
            if (PolicyManager.Policy.ForceSystemProxy)
                enumSource.AddRange(new[]
                {
                    ProxySettingType.System,
                    ProxySettingType.Manual
                });
            
            
            // MatchProxy is the default choice, and all three credential choices get their labels
            // from UIResources.
            EnumComboBox.Init(cbCredentialMode, ProxyCredentialSettingType.MatchProxy, null, new()
            {
                {ProxyCredentialSettingType.MatchProxy, UIResources.lblSystemDefault},
                {ProxyCredentialSettingType.NoCredentials, UIResources.lblNoCredentials},
                {ProxyCredentialSettingType.Custom, UIResources.lblCustom}
            });
            
            EnumComboBox.Init(cbProxyMode, ProxySettingType.Disabled, enumSource.ToArray());
            txtPassword = new PasswordEntry(Builder.GetRawObject("txtPassword"));
            // Both combos re-evaluate control sensitivity whenever their selection changes.
            cbCredentialMode.Changed += (sender, args) =>
            {
                SetControlStates();
            };
            cbProxyMode.Changed += (sender, args) =>
            {
                SetControlStates();
            };
            // The initial pass sets sensitivity for the default selections before any settings are
            // loaded.
            SetControlStates();
        }

        public bool CanSaveFromControls()
        {
            // System passes at once, without the credential checks. Manual requires an address.
            // Disabled falls through to the credential checks.
            switch (cbProxyMode.GetSelectedValue<ProxySettingType>())
            {
                case ProxySettingType.System:
                    return true;
                case ProxySettingType.Manual:
                    if (string.IsNullOrEmpty(txtAddress.Text))
                    {
                        UIManager.ShowValidationErrorMessage(MsgResources.TheAddressIsRequired, txtAddress);
                        return false;
                    }
                    break;
            }
            
            // Example: Disabled mode with Custom credentials and an empty user name returns false,
            // even though GetProxySettingsFromControls would ignore the credentials.
            switch (cbCredentialMode.GetSelectedValue<ProxyCredentialSettingType>())
            {
                case ProxyCredentialSettingType.Custom:
                    if (string.IsNullOrEmpty(txtUsername.Text))
                    {
                        UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, txtUsername);
                        return false;
                    }
                    // Fields are checked in order and only the first failure is reported, so an
                    // empty password is flagged only after a user name is present.
                    if (string.IsNullOrEmpty(txtPassword.Password))
                    {
                        UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, txtPassword);
                        return false;
                    }
                    break;
            }
            return true;
        }
        
        public ProxySettings GetProxySettingsFromControls()
        {
            // Builds a new object on every call, so an object passed to LoadSettings is never
            // changed.
            var proxySettings = new ProxySettings {ProxySettingType =  cbProxyMode.GetSelectedValue<ProxySettingType>()};


            switch (proxySettings.ProxySettingType)
            {
                // Disabled and System carry only the mode; the address, port, bypass and
                // credential fields stay at their defaults.
                case ProxySettingType.Disabled or ProxySettingType.System:
                    return proxySettings;
                default:
                {
                    proxySettings.Address = txtAddress.Text;
                    proxySettings.Port = sbPort.ValueAsInt;
                    proxySettings.BypassOnLocal = chkBypassProxyServerForLocalAddresses.Active;
                    // The bypass list is stored as the raw, multi-line text of the buffer.
                    proxySettings.BypassList = txtNoProxy.Buffer.Text;

                    var credentialType = cbCredentialMode.GetSelectedValue<ProxyCredentialSettingType>();
                    proxySettings.ProxyCredentialSettingType = credentialType;

                    // Domain, user name and password are copied only for Custom; other credential
                    // modes keep the default values for those fields.
                    switch (credentialType)
                    {
                        case ProxyCredentialSettingType.Custom:
                            proxySettings.ProxyCredentialSettingType = ProxyCredentialSettingType.Custom;
                            proxySettings.Domain = txtDomain.Text;
                            proxySettings.UserName = txtUsername.Text;
                            proxySettings.Password = txtPassword.Password;
                            break;
                    }
                    break;
                }
            }
            
            return proxySettings;
        }
        
        
        public void LoadSettings(ProxySettings proxySettings)
        {
            // A null input leaves the controls at their constructor defaults.
            if(proxySettings == null)
                return;

            cbProxyMode.SelectValue<ProxySettingType>(proxySettings.ProxySettingType);
            txtAddress.Text = proxySettings.Address;
            sbPort.Value = proxySettings.Port;
            chkBypassProxyServerForLocalAddresses.Active= proxySettings.BypassOnLocal;
            txtNoProxy.Buffer.Text = proxySettings.BypassList;
            cbCredentialMode.SetValue(proxySettings.ProxyCredentialSettingType);
            txtDomain.Text = proxySettings.Domain;
            txtUsername.Text = proxySettings.UserName;
            txtPassword.Password = proxySettings.Password;
            // Recomputes sensitivity for the loaded modes.
            SetControlStates();
        }
        
        /// <summary>
        /// Example: Manual mode with Custom credentials and no forcing policy enables everything.
        /// Selecting System disables the credential combo and frame, and the credential grid with
        /// them. The forcing policy always disables the proxy grid, the no-proxy box and the
        /// credential grid.
        /// </summary>
        private void SetControlStates()
        {
            cbCredentialMode.Sensitive = !(cbProxyMode.GetSelectedValue<ProxySettingType>() == ProxySettingType.System);

            frameCredentials.Sensitive = cbCredentialMode.Sensitive;
            // Chained assignment: the proxy grid and the no-proxy box always share the same
            // sensitivity.
            gridProxy.Sensitive = boxNoProxy.Sensitive = !PolicyManager.Policy.ForceSystemProxy && (cbProxyMode.GetSelectedValue<ProxySettingType>() == ProxySettingType.Manual);

            // Needs all three: no forcing policy, Custom selected, and the credential combo
            // enabled (which excludes System mode).
            var credentialMode = !PolicyManager.Policy.ForceSystemProxy && cbCredentialMode.GetSelectedValue<ProxyCredentialSettingType>() == ProxyCredentialSettingType.Custom && cbCredentialMode.Sensitive;
            gridCredentials.Sensitive = credentialMode;
        }
        
        private void OnSaveClicked(object sender, EventArgs e)
        {
            // On failed validation the dialog stays open, so the user can correct the highlighted
            // field.
            if (!CanSaveFromControls())
            {
                return;
            }
            // Respond makes Run return Ok to the caller, which then validates again before it
            // reads the controls.
            Respond(ResponseType.Ok);
            Hide();
        }
        
        private void OnTestClicked(object sender, EventArgs e)
        {
            try
            {
                // Settings are read without CanSaveFromControls, so incomplete input is still
                // tried and any failure is reported by the catch block below.
                ProxySettings proxySettings = GetProxySettingsFromControls();
                using HttpClient webClient = WebBrowserManager.CreateWebClient(false, proxySettings);
                webClient.Timeout = TimeSpan.FromSeconds(3);
                // .Result blocks the calling thread until the response arrives or the 3-second
                // timeout elapses.
                var result = webClient.GetStringAsync("https://www.vendor.example/products.htm").Result;
                // An empty response body shows no message at all.
                if (result.Length > 0)
                {
                    UIManager.ShowMessage(MsgResources.Success);
                }

            }
            catch (Exception ex)
            {
                // Any exception, including a timeout or a bad address, is logged and shown instead
                // of escaping the click handler.
                LogManager.LogDebug(ex, false, true);
                UIManager.ShowErrorMessage(MsgResources.Failed + ":\r\n\r\n" + ex.Message);
            }
        }
    }
}
