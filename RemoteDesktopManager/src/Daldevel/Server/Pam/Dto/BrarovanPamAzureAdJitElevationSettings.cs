using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>Entra ID elevation an account offers.</summary>
    public class BrarovanPamAzureAdJitElevationSettings : BrarovanPamCredentialSettingsDto
    {
        public List<string> AuthorizedGroups { get; set; }
    }
}
