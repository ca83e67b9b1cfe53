using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The lock state of a vault with a master password, kept for the session: locked until the
    /// password is entered, and the hash last confirmed for it.
    /// </summary>
    public class RepositorySecurity
    {
        public RepositorySecurity(Guid id, bool locked, byte[] lastConfirmedPasswordHash)
        {
            ID = id;
            Locked = locked;
            LastConfirmedPasswordHash = lastConfirmedPasswordHash ?? Array.Empty<byte>();
        }

        public Guid ID { get; }

        public bool Locked { get; set; }

        public bool ForcePrompt { get; set; }

        public byte[] LastConfirmedPasswordHash { get; set; }
    }
}
