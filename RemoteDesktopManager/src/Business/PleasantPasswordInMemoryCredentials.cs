/*
 * Supplies the in-memory credential definition for the Pleasant Password Server account settings:
 * one password field under a fixed GUID, and a formatted dialog title.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class PleasantPasswordInMemoryCredentials : BaseInMemoryCredentials
    {
        /// <summary>
        /// The property builds a new dictionary on every read, so callers cannot change a shared
        /// instance.
        /// </summary>
        public override Dictionary<Guid, (string, bool)> Fields => new ()
        {
            { Guid.Parse("EC9DA669-F2A4-47BC-93A8-58F306F49DB8"), (UIResources.lblPassword, true) },
        };

        public override string Title => string.Format(UIResources.gbXInMemory, UIResources.gbMyAccountSettings + " - " + StaticResources.PleasantPasswordServer);
    }
}
