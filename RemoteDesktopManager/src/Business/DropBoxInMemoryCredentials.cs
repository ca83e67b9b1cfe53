/*
 * Declares one in-memory password field under a fixed GUID and builds a dialog title from
 * localized resources and the provider's static name.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DropBoxInMemoryCredentials : BaseInMemoryCredentials
    {
        #region Properties

        public override Dictionary<Guid, (string, bool)> Fields
        {
            // A fresh dictionary is created on every read, so callers can modify it without
            // affecting later reads.
            get => new()
            {
                {new Guid("807C47C4-E534-46E6-BD71-3BD3944D2D2A"), (UIResources.lblPassword, true)},
            };
        }

        public override string Title => string.Format(UIResources.gbXInMemory, $"{UIResources.gbMyAccountSettings} - {StaticResources.DropBox}");

        #endregion Properties
    }
}
