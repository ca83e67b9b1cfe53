/*
 * Keeps the host pop-up in step with the hub server stored on the connection's credentials.
 * PopulateHubHosts gets a bearer token, either by refreshing a stored refresh token or by
 * authenticating, then asks the cloud service for the account's hub URLs. It rebuilds _popUpHosts
 * and the pop-up items on the UI thread and selects a host. The exported selectedHost property is
 * what the pop-up's binding reads and writes. Writing it changes the stored server and, when the
 * server differs, clears the vault and entry names through ClearHubEntryWhenHostChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Cloud.ApiWrapper;
using Daldevel.Cloud.ApiWrapper.Models;
using Daldevel.Hub.Core;
using Daldevel.Hub.Interoperability.Exceptions;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.WebAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public partial class DaldevelHubCredentialSettingViewController : BaseSettingsViewController
    {
        /// <summary>
        /// Holds the current pop-up items; SelectHost accepts only values found in this list.
        /// </summary>
        private readonly List<string> _popUpHosts = new List<string>();

        /// <summary>
        /// Exported under this name so the pop-up's "selectedValue" binding set up in InitializeUi
        /// can reach it.
        /// </summary>
        [Foundation.Export("selectedHost")]
        private string SelectHost
        {
            get
            {
                // Returns null when the stored server is not in the list, for example before the
                // list has been loaded.
                return _popUpHosts.FirstOrDefault(s => s == this.ConnectionModel.Credentials.DaldevelHubServer);
            }
            set
            {
                var prevHost = this.ConnectionModel.Credentials.DaldevelHubServer;
                // The will/did change notifications wrap the write so bindings observing the
                // server key path refresh.
                WillChangeValue(nameof(ConnectionModel) + "." + nameof(ConnectionModel.Credentials) + "." + nameof(ConnectionModel.Credentials.DaldevelHubServer));
                // Null or a value not in the list clears the stored server instead of storing it.
                if (value == null || _popUpHosts.FirstOrDefault(s => s == value) == null)
                {
                    this.ConnectionModel.Credentials.DaldevelHubServer = string.Empty;
                }
                else
                {
                    this.ConnectionModel.Credentials.DaldevelHubServer = value;
                }
                DidChangeValue(nameof(ConnectionModel) + "." + nameof(ConnectionModel.Credentials) + "." + nameof(ConnectionModel.Credentials.DaldevelHubServer));

                // prevHost is captured before the write so the comparison sees whether the server
                // actually changed.
                ClearHubEntryWhenHostChange(prevHost);
            }
        }


        /// <summary>
        /// Runs from LoadView and from the refresh button. Authentication failures show an alert,
        /// except a user cancel, which returns silently.
        /// </summary>
        private async void PopulateHubHosts()
        {
            string username = string.Empty;
            Kernel.UIService.Invoke(() => { username = this.GetUsername(); });

            var webAuthentication = new WebAuthentication(CloudManager.CreateAuthenticationContext());
            string bearerToken = string.Empty;

            try
            {
                // With a stored refresh token, the refresh is tried first. If it yields an empty
                // access or refresh token, the code falls back to full authentication; otherwise
                // the new refresh token is stored for the next call.
                string refreshToken = LucidManager.GetRefreshToken(username);

                if (string.IsNullOrEmpty(refreshToken))
                {
                    Business.LucidAuthentication.LucidAuthenticatedUser daldevelLoginCredentials = webAuthentication.Authenticate(username, true);
                    bearerToken = daldevelLoginCredentials.BearerToken;
                }
                else
                {
                    var result = webAuthentication.RefreshToken(refreshToken);
                    string newRefreshToken = result.Item1;
                    string accessToken = result.Item2;

                    if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(newRefreshToken))
                    {
                        Business.LucidAuthentication.LucidAuthenticatedUser daldevelLoginCredentials = webAuthentication.Authenticate(username, true);
                        bearerToken = daldevelLoginCredentials.BearerToken;
                    }
                    else
                    {
                        LucidManager.AddRefreshToken(username, newRefreshToken);
                        bearerToken = accessToken;
                    }
                }
            }
            catch (LucidTokensIsInvalidHubException)
            {
                Kernel.UIService.Invoke(() => { UIResources.AlertMessage(MsgResources.FailedToConnectToDaldevelCloud); });
                return;
            }
            catch (Exception ex)
            {
                if (!(ex is UserCancelConnectionException))
                {
                    Kernel.UIService.Invoke(() => { UIResources.AlertMessage(ex.Message); });
                }
                return;
            }

            // Item1 holds the returned services and Item2 an error; a non-null Item2 is treated as
            // a failure and logged.
            var t = await HubClientUtils.GetPasswordHubUrls(OptionManager.Options.RDMOUrl, username, bearerToken);

            // Emptied only after a successful lookup, so a failed lookup keeps the current items.
            if (t.Item2 == null && t.Item1 != null)
            {
                this._pbHost.NativeButton.RemoveAllItems();
            }

            if (t.Item2 != null)
            {
                UIResources.AlertMessage(MsgResources.FailedToGetHubUrls);
                LogManager.LogSilentErrorWithoutErrorHandling(t.Item2);
                return;
            }

            if (t.Item1 == null)
            {
                UIResources.AlertMessage(MsgResources.FailedToGetHubUrls);
                return;
            }

            // The list and the pop-up are rebuilt on the UI thread because they back a bound
            // control.
            Kernel.UIService.Invoke(() =>
            {
                _popUpHosts.Clear();
                this._pbHost.NativeButton.RemoveAllItems();

                foreach (UserService userService in t.Item1)
                {
                    _popUpHosts.Add(userService.Url);
                }

                // The saved server is appended when the service did not return it, so it stays
                // selectable. For example, returned URLs A and B with saved C give the items A, B,
                // C.
                if (_popUpHosts.FirstOrDefault(s => s == this.ConnectionModel.Credentials.DaldevelHubServer) == null)
                {
                    _popUpHosts.Add(this.ConnectionModel.Credentials.DaldevelHubServer);
                }

                if (t.Item2 != null)
                {
                    UIResources.AlertMessage(MsgResources.FailedToGetHubUrls);
                    LogManager.LogSilentErrorWithoutErrorHandling(t.Item2);
                    return;
                }

                if (t.Item1 == null)
                {
                    UIResources.AlertMessage(MsgResources.FailedToGetHubUrls);
                    return;
                }

                _pbHost.NativeButton.AddItems(_popUpHosts.ToArray());

                // The saved server is selected when it is non-empty and in the list, otherwise the
                // first item. Both paths go through the SelectHost setter, so picking a different
                // host clears the vault and entry.
                var defaultHost = _popUpHosts.FirstOrDefault(s => s == this.ConnectionModel.Credentials.DaldevelHubServer);
                if (!string.IsNullOrEmpty(defaultHost))
                {
                    this.SelectHost = defaultHost;
                }
                else
                {
                    if (_popUpHosts.Count > 0)
                    {
                        this.SelectHost = _popUpHosts.First();
                    }
                }
            });
        }

        /// <summary>
        /// Clears the vault ID, the vault name and the entry name when the server no longer matches
        /// previousHost.
        /// </summary>
        private void ClearHubEntryWhenHostChange(string previousHost)
        {
            if (this.ConnectionModel.Credentials.DaldevelHubServer != previousHost)
            {
                this.ConnectionModel.Credentials.DaldevelHubVaultID = string.Empty;
                this.ConnectionModel.Credentials.DaldevelHubVaultName = string.Empty;
                this.ConnectionModel.Credentials.DaldevelHubEntryName = string.Empty;
            }
        }
    }
}
