/*
 * Edits proxy settings: a proxy mode, an address with port and bypass options, and a credential
 * mode with a custom user, domain and password. SetControlStates enables controls from the two
 * combo selections and the ForceSystemProxy policy, and runs on every combo change. LoadSettings
 * fills the controls from a ProxySettings, CanSaveFromControls validates them, and
 * GetProxySettingsFromControls builds a new ProxySettings from them. Save validates before
 * answering Ok, and Test sends one request through the configured proxy.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Windows;

public class ProxySettingsWindow : BaseModalDialog
{
    [UI] private readonly ComboBox cbProxyMode;
    [UI] private readonly ComboBox cbCredentialMode;
    [UI] private readonly SpinButton sbPort;
    [UI] private readonly CheckButton chkBypassProxyServerForLocalAddresses;
    [UI] private readonly TextView txtNoProxy;
    [UI] private readonly Entry txtAddress;
    [UI] private readonly Entry txtUsername;
    [UI] private readonly Entry txtDomain;
    [UI] private readonly Grid gridProxy;
    [UI] private readonly Grid gridCredentials;
    [UI] private readonly Frame frameCredentials;
    [UI] private readonly Box boxNoProxy;

    /// <summary>
    /// Not a UI field: the constructor wraps the raw builder object txtPassword in it.
    /// </summary>
    private readonly PasswordEntry txtPassword;

    public ProxySettingsWindow() : base()
    {
        List<ProxySettingType> proxyList = [];

        // NoProxy and CustomProxy are collected only when the policy forces the system proxy, and
        // are then passed to EnumComboBox.Init for the mode combo.
        if (PolicyManager.Policy.ForceSystemProxy)
        { 
            proxyList.AddRange([ProxySettingType.NoProxy, ProxySettingType.CustomProxy]);
        }
        
        // The credential combo shows its own labels for its three values and starts on MatchProxy.
        EnumComboBox.Init<ProxyCredentialSettingType>(cbCredentialMode, ProxyCredentialSettingType.MatchProxy, null, new Dictionary<ProxyCredentialSettingType, string>
        {
            { ProxyCredentialSettingType.MatchProxy, UIResources.lblSystemDefault },
            { ProxyCredentialSettingType.NoCredentials, UIResources.lblNoCredentials },
            { ProxyCredentialSettingType.Custom, UIResources.lblCustom }
        });

        // SystemProxy is the initial mode.
        EnumComboBox.Init<ProxySettingType>(cbProxyMode, ProxySettingType.SystemProxy, [..proxyList], null);

        txtPassword = new PasswordEntry(Builder.GetRawObject("txtPassword"));

        cbCredentialMode.Changed += (sender, args) => SetControlStates();
        cbProxyMode.Changed      += (sender, args) => SetControlStates();

        // Called once here so the initial sensitivity matches the initial selections.
        SetControlStates();
    }

    public bool CanSaveFromControls()
    {
        // NoProxy and SystemProxy always pass; CustomProxy with an address falls through to the
        // credential checks.
        switch (cbProxyMode.GetSelectedValue<ProxySettingType>())
        {
            case ProxySettingType.NoProxy:
            case ProxySettingType.SystemProxy:
                return true;
            // Only CustomProxy needs an address and takes credentials; the system proxy's come
            // from the system.
            case ProxySettingType.CustomProxy when string.IsNullOrEmpty(txtAddress.Text):
                UIManager.ShowValidationErrorMessage(MsgResources.TheAddressIsRequired, txtAddress);
                return false;
        }

        // User name and password are required only in Custom credential mode; the domain may stay
        // empty.
        if (cbCredentialMode.GetSelectedValue<ProxyCredentialSettingType>() == ProxyCredentialSettingType.Custom)
        {
            if (string.IsNullOrEmpty(txtUsername.Text))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.TheUserNameIsRequired, txtUsername);

                return false;
            }

            if (string.IsNullOrEmpty(txtPassword.Password))
            {
                UIManager.ShowValidationErrorMessage(MsgResources.ThePasswordIsRequired, txtPassword);

                return false;
            }
        }

        return true;
    }

    public ProxySettings GetProxySettingsFromControls()
    {
        ProxySettings proxySettings = new()
        {
            ProxySettingType = cbProxyMode.GetSelectedValue<ProxySettingType>()
        };

        // NoProxy and SystemProxy return with only the mode set; address, port and credentials
        // keep their defaults.
        switch (proxySettings.ProxySettingType)
        {
            case ProxySettingType.NoProxy:
            case ProxySettingType.SystemProxy:
                return proxySettings;
        }

        proxySettings.Address = txtAddress.Text;
        proxySettings.Port = sbPort.ValueAsInt;
        proxySettings.BypassOnLocal = chkBypassProxyServerForLocalAddresses.Active;
        proxySettings.BypassList = txtNoProxy.Buffer.Text;

        var credentialSettings = cbCredentialMode.GetSelectedValue<ProxyCredentialSettingType>();

        proxySettings.ProxyCredentialSettingType = credentialSettings;

        // MatchProxy and NoCredentials are stored without a user, domain or password.
        if (credentialSettings != ProxyCredentialSettingType.Custom)
        {
            return proxySettings;
        }

        proxySettings.ProxyCredentialSettingType = ProxyCredentialSettingType.Custom;
        proxySettings.Domain = txtDomain.Text;
        proxySettings.UserName = txtUsername.Text;
        proxySettings.Password = txtPassword.Password;

        return proxySettings;
    }

    public void LoadSettings(ProxySettings proxySettings)
    {
        // A null settings object leaves the controls unchanged.
        if (proxySettings == null)
        {
            return;
        }

        cbProxyMode.SelectValue(proxySettings.ProxySettingType);
        txtAddress.Text = proxySettings.Address;
        sbPort.Value = proxySettings.Port;
        chkBypassProxyServerForLocalAddresses.Active = proxySettings.BypassOnLocal;
        txtNoProxy.Buffer.Text = proxySettings.BypassList;
        cbCredentialMode.SelectValue(proxySettings.ProxyCredentialSettingType);
        txtDomain.Text = proxySettings.Domain;
        txtUsername.Text = proxySettings.UserName;
        txtPassword.Password = proxySettings.Password;

        // Run again after loading so sensitivity follows the loaded selections.
        SetControlStates();
    }

    private void SetControlStates()
    {
        // The credential mode applies only to CustomProxy.
        cbCredentialMode.Sensitive = cbProxyMode.GetSelectedValue<ProxySettingType>() == ProxySettingType.CustomProxy;
        frameCredentials.Sensitive = cbCredentialMode.Sensitive;
        // The address fields and the bypass box need CustomProxy and a policy that doesn't force
        // the system proxy.
        gridProxy.Sensitive  = boxNoProxy.Sensitive = !PolicyManager.Policy.ForceSystemProxy && cbProxyMode.GetSelectedValue<ProxySettingType>() == ProxySettingType.CustomProxy;

        // The credential fields also need Custom credentials: CustomProxy with MatchProxy, for
        // example, leaves them disabled.
        var sens = !PolicyManager.Policy.ForceSystemProxy && cbCredentialMode.GetSelectedValue<ProxyCredentialSettingType>() == ProxyCredentialSettingType.Custom && cbCredentialMode.Sensitive;
        gridCredentials.Sensitive = sens;
    }
    
    private void OnSaveClicked(object sender, EventArgs e)
    {
        // Invalid input shows a validation message and keeps the dialog open.
        if (!CanSaveFromControls())
        {
            return;
        }
        
        this.Respond(ResponseType.Ok);
        this.Hide();
    }

    private void OnTestClicked(object sender, EventArgs e)
    {
        try
        {
            // Uses the current controls without running CanSaveFromControls.
            var proxySettings = GetProxySettingsFromControls();

            using var httpClient = WebBrowserManager.CreateWebClient(false, proxySettings);
            httpClient.Timeout = TimeSpan.FromSeconds(3);
            // Waits on Result until the response arrives or the 3-second timeout fails the
            // request.
            var result = httpClient.GetStringAsync("https://www.vendor.example/products.htm").Result;

            // Only a non-empty response reports success; an empty one shows nothing.
            if (result.Length > 0)
            {
                UIManager.ShowMessage(MsgResources.Success);
            }
        }
        catch (Exception exception)
        {
            // Each failure, including the timeout, is logged at debug level and shown with its
            // message.
            LogManager.LogDebug(exception);
            UIManager.ShowErrorMessage($"{MsgResources.Failed}:\r\n\r\n{exception.Message}");
        }
    }
}
