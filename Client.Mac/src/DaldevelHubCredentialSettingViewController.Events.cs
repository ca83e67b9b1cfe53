/*
 * Backs the buttons of a settings view that edits hub credential settings stored on
 * ConnectionModel.Credentials, and checks those settings before OK is accepted. The vault and
 * entry pickers follow the same path. GetUsername picks the user name, and TryLogin makes sure a
 * hub client exists or runs a web login. The picker then fetches the vaults or the vault's
 * entries, shows them in a sheet, and writes the choice back into the credentials. Choosing a
 * vault clears the previously chosen entry. OnBeforeOKClick requires an entry unless the
 * always-prompt option is on, in which case it clears any stored entry. Release detaches the
 * button handlers.
 */
using AppKit;
using System;
using System.Collections.Generic;
using System.Linq;
using Client;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Cloud.ApiWrapper.Models;
using Daldevel.Hub.Clients;
using Daldevel.Hub.Core;
using Daldevel.Hub.Interoperability.Exceptions;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.WebAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DaldevelHubCredentialSettingViewController : BaseSettingsViewController
    {
        /// <summary>
        /// The refresh button next to the host pop-up reloads the host list from the account's hub
        /// URLs.
        /// </summary>
        private void BtnShowHostActivated(object sender, EventArgs e)
        {
            PopulateHubHosts();
        }

        /// <summary>
        /// Base validation must pass first. When the always-prompt option is off, both the entry ID
        /// and the entry name must be non-empty; for example, an ID with an empty name shows the
        /// alert and keeps the dialog open.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (!this.ConnectionModel.Credentials.DaldevelHubAlwaysPromptWithList)
            {
                if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.DaldevelHubEntryID) || string.IsNullOrEmpty(this.ConnectionModel.Credentials.DaldevelHubEntryName))
                {
                    UIResources.AlertMessage(MsgResources.TheEntryNameIsRequired);
                    return false;
                }
            }

            // With the list prompt enabled, any previously picked entry is dropped so that no
            // fixed entry is saved together with that option.
            if (this.ConnectionModel.Credentials.DaldevelHubAlwaysPromptWithList)
            {
                this.ConnectionModel.Credentials.DaldevelHubEntryID = string.Empty;
                this.ConnectionModel.Credentials.DaldevelHubEntryName = string.Empty;
            }

            return true;
        }

        private void BtnOpenEntryActivated(object sender, EventArgs e)
        {
            OpenEntryForHubHost(false);
        }

        /// <summary>
        /// Opens the entry picker for the configured vault. The user must be logged in, a vault
        /// name must be set, and the stored vault ID must parse as a GUID that resolves to a vault.
        /// If no hub client is available after login, the method calls itself once more with
        /// isLastAttempt true; a second failure shows a generic error, so there are at most two
        /// passes.
        /// </summary>
        private void OpenEntryForHubHost(bool isLastAttempt)
        {
            string username = string.Empty;
            string host = this.ConnectionModel.Credentials.DaldevelHubServer;
            // GetUsername returns null when the user cancels the account settings dialog, and that
            // stops the picker before any login is tried.
            username = this.GetUsername();

            if (username == null || !this.TryLogin(username))
            {
                return;
            }

            var hubClient = DaldevelHubCredentialManager.GetHubClient(host, username);
            if (hubClient == null)
            {
                if (isLastAttempt)
                {
                    bool ncan = Kernel.UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured, false);
                    return;
                }
                OpenEntryForHubHost(true);
                return;
            }

            if (string.IsNullOrWhiteSpace(this.ConnectionModel.Credentials.DaldevelHubVaultName))
            {
                UIResources.AlertMessage(MsgResources.TheRepositoryIsRequired);
                return;
            }

            Vault vault = null;
            // A vault ID that is not a GUID, such as the empty string left after a host change,
            // leaves vault null and ends at the alert below.
            if (Guid.TryParse(this.ConnectionModel.Credentials.DaldevelHubVaultID, out var guid))
            {
                vault = DaldevelHubCredentialManager.GetVault(host, username, guid);
            }

            if (vault == null)
            {
                UIResources.AlertMessage(MsgResources.UnableToFindRepositoryPleaseVerifyYourSettings);
                return;
            }

            SelectDaldevelHubEntryViewController selectHubEntryViewController = new SelectDaldevelHubEntryViewController(host, username, vault);

            try
            {
                // Only OK writes the new entry ID and name; cancelling keeps the previous
                // selection.
                if (DialogHelper.RunSheetForController(selectHubEntryViewController) == System.Windows.Forms.DialogResult.OK)
                {
                    this.ConnectionModel.Credentials.DaldevelHubEntryID = selectHubEntryViewController.SelectedHubEntry.ID.ToString();
                    this.ConnectionModel.Credentials.DaldevelHubEntryName = selectHubEntryViewController.SelectedHubEntry.Name;
                }
            }
            finally
            {
                // The release runs in finally so the controller is released even when showing the
                // sheet or reading the selection throws.
                selectHubEntryViewController.Release();
            }
        }

        private void BtnOpenVaultActivated(object sender, EventArgs e)
        {
            OpenVaultForHubHost(false);
        }

        /// <summary>
        /// Opens the vault picker with the same login and single-retry pattern as
        /// OpenEntryForHubHost. Steps that touch dialogs run through Kernel.UIService.Invoke. Early
        /// exits for a null vault list, an empty user ID or no visible vaults return without an
        /// alert.
        /// </summary>
        private async void OpenVaultForHubHost(bool isLastAttempt)
        {
            string username = string.Empty;
            string host = this.ConnectionModel.Credentials.DaldevelHubServer;
            // GetUsername may show the account settings dialog, so it runs through the UI service.
            Kernel.UIService.Invoke(() => { username = this.GetUsername(); });

            if (username == null || !this.TryLogin(username))
            {
                return;
            }

            var (hubClient, serverVersion) = DaldevelHubCredentialManager.GetHubClientWithVersion(host, username);
            if (hubClient == null)
            {
                if (isLastAttempt)
                {
                    Kernel.UIService.Invoke(() => { Kernel.UIService.ShowErrorMessage(MsgResources.AnUnexpectedErrorOccured, false); });
                    return;
                }
                OpenVaultForHubHost(true);
                return;
            }

            var vaults = DaldevelHubCredentialManager.GetVaults(host, username, false);
            if (vaults == null)
            {
                return;
            }

            var _webAuthentication = new WebAuthentication(CloudManager.CreateAuthenticationContext());
            // The user ID is what the per-vault permission lookup below matches against.
            string userId = _webAuthentication.GetUserIDFromUsername(username);
            if (string.IsNullOrEmpty(userId))
            {
                return;
            }

            var currentUser = hubClient.GetCurrentUser();

            // Non-administrators keep only vaults where their permission allows viewing passwords,
            // plus personal vaults whatever their permission. For example, a shared vault with
            // ViewPassword false is dropped, a shared vault with ViewPassword true is kept, and a
            // personal vault with no permission is kept, so two of the three remain.
            if (!currentUser.IsAdministrator)
            {
                vaults = vaults
                    .Select(vault => new { vault = vault, vaultPermission = HubClientUtils.GetUserVaultPermission(userId, HubClientUtils.GetGroups(hubClient, serverVersion), vault) })
                    .Where(vault =>
                        vault.vaultPermission != null && vault.vaultPermission.ViewPassword ||
                             vault.vault.Type == HubVaultType.Personal)
                    .Select(vault => vault.vault).ToArray();
            }

            // Returning on an empty list also guards repositories[0], which is used below as the
            // initial selection.
            if (vaults.Length < 1)
            {
                return;
            }

            // The picker works with RepositoryEntity, so each vault's ID, name and description are
            // copied into one.
            var lst = new List<RepositoryEntity>();
            foreach (var vault in vaults)
            {
                var r = new RepositoryEntity();
                r.ID = vault.Id;
                r.Name = vault.Name;
                r.Description = vault.Description;

                lst.Add(r);
            }

            RepositoryEntity[] repositories = lst.ToArray();

            Kernel.UIService.Invoke(() =>
            {
                SelectRepositoryViewController repositoriesController = new SelectRepositoryViewController(repositories, repositories[0]);

                try
                {
                    var dialogResult = DialogHelper.RunSheetForController(repositoriesController);
                    if (dialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        this.ConnectionModel.Credentials.DaldevelHubVaultName = repositoriesController.Current.Name;
                        this.ConnectionModel.Credentials.DaldevelHubVaultID = repositoriesController.Current.IDString;
                        // The entry belonged to the earlier vault, so choosing a vault clears the
                        // entry ID and name.
                        this.ConnectionModel.Credentials.DaldevelHubEntryID = string.Empty;
                        this.ConnectionModel.Credentials.DaldevelHubEntryName = string.Empty;
                    }
                }
                finally
                {
                    repositoriesController.Release();
                }
            });
        }

        /// <summary>
        /// Returns true when a hub client already exists for the host and user, or when an
        /// interactive web login against the server's configuration completes. A missing host shows
        /// an alert. A login the user does not complete raises UserCancelConnectionException, which
        /// is caught below without an alert.
        /// </summary>
        private bool TryLogin(string username)
        {
            try
            {
                if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.DaldevelHubServer))
                {
                    UIResources.AlertMessage(MsgResources.TheHostIsRequired);
                    return false;
                }

                var host = this.ConnectionModel.Credentials.DaldevelHubServer;
                var hubClient = DaldevelHubCredentialManager.GetHubClient(host, username);

                if (hubClient == null)
                {
                    var webHubAuthenticate = new HubCredentialWebAuthentication(host, username);

                    // A fresh HubClient on a new HttpClient fetches the server configuration that
                    // the web login needs.
                    var bearerToken = webHubAuthenticate.Login(new HubClient(webHubAuthenticate.Host, new System.Net.Http.HttpClient()).GetServerConfiguration());
                    if (!webHubAuthenticate.IsLogged)
                    {
                        throw new UserCancelConnectionException();
                    }
                    return true;
                }

                return true;
            }
            catch (LucidTokensIsInvalidHubException)
            {
                UIResources.AlertMessage(MsgResources.FailedToConnectToDaldevelCloud);
            }
            catch (Exception ex)
            {
                // A user cancel returns false silently; any other failure shows its message.
                if (!(ex is UserCancelConnectionException))
                {
                    UIResources.AlertMessage(ex.Message);
                }
            }

            return false;
        }

        /// <summary>
        /// Unhooks the button handlers only when the base Release succeeds.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // These handlers are attached in InitializeUi; they are only detached after the base
            // Release succeeds.
            this._btnOpenVault.Activated -= BtnOpenVaultActivated;
            this._btnOpenEntry.Activated -= BtnOpenEntryActivated;
            this._btnShowHost.Activated -= BtnShowHostActivated;

            return true;
        }

        /// <summary>
        /// Uses the account-settings hub user name when that option is on and policy does not
        /// disable account settings. If that name is empty, the account settings dialog is shown,
        /// and the method returns the name afterwards when the dialog returns true, or null when it
        /// returns false. Otherwise, including when policy disables account settings, it returns
        /// the user name typed into this connection.
        /// </summary>
        private string GetUsername()
        {
            if (this.ConnectionModel.Credentials.DaldevelHubUseMyAccountSettings)
            {
                if (!PolicyManager.Policy.DisableMyAccountSettings)
                {
                    if (string.IsNullOrEmpty(Kernel.DataSourceService.UserSettings.HubUsername))
                    {
                        if (Kernel.UIService.ShowHubCredentialsMyAccountSettings())
                        {
                            return Kernel.DataSourceService.UserSettings.HubUsername;
                        }
                        return null;
                    }
                    return Kernel.DataSourceService.UserSettings.HubUsername;
                }
            }
            return this.ConnectionModel.Credentials.DaldevelHubUsername;
        }
    }
}
