using System;
using System.Collections.Generic;

namespace Daldevel.Server.Pam.Dto
{
    /// <summary>A PAM vault (team folder) as the server lists it.</summary>
    public class BrarovanPamTeamFolderViewModel
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public int CredentialsCount { get; set; }
    }
}
