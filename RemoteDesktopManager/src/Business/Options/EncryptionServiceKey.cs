using System;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// A user's key for a data source's encryption service, as this device stores it (already encrypted).
    /// </summary>
    [Serializable]
    public class EncryptionServiceKey
    {
        public string Key { get; set; }

        public string UserId { get; set; }
    }
}
