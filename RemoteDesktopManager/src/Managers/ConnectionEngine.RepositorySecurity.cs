using System;
using System.Linq;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public sealed partial class ConnectionEngine
    {
        /// <summary>
        /// The session lock state of this engine's vault, as RepositoryManager keeps it per vault ID;
        /// a vault with none yet gets one, locked with an empty confirmed hash (as on its first check).
        /// </summary>
        public Business.Entities.RepositorySecurity RepositorySecurity
        {
            get
            {
                var id = this.RepositoryID.ToGuid();
                var security = RepositoryManager.RepositorySecurities.FirstOrDefault(r => r.ID == id);
                if (security == null)
                {
                    security = new Business.Entities.RepositorySecurity(id, true, Array.Empty<byte>());
                    RepositoryManager.RepositorySecurities.Add(security);
                }

                return security;
            }
        }

        /// <summary>
        /// True while this engine's shared vault, gated by a master password, is still locked for the
        /// session (RepositoryManager.ValidateMasterPassword unlocks it); reading it adds no entry.
        /// </summary>
        public bool IsVaultLocked
        {
            get
            {
                if (this.DataSource is not { VaultMode: VaultMode.Shared, MasterPasswordEnabled: true })
                    return false;

                var id = this.RepositoryID.ToGuid();
                return RepositoryManager.RepositorySecurities.FirstOrDefault(r => r.ID == id)?.Locked == true;
            }
        }
    }
}
