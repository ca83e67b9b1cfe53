/*
 * HubCredentialLoginItem pairs a connection id and login flag with a web API client taken from the
 * kernel's RDMO service on first access. HubVaultItem wraps a Vault and shows its Name, or an
 * empty string when no vault is set.
 */
using System;
using System.ComponentModel;
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager.RDMOProxy;

namespace Daldevel.RemoteDesktopManager.Controls
{
    public class HubCredentialLoginItem
    {
        private RDMOWebApiClient hubClient;

        public Guid ConnectionID { get; set; }

        /// <summary>
        /// WebProxy is read only while the cached field is null, so a null result is fetched again
        /// on the next access.
        /// </summary>
        public RDMOWebApiClient HubClient => this.hubClient ??= Kernel.RDMOService.WebProxy;

        public bool IsLogged { get; set; }
    }

    [DesignTimeVisible(false)]
    public class HubVaultItem
    {
        public Vault HubVault { get; set; }
        public override string ToString()
        {
            if (this.HubVault == null)
                return string.Empty;

            return this.HubVault.Name;
        }
    }
}
