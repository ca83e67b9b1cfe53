using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The Hub's data about an entry it holds: its version, the user's permissions on it and the
    /// keys its passwords and sensitive fields are encrypted with (as given, and in the form kept
    /// encrypted for this data source).
    /// </summary>
    [Serializable]
    public class HubConnection
    {
        public HubEntryPermission? AggregatedUserPermissions { get; set; } = new HubEntryPermission();

        public string EncryptedPasswordKey { get; set; }

        public string EncryptedSensitiveKey { get; set; }

        public bool HasPasswordChanged { get; set; }

        public HubEntryPermissions HubEntryPermissions { get; set; } = new HubEntryPermissions();

        public byte[] PasswordKey { get; set; }

        public byte[] SensitiveKey { get; set; }

        public int Version { get; set; }
    }
}
