using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>Active Directory elevation an account offers.</summary>
    public class BrarovanPamAdJitElevationSettings : BrarovanPamCredentialSettingsDto
    {
        public string DynamicGroupName { get; set; }

        public string DynamicGroupLocation { get; set; }

        public List<Daldevel.Server.Models.Shared.Pam.Dto.Active_Directory.PamAdDomainGroup> AuthorizedGroups { get; set; }
    }
}
