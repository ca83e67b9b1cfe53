// Stand-in for PasswordManagerAccess.Bitwarden (not served by NuGet): the Bitwarden client and the
// vault objects the core and the front end read. Bitwarden's service can't be reached from here:
// signing in and opening a vault fail as not reachable.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PasswordManagerAccess.Common;

namespace PasswordManagerAccess.Bitwarden
{
    public class Vault
    {
        public Account[] Accounts { get; } = Array.Empty<Account>();

        public SshKey[] SshKeys { get; } = Array.Empty<SshKey>();

        public Collection[] Collections { get; } = Array.Empty<Collection>();

        public Organization[] Organizations { get; } = Array.Empty<Organization>();

        public Dictionary<string, Collection> CollectionsById { get; } = new Dictionary<string, Collection>();

        public Dictionary<string, Organization> OrganizationsById { get; } = new Dictionary<string, Organization>();

        public static Vault Open(ClientInfoCliApi clientInfo, string baseUrl = "")
        {
            throw Service.NotReachable("Bitwarden");
        }

        /// <summary>Signs in with the account's e-mail and master password; the UI answers second-factor prompts.</summary>
        public static Vault Open(ClientInfoBrowser clientInfo, string baseUrl, Ui.IUi ui, ISecureStorage storage)
        {
            throw Service.NotReachable("Bitwarden");
        }

        /// <summary>A new device id, as Bitwarden expects one: a random UUID.</summary>
        public static string GenerateRandomDeviceId()
        {
            return Guid.NewGuid().ToString();
        }
    }

    public class Account
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string Url { get; set; }

        public string Note { get; set; }

        public string Totp { get; set; }

        public string Folder { get; set; }

        public string[] CollectionIds { get; set; } = Array.Empty<string>();

        public bool HidePassword { get; set; }
    }

    public class SshKey
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Note { get; set; }

        public string Folder { get; set; }

        public string[] CollectionIds { get; set; } = Array.Empty<string>();

        public string PublicKey { get; set; }

        public string PrivateKey { get; set; }
    }

    public class Collection
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string OrganizationId { get; set; }
    }

    public class Organization
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>Signs in with an API key (the command-line client's way).</summary>
    public class ClientInfoCliApi
    {
        public ClientInfoCliApi(string clientId, string clientSecret, string password, string deviceId)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            Password = password;
            DeviceId = deviceId;
        }

        public string ClientId { get; }

        public string ClientSecret { get; }

        public string Password { get; }

        public string DeviceId { get; }
    }

    /// <summary>Signs in with the account's e-mail and master password (the browser extension's way).</summary>
    public class ClientInfoBrowser
    {
        public ClientInfoBrowser(string username, string password, string deviceId)
        {
            Username = username;
            Password = password;
            DeviceId = deviceId;
        }

        public string Username { get; }

        public string Password { get; }

        public string DeviceId { get; }
    }

    /// <summary>Signs in with an API key against the given server.</summary>
    public class ClientInfoApi
    {
        public string BaseUrl { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string Password { get; set; }

        public string DeviceId { get; set; }
    }

    /// <summary>A signed-in session.</summary>
    public class Session
    {
    }

    /// <summary>Nothing of the asked id is in the vault.</summary>
    public class NoItem
    {
    }

    /// <summary>An item of the vault: an account, an SSH key, or nothing.</summary>
    public class GetItemResult
    {
        private readonly object _item;

        public GetItemResult(object item)
        {
            _item = item;
        }

        /// <summary>Calls the action that fits the item; a null action skips it.</summary>
        public void Switch(Action<Account> account, Action<SshKey> sshKey, Action<NoItem> noItem)
        {
            switch (_item)
            {
                case Account a: account?.Invoke(a); break;
                case SshKey k: sshKey?.Invoke(k); break;
                default: noItem?.Invoke(_item as NoItem ?? new NoItem()); break;
            }
        }
    }

    public static class Client
    {
        /// <summary>A new device id, as Bitwarden expects one: a random UUID.</summary>
        public static string GenerateRandomDeviceId() => Vault.GenerateRandomDeviceId();

        public static Task<Session> LogIn(ClientInfoApi clientInfo, IAsyncSecureStorage storage, CancellationToken cancellationToken)
        {
            return Task.FromException<Session>(Service.NotReachable("Bitwarden"));
        }

        public static Task<Vault> Open(ClientInfoApi clientInfo, IAsyncSecureStorage storage, CancellationToken cancellationToken)
        {
            return Task.FromException<Vault>(Service.NotReachable("Bitwarden"));
        }

        public static Task<GetItemResult> GetItem(string itemId, Session session, CancellationToken cancellationToken)
        {
            return Task.FromException<GetItemResult>(Service.NotReachable("Bitwarden"));
        }

        public static Task LogOut(Session session, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }
}

namespace PasswordManagerAccess.Bitwarden.Ui
{
    public enum MfaMethod
    {
        None,
        AppSmsCode,
        Authenticator,
        Cancel,
        DeviceApproval,
        DuoWeb,
        Email,
        EmailCode,
        Fido2Webauthn,
        MicrosoftTokenTimeBasedOtp,
        OneDuo,
        RecoveryCode,
        YubicoHardwareTokenTimeBasedOtp,
        Yubikey,
    }

    /// <summary>A second-factor code, and whether this device should be remembered.</summary>
    public class Passcode
    {
        public Passcode(string code, bool rememberMe)
        {
            Code = code;
            RememberMe = rememberMe;
        }

        public string Code { get; }

        public bool RememberMe { get; }
    }

    /// <summary>Asks the user for the second factor while signing in (the client calls it; this stand-in
    /// fails before it would).</summary>
    public interface IUi
    {
    }
}
