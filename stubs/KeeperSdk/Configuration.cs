// Stand-in for the Keeper Security SDK's configuration classes (package Keeper.Sdk, not served by
// NuGet): where the SDK keeps its device and server settings between sign-ins. The core provides the
// loader; these only pass it on, as Keeper's service, the only reader of these settings, can't be
// reached from here.
using System.Collections.Generic;

namespace KeeperSecurity.Configuration
{
    /// <summary>Reads and writes the configuration as JSON bytes (the core implements it).</summary>
    public interface IJsonConfigurationLoader
    {
    }

    /// <summary>Encrypts the secrets of a configuration.</summary>
    public interface IConfigurationProtection
    {
    }

    /// <summary>The configuration protection of the given key (AES, version 2).</summary>
    public class KeeperEncryptionAesV2Protector : IConfigurationProtection
    {
        public KeeperEncryptionAesV2Protector(byte[] key)
        {
            Key = key;
        }

        public byte[] Key { get; }
    }

    /// <summary>The protections a configuration may name, by name.</summary>
    public class ConfigurationProtectionFactory
    {
        private readonly Dictionary<string, IConfigurationProtection> _protections = new Dictionary<string, IConfigurationProtection>();

        public void RegisterProtection(string name, IConfigurationProtection protection)
        {
            _protections[name] = protection;
        }
    }

    public class JsonConfigurationCache
    {
        public JsonConfigurationCache(IJsonConfigurationLoader loader)
        {
            Loader = loader;
        }

        public IJsonConfigurationLoader Loader { get; }

        public bool SkipSecurity { get; set; }

        public ConfigurationProtectionFactory ConfigurationProtection { get; set; }

        public string SecurityAlgorithm { get; set; }
    }

    public interface IConfigurationStorage
    {
    }

    public class JsonConfigurationStorage : IConfigurationStorage
    {
        public JsonConfigurationStorage(JsonConfigurationCache cache)
        {
            Cache = cache;
        }

        public JsonConfigurationCache Cache { get; }
    }
}
