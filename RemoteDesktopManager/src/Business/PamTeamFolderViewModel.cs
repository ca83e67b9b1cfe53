using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A PAM vault (team folder) as the lists show it.</summary>
    public class PamTeamFolderViewModel
    {
        public Guid? Id { get; set; }

        public string Name { get; set; }

        public int CredentialsCount { get; set; }

        /// <summary>True for the vault of that id; a null id matches none, as RepositoryEntity.Select.</summary>
        public bool Select(Guid? id) => id.HasValue && Id == id.Value;

        public override string ToString() => Name;
    }
}
