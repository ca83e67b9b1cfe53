using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>Entra ID elevation chosen at checkout.</summary>
    public class BrarovanPamAzureAdCheckoutJitElevationSettings : BrarovanPamCredentialSettingsDto
    {
        public string[] SelectedGroups { get; set; }
    }
}
