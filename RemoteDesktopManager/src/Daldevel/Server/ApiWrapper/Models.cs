// Stand-in for the maker's server client SDK (Daldevel.Server.ApiWrapper), which is not to be had: the data the web
// API client sends and reads back, with the members its callers use.
namespace Daldevel.Server.ApiWrapper
{
    /// <summary>Where the client keeps the tokens of its OAuth sign-in.</summary>
    public interface IOAuthTokenStore
    {
        string AccessToken { get; }
        bool HasAccessToken { get; }
        bool HasIdentityToken { get; }
        bool HasRefreshToken { get; }
        string IdentityToken { get; }
        string RefreshToken { get; }
        void ClearTokens();
        Models.OAuthTokens GetTokens();
        void SetTokens(Models.OAuthTokens tokens);
    }

    /// <summary>A refused OAuth sign-in, as the front ends catch it (RDMSWebClient.LoginOAuth throws InvalidCredentialException for a refused password).</summary>
    public class OAuthAuthenticationException : System.Exception
    {
        public OAuthAuthenticationException(string message) : base(message) { }
    }

    /// <summary>A pre-authentication proxy in front of the server, and the token it gave.</summary>
    public class PreAuthenticationProxyConfiguration
    {
        public bool IsEnabled { get; set; }
        public bool UsePreAuthUserForBRAROVANConnection { get; set; }
        public string ProxyUrl { get; set; }
        public string Token { get; set; }
        public string TokenId { get; set; }
        public DateTimeOffset ExpiresOn { get; set; }
        public bool AlwaysAskUsername { get; set; }
        public string ForcedUserName { get; set; }
        public Action<string, string, DateTimeOffset> SetDataSourcePreAuthToken { get; set; }
    }

    /// <summary>A session recording's file and its extension.</summary>
    public class RecordingDownload
    {
        public byte[] FileBytes { get; set; }
        public string Extension { get; set; }
    }
}

namespace Daldevel.Server.ApiWrapper.Models
{
    using Daldevel.RemoteDesktopManager;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Entities;

    public class OAuthTokens
    {
        public string AccessToken { get; set; }
        public string IdentityToken { get; set; }
        public string RefreshToken { get; set; }
    }

    public class LoginParameters
    {
        public string Password { get; set; }
        public string LocalMachineName { get; set; }
        public string LocalUserName { get; set; }
        public string Version { get; set; }
        public string Client { get; set; }
        public string Platform { get; set; }
    }

    /// <summary>The parts of the user's profile to change; the parts left null stay as they are.</summary>
    public class UserProfilePatchModel
    {
        public SharedSetting[] SharedSettings { get; set; }
        public UsageProfile? UsageProfile { get; set; }
    }

    /// <summary>A role as the role list names it.</summary>
    public class RoleBaseReference
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsAdministrator { get; set; }
    }

    /// <summary>The server's own account of its size and versions.</summary>
    public class ServerDiagnostic
    {
        public string ServerName { get; set; }
        public string ServerDescription { get; set; }
        public string ServerVersion { get; set; }
        public string DBVersion { get; set; }
        public long EntriesSize { get; set; }
        public long SettingsSize { get; set; }
        public long UserSpecificSettingsSize { get; set; }
        public string ConnectionProtocol { get; set; }
        public bool AllowConnectionStates { get; set; }
        public int RepositoryCount { get; set; }
        public List<RepositoryDiagnostic> Repositories { get; set; }
        public string ConnectionServerVersion { get; set; }
        public string ConnectionHistoryVersion { get; set; }
    }

    /// <summary>How many items of each kind a vault holds.</summary>
    public class RepositoryDiagnostic
    {
        public Guid RepositoryId { get; set; }
        public string RepositoryName { get; set; }
        public int EntryCount { get; set; }
        public int ItemCount { get; set; }
        public int ContactCount { get; set; }
        public int CredentialCount { get; set; }
        public int CustomImageCount { get; set; }
        public int DataEntryCount { get; set; }
        public int DocumentCount { get; set; }
        public int GroupCount { get; set; }
        public int RTFNoteCount { get; set; }
        public int SessionCount { get; set; }
        public int SessionToolCount { get; set; }
        public int SubConnectionCount { get; set; }
        public int VirtualFolderCount { get; set; }
    }

    /// <summary>What any client may learn of the server before signing in.</summary>
    public class PublicWebInstanceInfo
    {
        public bool AllowBrowserExtension { get; set; }
        public AuthenticationDetails[] AuthenticationsDetails { get; set; } = [];
        public AlternateTwoFactorType[] AvailableAlternateTwoFactorTypes { get; set; }
        public bool EnableEmergencyLogin { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public PublicKey PublicKey { get; set; }
        public string ServerLogoLarge { get; set; }
        public bool SupportsDwlApiV2 { get; set; }
        public bool SupportsPartialSensitives { get; set; }
        public bool SupportsSealedEntries { get; set; }
        public string Version { get; set; }
        public bool WindowsAuthenticationEnabled { get; set; }
    }

    /// <summary>What a signed-in client learns of the server's settings and licence.</summary>
    public class PrivateWebInstanceInfo
    {
        public AddEntryMode AddEntryMode { get; set; }
        public string AzureADAuthenticationTrustedGroup { get; set; }
        public BrowserExtensionCapabilities BrowserExtensionCapabilities { get; set; }
        public string DefaultPasswordTemplate { get; set; }
        public bool DaldevelGatewayEnabled { get; set; }
        public bool EnableDaldevelSend { get; set; }
        public bool EnableEmail { get; set; }
        public bool EnableGravatar { get; set; }
        public bool EnableInternetAccess { get; set; }
        public bool EnablePwned { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public Exception Exception { get; set; }
        public bool Failed { get; set; }
        public bool HasLicense { get; set; }
        public int InactivityTime { get; set; }
        public bool IsExpired { get; set; }
        public bool IsLimitedMode { get; set; }
        public bool Is2FATwilioActivated { get; set; }
        public LauncherConnection LauncherConnectionMode { get; set; }
        public int MaxUploadSizeByte { get; set; }
        public bool PamEnabled { get; set; }
        public Daldevel.RemoteDesktopManager.Business.PasswordStrengthCalculator PasswordStrengthCalculator { get; set; }
        public string SystemMessage { get; set; }
        public TwoFactorAuthenticationType TwoFactorDefault { get; set; }
        public TwoFactorUsageType TwoFactorUsageType { get; set; }
        public string ServerLogoSmall { get; set; }
        public bool PamUsagePoliciesEnabled { get; set; }
        public PamAvailableApplicationContext[] PamUsageAvailableApplications { get; set; }
        public PamUsageAvailableType[] PamUsageAvailableTypes { get; set; }
    }

    /// <summary>A way of signing in that the server offers.</summary>
    public class AuthenticationDetails
    {
        public ServerUserType Type { get; set; }
    }

    /// <summary>An entry kind that PAM usage policies allow.</summary>
    public class PamUsageAvailableType
    {
        public ConnectionType ConnectionType { get; set; }
        public SyncConnectionType SyncConnectionType { get; set; }
    }

    /// <summary>A message sent by e-mail through the Send service: its text, recipients, passphrase and lifetime in seconds.</summary>
    public class DaldevelSendMessage
    {
        public int Duration { get; set; }
        public string Message { get; set; }
        public string Passphrase { get; set; }
        public string[] RecipientsEmails { get; set; }
    }

    /// <summary>Where a session recording is played from, and its kind.</summary>
    public class RecordingInfo
    {
        public string Url { get; set; }
        public RecordingSessionType Type { get; set; }
    }
}

namespace Daldevel.Server.ApiWrapper.Models.Gateway
{
    /// <summary>A gateway, or a farm of gateways, as the server describes it.</summary>
    public class Gateway
    {
        public Guid? Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Host { get; set; }
        public int? RdpPort { get; set; }
        public bool IsDefault { get; set; }
        public bool ForceIpAddress { get; set; }
        public int ExpirationMinutes { get; set; }
        public int HealthCheckIntervalMinutes { get; set; }
        public Guid? GatewayFarmId { get; set; }
        public Guid? LicenseID { get; set; }
        public Gateway[] Members { get; set; }
    }

    /// <summary>The last health check of a gateway.</summary>
    public class GatewayHealth
    {
        public Guid? Id { get; set; }
        public Guid? GatewayId { get; set; }
        public bool Up { get; set; }
        public string Message { get; set; }
        public DateTime? TimeChecked { get; set; }
    }

    /// <summary>A signed gateway token and where the gateway listens.</summary>
    public class TokenContainer
    {
        public string Token { get; set; }
        public Guid GatewayID { get; set; }
        public Guid GatewaySessionId { get; set; }
        public string GatewayHost { get; set; }
        public int GatewayPort { get; set; }
        public Uri GatewayUrl { get; set; }
        public string KdcProxyUrl { get; set; }
    }

    /// <summary>Where a session recording is sent.</summary>
    public class RecordingTokenContainer
    {
        public Guid GatewayId { get; set; }
        public string RecordingUrl { get; set; }
    }
}

namespace Daldevel.Server.Models.Shared.Models.SecureMessage
{
    using Daldevel.RemoteDesktopManager;
    using Daldevel.Server.Models.Shared.Models.SecureMessage.Attachment;

    /// <summary>A secure message as the server lists it.</summary>
    public class SecureMessage
    {
        public Guid? ID { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public Guid RecipientUserId { get; set; }
        public Guid SenderUserId { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime? ReadDate { get; set; }
        public DateTime? ExpiresOn { get; set; }
        public SecureAttachmentSummary[] Attachments { get; set; } = [];
        public SecureMessagePriority Priority { get; set; }
    }

    /// <summary>A secure message to send, with its attachments.</summary>
    public class SecureMessageSaveModel
    {
        public string Subject { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime? ExpiresDate { get; set; }
        public string Message { get; set; }
        public SecureMessagePriority Priority { get; set; }
        public Guid SenderUserId { get; set; }
        public List<Guid> RecipientIds { get; set; }
        public BaseSecureMessageAttachment[] Attachments { get; set; }
    }

    /// <summary>An attachment as a listed message names it; the content is fetched by its ID.</summary>
    public class SecureAttachmentSummary
    {
        public Guid? Id { get; set; }
        public SecureAttachmentType Type { get; set; }
        public string Title { get; set; }
    }
}

namespace Daldevel.Server.Models.Shared.Models.SecureMessage.Content
{
    using Daldevel.RemoteDesktopManager.Business.Entities;

    public class FileSecureContent
    {
        public string Name { get; set; }
        public string Size { get; set; }
        public string Type { get; set; }
        public byte[] Data { get; set; }
    }

    public class PasswordSecureContent
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Message { get; set; }
    }

    public class ConnectionSecureContent
    {
        public string[] ConnectionIds { get; set; }
        public ConnectionInfoEntity[] ConnectionObjects { get; set; }
    }

    /// <summary>
    /// A temporary-access attachment's content: the access request it is about.
    /// </summary>
    public class TemporaryAccessAttachmentContent
    {
        public string AccessRequestId { get; set; }
    }
}

namespace Daldevel.Server.Models.Shared.Models.SecureMessage.Attachment
{
    using Daldevel.RemoteDesktopManager;
    using Daldevel.Server.Models.Shared.Models.SecureMessage.Content;
    using Newtonsoft.Json;

    /// <summary>An attachment of a secure message: who sends it to whom, and its content.</summary>
    public class BaseSecureMessageAttachment
    {
        public SecureAttachmentType Type { get; set; }
        public Guid? Id { get; set; }
        public string Title { get; set; }
        public Guid RecipientUserId { get; set; }
        public Guid SenderUserId { get; set; }

        protected virtual object ContentObject => null;

        /// <summary>The content as JSON text.</summary>
        public string GetContentString() => JsonConvert.SerializeObject(ContentObject);
    }

    public class FileSecureAttachment : BaseSecureMessageAttachment
    {
        public FileSecureContent Content { get; set; } = new();
        protected override object ContentObject => Content;
    }

    public class PasswordSecureAttachment : BaseSecureMessageAttachment
    {
        public PasswordSecureContent Content { get; set; } = new();
        protected override object ContentObject => Content;
    }

    public class ConnectionSecureAttachment : BaseSecureMessageAttachment
    {
        public ConnectionSecureContent Content { get; set; } = new();
        protected override object ContentObject => Content;
    }
}

namespace RemoteDesktopManager.Business.Shared.Models
{
    /// <summary>The account owner's profile, as the server saves it.</summary>
    public class UserProfileModel
    {
    }
}

namespace Daldevel.Server.V2.Infractructure.Models
{
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;

    /// <summary>A custom image entry as the server stores it: its ID, name and the serialized entry.</summary>
    public class CustomImage
    {
        public CustomImage()
        {
        }

        public CustomImage(Connection connection)
        {
            ID = connection.ID;
            Name = connection.Name;
            Data = SerializationManager.SaveObjectToString(connection);
        }

        public Guid ID { get; set; }

        public string Name { get; set; }

        public string Data { get; set; }
    }
}

namespace Daldevel.Server.Mfa.Dto
{
    using Daldevel.Hub.Interoperability.Common;

    /// <summary>A second sign-in factor the user has set up, as the sign-in dialog lists it.</summary>
    public class ConfiguredMfaMethod
    {
        public string Id { get; set; }
        public TwoFactorAuthenticationType Type { get; set; }
        public bool IsDefault { get; set; }
        public string MaskedContact { get; set; }
    }
}

namespace Daldevel.Server.Models.Shared.Pam.Dto
{
    /// <summary>A privileged-access risk rule; the Hub keeps it encrypted under its ID and name.</summary>
    public class PamPrivilegedAccessRiskInfo
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
    }
}

namespace Daldevel.Server.Powershell.Entities
{
    /// <summary>A PowerShell script the PAM providers run; the Hub keeps it encrypted.</summary>
    public class PowershellScriptInfo
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string Script { get; set; }
    }
}

namespace Daldevel.RemoteDesktopManager.Business.BRAROVAN.Pam.Entities.Jit
{
    /// <summary>A just-in-time SSH access template; the Hub keeps it encrypted under its ID and name.</summary>
    public class SshJitTemplate
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
    }
}

namespace Daldevel.Server.ApiWrapper.Models.NetworkDiscovery.Enums
{
    /// <summary>Which Azure directory objects an account discovery scan searches.</summary>
    public enum AzureSearchMode
    {
        All,
    }
}

namespace Daldevel.Server.NetworkDiscovery.Dto
{
    using Daldevel.Server.ApiWrapper.Models.NetworkDiscovery.Enums;

    /// <summary>A network discovery scan's settings: the directory containers and roles it reads, and its options.</summary>
    public class ScanConfigurationDto
    {
        public List<string> Container { get; set; }
        public List<string> Roles { get; set; }
        public AzureSearchMode? AzureSearchMode { get; set; }
        public string AWSCredentialMode { get; set; }
        public Dictionary<string, string> ScanOptions { get; set; }
    }
}
