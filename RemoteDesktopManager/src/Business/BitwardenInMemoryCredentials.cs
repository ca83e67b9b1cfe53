/*
 * Supplies the in-memory credential definition for the Bitwarden account settings: one password
 * field under a fixed GUID, and a formatted dialog title.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BitwardenInMemoryCredentials : BaseInMemoryCredentials
    {
        /// <summary>
        /// The property builds a new dictionary on every read, so callers cannot change a shared
        /// instance.
        /// </summary>
        public override Dictionary<Guid, (string, bool)> Fields => new()
        {
            { Guid.Parse("19E59406-7A1E-470D-9835-5D483A36403F"), (UIResources.lblPassword, true) },
        };

        public override string Title => string.Format(UIResources.gbXInMemory, UIResources.gbMyAccountSettings + " - " + StaticResources.Bitwarden);
    }
}
