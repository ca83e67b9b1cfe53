using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>Active Directory elevation an account offers: the groups it may join and where its dynamic group is made.</summary>
    public class PamAdJitElevationSettings : PamCredentialSettingsDto
    {
        public string DynamicGroupName { get; set; }

        public string DynamicGroupLocation { get; set; }

        public Daldevel.Server.Models.Shared.Pam.Dto.Active_Directory.PamAdDomainGroup[] AuthorizedGroups { get; set; }
    }
}
