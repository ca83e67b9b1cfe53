// Stand-in for the Keeper Security SDK's vault objects (package Keeper.Sdk, not served by NuGet): the
// records, folders and vault the core and the front end read. Keeper's service can't be reached from
// here, so no vault is ever loaded.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace KeeperSecurity.Vault
{
    /// <summary>A vault loaded from Keeper's service.</summary>
    public class VaultOnline
    {
        public VaultOnline(KeeperSecurity.Authentication.Async.Auth auth)
        {
        }

        public FolderNode RootFolder { get; } = new FolderNode();

        public IEnumerable<FolderNode> Folders { get; } = new List<FolderNode>();

        /// <summary>The vault's records: PasswordRecord and TypedRecord objects.</summary>
        public IEnumerable<object> KeeperRecords { get; } = new List<object>();

        /// <summary>Loads the vault's folders and records from Keeper's service; it can't be reached from here.</summary>
        public Task SyncDown()
        {
            return Task.FromException(new Exception("Keeper is not reachable: this build has no Keeper client."));
        }

        /// <summary>Tells Keeper's service that a record was opened; it can't be reached from here.</summary>
        public Task AuditLogRecordOpen(string recordUid)
        {
            return Task.FromException(new Exception("Keeper is not reachable: this build has no Keeper client."));
        }
    }

    public enum FolderType
    {
        UserFolder,
        SharedFolder,
        SharedFolderFolder,
    }

    public class FolderNode
    {
        public string FolderUid { get; set; }

        public string ParentUid { get; set; }

        public string Name { get; set; }

        public FolderType FolderType { get; set; }

        /// <summary>The UIDs of the records the folder holds.</summary>
        public ICollection<string> Records { get; } = new HashSet<string>();
    }

    /// <summary>A record of the legacy (version 2) kind.</summary>
    public class PasswordRecord
    {
        public string Uid { get; set; }

        public string Title { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public string Link { get; set; }

        public string Totp { get; set; }

        public IList<CustomField> Custom { get; } = new List<CustomField>();

        public IList<ExtraField> ExtraFields { get; } = new List<ExtraField>();
    }

    public class CustomField
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    public class ExtraField
    {
        public string FieldType { get; set; }

        public IDictionary<string, object> Custom { get; } = new Dictionary<string, object>();
    }

    /// <summary>A record of the typed (version 3) kind.</summary>
    public class TypedRecord
    {
        public string Uid { get; set; }

        public string Title { get; set; }

        public IList<ITypedField> Fields { get; } = new List<ITypedField>();

        public IList<ITypedField> Custom { get; } = new List<ITypedField>();
    }

    public interface ITypedField
    {
        string FieldName { get; }

        string FieldLabel { get; }

        object ObjectValue { get; }
    }

    /// <summary>A file attached to a record.</summary>
    public class AttachmentFile
    {
    }
}
