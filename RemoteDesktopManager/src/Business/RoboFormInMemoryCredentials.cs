/*
 * Defines the in-memory credentials for the account named by StaticResources.RoboForm: one
 * password field marked sensitive and keyed by a fixed GUID, and the title shown with it.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class RoboFormInMemoryCredentials : BaseInMemoryCredentials
    {
        public override Dictionary<Guid, (string name, bool isSensitive)> Fields
        {
            get
            {
                return new Dictionary<Guid, (string name, bool isSensitive)>
                {
                    {
                        new Guid("74693B1E-27AD-4BD5-8389-517EE30BF344"), (UIResources.lblPassword, true)
                    },
                };
            }
        }

        public override string Title
        {
            // The account-settings label, a dash and the product name are passed as the single
            // argument of the gbXInMemory format.
            get { return string.Format(UIResources.gbXInMemory, UIResources.gbMyAccountSettings + " - " +StaticResources.RoboForm); }
        }
    }
}
