/*
 * Defines the in-memory credential form for One Identity Safeguard, with one sensitive password
 * field and a formatted title.
 */
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class OneIdentitySafeguardInMemoryCredentials : BaseInMemoryCredentials
    {
        /// <summary>
        /// A new dictionary is built on every read, so changes to it are not kept.
        /// </summary>
        public override Dictionary<Guid, (string name, bool isSensitive)> Fields => new Dictionary<Guid, (string name, bool isSensitive)>
        {
            { new Guid("EF63342E-8659-440D-9C9E-E5A99BABD84B"), (UIResources.lblPassword, true) },
        };

        public override string Title => string.Format(UIResources.gbXInMemory, UIResources.gbMyAccountSettings + " - " + StaticResources.OneIdentitySafeguard);
    }
}
