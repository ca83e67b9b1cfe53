using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>Entra ID elevation chosen at checkout.</summary>
    public class PamAzureCheckoutJitElevationSettings : PamCredentialSettingsDto
    {
        public string[] SelectedGroups { get; set; }
    }
}
