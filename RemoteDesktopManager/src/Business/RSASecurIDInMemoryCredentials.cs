/*
 * Defines the in-memory credentials for the account named by StaticResources.RSASecurID: a single
 * sensitive password field keyed by a fixed GUID, plus a localized title.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RSASecurIDInMemoryCredentials : BaseInMemoryCredentials
    {
        /// <summary>
        /// A new dictionary comes back on every read, so changing it leaves later reads unaffected.
        /// </summary>
        public override Dictionary<Guid, (string name, bool isSensitive)> Fields
        {
            get
            {
                return new Dictionary<Guid, (string name, bool isSensitive)>
                {
                    {
                        new Guid("DF926230-B4B1-4E79-87F5-35B7ED71F6BB"), (UIResources.lblPassword, true)
                    },
                };
            }
        }

        public override string Title
        {
            get { return string.Format(UIResources.gbXInMemory, UIResources.gbMyAccountSettings + " - " + StaticResources.RSASecurID); }
        }
    }
}
