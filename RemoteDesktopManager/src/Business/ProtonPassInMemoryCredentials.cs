/*
 * Defines the in-memory credentials for the account named by StaticResources.ProtonPass: one
 * password field flagged sensitive under a fixed GUID, and the localized window title.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ProtonPassInMemoryCredentials : BaseInMemoryCredentials
    {
        public override Dictionary<Guid, (string name, bool isSensitive)> Fields
        {
            get
            {
                return new Dictionary<Guid, (string name, bool isSensitive)>
                {
                    {
                        new Guid("03CD87A3-9194-4BB5-850E-69EAD9579A8A"), (UIResources.lblPassword, true)
                    },
                };
            }
        }

        /// <summary>
        /// Rebuilt on each read from resources: the account-settings label, a dash and the product
        /// name fill gbXInMemory.
        /// </summary>
        public override string Title
        {
            get { return string.Format(UIResources.gbXInMemory, UIResources.gbMyAccountSettings + " - " + StaticResources.ProtonPass); }
        }
    }
}
