/*
 * Defines the in-memory credentials for the account named by StaticResources.Passwordstate: a
 * single password field marked sensitive, keyed by a fixed GUID, and a localized title.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PasswordstateInMemoryCredentials : BaseInMemoryCredentials
    {
        /// <summary>
        /// Each read returns a new dictionary, so edits by a caller never carry over to the next
        /// read.
        /// </summary>
        public override Dictionary<Guid, (string name, bool isSensitive)> Fields
        {
            get
            {
                return new Dictionary<Guid, (string name, bool isSensitive)>
                {
                    {
                        new Guid("C6DE5524-0B2C-4506-A41E-55F213A49BF3"), (UIResources.lblPassword, true)
                    },
                };
            }
        }

        public override string Title => string.Format(UIResources.gbXInMemory, UIResources.gbMyAccountSettings + " - " + StaticResources.Passwordstate);
    }
}
