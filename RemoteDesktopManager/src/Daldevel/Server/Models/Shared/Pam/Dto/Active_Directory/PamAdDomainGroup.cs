using System;
using System.Collections.Generic;

namespace Daldevel.Server.Models.Shared.Pam.Dto.Active_Directory
{
    /// <summary>An Active Directory group a PAM account may be elevated into.</summary>
    public class PamAdDomainGroup
    {
        public string Name { get; set; }

        public string DistinguishedName { get; set; }

        public string DomainName { get; set; }

        public string Sid { get; set; }
    }
}
