/*
 * Edits the hub credential settings of a connection: a user name (typed, or taken from the user's
 * account settings), a hub host chosen from a list, a vault and an entry. LoadView builds a grid
 * of controls bound to ConnectionModel.Credentials and starts loading hosts. Loading hosts
 * authenticates with the cloud service, fetches the user's hub URLs and fills the Hosts list and
 * the host pop-up. The pop-up writes through SelectedHost, which clears the vault and entry when
 * the host changes. The vault and entry buttons each check or sign in the hub user, show a picker
 * sheet and store the choice, and OnBeforeOKClick validates the entry before the settings are
 * accepted.
 */
using AppKit;
using Client;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Cloud.ApiWrapper.Models;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.WebAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using static AppKit.NSObjectExtensions;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The attribute ties this controller to the hub credential resolver descriptor type as its
    /// editor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DaldevelHubCredentialResolverConnectionTypeDescriptor))]
    public class DaldevelHubCredentialSettingViewController : BaseSettingsViewController
    {
        // All creations are done in the LoadView
        UIButtonCell butWebAuthUser;
        /// <summary>
        /// Opens the vault picker; its handler is attached in CreateControls and detached in
        /// Release.
        /// </summary>
        UIButtonCell butGetVaults;
        /// <summary>
        /// Host pop-up whose selection is bound to SelectedHost; its items are rebuilt from Hosts
        /// after each host load.
        /// </summary>
        UIPopUpButtonCell cmbHost;
        /// <summary>
        /// Opens the entry picker; it is enabled only while the always-prompt option is off,
        /// through a negated binding.
        /// </summary>
        UIButtonCell butGetEntries;

        /// <summary>
        /// Exported so the host pop-up can bind to it by the key selectedHost.
        /// </summary>
        [Export("selectedHost")]
        string SelectedHost
        {
            get
            {
                // Returns the Hosts entry equal to the saved server, or null when the server isn't
                // in the list, so the pop-up shows no selection until hosts are loaded.
                return Hosts.FirstOrDefault(h => h == ConnectionModel.Credentials.DaldevelHubServer);
            }
            set
            {
                // The previous server is kept so OnHostChanged can tell whether the host really
                // changed.
                var lastHost = ConnectionModel.Credentials.DaldevelHubServer;
                //if host change then wait the binding to hit before changing it
                WillChangeValue(nameof(SelectedHost));

                // A value not found in Hosts, null included, saves an empty server, which Check
                // later rejects with a host-required warning.
                if (value != null && Hosts.FirstOrDefault(x => x == value) != null)
                {
                    ConnectionModel.Credentials.DaldevelHubServer = value;
                }
                else
                {
                    ConnectionModel.Credentials.DaldevelHubServer = string.Empty;
                }
                DidChangeValue(nameof(SelectedHost));
                //handle the changing of repository because the host are different
                OnHostChanged(lastHost);
            }
        }

        /// <summary>
        /// Host URLs offered in the pop-up, rebuilt in InitializeViewControllerAsync on the UI
        /// thread; the SelectedHost setter saves only values found here.
        /// </summary>
        readonly List<string> Hosts = new List<string>();


        public DaldevelHubCredentialSettingViewController(IntPtr handle)
            : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public DaldevelHubCredentialSettingViewController(NSCoder coder)
            : base(coder)
        {

        }

        public DaldevelHubCredentialSettingViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, nameof(DaldevelHubCredentialSettingViewController), NSBundle.MainBundle) { }

        public override void LoadView()
        {
            // The view must exist before CreateControls embeds the grid under it.
            View = new BaseView();

            CreateControls();

            //Try and get hosts from id server
            InitializeViewControllerAsync();
        }

        /// <summary>
        /// Runs before the settings are accepted; returning false keeps the dialog open.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // With a fixed entry, both the entry ID and the name must be set; for example, after a
            // new vault is picked both are empty, so the message is shown and OK is refused.
            if (!ConnectionModel.Credentials.DaldevelHubAlwaysPromptWithList)
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.DaldevelHubEntryID) || string.IsNullOrEmpty(ConnectionModel.Credentials.DaldevelHubEntryName))
                {
                    UIManager.ShowMessage(MsgResources.TheEntryNameIsRequired);
                    return false;
                }
            }

            // With always-prompt on, any stored entry is dropped so no fixed entry is saved
            // alongside the prompt option.
            if (ConnectionModel.Credentials.DaldevelHubAlwaysPromptWithList)
            {
                ConnectionModel.Credentials.DaldevelHubEntryID = string.Empty;
                ConnectionModel.Credentials.DaldevelHubEntryName = string.Empty;
            }

            return true;
        }

        public override bool Release()
        {
            // A false base release means this controller returns false without detaching its
            // handlers.
            if (!base.Release())
                return false;

            // Detaches the button handlers attached in CreateControls.
            butGetVaults.Activated -= ButGetName_Activated;
            butGetEntries.Activated -= ButGetEntries_Activated;
            butWebAuthUser.Activated -= ButWebAuthUser_Activated;

            return true;
        }

        /// <summary>
        /// Lets the user pick an entry from the chosen vault. trySignIn marks the second attempt: a
        /// missing hub client first causes one recursive call with trySignIn true, and only a
        /// second miss shows an error, so the recursion is at most one level deep.
        /// </summary>
        void OnButGetEntries(bool trySignIn)
        {
            // The user name from GetHubUsername is held in password and used as the user name for
            // Check and the manager calls; a null name, from a dismissed account settings dialog,
            // or a failed Check ends the method.
            if (GetHubUsername() is string password && Check(password))
            {
                var lastHost = ConnectionModel.Credentials.DaldevelHubServer;

                var hubClient = DaldevelHubCredentialManager.GetHubClient(lastHost, password);

                if (hubClient is null)
                {
                    if (trySignIn)
                    {
                        Kernel.UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured);
                    }
                    else
                    {
                        OnButGetEntries(true);
                    }

                    return;
                }

                // A vault must be chosen first; the name is checked here and the ID below.
                if (string.IsNullOrWhiteSpace(ConnectionModel.Credentials.DaldevelHubVaultName))
                {
                    UIManager.ShowMessage(MsgResources.TheRepositoryIsRequired);
                    return;
                }

                Vault vault = null;
                // An ID that isn't a GUID, such as the empty string left by OnHostChanged, leaves
                // vault null and shows the verify-settings error.
                if (Guid.TryParse(ConnectionModel.Credentials.DaldevelHubVaultID, out var vaultId))
                {
                    vault = DaldevelHubCredentialManager.GetVault(lastHost, password, vaultId);
                }
                if (vault is null)
                {
                    UIManager.ShowErrorMessage(MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings);
                    return;
                }

                // The picker sheet runs modally; only OK stores the entry, and the picker is
                // released whether the sheet returns or throws.
                var svc = new SelectDaldevelHubEntryViewController(lastHost, password, vault);
                try
                {
                    if (DialogHelper.RunSheetForController(svc) == System.Windows.Forms.DialogResult.OK)
                    {
                        ConnectionModel.Credentials.DaldevelHubEntryID = svc.SelectedHubEntry.ID.ToString();
                        ConnectionModel.Credentials.DaldevelHubEntryName = svc.SelectedHubEntry.Name;
                    }
                }
                finally
                {
                    svc.Release();
                }
            }
        }

        /// <summary>
        /// Chooses the hub user name: the account-wide one when the checkbox is set and policy
        /// allows it, otherwise the one typed for this connection. It returns null only when the
        /// account setting is empty and the dialog asking for it returns false. For example, with
        /// the checkbox set but account settings disabled by policy, the connection's own name is
        /// used.
        /// </summary>
        string GetHubUsername()
        {
            if (ConnectionModel.Credentials.DaldevelHubUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                if (string.IsNullOrEmpty(Kernel.DataSourceService.UserSettings.HubUsername))
                {
                    // After the dialog returns true, the setting is read again below and may still
                    // be empty.
                    if (!Kernel.UIService.ShowHubCredentialsMyAccountSettings())
                    {
                        return null;
                    }
                }

                return Kernel.DataSourceService.UserSettings.HubUsername;
            }
            else
            {
                return ConnectionModel.Credentials.DaldevelHubUsername;
            }
        }

        void CreateControls()
        {
            // All rows go into one box; each block below builds one row.
            var grid = new UIGrid.UIGrid(nameof(DaldevelHubCredentialSettingViewController));
            var box = grid.CreateBox();

            // Only the user name field pushes to the model on every keystroke; the other bindings
            // use default options.
            var bindingOptions = new BindingOptions { ContinuouslyUpdatesValue = true };
            // Negates a boolean, so a control is enabled when the bound flag is false.
            var bindingOptions2 = new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };

            {
                var buttonCell = new UICheckBoxCell(UIResources.lblUseMyAccountSettings);
                // The checkbox state is bound through StringValue to the use-my-account flag.
                buttonCell.NativeButton.Bind(nameof(NativeButton.StringValue), this, nameof(ConnectionModel.Credentials.DaldevelHubUseMyAccountSettings));

                box.CreateCheckboxRow(
                        new UISpaceCell(200),
                        buttonCell
                        );
            }
            {
                var label = new UILabelCell(UIResources.lblUserName, 200, true);
                var fieldText = new UITextFieldCell(250);
                fieldText.NativeTextField.Bind(nameof(NativeTextField.StringValue), this, nameof(ConnectionModel.Credentials.DaldevelHubUsername), bindingOptions);
                // The field is disabled while the use-my-account flag is set, via the negating
                // transformer.
                fieldText.NativeTextField.Bind(nameof(NativeTextField.Enabled), this, nameof(ConnectionModel.Credentials.DaldevelHubUseMyAccountSettings), new BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });

                box.CreateStandardRow(
                        label,
                        fieldText
                        );
            }
            {
                var label = new UILabelCell(UIResources.lblHost, 200, true);
                cmbHost = new UIPopUpButtonCell(250);
                // Picking an item writes SelectedHost, which saves the server and clears the vault
                // and entry when the host changes.
                cmbHost.NativeButton.Bind(nameof(cmbHost.NativeButton.SelectedValue), this, nameof(SelectedHost));
                cmbHost.RightPadding = 1;

                // The refresh button reruns the whole host load, including authentication.
                butWebAuthUser = new UIButtonCell(NSImage.ImageNamed(NSImageName.RefreshTemplate), false);
                butWebAuthUser.NativeButton.Activated += ButWebAuthUser_Activated;

                box.CreateStandardRow(
                        label,
                        cmbHost,
                        butWebAuthUser
                        );
            }

            box.CreateStandardRow(new UISpaceCell());

            {
                var label = new UILabelCell(UIResources.lblVault, 200, true);
                var fieldText = new UITextFieldCell(250)
                {
                    RightPadding = 1
                };
                fieldText.NativeTextField.Bind(nameof(NativeTextField.StringValue), this, nameof(ConnectionModel.Credentials.DaldevelHubVaultName));
                // Read-only; only the vault picker in OnButGetVaults fills it.
                fieldText.NativeTextField.Enabled = false;

                butGetVaults = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
                butGetVaults.Activated += ButGetName_Activated;

                box.CreateStandardRow(
                        label,
                        fieldText,
                        butGetVaults
                        );
            }

            {
                var label = new UILabelCell(UIResources.lblEntry, 200, true);
                var fieldText = new UITextFieldCell(250)
                {
                    RightPadding = 1
                };
                fieldText.NativeTextField.Bind(nameof(NativeTextField.StringValue), this, nameof(ConnectionModel.Credentials.DaldevelHubEntryName));
                // Read-only; only the entry picker in OnButGetEntries fills it.
                fieldText.NativeTextField.Enabled = false;

                butGetEntries = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
                // Enabled only while always-prompt is off, since OnBeforeOKClick clears the entry
                // when it is on.
                butGetEntries.NativeButton.Bind(nameof(NativeButton.Enabled), this, nameof(ConnectionModel.Credentials.DaldevelHubAlwaysPromptWithList), bindingOptions2);
                butGetEntries.Activated += ButGetEntries_Activated;

                box.CreateStandardRow(
                       label,
                       fieldText,
                       butGetEntries
                       );
            }

            {
                var alwaysPrompt = new UICheckBoxCell(UIResources.lblAlwaysPromptWithList);

                alwaysPrompt.NativeButton.Bind(nameof(NativeButton.StringValue), this, nameof(ConnectionModel.Credentials.DaldevelHubAlwaysPromptWithList));
                box.CreateCheckboxRow(
                    new UISpaceCell(200),
                    alwaysPrompt
                    );
            }
            // Embeds the finished grid in the view created in LoadView.
            grid.EmbedUnder(View);
        }


        /// <summary>
        /// Starts the vault lookup as a first attempt, with trySignIn false.
        /// </summary>
        private void ButGetName_Activated(object sender, EventArgs e)
        {
            OnButGetVaults(false);
        }

        /// <summary>
        /// Makes sure a hub session exists for the saved host and the given user. An empty host
        /// warns and returns false, and an existing hub client returns true. Otherwise a web login
        /// runs and returns true only if the user ends up logged in. A login that isn't completed
        /// throws UserCancelConnectionException, which is caught without a message, so false means
        /// the reason was already shown or the user cancelled.
        /// </summary>
        private bool Check(string username)
        {
            try
            {
                if (string.IsNullOrEmpty(ConnectionModel.Credentials.DaldevelHubServer))
                {
                    UIManager.ShowWarningMessage(MsgResources.TheHostIsRequired);
                    return false;
                }

                var baseUrl = ConnectionModel.Credentials.DaldevelHubServer;

                var hubClient = DaldevelHubCredentialManager.GetHubClient(baseUrl, username);

                if (hubClient is null)
                {
                    var hubCredentialsWebAuthentication = new HubCredentialWebAuthentication(baseUrl, username);
                    hubCredentialsWebAuthentication.Login();

                    if (!hubCredentialsWebAuthentication.IsLogged)
                    {
                        throw new UserCancelConnectionException();
                    }

                    return true;
                }

                return true;
            }
            catch (Exception ex)
            {
                if (!(ex is UserCancelConnectionException))
                {
                   UIManager.ShowErrorMessage(ex.Message);
                }
            }

            return false;
        }

        /// <summary>
        /// Reruns the full host load from the refresh button.
        /// </summary>
        private void ButWebAuthUser_Activated(object sender, EventArgs e)
        {
            InitializeViewControllerAsync();
        }

        /// <summary>
        /// Clears the vault ID, vault name and entry name when the server differs from the previous
        /// one; for example, moving from host A to host B drops the vault chosen on A, while
        /// choosing A again keeps it.
        /// </summary>
        void OnHostChanged(string lastsHost)
        {
            if (ConnectionModel.Credentials.DaldevelHubServer != lastsHost)
            {
                ConnectionModel.Credentials.DaldevelHubVaultID = String.Empty;
                ConnectionModel.Credentials.DaldevelHubVaultName = String.Empty;
                ConnectionModel.Credentials.DaldevelHubEntryName = String.Empty;
            }
        }

        /// <summary>
        /// async void, so LoadView and the refresh button don't wait for it. It gets a cloud token,
        /// uses it to fetch the user's hub URLs, then rebuilds Hosts and the pop-up on the UI
        /// thread.
        /// </summary>
        async void InitializeViewControllerAsync()
        {
            var username = string.Empty;
            // The user name is read through the UI service, because reading it may show the
            // account settings dialog.
            Kernel.UIService.Invoke(() =>
           {
               username = GetHubUsername();
           });
            var url = OptionManager.Options.RDMOUrl;
            var webAuth = new WebAuthentication(CloudManager.CreateAuthenticationContext());
            var token = string.Empty;
            try
            {
                // A stored refresh token is tried before interactive sign-in.
                var refreshToken = Daldevel.RemoteDesktopManager.Managers.LucidManager.GetRefreshToken(username);
                if (string.IsNullOrEmpty(refreshToken))
                {
                    token = ((DaldevelLoginCredentials)webAuth.Authenticate(username, true)).BearerToken;
                }
                else
                {
                    // If the refresh returns both tokens, the new refresh token is stored for the
                    // user and the access token is used; if either is empty, it falls back to
                    // interactive authentication.
                    var (newRefreshToken, accessToken, newExpirationTime) = webAuth.RefreshToken(refreshToken);

                    if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(newRefreshToken))
                    {
                        token = ((DaldevelLoginCredentials)webAuth.Authenticate(username, true)).BearerToken;
                    }
                    else
                    {
                        Daldevel.RemoteDesktopManager.Managers.LucidManager.AddRefreshToken(username, newRefreshToken);
                        token = accessToken;
                    }
                }
            }
            catch (Exception ex)
            {
                // A cancelled sign-in ends silently; other failures are shown on the UI thread,
                // and the host list is left unchanged.
                if (!(ex is UserCancelConnectionException))
                {
                    Kernel.UIService.Invoke(() =>
                    {
                        UIManager.ShowErrorMessage(ex.Message);
                    });
                }
                return;
            }
            // Reports a failure as a returned exception rather than a throw; both failure cases
            // below show the same message and stop.
            var (userServices, exception) = await HubClientUtils.GetPasswordHubUrls(url, username, token);


            if (exception != null)
            {
                UIManager.ShowErrorMessage(MsgResources.FailedToGetHubUrls);
                LogManager.LogSilentErrorWithoutErrorHandling(exception);
                return;
            }

            if(userServices is null)
            {
                UIManager.ShowErrorMessage(MsgResources.FailedToGetHubUrls);
                return;
            }

            Kernel.UIService.Invoke(() =>
            {
                // Hosts and the pop-up items are rebuilt together so they keep the same order.
                Hosts.Clear();
                cmbHost.NativeButton.RemoveAllItems();

                foreach (var userService in userServices)
                {
                    Hosts.Add(userService.Url);
                }

                // In case the current host is not among the returned ones, it should also be added as an option.
                if (Hosts.FirstOrDefault(x => x == ConnectionModel.Credentials.DaldevelHubServer) is null)
                {
                    Hosts.Add(ConnectionModel.Credentials.DaldevelHubServer);
                }

                cmbHost.NativeButton.AddItems(Hosts.ToArray());
                // Example: returned hosts A and B with an empty saved server give Hosts A, B and
                // an empty item. The host found is empty, so A is selected, which saves A and
                // clears the vault and entry through OnHostChanged. A saved server C would stay
                // selected and change nothing.
                var host = Hosts.FirstOrDefault(x => x == ConnectionModel.Credentials.DaldevelHubServer);

                if (!string.IsNullOrEmpty(host))
                {
                    SelectedHost = host;
                }
                else if(Hosts.Count > 0)
                {
                    SelectedHost = Hosts.First();
                }
            });
        }

        /// <summary>
        /// Starts the entry lookup as a first attempt, with trySignIn false.
        /// </summary>
        private void ButGetEntries_Activated(object sender, EventArgs e)
        {
            OnButGetEntries(false);
        }

        /// <summary>
        /// Lets the user pick a vault: it checks or signs in the hub user, loads the vaults,
        /// filters them for non-administrators and shows a picker. Like OnButGetEntries, it retries
        /// once with trySignIn true when no hub client is found. It returns without a message when
        /// the vault list is null, the user ID is empty or no vault passes the filter.
        /// </summary>
        async void OnButGetVaults(bool trySignIn)
        {
            var username = string.Empty;

            Kernel.UIService.Invoke(() =>
            {
                username = GetHubUsername();
            });

            if (username is string presentedUsername && Check(presentedUsername))
            {
                var host = ConnectionModel.Credentials.DaldevelHubServer;

                var hubClient = DaldevelHubCredentialManager.GetHubClient(host, presentedUsername);

                if (hubClient is null)
                {
                    if (trySignIn)
                    {
                        Kernel.UIService.Invoke(() =>
                        {
                            Kernel.UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured);
                        });
                    }
                    else
                    {
                        OnButGetVaults(true);
                    }

                    return;
                }

                // A null vault list ends without a message.
                var repos = DaldevelHubCredentialManager.GetVaults(host, presentedUsername);

                if (repos is null)
                {
                    return;
                }

                var reposPermissions = new WebAuthentication(CloudManager.CreateAuthenticationContext());
                // The filter needs the user's ID; an empty ID skips both the filter and the
                // picker.
                var userId = reposPermissions.GetUserIDFromUsername(presentedUsername);

                if (!string.IsNullOrEmpty(userId))
                {
                    var user = await hubClient.GetCurrentUserAsync();

                    // Administrators see every vault. Others keep a vault if their permission on
                    // it allows viewing passwords, or if it is personal; && binds tighter than ||,
                    // so a personal vault passes even without a permission record.
                    if (!user.IsAdministrator)
                    {
                        repos = repos.Select(x => new
                        {
                            vault = x,
                            vaultPermission = HubClientUtils.GetUserVaultPermission(userId, HubClientUtils.GetGroups(hubClient), x)
                        })
                            .Where(x => x.vaultPermission != null && x.vaultPermission.ViewPassword || x.vault.Type == VaultType.Personal)
                            .Select(x => x.vault)
                            .ToArray();
                    }

                    // An empty list after filtering ends without a picker.
                    if (repos.Length < 1)
                    {
                        return;
                    }

                    // Vaults are mapped to repository entities, the type the picker takes.
                    var repositories = new List<RepositoryEntity>();

                    foreach (var repo in repos)
                    {
                        RepositoryEntity repository = new RepositoryEntity();

                        repository.ID = repo.Id;
                        repository.Name = repo.Name;
                        repository.Description = repo.Description;

                        repositories.Add(repository);
                    }

                    var entries = repositories.ToArray();

                    Kernel.UIService.Invoke(() =>
                    {
                        // The picker opens on the first vault; entries has at least one item after
                        // the check above. On OK, the vault is saved and the entry ID and name are
                        // cleared, so OnBeforeOKClick asks for a new entry unless always-prompt is
                        // on.
                        var svc = new SelectRepositoryViewController(entries, entries[0]);
                        try
                        {
                            if (DialogHelper.RunSheetForController(svc) == System.Windows.Forms.DialogResult.OK)
                            {
                                ConnectionModel.Credentials.DaldevelHubVaultName = svc.Current.Name;
                                ConnectionModel.Credentials.DaldevelHubVaultID = svc.Current.IDString;
                                ConnectionModel.Credentials.DaldevelHubEntryID = string.Empty;
                                ConnectionModel.Credentials.DaldevelHubEntryName = string.Empty;
                            }
                        }
                        finally
                        {
                            // Released whether or not the sheet returned OK; the release result is
                            // not used.
                            bool rslt = svc.Release();
                        }
                    });
                }
            }
        }
    }
}
