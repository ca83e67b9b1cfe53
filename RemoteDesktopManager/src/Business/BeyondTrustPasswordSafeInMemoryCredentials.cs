/*
 * Describes the single field a credential prompt keeps in memory for this provider, a password
 * entry under a fixed GUID, plus a dialog title built from localized resources.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BeyondTrustPasswordSafeInMemoryCredentials : BaseInMemoryCredentials
    {
        #region Properties

        public override Dictionary<Guid, (string, bool)> Fields
        {
            // The getter builds a new dictionary on every read, so a caller can change the result
            // without affecting later reads.
            get => new()
            {
                {new Guid("6DD17193-A122-43C3-A5A8-69962B3893BE"), (UIResources.lblPassword, true)}
            };
        }

        /// <summary>
        /// The gbXInMemory format is filled with the account-settings label and the provider name,
        /// joined by a dash.
        /// </summary>
        public override string Title => string.Format(UIResources.gbXInMemory, $"{UIResources.gbMyAccountSettings} - {StaticResources.BeyondTrustPasswordSafe}");

        #endregion Properties
    }
}
