using System;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteManagement
{
    public interface IRemoteManagementService
    {
        string DecryptBasic(string encryptedText, string key);

        string EncryptBasic(string value, string key);

        string EnsureDomain(string userName, string domain);

        string FormatDate(DateTime dateTime);

        string FormatDateTime(DateTime dateTime);

        string FormatTimeSpan(TimeSpan timeSpan);

        string GetDomain(string username);

        void LogDebug(Exception exception);

        void LogDebug(string message);

        void LogProfiler(string profilerText);

        string TrimDomain(string username);
    }
}

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IUnsafeEncryptionService : IService
    {
        string CalculateMD5(byte[] image);
        string CalculateMD5(string value);
        string CreateHash(string value);
        byte[] Deobfuscate(byte[] data, string passPhrase);
        string Deobfuscate(string cipherText, string passPhrase);
        string DecryptWithSalt(string cipherText, string passPhrase, string saltValue);
        byte[] DecryptWithSalt(byte[] cipherText, string passPhrase, string saltValue);
        byte[] GenerateKey();
        string Obfuscate(string plainText, string passPhrase);
        System.IO.Stream Obfuscate(System.IO.Stream plainText, string passPhrase);
        string EncryptWithSalt(string plainText, string passPhrase, string saltValue);
        byte[] EncryptWithSalt(byte[] plainText, string passPhrase, string saltValue);
        T LoadObjectFromEncryptedFile<T>(string fileName, bool createAnInstanceIfNotExists, string machineName = null);
    }

    public interface IUntrustedCertificateResult
    {
        bool Canceled { get; }

        bool AlwaysTrust { get; }
    }

    public interface IUpdateService : IService
    {
        void CheckForUpdate();
        void CheckForUpdateAsync(bool isAutoUpdate, bool silent);
    }
    public interface IUserLoginResult
    {
        bool Cancel { get; }

        string Domain { get; }

        string Password { get; }

        string UserName { get; }
    }
    public interface IVPNService : IBaseConnectionTypeService<VPNApplication, VPNTypeDescriptor>, IBaseConnectionTypeService, IService
    {
        VpnResult AddVPNGroupInfoAfterPing(Connection connection);

        void ApplyInheritedVPN(Connection connection);

        bool CloseVPN(Connection connection, bool forceClose = false);

        string[] GetAllVPNGroupName(Connection[] connections);

        VPNTypeDescriptor GetInheritedVPNDescriptor(Connection connection, bool isApplicationInherited, bool isConnectModeInherited, VPNTypeDescriptor originalTypeDescriptor);

        Connection GetInheritedVPNConnection(Connection connection, Connection[] inheritedGroups = null, Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine = null);

        Connection GetInheritedVPNCredentialConnection(Connection connection, Connection[] inheritedGroups = null, Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine = null);

        VPNMode GetInheritedVPNMode(Connection connection);

        OpenedConnection[] GetOpenedConnections();

        bool IsExcludedType(VPNTypeDescriptor vpnTypeDescriptor);

        bool IsLinkableVPN(Connection connection, VPNApplication? application = null);

        bool IsOpened(Connection connection);

        VpnResult OpenVPN(Connection connection, OpenConnectionParameter parameter = null);

        IsOnlineParameter ToVPNIsOnlineParameter(Connection connection);

        void ShowWaitVPN(int waitTime);
    }
    public interface IWebBrowserService : IService
    {
        System.Net.Http.HttpClient HttpClient { get; }

        string ExtractUrl(string url);

        Connection FindOTPPrivateVaultSearch(IWebConnection webConnection);

        WebBrowserApplication GetDefaultWebBrowserApplication();

        void InjectProxy(Connection connection, string existingSessionId);

        Business.Connectors.Results.ConnectionResult OpenBrowser(string url);

        Business.Connectors.Results.ConnectionResult OpenBrowser(string url, WebBrowserApplication application);

        Business.Connectors.Results.ConnectionResult OpenBrowser(Connection connection, WebConnection webConnection, string url, WebBrowserApplication webBrowserApplication, OpenConnectionMode openConnectionMode);

        Business.Connectors.Results.ConnectionResult OpenBrowserDefault(string url);

        ModifiedSinceResponse ReadBytesFromWebIfModifiedSince(string url, DateTime lastModifiedUtc);

        void ResolveCustomAutoFillSettings(Connection connection);

        System.Net.HttpWebResponse SaveFileStreamToWeb(string url, string content);
    }

    public interface IXmlMasterKeyResult
    {
        bool Canceled { get; }

        string MasterKey { get; }
    }
    public interface IZohoLoginResult
    {
        bool Cancel { get; }

        string Password { get; }
    }
    public interface IZohoVaultService : IService
    {
        PasswordManagerAccess.ZohoVault.Account GetAccount(string id);

        PasswordManagerAccess.ZohoVault.Account[] GetAccounts();

        bool InitializeVault(string username, string password, string passphrase);
    }
}
