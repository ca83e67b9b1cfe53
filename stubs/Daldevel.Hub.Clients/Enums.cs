// Stand-in for the maker's Hub client SDK: the enums of its data.
namespace Daldevel.Hub.Clients
{
    public enum EntryType { Unknown, Connection, Folder, Root, Shortcut, Credential, CredentialEntry, RDPConfigured, DataSource, Group, Link, MetaInformation, Certificate, PrivateKey, PamCredential, PamAccount, PAMCredential, PAMPAMProvider, PamGateway, PamSsh }

    public enum VaultVersion { v1 = 1, v1_1 = 11, v1_6 = 16, v2 = 2, v3 = 3, v4 = 4, v5 = 5, v6 = 6, V2 = v2, V3 = v3, V6 = v6, Version2 = v2, Version3 = v3, Version6 = v6, VaultV2 = v2 }

    public enum VaultState { Active, Normal, Archived, Deleted }

    public enum VaultContentType { Default, Contact, CredentialVault, Shared, Everything, Credentials, Passwords, Secrets, Documents, Identity, IdentityTemplate, UserVault, VaultUsers, SystemBackup }

    public enum VaultVisibility { Disabled, Public, PublicAllowingAccessRequests, Reader }

    public enum HubVaultType { Pam, Personal, SharedCloud, SharedPending, SharedTenant }

    public enum HubOfflineMode { AutoDetect, Disabled, Enabled, Forced }

    public enum HubUserType { User, Administrator, App, Application }

    public enum UserSendMessagePermission { UseClientSettings, SendMessages, SendMessagesWithAttachment, SendMessagesWithoutAttachment, Disabled }

    public enum UsageProfile { Standard, Small, Large }

    public enum ForbidResultReason
    {
        Unknown, AccountLinkedToAnotherInstance, Approval, CompanyDisabled, Disabled, GeoIPRestriction, HubDisabled,
        HubPersonalLegacyDisabled, IPLegacyRestriction, InvitationInvalidState, Invited, IpFilter, License, LicenseInvalid,
        LicenseLimitReached, Mfa, MigrateToNew, NotSetup, PersonalRetired, PlanGatewayConnectionLimit,
        PleaseVisitHubPersonalWebsiteToInitializeYourVault, ServerUnlockRequired, SubscriptionUpdate, TwoFactorRequired,
        Unauthorized, UserDisabled, UserLoginIsNotEnabled, UserRequiresMigration, Web,
    }

    public enum TemporaryAccessRequestStatus { Pending, Accepted, Denied, Cancelled, Expired, Granted, Invalid, Revoked }

    public enum CheckoutApprovalRequestStatus { Pending, Approved, Active, Canceled, Denied, Expired, Finished, Inactive, Rejected }

    public enum EntryPermissionType { SensitiveKeyRead, DocumentationEntries }

    public enum EntryBatchOperationType { Create, Edit, Delete, DELETE = Delete }

    public enum PAMCheckoutPolicy { Default, Enable, Disable, Inherit, Require }

    public enum PAMSystemCheckoutPolicy { Disable, Enable, Require }

    /// <summary>The client platform a request names in its hub-platform header.</summary>
    public enum Platform { WINDOWS = 2 }

    public enum PAMTaskStatus { Pending, Running, Complete, Failed, Canceled }

    public enum GatewaySessionStatus { Unknown, ACTIVE, Closed }

    public enum DaldevelGatewaySessionType { AssociationClaims, JmuxClaims }
}

namespace Daldevel.Hub.Clients
{
    public enum DaldevelSendShareMethod { Email, Link }
}
