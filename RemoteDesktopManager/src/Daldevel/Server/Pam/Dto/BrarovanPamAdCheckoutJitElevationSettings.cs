using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>Active Directory elevation chosen at checkout.</summary>
    public class BrarovanPamAdCheckoutJitElevationSettings : BrarovanPamCredentialSettingsDto
    {
        public string[] SelectedGroups { get; set; }
    }
}
