/*
 * Defines the in-memory credentials for the account named by StaticResources.HashiCorpVault: one
 * password field marked sensitive and keyed by a fixed GUID, plus a localized title.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class HashiCorpVaultInMemoryCredentials : BaseInMemoryCredentials
    {
        /// <summary>
        /// A fresh dictionary is built on each read, so a caller that edits the result does not
        /// change what later reads return.
        /// </summary>
        public override Dictionary<Guid, (string name, bool isSensitive)> Fields
        {
            get
            {
                return new Dictionary<Guid, (string name, bool isSensitive)>
                {
                    {
                        new Guid("086F7278-A71D-4C0E-97F5-6B6155DB7582"), (UIResources.lblPassword, true)
                    },
                };
            }
        }

        public override string Title
        {
            get { return string.Format(UIResources.gbXInMemory, UIResources.gbMyAccountSettings + " - " + StaticResources.HashiCorpVault); }
        }
    }
}
