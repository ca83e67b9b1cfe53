// Stand-in for the maker's Hub client SDK: the data the Hub's REST API exchanges.
namespace Daldevel.Hub.Clients
{
    public class Healthz { public string Version { get; set; } public string Status { get; set; } }

    /// <summary>An invitation to a Hub: the Hub key, encrypted with the invitation's own key.</summary>
    public class Invitation { public string InvitationKey { get; set; } public string EncryptedHubKey { get; set; } }

    /// <summary>A second sign-in factor the user has set up.</summary>
    public class ConfiguredMfaMethodDto { public string MfaId { get; set; } public string MfaType { get; set; } public bool IsDefault { get; set; } public string MaskedValue { get; set; } }

    public class Audit
    {
        public Guid CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public Guid ModifiedBy { get; set; }
        public DateTime ModifiedDate { get; set; }
    }

    public class Entry
    {
        public Guid Id { get; set; }
        public string Data { get; set; }
        public EntryMetadata Metadata { get; set; } = new();
        public Audit Audit { get; set; } = new();
        public EntryPermission AggregatedUserPermissions { get; set; }
        public TemporaryEntryPermission AggregatedUserTemporaryPermissions { get; set; }
    }

    public class EntryMetadata
    {
        public string Name { get; set; }
        public EntryType Type { get; set; }
        public int ConnectionType { get; set; }
        public Guid? ParentId { get; set; }
        public Guid? TargetEntryId { get; set; }
        public Guid? ProviderId { get; set; }
        public DateTime? PasswordChanged { get; set; }
        public EntryPermissions Permissions { get; set; } = new();
        public PamEntryMetadata Pam { get; set; }
        public VaultVersion VaultVersion { get; set; }
        public int Version { get; set; }
        public string SensitiveKey { get; set; }
        public string PasswordKey { get; set; }
        public bool ProtectPermissions { get; set; }
    }

    public class EntryPassword { public string PasswordKey { get; set; } public string SensitiveKey { get; set; } public int Version { get; set; } }

    public class EntrySensitive { public string SensitiveKey { get; set; } public int Version { get; set; } }

    public class AttachmentPassword { public string PasswordKey { get; set; } }

    public class PortableEntry { public Entry Entry { get; set; } public Guid SourceEntryId { get; set; } public Guid SourceVaultId { get; set; } }

    public class DeletedEntry { public Guid EntryId { get; set; } public string Name { get; set; } public int ConnectionType { get; set; } public Audit Audit { get; set; } = new(); }

    public class EntryHistory : Entry { }

    public class EntryBatch { public ICollection<EntryBatchOperation> Operations { get; set; } = new List<EntryBatchOperation>(); }

    public class EntryBatchOperation { public Guid EntryId { get; set; } public Entry Entry { get; set; } public EntryBatchOperationType Type { get; set; } }

    public class EntryBatchResult { public ICollection<Guid> Accepted { get; set; } = new List<Guid>(); public ICollection<Guid> Rejected { get; set; } = new List<Guid>(); }

    public class EntryRequest { public Guid OriginalId { get; set; } public Entry Entry { get; set; } }

    public class MoveRequest
    {
        public Guid SourceVaultId { get; set; }
        public Guid DestinationVaultId { get; set; }
        public EntryRequest MainEntryRequest { get; set; }
        public List<EntryRequest> DestinationEntryRequests { get; set; } = new();
    }

    public class EntrySearchCriteria { public string Name { get; set; } }

    public class SearchVaultResponse { public Guid VaultId { get; set; } public ICollection<Entry> Results { get; set; } = new List<Entry>(); }

    public class EntryState
    {
        public Guid VaultId { get; set; }
        public Guid EntryId { get; set; }
        public string EntryName { get; set; }
        public string Comment { get; set; }
        public string MachineName { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public bool IsBroken { get; set; }
        public bool IsCheckedOut { get; set; }
        public bool IsLockedForEdit { get; set; }
        public bool IsOpened { get; set; }
        public Audit CheckoutAudit { get; set; }
        public Audit LockedAudit { get; set; }
        public Audit OpenedAudit { get; set; }

        /// <summary>True when the entry is checked out, opened, locked for edit or flagged broken.</summary>
        public bool IsUsed() => IsCheckedOut || IsOpened || IsLockedForEdit || IsBroken;
    }

    public class OpenedEntry
    {
        public Guid Id { get; set; }
        public Guid EntryId { get; set; }
        public Guid VaultId { get; set; }
        public string Name { get; set; }
        public string Data { get; set; }
        public Audit Audit { get; set; }
    }

    public class RecentEntry { public Guid EntryId { get; set; } public Guid VaultId { get; set; } public Entry Entry { get; set; } public DateTime Date { get; set; } }

    public class EntryOverride { public Guid EntryId { get; set; } public Guid VaultId { get; set; } public string Data { get; set; } }

    public class Attachment { public Guid Id { get; set; } public string Data { get; set; } public AttachmentMetadata Metadata { get; set; } = new(); public Audit Audit { get; set; } }

    public class AttachmentMetadata
    {
        public string Name { get; set; }
        public string Filename { get; set; }
        public long FileSize { get; set; }
        public string MimeType { get; set; }
        public string DataKey { get; set; }
        public string PasswordKey { get; set; }
    }

    public class HandbookPage { public Guid Id { get; set; } public string Name { get; set; } public string Data { get; set; } public Audit Audit { get; set; } }

    public class HandbookPageHistory : HandbookPage { public int Version { get; set; } }

    public class Log
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public DateTime DateTime { get; set; }
        public TimeSpan Duration { get; set; }
        public string Message { get; set; }
        public List<string> Arguments { get; set; } = new();
        public string Data { get; set; }
    }

    public class LogsResponse { public ICollection<Log> Logs { get; set; } = new List<Log>(); public string LastTick { get; set; } }

    public class DaldevelSendLogs { public Guid VaultId { get; set; } public Guid EntryId { get; set; } public Guid SenderId { get; set; } public string SenderName { get; set; } public string RecipientEmail { get; set; } public DaldevelSendShareMethod ShareMethod { get; set; } }

    public class Message
    {
        public Guid Id { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public Guid ToUserId { get; set; }
        public bool IsRead { get; set; }
        public bool IsTemporary { get; set; }
        public bool IsHighPriority { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public ICollection<PortableEntry> Entries { get; set; } = new List<PortableEntry>();
        public Audit Audit { get; set; } = new();
    }

    public class Vault
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public HubVaultType Type { get; set; }
        public VaultState State { get; set; }
        public VaultVersion Version { get; set; }
        public VaultContentType VaultContentType { get; set; }
        public VaultVisibility Visibility { get; set; }
        public VaultPermissions VaultPermissions { get; set; } = new();
        public VaultPermission AggregatedUserPermissions { get; set; }
        public VaultPamConfigurations PamConfigurations { get; set; } = new();
        public Audit Audit { get; set; } = new();
    }

    public class UpsertableVaultDTO
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public HubVaultType Type { get; set; }
        public VaultState State { get; set; }
        public VaultVersion Version { get; set; }
    }

    public class VaultPermissions
    {
        public Dictionary<string, VaultPermissionRole> Users { get; set; } = new();
        public Dictionary<string, VaultPermissionRole> Groups { get; set; } = new();
    }

    public class VaultPamConfigurations { public PAMCheckoutPolicy VaultCheckoutPolicy { get; set; } public PAMSystemCheckoutPolicy PamCheckoutPolicy { get; set; } }

    public class UserHistory { public Guid Id { get; set; } public string Name { get; set; } public string Email { get; set; } }

    public class User
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public bool IsAdministrator { get; set; }
        public bool CanAccessOffline { get; set; }
        public HubUserType UserType { get; set; }
        public UserSendMessagePermission UserSendMessagePermission { get; set; }
        public UserSettings Settings { get; set; } = new();
        public UserTags Tags { get; set; } = new();
        public Audit Audit { get; set; } = new();
        public string DkPrivateKey { get; set; }
    }

    public class AuthenticatedUser : User
    {
        public Guid VaultId { get; set; }
        public ICollection<Group> Groups { get; set; } = new List<Group>();
        public List<ProductLicense> ProductLicenses { get; set; } = new();
        public VaultPermission SystemPermission { get; set; }
        public bool IsEnabled { get; set; }
        public bool HasValidPamLicense { get; set; }
        public bool HasValidGatewayLicense { get; set; }
    }

    public class UserTags { public long SystemTags { get; set; } }

    public class UserSettings { public UsageProfile UsageProfile { get; set; } public string SharedSettingsEncrypted { get; set; } }

    public class UserAccountsSettings { public Guid UserId { get; set; } public string Data { get; set; } }

    public class UserFavorites { public string Data { get; set; } }

    public class UserDashboard { public Guid Id { get; set; } public string Data { get; set; } public UserDashboardMetadata Metadata { get; set; } = new(); }

    public class UserDashboardMetadata { public Guid VaultId { get; set; } public Guid UserId { get; set; } public string Name { get; set; } }

    public class Group { public Guid Id { get; set; } public string Name { get; set; } public string Description { get; set; } public ICollection<Guid> UserIds { get; set; } = new List<Guid>(); }

    public class ProductLicense { public string Key { get; set; } public bool IsPAMLicense { get; set; } public ProductLicenseMetadata Metadata { get; set; } = new(); }

    public class ProductLicenseMetadata { public bool IsPermanent { get; set; } public string RawToken { get; set; } }

    public class ProductLicenses { public Dictionary<string, ProductLicense> ProductLicensesByKey { get; set; } = new(); }

    public class AuthenticationResult { public AuthenticatedUser AuthenticatedUser { get; set; } public string EncryptedHubKey { get; set; } }

    public class ServerConfiguration
    {
        public string EncryptionServiceUrl { get; set; }
        public bool ForcePromptLogin { get; set; }
        public bool ForceSSOLogin { get; set; }
        public bool ForceTwoFactorAuthentication { get; set; }
        public bool ForceTwoFactorNumberMatching { get; set; }
        public bool IsLoginViaOrganizationEnabled { get; set; }
        public string OrganizationId { get; set; }
    }

    public class SystemSettings
    {
        public VaultPermissions SystemVaultPermissions { get; set; } = new();
        public VaultPamConfigurations PamConfigurations { get; set; } = new();
        public bool HubPersonalMigrationComplete { get; set; }
    }

    public class HubTransactionState { public Guid Id { get; set; } public long Tick { get; set; } }

    public class VaultTransactionState : HubTransactionState { }

    public class TransactionStates
    {
        public HubTransactionState System { get; set; }
        public Dictionary<string, VaultTransactionState> Vaults { get; set; } = new();
    }

    public class PasswordTemplate
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int PasswordGeneratorMode { get; set; }
        public int MinPasswordLength { get; set; }
        public int MaxPasswordLength { get; set; }
        public bool LowercaseCharUsage { get; set; }
        public int? MinLowercaseLetterCount { get; set; }
        public bool UppercaseCharUsage { get; set; }
        public int? MinUppercaseLetterCount { get; set; }
        public bool DigitCharUsage { get; set; }
        public int? MinDigitCharCount { get; set; }
        public bool SymbolCharUsage { get; set; }
        public int? MinSymbolCharCount { get; set; }
        public bool CustomCharUsage { get; set; }
        public string CustomChars { get; set; }
        public int? MinCustomCharCount { get; set; }
        public string ExcludedChars { get; set; }
        public int PberUsageOption { get; set; }
        public string PberChars { get; set; }
        public PassphraseGeneratorConfiguration PassphraseConfiguration { get; set; }
    }

    public class PassphraseGeneratorConfiguration
    {
        public int PassphraseLength { get; set; }
        public bool PassphraseCapitalizeFirstLetter { get; set; }
        public string WordSeperator { get; set; }
        public int PassphraseAppendNumberFrequency { get; set; }
        public bool PassphraseAppendNumber { get; set; }
        public string PassphraseDictionary { get; set; }
    }

    public class PamAnyIdentityTemplate { public Guid Id { get; set; } public string Name { get; set; } public string Data { get; set; } }

    public class VaultRole { public Guid Id { get; set; } public string Name { get; set; } public VaultPermission Permission { get; set; } }

    public class EntryRole { public Guid Id { get; set; } public string Name { get; set; } public EntryPermission Permission { get; set; } }

    public class PamActionResult { public bool IsSuccessful { get; set; } public string Error { get; set; } }

    public class PAMProviderValidationResponse { public bool Success { get; set; } public string Error { get; set; } }

    public class PAMTask { public Guid Id { get; set; } public Guid VaultId { get; set; } public PAMTaskStatus Status { get; set; } public string Data { get; set; } public string Error { get; set; } }

    public class Gateway
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Data { get; set; }
        public GatewayMetadata Metadata { get; set; } = new();
        public GatewayPermissions Permissions { get; set; } = new();
        public Audit Audit { get; set; }
        public bool IsFarmMember { get; set; }
    }

    public class GatewayPrivateKey { public string EncryptedPrivateKey { get; set; } }

    public class GatewayMetadata { public Guid? PublicKeyId { get; set; } public string Name { get; set; } public string Description { get; set; } public string Host { get; set; } public Guid? GatewayFarmId { get; set; } }

    public class GatewayPermissions { public bool AreUserVaultsAllowed { get; set; } public ICollection<Guid> VaultIds { get; set; } = new List<Guid>(); public ICollection<Guid> UserIds { get; set; } = new List<Guid>(); public ICollection<Guid> GroupIds { get; set; } = new List<Guid>(); public bool Everyone { get; set; } }

    public class GatewaySession
    {
        public Guid Id { get; set; }
        public GatewaySessionMetadata Metadata { get; set; } = new();
        public string ConnectionData { get; set; }
        public string SessionData { get; set; }
        public Audit Audit { get; set; }
    }

    public class GatewaySessionMetadata { public Guid GatewayId { get; set; } public Guid EntryId { get; set; } public Guid VaultId { get; set; } public GatewaySessionStatus Status { get; set; } public DaldevelGatewaySessionType Type { get; set; } }
}
