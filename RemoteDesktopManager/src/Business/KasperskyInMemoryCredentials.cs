/*
 * Defines the in-memory credentials for the account named by
 * StaticResources.KasperskyPasswordManager: a single sensitive password field under its own fixed
 * GUID, and the title shown for it.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class KasperskyInMemoryCredentials : BaseInMemoryCredentials
    {
        public override Dictionary<Guid, (string name, bool isSensitive)> Fields
        {
            get
            {
                return new Dictionary<Guid, (string name, bool isSensitive)>
                {
                    {
                        new Guid("72A39EEF-D0E1-45E9-AA4B-A56B97DE28D5"), (UIResources.lblPassword, true)
                    },
                };
            }
        }

        public override string Title
        {
            // The account-settings label, a dash and the product name are joined and passed as the
            // one argument to the gbXInMemory format string.
            get { return string.Format(UIResources.gbXInMemory, UIResources.gbMyAccountSettings + " - " + StaticResources.KasperskyPasswordManager); }
        }
    }
}
