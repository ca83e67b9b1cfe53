using Daldevel.Cryptography;
using System;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Stored as a gzip-compressed serialized block; the pre-generated serializer assembly named
    /// here must match this type's shape.
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    [SharedModel]
    public class RepositorySettings
    {
        public RepositorySettings()
        {

        }

        public QuickAddEntry[] QuickAddEntries { get; set; }

        /// <summary>The format version of the settings this version writes.</summary>
        public const int CurrentVersion = 1;

        /// <summary>The format version of the program that wrote the settings.</summary>
        public int Version { get; set; } = CurrentVersion;

        /// <summary>False when a newer version wrote the settings: saving them here may lose what it added.</summary>
        [XmlIgnore, JsonIgnore]
        public bool IsVersionCompatible => this.Version <= CurrentVersion;

        /// <summary>Set when the settings changed and the next save of the vault must write them.</summary>
        [XmlIgnore, JsonIgnore]
        public bool AllowSave { get; set; }

        /// <summary>The hash of the vault's master password; null or empty when the vault has none.</summary>
        public byte[] MasterPasswordHash { get; set; }

        /// <summary>Changing the vault's master password asks for the current one first.</summary>
        public bool AlwaysAskForOldPassword { get; set; }

        public string SecurityProviderName { get; set; }

        /// <summary>Vaults with a higher priority are listed first.</summary>
        public int SortPriority { get; set; }

        public string SecurityProviderSettings { get; set; }

        public VaultType VaultType { get; set; }

        /// <summary>What the vault holds; null when it was never set (read as Everything).</summary>
        public VaultContentType? VaultContentType { get; set; }

        public VaultAllowAccessRequestRole VaultAllowAccessRequestRole { get; set; }

        /// <summary>The names of the vault's owners (users and roles), beside their IDs.</summary>
        public string[] VaultOwnerUsersAndRoles { get; set; }

        public string[] VaultOwnerUsersAndRolesIDs { get; set; }

        /// <summary>The settings as the XML the vault's row stores.</summary>
        public string ToXML() => Managers.SerializationManager.SaveObjectToString(this);

        /// <summary>Takes the settings of a vault row's XML; null or empty text changes nothing.</summary>
        public void ImportAutomaticSetting(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return;
            var settings = Managers.SerializationManager.LoadObjectFromString<RepositorySettings>(xml, true);
            if (settings != null)
                CopyFrom(settings);
        }

        private void CopyFrom(RepositorySettings settings)
        {
            this.QuickAddEntries = settings.QuickAddEntries;
            this.MasterPasswordHash = settings.MasterPasswordHash;
            this.AlwaysAskForOldPassword = settings.AlwaysAskForOldPassword;
            this.SortPriority = settings.SortPriority;
            this.SecurityProviderName = settings.SecurityProviderName;
            this.SecurityProviderSettings = settings.SecurityProviderSettings;
            this.VaultType = settings.VaultType;
            this.VaultContentType = settings.VaultContentType;
            this.VaultAllowAccessRequestRole = settings.VaultAllowAccessRequestRole;
            this.VaultOwnerUsersAndRoles = settings.VaultOwnerUsersAndRoles;
            this.VaultOwnerUsersAndRolesIDs = settings.VaultOwnerUsersAndRolesIDs;
        }


        /// <summary>
        /// Produces the compressed text form that Populate reads back.
        /// </summary>
        public string GetCompressedAndFormatedString()
        {
            return Daldevel.Hub.Interoperability.Common.CompressionUtils.CompressStringBase64(this.ToXML(), Daldevel.Hub.Interoperability.Common.CompressionUtilsMode.DotNetGZipStream);
        }


        /// <summary>
        /// Null or empty input leaves the current entries untouched instead of clearing them.
        /// </summary>
        public void Populate(string compressedData)
        {
            if (string.IsNullOrEmpty(compressedData))
            {
                return;
            }

            RepositorySettings repositorySettings = Managers.SerializationManager.LoadObjectFromString<RepositorySettings>(
                Daldevel.Hub.Interoperability.Common.CompressionUtils.DecompressBase64AsString(compressedData, Daldevel.Hub.Interoperability.Common.CompressionUtilsMode.DotNetGZipStream), true);
            // Every stored property is copied; a new one must be added to CopyFrom or it is lost
            // when loading.
            this.CopyFrom(repositorySettings);
        }
    }

    [Serializable]
    [SharedModel]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class QuickAddEntry
    {
        public QuickAddEntry()
        {

        }

        /// <summary>
        /// Stored as a plain int, so renumbering the connection type enum would change what saved
        /// entries mean.
        /// </summary>
        public int ConnectionType { get; set; }
        public int? SubConnectionType { get; set; }
    }
}
