using System;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.Hub.Clients;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using GLib;
using Gtk;
using Window = Gtk.Window;

namespace Client.Views.DataSources
{
    public class HubConnectionView : BgalvoTecSourceView
    {
        [Builder.Object] private readonly Box boxPowerShell;
        [Builder.Object] private readonly Image imgGeneral;
        [Builder.Object] private readonly Image imgAdvanced;

        [Builder.Object] private readonly Image imgPS;
        [Builder.Object] private readonly Label lblSec;
        [Builder.Object] private readonly Entry txtName;

        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtPowerShellID;
        [Builder.Object] private readonly CheckButton chkAutoRefresh;
        [Builder.Object] private readonly SpinButton sbAutoRefresh;
        [Builder.Object] private readonly Notebook notebook;
        
        /// <summary>
        /// Not bound by Builder.Object: the constructor wraps the raw builder object named
        /// txtPowerShellPassword in a PasswordEntry.
        /// </summary>
        private readonly PasswordEntry txtPowerShellPassword;

        
        public HubConnectionView(BaseConnectionDataSource dataSource, bool isReadOnly) : base(dataSource, GetRelativePath())
        {
            // Without a data source the constructor stops here, so there is no translation, no
            // password wrapper and no loading of values.
            if (ConnectionDataSource == null) return;

            BuilderHelper.Translate(this);

            if (isReadOnly)
            {
                BuilderHelper.SetReadOnly(this);
            }

            // Created before LoadDataSource, which writes the stored scripting password into this
            // wrapper.
            txtPowerShellPassword = new PasswordEntry(Builder.GetRawOwnedObject("txtPowerShellPassword"));

            LoadDataSource(dataSource);
        }


        public override DataSourceType DataSourceType => DataSourceType.HubConnection;

        public override void Save()
        {
            base.Save();

            // Only a HubConnectionDataSource receives the form values; any other type gets just
            // the base save.
            if (!(ConnectionDataSource is HubConnectionDataSource dataSource))
                return;

            // The |= keeps a dirty flag that is already set; a false result never clears it.
            dataSource.IsOfflineCacheDirty |= IsOfflineCacheDirty(dataSource);

            dataSource.Name = txtName.Text;
            dataSource.UserName = txtUsername.Text;
            // The host is trimmed here as well, so a save that skipped validation still stores no
            // surrounding whitespace.
            dataSource.HubHost = txtHost.Text.Trim();
            dataSource.ScriptingTenantID = txtPowerShellID.Text;
            dataSource.ScriptingApplicationPassword = txtPowerShellPassword.Password;
            dataSource.UseDefaultDaldevelOnlineCredentials = true;
            // An unchecked box stores 0, which LoadDataSource reads back as auto-refresh off. For
            // example, checked with 30 stores 30, while unchecked stores 0 whatever the spin
            // button shows.
            dataSource.AutoRefreshInterval = chkAutoRefresh.Active ? (int)sbAutoRefresh.Value : 0;
        }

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

            // The trimmed host is written back into the entry, so the user and Save see the same
            // value. A host of only spaces becomes empty and fails the next check.
            txtHost.Text = txtHost.Text.Trim();

            if (string.IsNullOrWhiteSpace(txtHost.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheHostIsRequired);
                return false;
            }

            return true;
        }

        /// <summary>
        ///     Authenticate the user (that will also set the default user) and get its bearer token (access token).
        /// </summary>
        /// <param name="username">Default username to authenticate</param>
        /// <param name="useStaging">Whether to use the staging environment</param>
        /// <returns>the user's bearer token</returns>
        private string GetAccessToken(string username, bool useStaging)
        {
            try
            {
                var loginParams = new LucidAuthenticationParams // Only fill parameters required by RDM.
                {
                    DefaultUser = username,
                    UseStaging = useStaging,
                };
                // A null token set yields a null token, which the caller treats like a failure.
                var tokenSet = LucidAuthentication.Authenticate(loginParams);
                return tokenSet?.BearerToken ?? null;
            }
            catch (Exception e)
            {
                // A user cancel stays silent, while other errors show their message. In both cases
                // the empty string makes OnBrowseHost stop, just as a null token does.
                if (!(e is UserCancelConnectionException)) UIManager.ShowErrorMessage(e.Message);
                return string.Empty;
            }
        }

        private bool IsOfflineCacheDirty(HubConnectionDataSource dataSource)
        {
            return false;
        }

        private void LoadDataSource(BaseConnectionDataSource connectionDataSource)
        {
            imgGeneral.Pixbuf = ImageResources
                .GetSectionImage(SvgNames.Hub)
                .ToPixbuf();

            imgAdvanced.Pixbuf = ImageResources
                .GetSectionImage(SvgNames.Hub)
                .ToPixbuf();

            imgPS.Pixbuf = ImageResources
                .GetSectionImage(SvgNames.PowerShell)
                .ToPixbuf();

            if (connectionDataSource is HubConnectionDataSource hubConnectionDataSource)
            {
                txtName.Text = hubConnectionDataSource.Name;
                txtUsername.Text = hubConnectionDataSource.UserName;
                // A stored interval of 0 means auto-refresh is off, matching how Save writes it.
                chkAutoRefresh.Active = hubConnectionDataSource.AutoRefreshInterval != 0;
                sbAutoRefresh.Value = hubConnectionDataSource.AutoRefreshInterval;
                txtHost.Text = hubConnectionDataSource.HubHost;
                txtPowerShellID.Text = hubConnectionDataSource.ScriptingTenantID;
                txtPowerShellPassword.Password = hubConnectionDataSource.ScriptingApplicationPassword;
            }
            else
            {
                // For any other data source type only the name and host are cleared; the other
                // controls keep their builder values.
                txtName.Text = string.Empty;
                txtHost.Text = string.Empty;
            }
            

            // Runs after the values are loaded, so the spin button's sensitivity follows the
            // loaded check box state.
            SetControlStates();
        }

        private void OnAutoRefreshToggle(object sender, EventArgs args)
        {
            SetControlStates();
        }

        /// <summary>
        /// Signal handler for the browse action. The outer finally hides the wait indicator on
        /// every exit, including the early returns after the progress is shown.
        /// </summary>
        private async void OnBrowseHost(object sender, EventArgs args)
        {
            // The username is used both to sign in and in the hub URL request, so browsing stops
            // before any network work when it is blank.
            if (string.IsNullOrWhiteSpace(txtUsername.Text))
            {
                UIManager.ShowValidationMessage(MsgResources.TheUserNameIsRequired);
                return;
            }

            UIManager.ShowWaitProgress(MsgResources.LoadingDataSourceList);

            try
            {
                // The staging environment is chosen when the configured online URL contains
                // ".xyz".
                var bearerToken =
                    GetAccessToken(
                        txtUsername.Text,
                        OptionManager.Options.RDMOUrl.Contains(".xyz")
                    ); // Use Staging
                // Null or empty covers both a failed sign-in and a cancel; any error was already
                // shown by GetAccessToken.
                if (string.IsNullOrEmpty(bearerToken)) return;

                // The same online URL, the username and the bearer token are passed to fetch the
                // list of hub URLs.
                var tuple = await Daldevel.Hub.Core.HubClientUtils.GetPasswordHubUrls(
                    OptionManager.Options.RDMOUrl,
                    txtUsername.Text,
                    bearerToken
                );
                var hubUrls = tuple.Item1; // we don't need settings (item2) and we are still passing username and Bearer to the API. just use the same access token
                // A failed request comes back as the tuple's exception, not as a throw.
                if (tuple.Item2 != null)
                {
                    UIManager.ShowErrorMessage(MsgResources.FailedToGetHubUrls);
                    LogManager.LogSilentErrorWithoutErrorHandling(tuple.Item2);
                    return;
                }

                // The selection window receives the URL list and is disposed in the inner finally,
                // whether or not the user confirms.
                var selectHubDataSource = new SelectHubDataSourceWindow(hubUrls);
                
                try
                {
                    // Any response other than Ok leaves the host field unchanged.
                    if (selectHubDataSource.Run() != (int)ResponseType.Ok) return;

                    txtHost.Text = !selectHubDataSource.SelectedHub.Url.ToLowerInvariant().StartsWith("https://") ? 
                        "https://" + selectHubDataSource.SelectedHub.Url : 
                        selectHubDataSource.SelectedHub.Url;
                    
                }
                finally
                {
                    selectHubDataSource.Dispose();
                    UIManager.HideWaitProgress();
                }
                UIManager.HideWaitProgress();
            }
            finally
            {
                UIManager.HideWaitProgress();
            }
        }

        private void SetControlStates()
        {
            // The host can be typed only on a development computer; elsewhere it changes only
            // through loading or browsing.
            txtHost.IsEditable = SystemService.IsDevelopmentComputer;
            // The spin button and lblSec are enabled together, following the auto-refresh check
            // box.
            sbAutoRefresh.Sensitive = chkAutoRefresh.Active;
            lblSec.Sensitive = chkAutoRefresh.Active;
        }
    }
}
