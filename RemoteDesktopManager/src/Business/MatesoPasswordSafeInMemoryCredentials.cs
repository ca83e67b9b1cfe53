/*
 * Supplies the in-memory credential definition for the Mateso Password Safe account settings: one
 * password field under a fixed GUID, and a formatted dialog title.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class MatesoPasswordSafeInMemoryCredentials : BaseInMemoryCredentials
    {
        /// <summary>
        /// The property builds a new dictionary on every read, so callers cannot change a shared
        /// instance.
        /// </summary>
        public override Dictionary<Guid, (string, bool)> Fields => new ()
        {
            { Guid.Parse("96514D04-DDC2-4AD4-B03E-FBD6AF65D1C9"), (UIResources.lblPassword, true) },
        };

        public override string Title => string.Format(UIResources.gbXInMemory, UIResources.gbMyAccountSettings + " - " + StaticResources.MatesoPasswordSafe);
    }
}
