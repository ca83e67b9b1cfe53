/*
 * Wraps the Bitwarden client library for two kinds of access. InitializeAPIKey opens a whole vault
 * with API key credentials and caches it in Vault, and the list and lookup methods read only from
 * that cached vault, giving empty arrays or null until it is set. GetAccount and GetSshKey instead
 * log in separately, fetch one item by id and log out in a finally block, without touching Vault.
 * Progress display, logging, the device id and folder lookup go through the injected execution
 * context.
 */
using Daldevel.RemoteDesktopManager;
using PasswordManagerAccess.Bitwarden;
using PasswordManagerAccess.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

// The core has a global namespace named Client, which would hide the Bitwarden client class.
using Client = PasswordManagerAccess.Bitwarden.Client;

public class BitwardenManager
{
	private const String OTP_URL_PREFIX = "otpauth://";

	private readonly IBitwardenManagerExecutionContext context;

	public BitwardenManager(IBitwardenManagerExecutionContext context)
	{
		this.context = context;
	}

	/// <summary>
	/// True once InitializeAPIKey has succeeded or a caller has assigned Vault directly.
	/// </summary>
	public Boolean IsInitialized => this.Vault != null;

	public Vault Vault { get; set; }

	public static String ExtractSecret(String input)
	{
		if (String.IsNullOrWhiteSpace(input))
			return String.Empty;

		input = input.Trim();

		// Full OTP URL: otpauth://totp/...?secret=...&digits=...
		if (input.StartsWith(OTP_URL_PREFIX, StringComparison.OrdinalIgnoreCase))
		{
			// The match needs "secret=" at the start or right after '?' or '&', in any letter
			// case, and captures up to the next '&'.
			var m = SecretParam.Match(input);
			if (!m.Success)
				return String.Empty;

			var body = KeepOnlyBase32UpperNoPadding(m.Groups[1].Value);
			return body.Length > 0 ? body : String.Empty;
		}

		// Plain secret (maybe has spaces)
		{
			var body = KeepOnlyBase32UpperNoPadding(input);
			return body.Length > 0 ? body : String.Empty;
		}
	}

	public static String GenerateRandomDeviceId()
	{
		return Client.GenerateRandomDeviceId();
	}

	public async Task<Boolean> Authenticate(SyncConnection syncConnection, Boolean isSilent)
	{
		var password = syncConnection.BitwardenPassword;
		var clientId = syncConnection.BitwardenClientID;
		var clientSecret = syncConnection.BitwardenClientSecret;

		// The custom URL is passed only in Custom mode, so the other modes use their fixed hosts.
		// InitializeAPIKey catches its own exceptions and reports failure by returning false.
		if (await this.InitializeAPIKey(clientId, clientSecret, password, syncConnection.BitwardenHostMode, syncConnection.BitwardenHostMode == BitwardenHostMode.Custom ? syncConnection.BitwardenCustomUrl : String.Empty, isSilent))
		{
			return true;
		}

		if (!isSilent)
		{
			this.context.ShowErrorMessage(String.Format(RemoteDesktopManager.Properties.MsgResources.UnableToRetrieveXCredentials, RemoteDesktopManager.Properties.StaticResources.Bitwarden));
		}

		return false;
	}

	public async Task<Account> GetAccount(String accountId, String clientId, String clientSecret, String password, BitwardenHostMode hostMode, String customUrl = "", Boolean isSilent = false)
	{
		Account account = null;

		var storage = (IAsyncSecureStorage)null;
		// LogIn sits outside the try, so a failed login throws to the caller and no LogOut is
		// attempted for a session that never existed.
		var session = await Client.LogIn(new ClientInfoApi
		{
			BaseUrl = GetBaseURL(hostMode, customUrl),
			ClientId = clientId,
			ClientSecret = clientSecret,
			Password = password,
			DeviceId = this.context.GetBitwardenDeviceId(),
		}, storage, CancellationToken.None); // Use the created parameters to log in

		try
		{
			var result = await Client.GetItem(
				accountId,
				session,
				CancellationToken.None);

			// Only the first handler assigns, so the result stays null when the item is not found.
			result.Switch(
				(acc) => { account = acc; },
				null,
				(_) => { this.context.LogDebug("Bitwarden GetAccount: No item found"); });
		}
		finally
		{
			await Client.LogOut(session, CancellationToken.None);
		}

		return account;
	}

	public Account[] GetAccounts()
	{
		return this.IsInitialized ? this.Vault?.Accounts ?? Array.Empty<Account>() : Array.Empty<Account>();
	}

	public Collection GetCollection(String id)
	{
		if (!IsInitialized)
			return null;

		return this?.Vault?.CollectionsById?.GetValueOrDefault(id);
	}

	public Collection[] GetCollections()
	{
		// Returns a new array sorted by name with a case-insensitive ordinal comparison on every
		// call, so callers can change it freely.
		return this.IsInitialized
			? this.Vault?.Collections.OrderBy(c => c.Name, StringComparer.OrdinalIgnoreCase).ToArray() ?? Array.Empty<Collection>()
			: Array.Empty<Collection>();
	}

	public String[] GetFolders(BitwardenCredentialMode credentialMode)
	{
		return this.context.GetFolders(credentialMode, this.IsInitialized, this.Vault);
	}

	public Organization GetOrganization(String id)
	{
		if (!IsInitialized)
			return null;

		return this?.Vault?.OrganizationsById?.GetValueOrDefault(id);
	}

	public Organization[] GetOrganizations()
	{
		return this.IsInitialized
			? this.Vault?.Organizations.OrderBy(o => o.Name, StringComparer.OrdinalIgnoreCase).ToArray() ?? Array.Empty<Organization>()
			: Array.Empty<Organization>();
	}

	public async Task<SshKey> GetSshKey(String sshKeyId, String clientId, String clientSecret, String password, BitwardenHostMode hostMode, String customUrl = "", Boolean isSilent = false)
	{
		SshKey sshKey = null;

		var storage = (IAsyncSecureStorage)null;
		var session = await Client.LogIn(new ClientInfoApi
		{
			BaseUrl = GetBaseURL(hostMode, customUrl),
			ClientId = clientId,
			ClientSecret = clientSecret,
			Password = password,
			DeviceId = this.context.GetBitwardenDeviceId(),
		}, storage, CancellationToken.None); // Use the created parameters to log in

		try
		{
			var result = await Client.GetItem(
				sshKeyId,
				session,
				CancellationToken.None);

			// Here only the second handler assigns, the mirror of GetAccount.
			result.Switch(
				null,
				(key) => { sshKey = key; },
				(_) => { this.context.LogDebug("Bitwarden GetSshKey: No item found"); });
		}
		finally
		{
			await Client.LogOut(session, CancellationToken.None);
		}

		return sshKey;
	}

	public SshKey[] GetSshKeys()
	{
		return this.IsInitialized ? this.Vault?.SshKeys ?? Array.Empty<SshKey>() : Array.Empty<SshKey>();
	}

	/// <summary>
	/// Vault is assigned only on success, so a failed call keeps any vault loaded earlier and
	/// IsInitialized stays as it was. The progress display is hidden in finally even in silent
	/// mode, when it was never shown.
	/// </summary>
	public async Task<Boolean> InitializeAPIKey(String clientId, String clientSecret, String password, BitwardenHostMode hostMode, String customUrl = "", Boolean isSilent = false)
	{
		var storage = (IAsyncSecureStorage)null;
		if (!isSilent)
			this.context.ShowWaitProgress(RemoteDesktopManager.Properties.MsgResources.LoadingAccountList);

		try
		{
			this.Vault = await Client.Open(new ClientInfoApi
			{
				BaseUrl = GetBaseURL(hostMode, customUrl),
				ClientId = clientId,
				ClientSecret = clientSecret,
				Password = password,
				DeviceId = this.context.GetBitwardenDeviceId(),
			}, storage, CancellationToken.None);
			return true;
		}
		catch (Exception ex)
		{
			this.context.LogError(ex);
			return false;
		}
		finally
		{
			this.context.HideWaitProgress();
		}
	}

	/// <summary>
	/// Any mode not listed falls through to the USA host. Custom returns customUrl unchanged.
	/// </summary>
	private static String GetBaseURL(BitwardenHostMode hostMode, String customUrl = "")
	{
		switch (hostMode)
		{
			default:
			case BitwardenHostMode.USA:
				return "https://vault.bitwarden.com";
			case BitwardenHostMode.Europe:
				return "https://vault.bitwarden.eu";
			case BitwardenHostMode.Custom:
				return customUrl;
		}
	}

	/// <summary>
	/// Keeps only the RFC 4648 base32 alphabet (A–Z and 2–7), so spaces, dashes, '=' padding and
	/// the digits 0, 1, 8 and 9 are dropped. Lowercase letters become uppercase by subtracting 32:
	/// 'a' (97) becomes 'A' (65). For example, "ab-12=" gives "AB2".
	/// </summary>
	private static String KeepOnlyBase32UpperNoPadding(String s)
	{
		var sb = new StringBuilder(s.Length);
		foreach (var ch in s)
		{
			// filter + normalize (A-Z and 2-7 only, uppercase)
			if (ch >= 'a' && ch <= 'z')
				sb.Append((char)(ch - 32)); // to uppercase
			else if (ch >= 'A' && ch <= 'Z')
				sb.Append(ch);
			else if (ch >= '2' && ch <= '7')
				sb.Append(ch);
			// everything else (space, '-', etc.) is dropped
		}
		return sb.ToString();
	}

	/// <summary>
	/// This static regex is built once when the type is initialized, so it is ready before
	/// ExtractSecret first runs, even though it is declared after it.
	/// </summary>
	private static readonly Regex SecretParam =
		new Regex(@"(?i)(?:^|[?&])secret=([^&]+)", RegexOptions.Compiled);
}
