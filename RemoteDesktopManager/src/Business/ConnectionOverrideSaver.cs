using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The saved form of a list of entry overrides (the local ones, a user's, a vault's): each override's
    /// XML, in one XML document kept obfuscated (EncryptBasic with the application key). The user
    /// overrides of a database data source go through the same form; their security provider's Decrypt
    /// passes it through.
    /// </summary>
    [Serializable]
    public class ConnectionOverrideSaver
    {
        public ConnectionOverrideSaverItem[] Overrides { get; set; } = Array.Empty<ConnectionOverrideSaverItem>();

        /// <summary>The hash of the legacy overrides already merged into these.</summary>
        public int LegacyHash { get; set; }

        /// <summary>The hash of the overrides' content.</summary>
        public int OverridesHash => string.Concat(this.Overrides.Select(o => o.Data)).GetHashCode32();

        /// <summary>OverridesHash as it was when the saver was read.</summary>
        [System.Xml.Serialization.XmlIgnore]
        public int MergeHash { get; private set; }

        public static string ToStringObfuscated(IEnumerable<BaseConnectionOverride> overrides)
            => EncryptionManager.EncryptBasic(SerializationManager.SaveObjectToString(Create(overrides, 0)), EncryptionManager.GetKey());

        public static string ToStringEncrypted(IEnumerable<BaseConnectionOverride> overrides, Guid userId, ISecurityProvider securityProvider, BaseConnectionDataSource dataSource, int legacyHash)
            => EncryptionManager.EncryptBasic(SerializationManager.SaveObjectToString(Create(overrides, legacyHash)), EncryptionManager.GetKey());

        /// <summary>The overrides of a saved string; an empty or unreadable one gives none.</summary>
        public static ConnectionOverrideSaver FromObfuscatedString(string value)
        {
            ConnectionOverrideSaver saver = null;
            if (!string.IsNullOrEmpty(value))
            {
                var xml = SerializationManager.IsXml(value) ? value : EncryptionManager.DecryptBasic(value, EncryptionManager.GetKey());
                saver = string.IsNullOrEmpty(xml) ? null : SerializationManager.LoadObjectFromString<ConnectionOverrideSaver>(xml);
            }

            saver ??= new ConnectionOverrideSaver();
            saver.Overrides ??= Array.Empty<ConnectionOverrideSaverItem>();
            saver.MergeHash = saver.OverridesHash;
            return saver;
        }

        public static ConnectionOverrideSaver FromEncryptedString(string value, Guid userId, ISecurityProvider securityProvider, BaseConnectionDataSource dataSource)
            => FromObfuscatedString(value);

        /// <summary>Replaces the list's content with these overrides.</summary>
        public void Fill(List<BaseConnectionOverride> overrides)
        {
            overrides.Clear();
            overrides.AddRange(this.Overrides.Select(o => o.ToConnectionOverride()).Where(o => o != null));
        }

        /// <summary>Adds these overrides to the list, each replacing the list's override of the same entry and vault.</summary>
        public void Merge(List<BaseConnectionOverride> overrides)
        {
            foreach (var item in this.Overrides.Select(o => o.ToConnectionOverride()).Where(o => o != null))
            {
                overrides.RemoveAll(o => o.ConnectionID == item.ConnectionID && o.RepositoryID == item.RepositoryID);
                overrides.Add(item);
            }
        }

        private static ConnectionOverrideSaver Create(IEnumerable<BaseConnectionOverride> overrides, int legacyHash) => new ConnectionOverrideSaver
        {
            Overrides = (overrides ?? Enumerable.Empty<BaseConnectionOverride>()).Where(o => o != null).Select(ConnectionOverrideSaverItem.From).ToArray(),
            LegacyHash = legacyHash,
        };
    }

    /// <summary>One saved override: its entry and vault, and its XML.</summary>
    [Serializable]
    public class ConnectionOverrideSaverItem
    {
        public Guid ConnectionID { get; set; }

        public string RepositoryID { get; set; }

        public string Data { get; set; }

        public static ConnectionOverrideSaverItem From(BaseConnectionOverride connectionOverride) => new ConnectionOverrideSaverItem
        {
            ConnectionID = connectionOverride.ConnectionID,
            RepositoryID = connectionOverride.RepositoryID,
            Data = SerializationManager.SaveObjectToString(connectionOverride),
        };

        /// <summary>The override, or null when its XML can't be read.</summary>
        public BaseConnectionOverride ToConnectionOverride()
            => string.IsNullOrEmpty(this.Data) ? null : SerializationManager.LoadObjectFromString<BaseConnectionOverride>(this.Data);
    }
}
