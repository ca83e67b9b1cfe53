using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>Entra ID elevation an account offers: the groups it may join.</summary>
    public class PamAzureAdJitElevationSettings : PamCredentialSettingsDto
    {
        public string[] AuthorizedGroups { get; set; }
    }
}
