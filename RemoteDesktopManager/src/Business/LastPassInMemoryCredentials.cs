/*
 * Supplies the in-memory credential definition for the LastPass account settings: one password
 * field under a fixed GUID, and a formatted dialog title.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class LastPassInMemoryCredentials : BaseInMemoryCredentials
    {
        /// <summary>
        /// The property builds a new dictionary on every read, so callers cannot change a shared
        /// instance.
        /// </summary>
        public override Dictionary<Guid, (string, bool)> Fields => new ()
        {
            { Guid.Parse("6A16F427-ED14-4008-84F1-F8FE0E5F95E5"), (UIResources.lblPassword, true) },
        };

        public override string Title => string.Format(UIResources.gbXInMemory, UIResources.gbMyAccountSettings + " - " + StaticResources.LastPass);
    }
}
