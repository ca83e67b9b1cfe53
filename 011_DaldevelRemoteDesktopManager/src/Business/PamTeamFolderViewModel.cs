using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A PAM vault (team folder) as the lists show it.</summary>
    public class PamTeamFolderViewModel
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public int CredentialsCount { get; set; }

        public override string ToString() => Name;
    }
}
