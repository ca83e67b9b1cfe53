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
    }
}
