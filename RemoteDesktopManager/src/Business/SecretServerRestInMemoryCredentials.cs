/*
 * Defines the in-memory credentials for the account named by StaticResources.SecretServer: a
 * single sensitive password field keyed by a fixed GUID, and a localized title.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SecretServerRestInMemoryCredentials : BaseInMemoryCredentials
    {
        /// <summary>
        /// The dictionary is rebuilt on every read, so a caller may change its copy without
        /// affecting later reads.
        /// </summary>
        public override Dictionary<Guid, (string name, bool isSensitive)> Fields
        {
            get
            {
                return new Dictionary<Guid, (string name, bool isSensitive)>
                {
                    {
                        new Guid("3C58FCA4-B11D-4865-8F2F-B2B3AF036BB9"), (UIResources.lblPassword, true)
                    },
                };
            }
        }

        public override string Title
        {
            get { return string.Format(UIResources.gbXInMemory, UIResources.gbMyAccountSettings + " - " + StaticResources.SecretServer); }
        }
    }
}
