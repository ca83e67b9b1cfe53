/*
 * Supplies the in-memory credential definition for the KeePass account settings: one password
 * field under a fixed GUID, and a formatted dialog title.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class KeePassInMemoryCredentials : BaseInMemoryCredentials
    {
        /// <summary>
        /// The property builds a new dictionary on every read, so callers cannot change a shared
        /// instance.
        /// </summary>
        public override Dictionary<Guid, (string, bool)> Fields => new ()
        {
            { Guid.Parse("40008233-13D5-4056-8B25-DF1F1CC26ACA"), (UIResources.lblPassword, true) },
        };

        public override string Title => string.Format(UIResources.gbXInMemory, UIResources.gbMyAccountSettings + " - " + StaticResources.KeePass);
    }
}
