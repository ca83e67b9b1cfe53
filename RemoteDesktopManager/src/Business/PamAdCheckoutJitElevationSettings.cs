using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>Active Directory elevation chosen at checkout.</summary>
    public class PamAdCheckoutJitElevationSettings : PamCredentialSettingsDto
    {
        public string[] SelectedGroups { get; set; }

        /// <summary>The groups asked for, as the checkout windows list them.</summary>
        public Daldevel.Server.Models.Shared.Pam.Dto.Active_Directory.PamAdDomainGroup[] GroupsRequested { get; set; }
    }
}
