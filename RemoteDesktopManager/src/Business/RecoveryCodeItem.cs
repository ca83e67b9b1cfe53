using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One recovery code of a one-time-password account, and whether it can still be used.
    /// </summary>
    [Serializable]
    public class RecoveryCodeItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Code { get; set; } = string.Empty;

        public bool IsValid { get; set; }

        public RecoveryCodeItem Clone()
        {
            return (RecoveryCodeItem)MemberwiseClone();
        }
    }
}
