using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>Active Directory elevation chosen at checkout.</summary>
    public class PamAdCheckoutJitElevationSettings : PamCredentialSettingsDto
    {
        public string[] SelectedGroups { get; set; }
    }
}
