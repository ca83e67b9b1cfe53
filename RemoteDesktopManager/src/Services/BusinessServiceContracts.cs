using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Services
{
    // The contracts BusinessManager's services are set through: the core's own Business*Service classes
    // implement them, and the front end sets its own implementations at start (ServiceInitializer).

    public interface IBusinessAddOnService
    {
        IAddOnDescriptor Find(string subConnectionType);
    }

    public interface IBusinessApplicationService
    {
        PolicyInformation Policy { get; }
    }

    public interface IBusinessCertificateService
    {
        byte[] DecryptData(byte[] data, X509Certificate2 certificate);

        X509Certificate2 FindCertificate(CertificateSecurityProviderConfiguration configuration);

        bool IsValidateCertificate(CertificateSecurityProviderConfiguration configuration);
    }

    public interface IBusinessKeychainService
    {
        byte[] LoadByteArrayFromKeychain(string serviceName, string accountName);

        T LoadObjectFromEncryptedKeychainPassword<T>(string serviceName, string accountName, string machineName = null);

        bool SaveByteArrayToKeychain(string serviceName, string accountName, byte[] bytes);

        bool SaveObjectToEncryptedKeychainPassword(string serviceName, string accountName, object value, string salt);
    }

    public interface IBusinessLinuxCredentialService
    {
        bool TryGetPassword(string schemaName, string key, out System.Security.SecureString password);

        bool TryStorePassword(string schemaName, string key, System.Security.SecureString password);
    }

    public interface IBusinessOpenedConnectionService
    {
        bool CloseProcess(Process process, Connection connection);
    }

    public interface IBusinessProfilerService
    {
        void LogDebug(string text, ProfilerLevel level);
    }

    public interface IBusinessRepositoryService
    {
        string GetRepositoryName(string repositoryId);
    }

    public interface IBusinessSecurityScoreService
    {
        bool IsEnterpriseDataSource { get; }
    }

    public interface IBusinessSupportService
    {
        bool IsSupported(IConnectionTypeDescriptor descriptor);
    }

    public interface IBusinessVariableService
    {
        string ExpandVariables(string value);
    }

    /// <summary>
    /// The messages the business layer shows the user; the core's BusinessUIService hands them to
    /// Kernel.UIService, the front end's to its own windows.
    /// </summary>
    public abstract class BusinessUIServiceBase
    {
        public abstract void ShowErrorMessage(string message);

        public abstract DialogResult ShowYesNoQuestionMessage(string message);
    }
}
