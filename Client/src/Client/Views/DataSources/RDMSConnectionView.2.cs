/*
 * Edits an RDMSConnectionDataSource through a Gtk form. The constructor adds a private vault page
 * to the notebook, wraps the PowerShell password entry and copies the stored settings into the
 * widgets through LoadDataSource. Save takes a clone of the data source, writes the widget values
 * back through SaveDataSource, and hands the clone to OfflineCacheDirty. LoadDataSource,
 * SaveDataSource, ValidateDataSource and SetControlStates each call the matching method on the
 * private vault view, so that page is loaded, saved, checked and updated along with the rest. Test
 * connection fills a fresh data source from the widgets, so the edited one only changes on Save.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;

namespace Client.Views.DataSources;

public class RDMSConnectionView : BgalvoTecSourceView
{
    /// <summary>
    /// Column of the caching mode and ping method list stores that holds the enum value read back
    /// by CachingMode and CurrentPingMethod.
    /// </summary>
    private const int STORE_OBJECT_COLUMN = 1;

    [Builder.Object("boxPowerShell")]
    private readonly Box boxPowerShell;

    [Builder.Object("imgGeneral")]
    private readonly Image imgGeneral;

    [Builder.Object("imgAdvanced")]
    private readonly Image imgAdvanced;

    [Builder.Object("imgPS")]
    private readonly Image imgPS;

    [Builder.Object("lblUserName")]
    private readonly Label lblUserName;

    [Builder.Object("txtName")]
    private readonly Entry txtName;

    [Builder.Object("txtPowerShellID")]
    private readonly Entry txtPowerShellID;

    [Builder.Object("cbHost")]
    private readonly ComboBox cbHost;

    [Builder.Object("cbUsername")]
    private readonly ComboBox cbUsername;

    [Builder.Object("butManageCache")]
    private readonly Button butManageCache;

    [Builder.Object("ckbAutoOffline")]
    private readonly CheckButton ckbAutoOffline;

    [Builder.Object("ckbPromptOfflineMode")]
    private readonly CheckButton ckbPromptOfflineMode;

    [Builder.Object("chkUsePreAuthenticationProxy")]
    private readonly CheckButton chkUsePreAuthenticationProxy;

    [Builder.Object("chkUsePreAuthenticationUserForBRAROVAN")]
    private readonly CheckButton chkUsePreAuthenticationUserForBRAROVAN;

    [Builder.Object("sbAutoRefresh")]
    private readonly SpinButton sbAutoRefresh;

    [Builder.Object("sbConnectionTimeout")]
    private readonly SpinButton sbConnectionTimeout;

    [Builder.Object("cbCachingMode")]
    private readonly ComboBox cbCachingMode;

    [Builder.Object("cbPingOnlineMethod")]
    private readonly ComboBox cbPingOnlineMethod;

    [Builder.Object("storeAzureInteractiveMode")]
    private readonly ListStore storeAzureInteractiveMode;

    [Builder.Object("cachingModeStore")]
    private readonly ListStore cachingModeStore;

    [Builder.Object("pingOnlineMethodStore")]
    private readonly ListStore pingOnlineMethodStore;

    [Builder.Object("hostStore")]
    private readonly ListStore hostStore;

    [Builder.Object("remoteToolsAccessModeStore")]
    private readonly ListStore remoteToolsAccessModeStore;

    [Builder.Object("usernameStore")]
    private readonly ListStore usernameStore;

    [Builder.Object("notebook")]
    private readonly Notebook notebook;

    /// <summary>
    /// Built in the constructor by wrapping the raw builder object named txtPowerShellPassword,
    /// rather than bound through a Builder.Object attribute like the fields above.
    /// </summary>
    private readonly PasswordEntry txtPowerShellPassword;
    private readonly PrivateVaultDataSourceView privateVaultView;

    /// <summary>
    /// A null data source ends construction right after it is stored, so no vault page, password
    /// wrapper or loaded values exist. The vault page goes in at index 1, the page
    /// ValidateDataSource switches to when the vault check fails. Read-only mode is applied before
    /// the password wrapper is created and before values are loaded.
    /// </summary>
    public RDMSConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly) : base()
    {
        ConnectionDataSource = dataSource;
        if (ConnectionDataSource == null)
        {
            return;
        }

        privateVaultView = new PrivateVaultDataSourceView(dataSource);
        notebook.InsertPage((Widget)privateVaultView,
            (Widget)new Label() { Text = UIResources.lblPrivateVault }, 1);


        if (isReadOnly)
        {
            BuilderHelper.SetReadOnly(this);
        }

        txtPowerShellPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPowerShellPassword"));

        LoadDataSource(ConnectionDataSource);
    }

    public override DataSourceType DataSourceType => DataSourceType.RDMSOnline;

    /// <summary>
    /// Yields the single suggestion %username%, which LoadDataSource appends to usernameStore for
    /// the user name combo.
    /// </summary>
    private static IEnumerable<string> AvailableUserNames
    {
        get
        {
            yield return "%username%";
        }
    }

    /// <summary>
    /// Reads the enum from the caching combo's active row. With no active row it falls back to
    /// IfOffline, the same value the empty form selects.
    /// </summary>
    private CachingMode CachingMode
    {
        get
        {
            if (cbCachingMode.GetActiveIter(out var iter))
            {
                return (CachingMode)cachingModeStore.GetValue(iter, STORE_OBJECT_COLUMN);
            }

            return CachingMode.IfOffline;
        }
    }

    /// <summary>
    /// With no active ping row this falls back to the edited data source's stored method instead of
    /// a fixed default, so an unset combo saves the method unchanged, even when test connection
    /// saves into a fresh data source.
    /// </summary>
    private PingOnlineMethod CurrentPingMethod
    {
        get
        {
            if (cbPingOnlineMethod.GetActiveIter(out var iter))
            {
                return (PingOnlineMethod)pingOnlineMethodStore.GetValue(iter, STORE_OBJECT_COLUMN);
            }

            return DataSource.PingOnlineMethod;
        }
    }

    /// <summary>
    /// The as cast yields null when ConnectionDataSource is another BaseConnectionDataSource type;
    /// LoadDataSource then shows the empty-form defaults and SaveDataSource returns without
    /// writing.
    /// </summary>
    private RDMSConnectionDataSource DataSource => ConnectionDataSource as RDMSConnectionDataSource;

    /// <summary>
    /// The clone is taken before SaveDataSource overwrites the fields, so OfflineCacheDirty
    /// receives the settings as they were before this edit.
    /// </summary>
    public override void Save()
    {
        var dataSourceBefore = DataSource.Clone();
        SaveDataSource(DataSource);
        DataSource.OfflineCacheDirty(dataSourceBefore);
    }

    public override bool ValidateDataSource()
    {
        if (string.IsNullOrWhiteSpace(txtName.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.TheNameIsRequired);
            return false;
        }

        if (string.IsNullOrEmpty(cbHost.Entry.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
            return false;
        }

        if (!ValidationHelper.IsValidWebUrlWithMessage(cbHost.Entry.Text))
        {
            return false;
        }

        if (cbHost.Entry.Text.StartsWith("http://"))
        {
            UIManager.ShowWarningMessage(MsgResources.HttpConnectionsAreInsecureItWouldCompromiseSecurity);
        }

        // The private vault tab is checked last; on failure the notebook switches to page 1 so the
        // user sees the failing field.
        if (!privateVaultView.ValidateDataSource())
        {
            notebook.Page = 1;
            return false;
        }
        return true;
    }

    private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
    {
        // The General and Advanced tabs share the DPS section image; the PowerShell tab gets its
        // own.
        imgGeneral.Pixbuf =
            ImageResources.GetSectionImage(SvgNames.DPS, ImageEffect.None).ToPixbuf();
        imgAdvanced.Pixbuf =
            ImageResources.GetSectionImage(SvgNames.DPS, ImageEffect.None).ToPixbuf();
        imgPS.Pixbuf =
            ImageResources.GetSectionImage(SvgNames.PowerShell, ImageEffect.None).ToPixbuf();

        foreach (var username in AvailableUserNames)
        {
            usernameStore.AppendValues(username);
        }

        // The typed cast is used for the fields below, while the untyped parameter is passed only
        // to the vault view, so the vault page loads even when the cast is null.
        var dataSource = DataSource;

        if (dataSource != null)
        {
            txtName.Text = dataSource.Name;
            cbUsername.Entry.Text = dataSource.UserName;
            txtPowerShellID.Text = dataSource.ScriptingTenantID;
            txtPowerShellPassword.Password = dataSource.ScriptingApplicationPassword;
            cbHost.Entry.Text = dataSource.Server;

            // PopulateLocalized fills each combo and selects the entry the predicate accepts; both
            // branches pass the same TCP and ICMP array for the ping combo.
            cbCachingMode.PopulateLocalized(value => value == dataSource.CachingMode);
            cbPingOnlineMethod.PopulateLocalized(
                value => value == dataSource.PingOnlineMethod,
                [PingOnlineMethod.TCP, PingOnlineMethod.ICMP]);

            ckbPromptOfflineMode.Active = dataSource.PromptForOfflineMode;

            // This runs after Server is copied, so an empty stored server shows DefaultServerName,
            // and SaveDataSource then stores that default unless the user changes it.
            if (string.IsNullOrEmpty(cbHost.Entry.Text))
            {
                cbHost.Entry.Text = RDMSConnectionDataSource.DefaultServerName;
            }

            sbConnectionTimeout.Value = dataSource.Timeout;
            sbAutoRefresh.Value = dataSource.AutoRefreshInterval;
            ckbAutoOffline.Active = dataSource.AutoGoOffline;
            chkUsePreAuthenticationProxy.Active = dataSource.UsePreAuthenticationProxy;
            chkUsePreAuthenticationUserForBRAROVAN.Active = dataSource.UsePreAuthenticatedUserForBRAROVANConnection;
        }
        else
        {
            // Empty-form defaults: caching IfOffline, which matches the CachingMode fallback, ping
            // DoNotCheck, timeout 5, auto refresh 0 and every check box cleared.
            txtName.Text = string.Empty;
            cbUsername.Entry.Text = string.Empty;

            cbCachingMode.PopulateLocalized(value => value == CachingMode.IfOffline);
            cbPingOnlineMethod.PopulateLocalized(
                value => value == PingOnlineMethod.DoNotCheck,
                [PingOnlineMethod.TCP, PingOnlineMethod.ICMP]);

            ckbPromptOfflineMode.Active = false;

            sbConnectionTimeout.Value = 5;
            sbAutoRefresh.Value = 0;
            ckbAutoOffline.Active = false;
            chkUsePreAuthenticationProxy.Active = false;
            chkUsePreAuthenticationUserForBRAROVAN.Active = false;
        }

        privateVaultView.LoadDataSource(connectionDataSource);

        // This must follow population, because it reads the caching combo's active row.
        SetControlStates();
    }

    /// <summary>
    /// Prompt-for-offline is greyed out only when caching is None; IfOffline, for example, leaves
    /// it enabled. Called after load and from the caching and general-tab toggle handlers.
    /// </summary>
    private void SetControlStates()
    {
        ckbPromptOfflineMode.Sensitive = CachingMode != CachingMode.None;
        butManageCache.Visible = OfflineManager.IsManageCacheSupported(DataSource);

        privateVaultView.SetControlStates();
    }

    /// <summary>
    /// Copies the widgets into the given data source, which is the edited one when called from Save
    /// or a new one when called from test connection. OfflineMode is derived from the caching mode:
    /// None gives Disabled and any other mode gives Enabled.
    /// </summary>
    private void SaveDataSource(RDMSConnectionDataSource dataSource)
    {
        if (dataSource == null)
        {
            return;
        }

        dataSource.Name = txtName.Text;
        dataSource.UserName = cbUsername.Entry.Text;
        dataSource.Server = cbHost.Entry.Text;
        dataSource.CachingMode = CachingMode;
        dataSource.OfflineMode = (CachingMode == CachingMode.None) ? OfflineMode.Disabled : OfflineMode.Enabled;
        dataSource.PromptForOfflineMode = ckbPromptOfflineMode.Active;
        dataSource.PingOnlineMethod = CurrentPingMethod;
        dataSource.Timeout = sbConnectionTimeout.ValueAsInt;
        dataSource.AutoRefreshInterval = sbAutoRefresh.ValueAsInt;
        dataSource.AutoGoOffline = ckbAutoOffline.Active;
        dataSource.ScriptingTenantID = txtPowerShellID.Text;
        dataSource.ScriptingApplicationPassword = txtPowerShellPassword.Password;
        dataSource.UsePreAuthenticationProxy = chkUsePreAuthenticationProxy.Active;
        // The BRAROVAN flag is stored only when the proxy box is also checked, so a leftover tick
        // under a cleared proxy option is dropped rather than saved.
        dataSource.UsePreAuthenticatedUserForBRAROVANConnection = chkUsePreAuthenticationProxy.Active && chkUsePreAuthenticationUserForBRAROVAN.Active;

        privateVaultView.SaveDataSource(dataSource);
    }

    /// <summary>
    /// Lighter than ValidateDataSource: no name check, no http warning and no switch to the vault
    /// page, so a connection can be tested before a name is entered.
    /// </summary>
    private bool ValidateDataSourceTestConnection()
    {
        if (string.IsNullOrEmpty(cbHost.Entry.Text))
        {
            UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
            return false;
        }
        if (!ValidationHelper.IsValidWebUrlWithMessage(cbHost.Entry.Text))
        {
            return false;
        }

        if (!privateVaultView.ValidateDataSource())
        {
            return false;
        }

        return true;
    }

    private void OnAzureInteractiveModeChanged(object sender, EventArgs args)
    {

    }

    private void OnCachingModeChange(object sender, EventArgs args)
    {
        SetControlStates();
    }

    private void OnGeneralTabCheckButtonToggle(object sender, EventArgs args)
    {
        SetControlStates();
    }

    /// <summary>
    /// Opens whatever text is in the host entry, with no URL check first.
    /// </summary>
    private void OnHostBrowse(object sender, EventArgs args)
    {
        WebBrowserService.OpenBrowser(cbHost.Entry.Text);
    }

    /// <summary>
    /// Passes ConnectionDataSource, which holds values from the last Save, so widget edits not yet
    /// saved are not part of the diagnosis.
    /// </summary>
    private void OnManageCache(object sender, EventArgs args)
    {
        ActionService.DiagnoseOfflineCache(ConnectionDataSource);
    }

    /// <summary>
    /// Builds a throwaway RDMSConnectionDataSource from the widgets, so testing never changes the
    /// edited data source. If the test fails and the extended message is empty, no message is
    /// shown.
    /// </summary>
    private void OnTestConnection(object sender, EventArgs args)
    {
        if (ValidateDataSourceTestConnection())
        {
            var dataSource = new RDMSConnectionDataSource();
            SaveDataSource(dataSource);
            if (dataSource.TestConnection(out var extendedMessage, out _))
            {
                UIManager.ShowMessage(MsgResources.ConnectionSuccessful);
            }
            else if (!string.IsNullOrEmpty(extendedMessage))
            {
                UIManager.ShowErrorMessage(extendedMessage);
            }
        }
    }
}
