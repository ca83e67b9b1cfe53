/*
 * Lets the user view and edit the settings of an RDMS connection data source in a GTK dialog. The
 * constructor adds a private vault tab and then copies the data source's values into the widgets.
 * Save writes the widget values back and reports the offline-cache change. The test button checks
 * the host and vault fields, copies the current widget values into a throwaway data source and
 * tests that one. Widget change handlers re-run SetControlStates so that widget sensitivity and
 * visibility follow the selected caching mode.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Views.DataSources
{
    public class RDMSConnectionView : BgalvoTecSourceView
    {
        /// <summary>
        /// Column index that the caching-mode and ping-method list stores both use for the enum
        /// value, which the CachingMode and CurrentPingMethod getters cast back.
        /// </summary>
        private const int STORE_OBJECT_COLUMN = 1;

        /// <summary>
        /// This class never assigns these fields; GTK's Builder.Object binding fills them from the
        /// UI definition.
        /// </summary>
        [Builder.Object] private readonly Box boxPowerShell = null;
        [Builder.Object] private readonly Image imgGeneral = null;
        [Builder.Object] private readonly Image imgAdvanced = null;
        [Builder.Object] private readonly Image imgPS = null;
        [Builder.Object] private readonly Label lblUserName = null;
        [Builder.Object] private readonly Entry txtName = null;
        [Builder.Object] private readonly Entry txtPowerShellID = null;
        [Builder.Object] private readonly ComboBox cbHost = null;
        [Builder.Object] private readonly ComboBox cbUsername = null;
        [Builder.Object] private readonly Button butManageCache = null;
        [Builder.Object] private readonly CheckButton ckbAutoOffline = null;
        [Builder.Object] private readonly CheckButton ckbPromptOfflineMode = null;
        [Builder.Object] private readonly CheckButton chkUsePreAuthenticationProxy = null;
        [Builder.Object] private readonly CheckButton chkUsePreAuthenticationUserForBRAROVAN = null;
        [Builder.Object] private readonly SpinButton sbAutoRefresh = null;
        [Builder.Object] private readonly SpinButton sbConnectionTimeout = null;
        [Builder.Object] private readonly ComboBox cbCachingMode = null;
        [Builder.Object] private readonly ComboBox cbPingOnlineMethod = null;
        [Builder.Object] private readonly ListStore storeAzureInteractiveMode = null;
        [Builder.Object] private readonly ListStore cachingModeStore = null;
        [Builder.Object] private readonly ListStore pingOnlineMethodStore = null;
        [Builder.Object] private readonly ListStore hostStore = null;
        [Builder.Object] private readonly ListStore remoteToolsAccessModeStore = null;
        [Builder.Object] private readonly ListStore usernameStore = null;
        [Builder.Object] private readonly Notebook notebook = null;

        /// <summary>
        /// Wraps a builder object that has no Builder.Object field; it is created in the
        /// constructor.
        /// </summary>
        private readonly PasswordEntry txtPowerShellPassword;
        private readonly PrivateVaultDataSourceView privateVaultView;
        private RDMSConnectionDataSource dataSourceTemp;

        public RDMSConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly) : base(dataSource) 
        {
            // When there is no data source the view returns here, so privateVaultView,
            // txtPowerShellPassword and the loaded values all stay unset.
            if (ConnectionDataSource is null)
                return;

            // Must exist before LoadDataSource, which both loads this view and calls its
            // SetControlStates.
            privateVaultView = new PrivateVaultDataSourceView();
            // Position 1 makes the vault the second notebook tab.
            notebook.InsertPage(privateVaultView, new Label(UIResources.lblPrivateVault), 1);

            // The vault page is already in the notebook when read-only mode is applied.
            if (isReadOnly)
                BuilderHelper.SetReadOnly(this);

            // Created before LoadDataSource so the stored scripting password can be placed in it.
            txtPowerShellPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPowerShellPassword"));

            LoadDataSource(dataSource);
        }

        public override DataSourceType DataSourceType => DataSourceType.RDMS;

        /// <summary>
        /// Holds a single placeholder entry. LoadDataSource appends it to the username combo.
        /// </summary>
        static IEnumerable<string> AvailableUserNames
        {
            get
            {
                return new string[]
                {
                    "%username%"
                };
            }
        }

        CachingMode CachingMode
        {
            get
            {
                // Returns Auto when the combo has no active row.
                return this.cbCachingMode.GetActiveIter(out var iter) ? (CachingMode)this.cachingModeStore.GetValue(iter, STORE_OBJECT_COLUMN) : CachingMode.Auto;
            }
        }

        PingOnlineMethod CurrentPingMethod
        {
            get
            {
                // With no active row, keeps the value already stored on the data source.
                return this.cbPingOnlineMethod.GetActiveIter(out var iter) ? (PingOnlineMethod)this.pingOnlineMethodStore.GetValue(iter, STORE_OBJECT_COLUMN) : this.DataSource.PingOnlineMethod;
            }
        }

        RDMSConnectionDataSource DataSource
        {
            // The as-cast yields null when the connection data source is not an RDMS one.
            get { return ConnectionDataSource as RDMSConnectionDataSource; }
        }

        public override void Save()
        {
            // The clone is taken before SaveDataSource changes anything, so OfflineCacheDirty
            // receives the settings as they were before this save.
            var jet4LocalSourceClone = DataSource.Clone();
            SaveDataSource(DataSource);
            DataSource.OfflineCacheDirty(jet4LocalSourceClone);
        }

        public override bool ValidateDataSource()
        {
            // Checks run in order and stop at the first failure: name, host present, host a valid
            // web URL, then private vault.
            if (string.IsNullOrWhiteSpace(this.txtName.Text))
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.TheNameIsRequired);
                return false;
            }

            if (string.IsNullOrEmpty(this.cbHost.Entry.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                return false;
            }

            // The URL helper shows its own message, so none is shown here.
            if (!this.cbHost.Entry.Text.IsValidWebUrlWithMessage())
            {
                return false;
            }

            // A plain-http host only triggers a warning; validation still continues.
            if (this.cbHost.Entry.Text.StartsWith("http://"))
            {
                UIManager.ShowWarningMessage(MsgResources.HttpConnectionsAreInsecureItWouldCompromiseSecurity);
            }

            if (!this.privateVaultView.ValidateDataSource())
            {
                // Switches to the vault tab so the user sees the field that failed.
                this.notebook.Page = this.notebook.PageNum(this.privateVaultView);
                return false;
            }
            
            return true;
        }

        void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            ConnectionDataSource = connectionDataSource;

            imgGeneral.Pixbuf = ImageResources.GetSectionImage(SvgNames.DPS).ToPixbuf();
            // The General and Advanced tabs use the same section image.
            imgAdvanced.Pixbuf = ImageResources.GetSectionImage(SvgNames.DPS).ToPixbuf();
            imgPS.Pixbuf = ImageResources.GetSectionImage(SvgNames.PowerShell).ToPixbuf();

            var availableInteractiveMode = new List<AzureInteractiveMode>();
            availableInteractiveMode.Add(AzureInteractiveMode.WindowsDefault);
            availableInteractiveMode.Add(AzureInteractiveMode.ExternalDefaultBrowser);

            foreach (string userName in AvailableUserNames)
            {
                this.usernameStore.AppendValues(userName);
            }

            RDMSConnectionDataSource dataSource = DataSource;

            // Reached when the connection data source is not an RDMS one. Defaults are a 5-second
            // timeout, no auto-refresh, caching Auto and ping method Default, and the host field
            // is left empty.
            if (dataSource is null)
            {
                this.txtName.Text = string.Empty;
                this.cbUsername.Entry.Text = string.Empty;

                WidgetUtils.PopulateLocalized<CachingMode>(this.cbCachingMode, x => x == CachingMode.Auto);
                // The extra array limits or extends the combo to Ping and TcpOpenSocket; the
                // predicate picks the row to select.
                WidgetUtils.PopulateLocalized(this.cbPingOnlineMethod, x => x == PingOnlineMethod.Default, new[] { PingOnlineMethod.Ping, PingOnlineMethod.TcpOpenSocket });
                this.ckbPromptOfflineMode.Active = false;
                this.sbConnectionTimeout.Value = 5;
                this.sbAutoRefresh.Value = 0;
                this.ckbAutoOffline.Active = false;

                this.chkUsePreAuthenticationProxy.Active = false;
                this.chkUsePreAuthenticationUserForBRAROVAN.Active = false;

            }
            else
            {
                this.txtName.Text = dataSource.Name;
                this.cbUsername.Entry.Text = dataSource.UserName;
                this.txtPowerShellID.Text = dataSource.ScriptingTenantID;
                this.txtPowerShellPassword.Password = dataSource.ScriptingApplicationPassword;

                this.cbHost.Entry.Text = dataSource.Server;

                // The stored caching mode is cast so the predicate can compare it with each enum
                // value and select the matching row.
                WidgetUtils.PopulateLocalized<CachingMode>(this.cbCachingMode, value => value == (CachingMode)dataSource.CachingMode);

                WidgetUtils.PopulateLocalized(this.cbPingOnlineMethod, value => value == (PingOnlineMethod)dataSource.PingOnlineMethod,
                    new[] { PingOnlineMethod.Ping, PingOnlineMethod.TcpOpenSocket });

                this.ckbPromptOfflineMode.Active = dataSource.PromptForOfflineMode;

                // An empty stored server is replaced by RDMSConnectionDataSource.DefaultServerName
                // so the URL field is never blank after loading.
                if (string.IsNullOrEmpty(this.cbHost.Entry.Text))
                {
                    this.cbHost.Entry.Text = RDMSConnectionDataSource.DefaultServerName;
                }

                this.sbConnectionTimeout.Value = dataSource.Timeout;
                this.sbAutoRefresh.Value = dataSource.AutoRefreshInterval;
                this.ckbAutoOffline.Active = dataSource.AutoGoOffline;

                this.chkUsePreAuthenticationProxy.Active = dataSource.UsePreAuthenticationProxy;
                this.chkUsePreAuthenticationUserForBRAROVAN.Active = dataSource.UsePreAuthenticatedUserForBRAROVANConnection;

            }

            privateVaultView.LoadDataSource(connectionDataSource);
           
            // Runs last so that widget states reflect the caching mode just loaded.
            SetControlStates();
        }

        void SetControlStates()
        {
            // Prompting for offline mode only matters when caching is on, so the checkbox is
            // greyed out when caching is Disabled.
            this.ckbPromptOfflineMode.Sensitive = (this.CachingMode != CachingMode.Disabled);
            this.butManageCache.Visible = OfflineManager.IsManageCacheSupported(this.DataSource);
            
            privateVaultView.SetControlStates();
        }

        /// <summary>
        /// Used both by Save, on the real data source, and by OnTestConnection, on a fresh object.
        /// Null is ignored.
        /// </summary>
        void SaveDataSource(RDMSConnectionDataSource dataSource)
        {
            if (dataSource is null) return;
            dataSource.Name = this.txtName.Text;
            dataSource.UserName = this.cbUsername.Entry.Text;
            dataSource.Server = this.cbHost.Entry.Text;

            dataSource.CachingMode = this.CachingMode;
            // Offline mode is not edited directly: caching Disabled gives OfflineMode.Disabled,
            // and any other caching mode, such as Auto, gives AutoTransition.
            dataSource.OfflineMode = this.CachingMode == CachingMode.Disabled
                ? OfflineMode.Disabled
                : OfflineMode.AutoTransition;

            dataSource.PromptForOfflineMode = this.ckbPromptOfflineMode.Active;
            dataSource.PingOnlineMethod = this.CurrentPingMethod;

            dataSource.Timeout = (int)this.sbConnectionTimeout.ValueAsInt;

            dataSource.AutoRefreshInterval = (int)this.sbAutoRefresh.ValueAsInt;
            dataSource.AutoGoOffline = this.ckbAutoOffline.Active;

            dataSource.ScriptingTenantID = this.txtPowerShellID.Text;
            dataSource.ScriptingApplicationPassword = this.txtPowerShellPassword.Password;

            dataSource.UsePreAuthenticationProxy = this.chkUsePreAuthenticationProxy.Active;
            // The flag is kept only if the proxy box is also checked: proxy off with the second
            // box on stores false.
            dataSource.UsePreAuthenticatedUserForBRAROVANConnection = this.chkUsePreAuthenticationProxy.Active && this.chkUsePreAuthenticationUserForBRAROVAN.Active;

            // Vault settings are written after the fields on this page, onto the same object.
            privateVaultView.SaveDataSource(dataSource);
        }

        /// <summary>
        /// Same host and vault checks as ValidateDataSource, but with no name check, no http
        /// warning and no tab switch.
        /// </summary>
        bool ValidateDataSourceTestConnection()
        {
            if (string.IsNullOrEmpty(this.cbHost.Entry.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUrlIsRequired);
                return false;
            }

            if (!this.cbHost.Entry.Text.IsValidWebUrlWithMessage())
            {
                return false;
            }

            //validate private vault access
            if (!privateVaultView.ValidateDataSource())
            {
                return false;
            }

            return true;
        }

        void OnAzureInteractiveModeChanged(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Re-evaluates the prompt-offline sensitivity for the newly selected caching mode.
        /// </summary>
        void OnCachingModeChange(object sender, EventArgs args)
        {
            SetControlStates();
        }

        void OnGeneralTabCheckButtonToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        void OnHostBrowse(object sender, EventArgs args)
        {
            // Opens whatever host text is currently typed, even if it has not been validated or
            // saved.
            WebBrowserService.OpenBrowser(this.cbHost.Entry.Text);
        }
        void OnManageCache(object sender, EventArgs args)
        {
            // Works on the stored connection data source, so unsaved edits on this page are not
            // part of the diagnosis.
            Kernel.ActionService.DiagnoseOfflineCache((BaseConnectionDataSource)ConnectionDataSource);
        }
        void OnTestConnection(object sender, EventArgs args)
        {

            if (ValidateDataSourceTestConnection())
            {
                // A fresh object gets the current widget values, vault included, so testing never
                // changes the data source being edited.
                RDMSConnectionDataSource rdmsDataSource = new RDMSConnectionDataSource();
                this.SaveDataSource(rdmsDataSource);

                string message;
                Exception ex;

                if (rdmsDataSource.TestConnection(out message,out ex))
                {
                    UIManager.ShowMessage(MsgResources.ConnectionSuccessful);
                }
                else
                {
                    // If the test fails with an empty message, nothing is shown to the user.
                    if (!string.IsNullOrEmpty(message))
                        UIManager.ShowErrorMessage(message);
                }
            }
        }
    }
}
