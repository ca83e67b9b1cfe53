using System;
using System.Collections.Generic;

namespace Daldevel.Server.Models.Shared.Pam.Dto.Active_Directory
{
    /// <summary>An Entra ID (Azure AD) group a PAM account may be elevated into.</summary>
    public class PamAzureAdGroup
    {
        public string Name { get; set; }
    }
}
