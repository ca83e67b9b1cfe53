/*
 * Exposes a protection name constant and creates configuration protectors, each built from the
 * same fixed ASCII-encoded key bytes in LegacyConfigKey.
 */
using System.Text;
using System.Security.Cryptography;
using KeeperSecurity.Configuration;

namespace Client.Managers
{
    internal static class KeeperConfigurationProtection
    {
        public const string ProtectionName = "protection";

        private static readonly byte[] LegacyConfigKey = Encoding.ASCII.GetBytes("REPLACE_WITH_LEGACY_CONFIG_KEY");

        public static KeeperEncryptionAesV2Protector CreateProtector()
        {
            return new KeeperEncryptionAesV2Protector(LegacyConfigKey);
        }
    }
}
