using System.Security;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What an export writes (credentials, attachments, documentation, related entries, groups,
    /// shortcuts), the key its file is protected with, the file version, and whether the export is
    /// logged. Sensitive values and passwords are resolved unless told otherwise.
    /// </summary>
    public class ConnectionExportSettings
    {
        public bool ExcludeShortcuts { get; set; }

        public SerializationFormat ExportSerializationFormat { get; set; }

        public bool IncludeAttachments { get; set; }

        public bool IncludeCredentials { get; set; }

        public bool IncludeDocumentation { get; set; }

        public bool IncludeExternalAttachments { get; set; }

        public bool IncludeRelated { get; set; }

        public bool LogExport { get; set; }

        public SecureString MasterKey { get; set; }

        public bool RememberFavorites { get; set; }

        public bool RemoveAllGroups { get; set; }

        public bool ResolveSensitivesAndPasswords { get; set; } = true;

        public bool SessionsOnly { get; set; }

        public RDMExportVersion Version { get; set; }
    }
}
