// Stand-in for the Keeper Security SDK's sign-in (package Keeper.Sdk, not served by NuGet): the steps
// the front end answers (two-factor codes, device approval, data key, single sign-on, master password)
// and the sign-in object it builds. Keeper's service can't be reached from here.
using System;
using System.Threading;
using System.Threading.Tasks;
using KeeperSecurity.Configuration;

namespace KeeperSecurity.Authentication
{
    public enum TwoFactorDuration
    {
        EveryLogin,
    }

    public enum TwoFactorChannel
    {
    }

    public enum TwoFactorPushAction
    {
        None,
        DuoPush,
        DuoSms,
        DuoTextMessage,
        DuoVoiceCall,
        Email,
        KeeperDNA,
        KeeperDna,
        SecurityKey,
        Sms,
        TextMessage,
        WebAuthN,
    }

    public enum DeviceApprovalChannel
    {
    }

    public enum DataKeyShareChannel
    {
    }

    public interface ITwoFactorChannelInfo
    {
        TwoFactorChannel Channel { get; }
    }

    public interface ITwoFactorAppCodeInfo : ITwoFactorChannelInfo
    {
        Task InvokeTwoFactorCodeAction(string code);
    }

    public interface ITwoFactorPushInfo : ITwoFactorChannelInfo
    {
        TwoFactorPushAction[] SupportedActions { get; }

        Task InvokeTwoFactorPushAction(TwoFactorPushAction action);
    }

    public interface ITwoFactorDurationInfo : ITwoFactorChannelInfo
    {
        TwoFactorDuration Duration { get; set; }
    }

    public interface IDeviceApprovalChannelInfo
    {
        DeviceApprovalChannel Channel { get; }
    }

    public interface IDeviceApprovalOtpInfo : IDeviceApprovalChannelInfo
    {
        Task InvokeDeviceApprovalOtpAction(string code);
    }

    public interface IDeviceApprovalPushInfo : IDeviceApprovalChannelInfo
    {
        Task InvokeDeviceApprovalPushAction();
    }

    public interface IDataKeyChannelInfo
    {
        DataKeyShareChannel Channel { get; }

        Task InvokeGetDataKeyAction();
    }

    public interface ISsoTokenActionInfo
    {
        string SsoLoginUrl { get; }

        Task InvokeSsoTokenAction(string ssoToken);
    }

    public interface IPasswordInfo
    {
        Task InvokePasswordActionDelegate(string password);
    }

    // The front end answers the sign-in steps through these (the SDK calls them once Keeper's service
    // answers, which it can't from here).
    public interface IAuthUI
    {
    }

    public interface IAuthSsoUI
    {
    }

    public interface IAuthCallback
    {
    }

    public interface ISsoLogoutCallback
    {
    }

    /// <summary>Where the sign-in goes, and the name this device gives itself.</summary>
    public class KeeperEndpoint
    {
        public string Server { get; set; } = "keepersecurity.com";

        public string DeviceName { get; set; }
    }

    /// <summary>An error that Keeper's service answered.</summary>
    public class KeeperApiException : Exception
    {
        public KeeperApiException(string code, string message) : base(message)
        {
            Code = code;
        }

        public string Code { get; }
    }

    /// <summary>The sign-in failed: wrong credentials or no answer.</summary>
    public class KeeperAuthFailed : Exception
    {
        public KeeperAuthFailed(string message) : base(message)
        {
        }
    }
}

namespace KeeperSecurity.Authentication.Async
{
    /// <summary>A sign-in to Keeper's service, driven by the given UI.</summary>
    public class Auth
    {
        public Auth(IAuthUI authUi, IConfigurationStorage storage, KeeperEndpoint endpoint = null)
        {
            Ui = authUi;
            Storage = storage;
            Endpoint = endpoint ?? new KeeperEndpoint();
        }

        public IAuthUI Ui { get; }

        public IConfigurationStorage Storage { get; }

        public KeeperEndpoint Endpoint { get; }

        public bool AlternatePassword { get; set; }

        /// <summary>Signs in with the master password; Keeper's service can't be reached from here.</summary>
        public Task Login(string username, params string[] passwords)
        {
            return Task.FromException(new KeeperAuthFailed("Keeper is not reachable: this build has no Keeper client."));
        }

        /// <summary>Signs in through the single sign-on provider; Keeper's service can't be reached from here.</summary>
        public Task LoginSso(string providerName)
        {
            return Task.FromException(new KeeperAuthFailed("Keeper is not reachable: this build has no Keeper client."));
        }
    }
}

namespace KeeperSecurity.Authentication.Sync
{
    /// <summary>The sign-in step that waits for the master password.</summary>
    public class PasswordStep
    {
        /// <summary>Keeper's service checks the password; it can't be reached from here.</summary>
        public Task VerifyPassword(string password)
        {
            return Task.FromException(new KeeperAuthFailed("Keeper is not reachable: this build has no Keeper client."));
        }
    }
}
