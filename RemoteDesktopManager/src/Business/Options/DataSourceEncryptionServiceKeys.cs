using System;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Options
{
    /// <summary>
    /// The encryption service keys this device holds for one data source, one per user.
    /// </summary>
    [Serializable]
    public class DataSourceEncryptionServiceKeys
    {
        public string DataSourceId { get; set; }

        public EncryptionServiceKey[] EncryptionServiceKeys { get; set; } = Array.Empty<EncryptionServiceKey>();

        /// <summary>
        /// Replaces the user's key, or adds one for a user who has none.
        /// </summary>
        public void AddOrUpdateEncryptionServiceKey(string userId, string key)
        {
            var index = Array.FindIndex(this.EncryptionServiceKeys ?? Array.Empty<EncryptionServiceKey>(), k => k.UserId == userId);
            if (index == -1)
            {
                this.EncryptionServiceKeys = this.EncryptionServiceKeys.AddToArray(new EncryptionServiceKey { UserId = userId, Key = key });
            }
            else
            {
                this.EncryptionServiceKeys[index].Key = key;
            }
        }
    }
}
