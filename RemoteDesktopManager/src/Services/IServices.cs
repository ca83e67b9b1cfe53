/*
 * Defines contracts for an Azure sign-in service and a keychain store, plus read-only result types
 * that login prompts return. Callers rely only on these members, so implementations can vary
 * behind them.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Services
{
    public interface IAzureAuthService : IService
    {
        bool Valid { get; }
        IAuthenticationResult AuthResult { get; }
        string Authenticate(string username);
        /// <summary>
        /// Takes the server details, a cache path and the prompting choices; the interface itself
        /// does not require that this be called before Authenticate.
        /// </summary>
        void Initialize(WebServerInfo wsi, string cachePath, bool alwaysPrompt, AzureInteractiveMode azureInteractiveMode);
        void LogOut();
    }

    public interface IKeychainService : IService
    {
        byte[] LoadByteArrayFromKeychain(string serviceName, string accountName);
        /// <summary>
        /// Generic, so the caller picks the type to rebuild; machineName is optional and defaults
        /// to null.
        /// </summary>
        T LoadObjectFromEncryptedKeychainPassword<T>(string serviceName, string accountName, string machineName = null);
        bool SaveByteArrayToKeychain(string serviceName, string accountName, byte[] bytes);
        bool SaveObjectToEncryptedKeychainPassword(string serviceName, string accountName, object value, string salt);
    }

    public interface IRDMOLoginResult
    {
        bool AutomaticSignIn { get; }
        bool Canceled { get; }
        string Email { get; }
        string Password { get; }
    }

    /// <summary>
    /// Canceled and GoOffline are separate flags, so callers can tell these two outcomes apart.
    /// </summary>
    public interface IRDMS2FLoginResult
    {
        bool Canceled { get; }
        bool GoOffline { get; }
        bool IsTwoFactor { get; }
        string ValidationCode { get; }
    }

    public interface IScreenConnectLoginResult
    {
        bool Canceled { get; }
        string OneTimePassword { get; }
        string Password { get; }
        string Username { get; }
    }
}
