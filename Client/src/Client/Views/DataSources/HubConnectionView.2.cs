/*
 * Edits the settings of a hub connection data source in a GTK form loaded from a Builder layout.
 * The constructor binds the widgets and fills them from the data source, and Save copies them
 * back. ValidateDataSource checks that the name, user name and host are filled in before a save,
 * and it trims the host in place. The host field can be filled by a browse handler: it
 * authenticates the user, fetches the hub URLs for that user and lets the user pick one in a
 * dialog. SetControlStates ties the refresh-interval widgets to the auto-refresh check box, and it
 * lets the host be typed only on a development computer.
 */
using System;
using System.Net.Http;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.Hub.Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Business.HubPersonal;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.DataSources
{
    public class HubConnectionView : BgalvoTecSourceView
    {
        #region Widgets

        /// <summary>
        /// Fields marked [UI] start as null and are filled by builder.Autoconnect from layout
        /// objects of the same name. They must exist before any handler or load step runs.
        /// </summary>
        [UI] private readonly Box boxPowerShell = null;
        [UI] private readonly Image imgGeneral = null;
        [UI] private readonly Image imgAdvanced = null;
        [UI] private readonly Image imgPS = null;
        [UI] private readonly Label lblSec = null;
        [UI] private readonly Entry txtName = null;
        [UI] private readonly Entry txtUsername = null;
        [UI] private readonly Entry txtHost = null;
        [UI] private readonly Entry txtPowerShellID = null;
        [UI] private readonly CheckButton chkAutoRefresh = null;
        [UI] private readonly SpinButton sbAutoRefresh = null;
        [UI] private readonly Notebook notebook = null;

        /// <summary>
        /// This is not autoconnected but wraps a layout object, so it is created only after the
        /// null check in the constructor. With a null data source it stays null.
        /// </summary>
        private readonly PasswordEntry txtPowerShellPassword;

        #endregion

        #region Constructors

        public HubConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly)
            : this(dataSource, isReadOnly, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Builds the view from the layout object named after the class, then wires widgets and
        /// signal handlers. With a null data source it returns right after Autoconnect, leaving the
        /// form untranslated and empty.
        /// </summary>
        private HubConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(HubConnectionView)))
        {
            builder.Autoconnect(this);
            ConnectionDataSource = dataSource;

            if (ConnectionDataSource == null)
                return;

            // Translation and read-only marking act on the autoconnected widgets, so they must
            // follow Autoconnect.
            BuilderHelper.Translate(this);

            if (isReadOnly)
            {
                BuilderHelper.SetReadOnly(this);
            }

            txtPowerShellPassword = new PasswordEntry(builder.GetRawOwnedObject(nameof(txtPowerShellPassword)));

            // Loading runs last because it needs txtPowerShellPassword and every bound widget.
            LoadDataSource(ConnectionDataSource);
        }

        #endregion

        #region Properties

        public override DataSourceType DataSourceType => DataSourceType.Hub;

        #endregion

        #region Methods

        /// <summary>
        /// The base class saves first. The form is then written back only when the source is a
        /// HubConnectionDataSource; any other type keeps only what the base saved.
        /// </summary>
        public override void Save()
        {
            base.Save();

            if (!(ConnectionDataSource is HubConnectionDataSource asHubDataSource))
                return;

            // This OR only keeps or raises the dirty flag and never clears it.
            asHubDataSource.IsOfflineCacheDirty |= asHubDataSource.IsOfflineCacheDirty || IsOfflineCacheDirty(asHubDataSource);

            asHubDataSource.Name = txtName.Text;
            asHubDataSource.UserName = txtUsername.Text;
            // The host is trimmed on save as it is in validation, so stray spaces never reach the
            // stored host.
            asHubDataSource.HubHost = txtHost.Text.Trim();
            asHubDataSource.ScriptingTenantID = txtPowerShellID.Text;
            asHubDataSource.ScriptingApplicationPassword = txtPowerShellPassword.Password;
            // Default online credentials are switched on at every save, whatever was stored
            // before.
            asHubDataSource.UseDefaultDaldevelOnlineCredentials = true;

            // An interval of 0 means auto-refresh is off. For example, an unchecked box with 30 in
            // the spin button still stores 0.
            asHubDataSource.AutoRefreshInterval = chkAutoRefresh.Active ? (int)sbAutoRefresh.Value : 0;
        }

        /// <summary>
        /// Checks the name, then the user name, then the host, and stops at the first empty one
        /// with an error dialog, so at most one message shows per call.
        /// </summary>
        public override bool ValidateDataSource()
        {
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheDatabaseNameIsRequired);
                return false;
            }
            if (string.IsNullOrWhiteSpace(txtUsername.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }
            // Trimming writes back into the entry, so a host made only of spaces becomes empty and
            // fails the next check.
            txtHost.Text = txtHost.Text.Trim();
            if (string.IsNullOrWhiteSpace(txtHost.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs interactive authentication for the given user and returns its bearer token, or null
        /// if no login result comes back. A user cancel returns an empty string without a message;
        /// any other exception shows its message and also returns empty, so callers test with
        /// string.IsNullOrEmpty.
        /// </summary>
        private string GetAccessToken(string username, bool useStaging)
        {
            try
            {
                LucidAuthenticationParams options = new LucidAuthenticationParams();
                options.DefaultUser = username;
                options.UseStaging = useStaging;

                var loginResult = LucidAuthentication.Authenticate(options);
                return loginResult?.BearerToken;
            }
            catch (Exception ex)
            {
                if (!(ex is UserCancelConnectionException))
                {
                    UIManager.ShowErrorMessage(ex.Message);
                }
            }

            return string.Empty;
        }

        private bool IsOfflineCacheDirty(HubConnectionDataSource dataSource)
        {
            return false;
        }

        /// <summary>
        /// Sets the three section icons, then fills the fields from a HubConnectionDataSource. For
        /// any other type only the name and host are cleared, and the other widgets keep their
        /// layout defaults.
        /// </summary>
        private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            this.imgGeneral.Pixbuf = ImageResources.GetSectionImage(SvgNames.Hub).ToPixbuf();
            this.imgAdvanced.Pixbuf = ImageResources.GetSectionImage(SvgNames.Hub).ToPixbuf();
            this.imgPS.Pixbuf = ImageResources.GetSectionImage(SvgNames.PowerShell).ToPixbuf();

            if (connectionDataSource is HubConnectionDataSource)
            {
                HubConnectionDataSource dataSource = connectionDataSource as HubConnectionDataSource;

                txtName.Text = dataSource.Name;
                txtUsername.Text = dataSource.UserName;

                // A stored interval of 0 unchecks auto-refresh and any other value checks it. The
                // spin button shows the raw value either way.
                chkAutoRefresh.Active = dataSource.AutoRefreshInterval == 0 ? false : true;
                sbAutoRefresh.Value = dataSource.AutoRefreshInterval;

                this.txtHost.Text = dataSource.HubHost;
                this.txtPowerShellID.Text = dataSource.ScriptingTenantID;
                this.txtPowerShellPassword.Password = dataSource.ScriptingApplicationPassword;
            }
            else
            {
                txtName.Text = string.Empty;
                this.txtHost.Text = string.Empty;
            }

            // Runs after the fields are filled so that sensitivity follows the loaded check box
            // state.
            SetControlStates();
        }

        /// <summary>
        /// Signal handler wired by Autoconnect; it keeps the interval widgets in step with the
        /// check box.
        /// </summary>
        private void OnAutoRefreshToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// This is async void because it is an event handler, so nothing awaits it or receives its
        /// exceptions.
        /// </summary>
        async private void OnBrowseHost(object sender, EventArgs args)
        {
            // Authentication needs a user name, so an empty one stops here, before the wait
            // indicator is shown.
            if (string.IsNullOrWhiteSpace(txtUsername.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.LoadingDataSourceList);

            try
            {
                // The staging flag is true when the configured URL contains ".xyz". An empty token
                // means the login was cancelled or an error was already shown, so the handler
                // returns and the outer finally hides the wait indicator.
                string token = GetAccessToken(txtUsername.Text, OptionManager.Options.RDMOUrl.Contains(".xyz"));
                if (string.IsNullOrEmpty(token))
                {
                    return;
                }

                var dataSources = await HubClientUtils.GetPasswordHubUrls(OptionManager.Options.RDMOUrl, txtUsername.Text, token);
                // A failed request comes back as the tuple's exception, not as a throw.
                if (dataSources.exception != null)
                {
                    UIManager.ShowErrorMessage(MsgResources.FailedToGetHubUrls);
                    LogManager.LogSilentErrorWithoutErrorHandling(dataSources.exception);
                    return;
                }

                // The dialog lists the URLs returned in the tuple.
                var selectWindow = new Windows.Select.SelectHubDataSourceWindow(dataSources.urls);

                try
                {
                    if (selectWindow.Run() == (int)ResponseType.Ok)
                    {
                        this.txtHost.Text = !selectWindow.SelectedHub.Url.ToLowerInvariant().StartsWith("https://") ?
                            "https://" + selectWindow.SelectedHub.Url :
                            selectWindow.SelectedHub.Url;
                    }
                }
                finally
                {
                    // The dialog is disposed whether or not the user accepted it.
                    selectWindow.Dispose();

                    UIManager.HideWaitProgress();
                }

                UIManager.HideWaitProgress();
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        /// <summary>
        /// The host is editable only on a development computer. The interval spin button and its
        /// seconds label follow the auto-refresh check box.
        /// </summary>
        private void SetControlStates()
        {
            this.txtHost.IsEditable = SystemService.IsDevelopmentComputer;
            this.sbAutoRefresh.Sensitive = chkAutoRefresh.Active;
            this.lblSec.Sensitive = chkAutoRefresh.Active;
        }

        #endregion
    }
}
