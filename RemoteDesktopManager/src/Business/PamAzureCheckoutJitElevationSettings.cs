using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>Entra ID elevation chosen at checkout.</summary>
    public class PamAzureCheckoutJitElevationSettings : PamCredentialSettingsDto
    {
        public string[] SelectedGroups { get; set; }

        /// <summary>The groups asked for, as the checkout windows list them.</summary>
        public Daldevel.Server.Models.Shared.Pam.Dto.Active_Directory.PamAzureAdGroup[] GroupsRequested { get; set; }
    }
}
