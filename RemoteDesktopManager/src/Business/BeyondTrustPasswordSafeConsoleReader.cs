/*
 * Wraps a password-safe server's REST API for one set of API credentials. It signs in, lists
 * managed accounts, creates or reuses access requests, opens sessions, reads released credentials,
 * and signs out on Dispose. Each HTTP call builds an HttpWebRequest against the URL made from the
 * host and API_PATH, and takes the Authorization header that SetRequestDefaultHeader adds when an
 * API key is set. Every call shares one cookie container, so the signed-in session follows each
 * call. When the server asks for a second factor, Login prompts the user and retries with the
 * code. The Refresh methods fill caches of managed systems, platforms and requests, and the lookup
 * helpers read them, so GetManagedAccounts refreshes all three before joining them onto each
 * account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.IO;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class BeyondTrustPasswordSafeConsoleReader : IDisposable
	{
		/// <summary>
		/// Relative API root that BaseUrl appends to the host; every endpoint constant below is
		/// joined to the resulting base URL.
		/// </summary>
		private const string API_PATH = "BeyondTrust/api/public/v3";
		private const string DEBUG_HEADER = "BeyondTrust PasswordSafe: ";
		/// <summary>
		/// Templates with {0} get a request id through string.Format before they are joined to the
		/// base URL.
		/// </summary>
		private const string GET_CREDENTIAL_PASSWORD = "Credentials/{0}";
		private const string GET_GET_REQUEST = "Requests";
		private const string GET_MANAGED_ACCOUNTS = "ManagedAccounts";
		private const string GET_MANAGED_SYSTEMS = "ManagedSystems";
		private const string GET_PLATFORMS = "Platforms";
		private const string POST_CREATE_REQUEST = "Requests";
		private const string POST_CREATE_SESSION = "Requests/{0}/Sessions";
		private const string POST_SIGN_APPIN = "Auth/SignAppin";
		private const string POST_SIGN_OUT = "Auth/SignOut";
		private const string PUT_RELEASE_REQUEST = "Requests/Release/{0}";

		/// <summary>
		/// May be null; each network method then returns its empty result at once, and
		/// SetRequestDefaultHeader adds nothing.
		/// </summary>
		private readonly BeyondTrustPasswordSafeConsoleAPICredential credentials;
		/// <summary>
		/// Second-factor step of Login. It asks the user for a code through ThreadManager.Invoke,
		/// then calls Login again with that code as the challenge. An empty result ends the sign-in
		/// without a retry, so IsLoggedIn stays as it was.
		/// </summary>
		private void DoLogin()
		{
			string twoFaCode = string.Empty;
			// twoFaCode is written inside the lambda and read after Invoke returns.
			ThreadManager.Invoke(() =>
			{
				twoFaCode = UIService.ShowLoginPassword(UIResources.gbBeyondTrustPasswordSafe2FA, null, UIResources.lblCode, null, true);
			}, false, false);

			if(!string.IsNullOrEmpty(twoFaCode))
            {
				Login(twoFaCode);
			}
		}
		/// <summary>
		/// Readonly list references that the Refresh methods clear and refill in place; the lookup
		/// helpers read only these lists and never call the server themselves.
		/// </summary>
		private readonly List<BeyondTrustPasswordSafeConsoleManagedSystem> managedSystemsCache = new List<BeyondTrustPasswordSafeConsoleManagedSystem>();
		private readonly List<BeyondTrustPasswordSafeConsolePlatform> platformsCache = new List<BeyondTrustPasswordSafeConsolePlatform>();
		private readonly List<BeyondTrustPasswordSafeConsoleRequest> requestsCache = new List<BeyondTrustPasswordSafeConsoleRequest>();
		/// <summary>
		/// Application title, assembly version, runtime version and OS string, built once and sent
		/// as the User-Agent on every request.
		/// </summary>
		private readonly string userAgent = string.Format("{0} {1} (.NET {2}; {3})", UIManager.DefaultFormTitle, SystemManager.AssemblyVersion, Environment.Version.ToString(3), Environment.OSVersion.VersionString);
		/// <summary>
		/// Shared by every request, so cookies set by the sign-in reply go out with later calls. A
		/// Login without a challenge replaces it, while the second-factor retry keeps it.
		/// </summary>
		private CookieContainer cookieContainer = new CookieContainer();

		public BeyondTrustPasswordSafeConsoleReader(BeyondTrustPasswordSafeConsoleAPICredential credential)
		{
			this.credentials = credential;
		}

		/// <summary>
		/// Login sets this to true only on a 200 reply, and LogOut sets it to false only on a 200
		/// reply. GetRequestID reads it to decide whether to sign in first.
		/// </summary>
		public bool IsLoggedIn { get; set; }

		/// <summary>
		/// Posts a new access request and returns the raw response body text. A reply other than
		/// 201 shows an error but still returns that body. Returns null when credentials or URL are
		/// missing or when the call throws. For example, durationMinutes "60" goes into the JSON as
		/// the string "60".
		/// </summary>
		public string CreateRequest(string systemId, string accountId, string durationMinutes, string reason, string ticketType)
		{
			if (this.credentials == null) { return null; }

			var debugInfo = "host:" + this.credentials.Host + "\r\n\tusername:" + this.credentials.Username + "\r\n\tdomain:" + this.credentials.Domain + "\r\n\tsystemId:" + systemId + "\r\n\taccountId:" + accountId + "\r\n\tdurationMinutes:" + durationMinutes + "\r\n\treason:" + reason + "\r\n\tticketType:" + ticketType + "\r\n\t";
			LogManager.LogDebug(string.Format("{0}{1}{2}", DEBUG_HEADER, "CreateRequest entered with parameters \r\n\t", debugInfo));

			// GetUri gives null when host plus API_PATH is not an absolute URI, for example a host
			// with no scheme, and then no request is made.
			var baseUrl = GetUri(BaseUrl(this.credentials.Host));
			if (baseUrl == null) { return null; }

			var request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/{1}", baseUrl, POST_CREATE_REQUEST));
			this.SetRequestDefaultHeader(request);

			request.Method = "POST";

			var json = new JObject();
			json["SystemID"] = systemId;
			json["AccountID"] = accountId;
			json["DurationMinutes"] = durationMinutes;
			json["Reason"] = reason;
			json["AccessType"] = ticketType;

			// ContentLength must be the UTF-8 byte count, not the character count, so the body is
			// encoded before the length is set.
			var jsonBytes = Encoding.UTF8.GetBytes(json.ToString());

			request.ContentLength = jsonBytes.Length;
			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				// The body is written and its stream closed before GetResponse, so the request
				// goes out with the declared ContentLength.
				using (var stream = request.GetRequestStream())
				{
					stream.Write(jsonBytes, 0, jsonBytes.Length);
				}

				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateRequest: Getting response"));
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateRequest: Status code is " + response.StatusCode.ToString()));

					if (response.StatusCode != HttpStatusCode.Created)
					{
						UIManager.ShowErrorMessage(String.Format(MsgResources.CreateRequestFailedX, response.StatusCode));
					}

					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateRequest: Getting response stream"));
					using (var reader = new StreamReader(response.GetResponseStream()))
					{
						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateRequest: Returning stream result"));
						return reader.ReadToEnd();
					}
				}
			}
			catch (WebException wex)
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateRequest: WebException caught"));
				LogManager.LogDebug(wex);

				// GetResponse throws on HTTP error statuses, so the server's error body is read
				// from wex.Response. Response is null when no reply arrived at all, for example on
				// a connection failure.
				using (Stream s = wex.Response?.GetResponseStream())
				{
					if (s != null)
					{
						using (StreamReader reader = new StreamReader(s))
						{
							// The whole error body text is searched, so the conflict message shows
							// whenever "409" appears anywhere in it.
							if (reader.ReadToEnd().Contains("409"))
							{
								LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateSession: Error is 409, conflict"));
								UIManager.ShowErrorMessage(MsgResources.ConflictAnotherUserMightAlreadyHaveBeenGrantedAccessToThisAccountPleaseContactYourAdministrator);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateRequest: Exception caught"));
				LogManager.LogDebug(e);
			}

			LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateRequest: Returning null"));
			return null;
		}

		/// <summary>
		/// Opens a session on a request and maps the reply into a session object. The result starts
		/// as NotFound and becomes Released on success. An error body of exactly "4034" gives
		/// Pending, and one containing "locked" in any case gives Locked; any other error leaves
		/// NotFound. Null is returned only when credentials or URL are missing.
		/// </summary>
		public BeyondTrustPasswordSafeConsoleSession CreateSession(string requestId, string sessionType)
		{
			if (this.credentials == null) { return null; }

			var debugInfo = "host:" + this.credentials.Host + "\r\n\tusername:" + this.credentials.Username + "\r\n\tdomain:" + this.credentials.Domain + "\r\n\trequestId:" + requestId + "\r\n\tsessionType:" + sessionType;
			LogManager.LogDebug(string.Format("{0}{1}{2}", DEBUG_HEADER, "CreateRequest entered with parameters \r\n\t", debugInfo));

			var baseUrl = GetUri(BaseUrl(this.credentials.Host));
			if (baseUrl == null) { return null; }

			// The NotFound default is what callers get when the call throws before any status is
			// decided.
			var result = new BeyondTrustPasswordSafeConsoleSession();
			result.Status = BeyondTrustPasswordSafeConsoleRequestStatus.NotFound;

			var requestApi = string.Format(POST_CREATE_SESSION, requestId);

			var request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/{1}", baseUrl, requestApi));
			this.SetRequestDefaultHeader(request);

			request.Method = "POST";

			var json = new JObject();
			json["SessionType"] = sessionType;

			var jsonBytes = Encoding.UTF8.GetBytes(json.ToString());

			request.ContentLength = jsonBytes.Length;
			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				using (var stream = request.GetRequestStream())
				{
					stream.Write(jsonBytes, 0, jsonBytes.Length);
				}

				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateSession: Getting response"));
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateSession: Status code is " + response.StatusCode.ToString()));

					if (response.StatusCode != HttpStatusCode.Created)
					{
						UIManager.ShowErrorMessage(String.Format(MsgResources.CreateSessionFailedX, response.StatusCode));
					}

					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateSession: Getting response stream"));
					using (var reader = new StreamReader(response.GetResponseStream()))
					{
						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateSession: Building session object"));

						// Missing keys are tolerated here. ID, Ticket and Host become null, Port
						// falls back to 0, and TicketAtHost, Link and Command keep their defaults.
						var json2 = JObject.Parse(reader.ReadToEnd());
						result.ID = json2["ID"]?.Value<string>();
						result.Ticket = json2["Ticket"]?.Value<string>();
						result.Host = json2["Host"]?.Value<string>();
						result.Port = json2["Port"]?.Value<int>() ?? 0;
						if (json2["TicketAtHost"] != null) { result.TicketAtHost = json2["TicketAtHost"].Value<string>(); }
						if (json2["Link"] != null) { result.Link = json2["Link"].Value<string>(); }
						if (json2["Command"] != null) { result.Command = json2["Command"].Value<string>(); }
						result.Status = BeyondTrustPasswordSafeConsoleRequestStatus.Released;

						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateSession: Returning session"));
						return result;
					}
				}
			}
			catch (WebException wex)
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateSession: WebException caught"));

				using (Stream s = wex.Response?.GetResponseStream())
				{
					if (s != null)
					{
						using (StreamReader reader = new StreamReader(s))
						{
							var response = reader.ReadToEnd();

							// This is an exact match: a body of "4034" sets Pending, while a
							// longer body containing it goes on to the locked test.
							if (response == "4034")
							{
								LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateSession: Error is 4034, not approved"));
								result.Status = BeyondTrustPasswordSafeConsoleRequestStatus.Pending;
							}
							else if (response.Contains("locked", StringComparison.OrdinalIgnoreCase))
							{
								LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateSession: Error, session has been locked"));
								result.Status = BeyondTrustPasswordSafeConsoleRequestStatus.Locked;
							}
							else
							{
								// Unrecognised error bodies are only logged, and the result keeps
								// NotFound.
								LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateSession: " + response));
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateSession: Exception caught"));
				LogManager.LogDebug(e);
			}

			LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "CreateSession: Returning session"));
			return result;
		}

		/// <summary>
		/// Disposing signs out through LogOut, which does nothing unless IsLoggedIn is true; the
		/// caches and cookies are left as they are.
		/// </summary>
		public void Dispose()
		{
			this.LogOut();
		}

		/// <summary>
		/// Reads the released credential for a request. On success, Credential holds the response
		/// body as read, without JSON parsing, and the status is Released. An error body of exactly
		/// "4034" gives Pending, and other failures give NotFound. Null is returned when
		/// credentials or URL are missing, or when GetResponse returns a status other than 200.
		/// </summary>
		public BeyondTrustPasswordSafeConsoleCredential GetCredential(string requestId)
		{
			if (this.credentials == null) { return null; }

			var debugInfo = "host:" + this.credentials.Host + "\r\n\tusername:" + this.credentials.Username + "\r\n\tdomain:" + this.credentials.Domain + "\r\n\trequestId:" + requestId;
			LogManager.LogDebug(string.Format("{0}{1}{2}", DEBUG_HEADER, "GetCredential entered with parameters \r\n\t", debugInfo));

			var baseUrl = GetUri(BaseUrl(this.credentials.Host));
			if (baseUrl == null) { return null; }

			var result = new BeyondTrustPasswordSafeConsoleCredential();
			result.Status = BeyondTrustPasswordSafeConsoleRequestStatus.NotFound;

			var requestApi = string.Format(GET_CREDENTIAL_PASSWORD, requestId);

			var request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/{1}", baseUrl, requestApi));
			this.SetRequestDefaultHeader(request);

			request.Method = "GET";

			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetCredential: Getting response"));
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetCredential: Status code is " + response.StatusCode.ToString()));

					if (response.StatusCode != HttpStatusCode.OK)
					{
						UIManager.ShowErrorMessage(String.Format(MsgResources.GetCredentialFailedX, response.StatusCode));
						return null;
					}

					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetCredential: Getting response stream"));
					using (var reader = new StreamReader(response.GetResponseStream()))
					{
						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetCredential: Getting reader result, returning result"));
						result.Credential = reader.ReadToEnd();
						result.Status = BeyondTrustPasswordSafeConsoleRequestStatus.Released;
						return result;
					}
				}
			}
			catch (WebException wex)
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetCredential: WebException caught"));

				using (Stream s = wex.Response?.GetResponseStream())
				{
					if (s != null)
					{
						using (StreamReader reader = new StreamReader(s))
						{
							if (reader.ReadToEnd() == "4034")
							{
								LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetCredential: Error is 4034, not approved"));
								result.Status = BeyondTrustPasswordSafeConsoleRequestStatus.Pending;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetCredential: Exception caught"));
				LogManager.LogDebug(e);
			}

			LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetCredential: Returning result"));
			return result;
		}

		/// <summary>
		/// Returns the request for this system and account that has the largest
		/// RequestReleaseDate. Requests with no date sort after dated ones. Returns null when the
		/// cache is empty or nothing matches. It reads the cache only, so RefreshRequests should
		/// run first for current data.
		/// </summary>
		public BeyondTrustPasswordSafeConsoleRequest GetLatestRequest(string systemId, string accountId)
		{
			if (this.requestsCache == null) { return null; }

			var requests = this.requestsCache.ToArray();
			if (requests.Length == 0) { return null; }

			// Ids are compared with ordinal string equality, so "12" and "012" count as different
			// ids.
			var request = requests.Where(r => r.SystemId == systemId && r.AccountId == accountId).ToArray();
			if (request.Length == 0) { return null; }

			return request.OrderByDescending(r => r.RequestReleaseDate).First();
		}

		/// <summary>
		/// Fetches all managed accounts, refreshes the system, platform and request caches, and
		/// joins them onto each account. Returns the accounts sorted by Account, or null when
		/// credentials or URL are missing, on a non-200 reply, or on any exception.
		/// </summary>
		public BeyondTrustPasswordSafeConsoleAccount[] GetManagedAccounts()
		{
			if (this.credentials == null) { return null; }

			var debugInfo = "host:" + this.credentials.Host + "\r\n\tusername:" + this.credentials.Username + "\r\n\tdomain:" + this.credentials.Domain + "\r\n\t";
			LogManager.LogDebug(string.Format("{0}{1}{2}", DEBUG_HEADER, "GetManagedAccounts entered with parameters \r\n\t", debugInfo));

			var baseUrl = GetUri(BaseUrl(this.credentials.Host));
			if (baseUrl == null) { return null; }

			try
			{
				// Each pass asks for limit rows. A reply holding at least limit rows may be cut
				// off, so the call repeats with ten times the limit. For example, 10000 rows at
				// limit 10000 lead to a retry at 100000; if that retry returns 42000 rows, the
				// loop stops with those 42000.
				var initialLimit = 10000;
				var isDone = false;
				var jarray = new JArray();
				while (!isDone)
				{
					var request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/{1}?limit={2}", baseUrl, GET_MANAGED_ACCOUNTS, initialLimit));
					this.SetRequestDefaultHeader(request);

					request.Method = "GET";
					request.CookieContainer = this.cookieContainer;
					request.UserAgent = this.userAgent;
					request.ContentType = "application/json; charset=UTF-8";

					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetManagedAccounts: Getting response"));
					using (var response = (HttpWebResponse)request.GetResponse())
					{
						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetManagedAccounts: Status code is " + response.StatusCode));

						if (response.StatusCode != HttpStatusCode.OK)
						{
							UIManager.ShowErrorMessage(String.Format(MsgResources.GetManagedAccountsFailedX, response.StatusCode));
							return null;
						}

						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetManagedAccounts: Getting response stream"));
						using (var reader = new StreamReader(response.GetResponseStream()))
						{
							LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetManagedAccounts: Reading result"));

							// jarray is replaced, not appended, so only the last and largest reply
							// is used.
							jarray = JArray.Parse(reader.ReadToEnd());
							isDone = jarray.Count < initialLimit;
							initialLimit = initialLimit * 10;
						}
					}
				}

				var accounts = new List<BeyondTrustPasswordSafeConsoleAccount>();

				// These refreshes must run before the loop, because GetPlatform,
				// GetManagedSystemPort, GetLatestRequest and GetManagedSystems read only the
				// caches. A refresh that fails is caught inside it, and the lookups then use
				// whatever that cache holds.
				this.RefreshManagedSystems();
				this.RefreshPlatforms();
				this.RefreshRequests();

				LogManager.LogDebug(string.Format("{0}{1} ({2} count)", DEBUG_HEADER, "GetManagedAccounts: Creating ManagedAccount objects", jarray.Count));
				foreach (var j in jarray)
				{
					if (j != null)
					{
						var account = new BeyondTrustPasswordSafeConsoleAccount();

						// Rows lacking SystemId or AccountId are still added, but without
						// platform, port or request details; the name fields below are filled on
						// their own.
						if (j["SystemId"] != null && j["AccountId"] != null)
						{
							account.SystemID = j["SystemId"]?.Value<string>();
							account.AccountID = j["AccountId"]?.Value<string>();
							var platformId = j["PlatformID"]?.Value<string>();

							// An unknown PlatformID leaves Platform and DefaultAccessType unset.
							// GetManagedSystemPort gives -1 when the system is not cached or its
							// port does not parse.
							var platform = this.GetPlatform(platformId);
							if (platform != null)
							{
								account.Platform = platform.Name;
								account.DefaultAccessType = platform.DefaultSessionType;
							}

							account.Port = this.GetManagedSystemPort(account.SystemID);

							var request = this.GetLatestRequest(account.SystemID, account.AccountID);
							if (request != null)
							{
								account.RequestId = request.RequestId;
								account.RequestStatus = request.Status;
								account.RequestAccessType = request.AccessType;
							}
						}

						if (account.SystemID != null)
						{
							// Links the cached system object; it stays null when no cached system
							// has this exact SystemID.
							account.System = this.GetManagedSystems().FirstOrDefault(s => s.SystemID == account.SystemID);
						}

						if (j["SystemName"] != null)
						{
							account.SystemName = j["SystemName"]?.Value<string>();
						}

						if (j["DomainName"] != null)
						{
							account.Domain = j["DomainName"]?.Value<string>();
						}

						if (j["AccountName"] != null)
						{
							account.Account = j["AccountName"]?.Value<string>();
						}

						if (j["IsIsaAccount"] != null)
						{
							account.ISA = j["IsIsaAccount"]?.Value<bool>() ?? false;
						}

						if (j["DefaultReleaseDuration"] != null)
						{
							account.DefaultReleaseDuration = j["DefaultReleaseDuration"]?.Value<int>() ?? default;
						}

						accounts.Add(account);
					}
				}

				LogManager.LogDebug(string.Format("{0}{1} ({2} count)", DEBUG_HEADER, "GetManagedAccounts: Returning ManagedAccount objects", accounts.Count));
				// OrderBy uses the default string comparer, so accounts with a null Account come
				// first.
				return accounts.OrderBy(x => x.Account).ToArray();
			}
			catch (Exception e)
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetManagedAccounts: Caught exception"));
				LogManager.LogDebug(e);
			}

			LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "GetManagedAccounts: Returning null"));
			return null;
		}

		/// <summary>
		/// Returns the cache list itself, not a copy. Callers see later refreshes, and any change
		/// they make alters the cache. With refresh true, the list is refetched first.
		/// </summary>
		public List<BeyondTrustPasswordSafeConsoleManagedSystem> GetManagedSystems(bool refresh = false)
		{
			if (refresh)
			{
				this.RefreshManagedSystems();
			}
			return this.managedSystemsCache;
		}

		/// <summary>
		/// Looks up the cache only, matching on the id text, and returns null when the id is
		/// absent. RefreshRequests must run first to see a request that was just created.
		/// </summary>
		public BeyondTrustPasswordSafeConsoleRequest GetRequest(string requestId)
		{
			return requestsCache.ToArray().FirstOrDefault(r => r.RequestId.ToString() == requestId);
		}

		/// <summary>
		/// Returns the id of a usable access request for the account, creating one when needed, or
		/// an empty string when none can be had. It signs in first if needed. It reuses the latest
		/// View request when that is active, and stops with a message when it is pending. Otherwise
		/// it creates a new View request with the account's default duration. The account's
		/// RequestId, RequestStatus and RequestAccessType are updated along the way.
		/// </summary>
		public string GetRequestID(BeyondTrustPasswordSafeConsoleAccount currentAccount)
		{
			if (currentAccount == null) { return string.Empty; }

			// Converted to text because CreateRequest takes every field as a string.
			var duration = currentAccount.DefaultReleaseDuration.ToString();
			var reason = "View Password";
			var ticketType = "View";

			var needNewRequest = true;

			try
			{
				if (!this.IsLoggedIn)
				{
					// Login may prompt for a second factor; if IsLoggedIn is still false
					// afterwards, no request is tried.
					this.Login();

					if (!this.IsLoggedIn)
					{
						return string.Empty;
					}
				}
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
				return string.Empty;
			}

			// We have an old request
			if (!string.IsNullOrEmpty(currentAccount.RequestId))
			{
				try
				{
					// Refresh requests
					this.RefreshRequests();

					// Find which the latest request, we can call the latest request for a system and an account
					var latestRequest = this.GetLatestRequest(currentAccount.SystemID, currentAccount.AccountID);

					// If it's null, it means the old request is expire and we need a new one.
					if (latestRequest == null)
					{
						currentAccount.RequestId = null;
						currentAccount.RequestStatus = null;
						currentAccount.RequestAccessType = null;
					}
					else if (latestRequest.AccessType == "View")
					{
						currentAccount.RequestId = latestRequest.RequestId;
						currentAccount.RequestStatus = latestRequest.Status;
						currentAccount.RequestAccessType = latestRequest.AccessType;

						// We have an old request which is pending and we don't need to create a request until the request has been approved, canceled or expire
						if (latestRequest.Status.Equals("pending", StringComparison.OrdinalIgnoreCase))
						{
							UIManager.ShowMessage(MsgResources.TheRequestIsPendingPleaseWaitUntilItIsApprovedCanceledOrExpires);
							return string.Empty;
						}
						// We have an active request, we can create a session.
						else if (latestRequest.Status.Equals("active", StringComparison.OrdinalIgnoreCase))
						{
							needNewRequest = false;
						}
					}
				}
				catch (Exception ex)
				{
					LogManager.LogSilentError(ex);
					return string.Empty;
				}
			}

			// We don't have an old request or it's expire and we need a new request build
			try
			{
				string requestId = null;

				// We need a new request
				if (needNewRequest)
				{
					// CreateRequest returns the raw response body, and that text is used as the
					// request id as it stands. On failure it returns null, which the empty check
					// below catches.
					requestId = this.CreateRequest(currentAccount.SystemID, currentAccount.AccountID, duration, reason, ticketType);
					
					// Save the new request information
					currentAccount.RequestId = requestId;

					// Refresh requests
					this.RefreshRequests();

					// Find which is the latest request, we can call the latest request for a system and an account
					var newRequest = this.GetRequest(requestId);

					if (newRequest != null)
					{
						currentAccount.RequestStatus = newRequest.Status;
						currentAccount.RequestAccessType = newRequest.AccessType;
					}
				}
				// We can reuse the old request
				else
				{
					requestId = currentAccount.RequestId;
				}

				// No request id we cannot create a session
				if (string.IsNullOrEmpty(requestId))
				{
					UIManager.ShowErrorMessage(MsgResources.TheRequestIdIsNullOrEmptyPleaseMakeSureTheAccountHasThePermissionsToMakeARequest);
					return string.Empty;
				}

				return requestId;
			}
			catch (Exception ex)
			{
				LogManager.LogSilentError(ex);
			}
			finally
			{
				// Runs whether this block returns an id, returns an empty string or throws.
				UIManager.HideWaitProgress();
			}
			return string.Empty;
		}

		/// <summary>
		/// Signs in with the Authorization header; challenge carries the second-factor code on the
		/// retry. A 200 reply sets IsLoggedIn. A WebException whose reply has the
		/// WWW-Authenticate-2FA header leads to DoLogin, which prompts for a code and calls back
		/// here. Other failures are logged and leave IsLoggedIn as it was.
		/// </summary>
		public void Login(string challenge = null)
		{
			if (this.credentials == null) { return; }

			var debugInfo = "host:" + this.credentials.Host + "\r\n\tusername:" + this.credentials.Username + "\r\n\tdomain:" + this.credentials.Domain + "\r\n\t";
			LogManager.LogDebug(string.Format("{0}{1}{2}", DEBUG_HEADER, "Login entered with parameters \r\n\t", debugInfo));

			var baseUrl = GetUri(BaseUrl(this.credentials.Host));
			if (baseUrl == null) { return; }

			// The first attempt starts with a fresh cookie container. The retry with a challenge
			// keeps the container, so cookies from the first reply go back with the code.
			if (challenge == null)
			{
				this.cookieContainer = new CookieContainer();
			}

			var request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/{1}", baseUrl, POST_SIGN_APPIN));
			this.SetRequestDefaultHeader(request, challenge);

			request.Method = "POST";

			// Sign-in sends an empty body; the credentials travel only in the Authorization
			// header.
			var jsonBytes = Encoding.UTF8.GetBytes(string.Empty);

			request.ContentLength = jsonBytes.Length;
			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "Login: Getting request stream"));
				using (var stream = request.GetRequestStream())
				{
					stream.Write(jsonBytes, 0, jsonBytes.Length);
				}

				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "Login: Getting response"));
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "Login: Status code is " + response.StatusCode.ToString()));

					if (response.StatusCode != HttpStatusCode.OK)
					{
						UIManager.ShowErrorMessage(String.Format(MsgResources.LoginFailedX, response.StatusCode));
					}
					else
					{
						this.IsLoggedIn = true;
					}
				}
			}
			catch (WebException wex)
			{
				// With no response or no headers there is nothing to inspect, so it logs, disposes
				// any response and returns.
				if (wex.Response?.Headers == null) { LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "Login exception: Response null")); LogManager.LogDebug(wex); wex.Response?.Dispose(); return; }

				// Header names are compared with ordinal equality, so only the exact name
				// "WWW-Authenticate-2FA" triggers the prompt; every other header name is logged
				// and skipped.
				for (int i = 0; i < wex.Response.Headers.Count; i++)
				{
					if (wex.Response.Headers.Keys[i] != "WWW-Authenticate-2FA")
                    {
						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "Login exception: Response header = " + wex.Response.Headers.Keys[i]));
						continue;
					}

					// The error response is disposed before DoLogin blocks on the prompt, so it is
					// not held open while the user types the code.
					wex.Response.Dispose();
					this.DoLogin();

					return;
				}

				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "Login exception: No 2fa header found")); 
				LogManager.LogDebug(wex);
				wex.Response.Dispose();
			}
			catch (Exception e)
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "Login: Exception caught"));
				LogManager.LogDebug(e);
			}
		}

		/// <summary>
		/// Replaces the request cache with the server's current list. The cache is cleared only
		/// after the whole reply has been parsed, so a failed call or a bad row keeps the earlier
		/// contents.
		/// </summary>
		public void RefreshRequests()
		{
			if (this.credentials == null) { return; }

			var debugInfo = "host:" + this.credentials.Host + "\r\n\tusername:" + this.credentials.Username + "\r\n\tdomain:" + this.credentials.Domain + "\r\n\t";
			LogManager.LogDebug(string.Format("{0}{1}{2}", DEBUG_HEADER, "RefreshRequests entered with parameters \r\n\t", debugInfo));

			var baseUrl = GetUri(BaseUrl(this.credentials.Host));
			if (baseUrl == null) { return; }

			var request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/{1}", baseUrl, GET_GET_REQUEST));
			this.SetRequestDefaultHeader(request);

			request.Method = "GET";
			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshRequests: Getting response"));
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshRequests: Status code is " + response.StatusCode.ToString()));

					if (response.StatusCode != HttpStatusCode.OK)
					{
						UIManager.ShowErrorMessage(String.Format(MsgResources.GetRequestsFailedX, response.StatusCode));
						return;
					}

					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshRequests: Getting response stream"));
					using (var reader = new StreamReader(response.GetResponseStream()))
					{
						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshRequests: Getting reader result"));

						var jarray = JArray.Parse(reader.ReadToEnd());
						var requests = new List<BeyondTrustPasswordSafeConsoleRequest>();

						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshRequests: Creating request list"));

						foreach (var j in jarray)
						{
							var request1 = new BeyondTrustPasswordSafeConsoleRequest();

							if (j["RequestID"] != null)
							{
								// Ids are read as integers and stored as decimal text, for example
								// 57 becomes "57"; GetRequest and GetLatestRequest compare against
								// this form.
								request1.RequestId = j["RequestID"].Value<int>().ToString();
							}
							if (j["SystemID"] != null)
							{
								request1.SystemId = j["SystemID"].Value<int>().ToString();
							}
							if (j["SystemName"] != null)
							{
								request1.SystemName = j["SystemName"]?.Value<string>();
							}
							if (j["AccountID"] != null)
							{
								request1.AccountId = j["AccountID"].Value<int>().ToString();
							}
							if (j["AccountName"] != null)
							{
								request1.AccountName = j["AccountName"]?.Value<string>();
							}
							if (j["AccountNameFull"] != null)
							{
								request1.AccountNameFull = j["AccountNameFull"]?.Value<string>();
							}
							if (j["RequestReleaseDate"] != null)
							{
								// A JSON null date gives null here, and GetLatestRequest orders on
								// this field.
								request1.RequestReleaseDate = j["RequestReleaseDate"]?.Value<DateTime?>();
							}
							if (j["ApprovedDate"] != null)
							{
								request1.ApprovedDate = j["ApprovedDate"]?.Value<DateTime?>();
							}
							if (j["CanceledDate"] != null)
							{
								request1.CanceledDate = j["CanceledDate"]?.Value<DateTime?>();
							}
							if (j["ExpiresDate"] != null)
							{
								request1.ExpiresDate = j["ExpiresDate"]?.Value<DateTime?>();
							}
							if (j["Reason"] != null)
							{
								request1.Reason = j["Reason"]?.Value<string>();
							}
							if (j["Status"] != null)
							{
								request1.Status = j["Status"]?.Value<string>();
							}
							if (j["AccessType"] != null)
							{
								request1.AccessType = j["AccessType"]?.Value<string>();
							}

							requests.Add(request1);
						}

						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshRequests: Adding requests to cache"));
						this.requestsCache.Clear();
						this.requestsCache.AddRange(requests);
					}
				}
			}
			catch (Exception e)
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshRequests: Exception caught"));
				LogManager.LogDebug(e);
			}
		}

		/// <summary>
		/// Sends a PUT to the release endpoint with the reason in a JSON body. A 204 reply counts
		/// as success, and any other status that comes back shows an error. Nothing is returned,
		/// and exceptions are only logged.
		/// </summary>
		public void ReleaseRequest(string requestId, string reason)
		{
			if (this.credentials == null) { return; }

			var debugInfo = "host:" + this.credentials.Host + "\r\n\tusername:" + this.credentials.Username + "\r\n\tdomain:" + this.credentials.Domain + "\r\n\trequestId:" + requestId + "\r\n\treason:" + reason;
			LogManager.LogDebug(string.Format("{0}{1}{2}", DEBUG_HEADER, "ReleaseRequest entered with parameters \r\n\t", debugInfo));

			var baseUrl = GetUri(BaseUrl(this.credentials.Host));
			if (baseUrl == null) { return; }

			var requestApi = string.Format(PUT_RELEASE_REQUEST, requestId);

			var request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/{1}", baseUrl, requestApi));
			this.SetRequestDefaultHeader(request);

			request.Method = "PUT";

			var json = new JObject();
			json["Reason"] = reason;

			var jsonBytes = Encoding.UTF8.GetBytes(json.ToString());

			request.ContentLength = jsonBytes.Length;
			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "ReleaseRequest: Getting request stream"));
				using (var stream = request.GetRequestStream())
				{
					stream.Write(jsonBytes, 0, jsonBytes.Length);
				}

				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "ReleaseRequest: Getting response"));
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "ReleaseRequest: Status code is " + response.StatusCode.ToString()));

					if (response.StatusCode != HttpStatusCode.NoContent)
					{
						UIManager.ShowErrorMessage(String.Format(MsgResources.ReleaseRequestFailedX, response.StatusCode));
					}
				}
			}
			catch (Exception e)
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "ReleaseRequest: Exception caught"));
				LogManager.LogDebug(e);
			}
		}

		/// <summary>
		/// Makes sure the host ends with "/" before appending API_PATH, so a host given with or
		/// without a trailing slash yields the same base.
		/// </summary>
		private static string BaseUrl(string host)
		{
			return StringUtils.EnsureTraillingString(host, "/") + API_PATH;
		}

		/// <summary>
		/// Returns null instead of throwing when the text is not an absolute URI; every caller
		/// tests for null and skips the call.
		/// </summary>
		private static Uri GetUri(string url)
		{
			Uri result;
			Uri.TryCreate(url, UriKind.Absolute, out result);
			return result;
		}

		/// <summary>
		/// Returns the port of the first cached system whose SystemID matches ignoring case, parsed
		/// as an integer. It gives -1 when nothing matches or when the port is empty or not a
		/// number, and the first match ends the search. For example, Port "3389" gives 3389, and
		/// Port "" gives -1.
		/// </summary>
		private int GetManagedSystemPort(string systemId)
		{
			if (this.managedSystemsCache == null) { return -1; }
			foreach (var ms in this.managedSystemsCache)
			{
				if (ms?.SystemID == null) { continue; }
				if (!string.Equals(ms.SystemID, systemId, StringComparison.OrdinalIgnoreCase)) { continue; }
				if (!string.IsNullOrEmpty(ms.Port) && int.TryParse(ms.Port, out int port))
				{
					return port;
				}
				return -1;
			}
			return -1;
		}

		/// <summary>
		/// Returns the first cached platform whose ID equals platformId in an ordinal comparison,
		/// or null when none does.
		/// </summary>
		private BeyondTrustPasswordSafeConsolePlatform GetPlatform(string platformId)
		{
			if (this.platformsCache == null) { return null; }

			foreach (var p in this.platformsCache)
			{
				if (p == null) { continue; }
				if (p.ID != platformId) { continue; }
				return p;
			}
			return null;
		}

		/// <summary>
		/// Signs out only when credentials exist and IsLoggedIn is true. IsLoggedIn turns false
		/// only on a 200 reply, so it stays true after a failed sign-out.
		/// </summary>
		private void LogOut()
		{
			if (this.credentials == null || !this.IsLoggedIn) { return; }

			var debugInfo = "host:" + this.credentials.Host + "\r\n\tusername:" + this.credentials.Username + "\r\n\tdomain:" + this.credentials.Domain + "\r\n\t";
			LogManager.LogDebug(string.Format("{0}{1}{2}", DEBUG_HEADER, "LogOut entered with parameters \r\n\t", debugInfo));

			var baseUrl = GetUri(BaseUrl(this.credentials.Host));
			if (baseUrl == null) { return; }

			var jsonBytes = Encoding.UTF8.GetBytes(string.Empty);

			var request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/{1}", baseUrl, POST_SIGN_OUT));
			this.SetRequestDefaultHeader(request);
			request.Method = "POST";
			request.ContentLength = jsonBytes.Length;
			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "LogOut: Getting request stream"));
				using (var stream = request.GetRequestStream())
				{
					stream.Write(jsonBytes, 0, jsonBytes.Length);
				}

				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "LogOut: Getting response"));
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "LogOut: Status code is " + response.StatusCode.ToString()));

					if (response.StatusCode != HttpStatusCode.OK)
					{
						UIManager.ShowErrorMessage(String.Format(MsgResources.LogOutFailedX, response.StatusCode));
					}
					else
					{
						this.IsLoggedIn = false;
					}
				}
			}
			catch (Exception e)
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "LogOut: Exception caught"));
				LogManager.LogDebug(e);
			}
		}

		/// <summary>
		/// Reloads the managed-system cache from a paged reply object that carries Data and
		/// TotalCount.
		/// </summary>
		private void RefreshManagedSystems()
		{
			if (this.credentials == null) { return; }

			var debugInfo = "host:" + this.credentials.Host + "\r\n\tusername:" + this.credentials.Username + "\r\n\tdomain:" + this.credentials.Domain + "\r\n\t";
			LogManager.LogDebug(string.Format("{0}{1}{2}", DEBUG_HEADER, "RefreshManagedSystems entered with parameters \r\n\t", debugInfo));

			var baseUrl = GetUri(BaseUrl(this.credentials.Host));
			if (baseUrl == null) { return; }

			try
			{
				// totalCount is null before the first reply, and that call asks for 100000 rows.
				// When TotalCount exceeds the number of rows received, the call repeats with the
				// limit set to TotalCount. For example, TotalCount 150000 with 100000 rows leads
				// to a second call at limit 150000.
				int? totalCount = null;
				var jarray = new JArray();
				while (totalCount == null || jarray.Count < totalCount)
				{
					var request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/{1}?limit={2}", baseUrl, GET_MANAGED_SYSTEMS, totalCount ?? 100000));
					this.SetRequestDefaultHeader(request);

					request.Method = "GET";
					request.CookieContainer = this.cookieContainer;
					request.UserAgent = this.userAgent;
					request.ContentType = "application/json; charset=UTF-8";

					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshManagedSystems: Getting response"));
					using (var response = (HttpWebResponse)request.GetResponse())
					{
						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshManagedSystems: Status code is " + response.StatusCode.ToString()));

						if (response.StatusCode != HttpStatusCode.OK)
						{
							UIManager.ShowErrorMessage(String.Format(MsgResources.GetManagedSystemsPlatformFailedX, response.StatusCode));
							return;
						}

						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshManagedSystems: Getting response stream"));
						using (var reader = new StreamReader(response.GetResponseStream()))
						{
							LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshManagedSystems: Getting reader result"));

							var json = JObject.Parse(reader.ReadToEnd());

							// A Data value that is missing or not an array leaves jarray as it
							// was.
							if (json["Data"] is JArray data)
                            {
								jarray = data;
                            }

							totalCount = json["TotalCount"]?.Value<int>();
						}
					}
				}

				// The cache is cleared only after paging finishes, so a failure while fetching
				// keeps the old systems.
				this.managedSystemsCache.Clear();

				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshManagedSystems: Adding managedsystems to cache"));
				foreach (var j in jarray)
				{
					var managedSystem = new BeyondTrustPasswordSafeConsoleManagedSystem();

					// A row needs PlatformID to be kept, though PlatformID is not stored on the
					// cached system.
					if (j["ManagedSystemID"] != null && j["PlatformID"] != null)
					{
						managedSystem.SystemID = j["ManagedSystemID"]?.Value<string>();
						managedSystem.Port = j["Port"]?.Value<string>();
						managedSystem.SystemName = j["SystemName"]?.Value<string>();
						managedSystem.IPAddress = j["IPAddress"]?.Value<string>();
						managedSystem.DNSName = j["DnsName"]?.Value<string>();

						this.managedSystemsCache.Add(managedSystem);
					}
				}
			}
			catch (Exception e)
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshManagedSystems: Exception caught"));
				LogManager.LogDebug(e);
			}
		}

		/// <summary>
		/// Reloads the platform cache from the Platforms list, keeping only rows that have both
		/// PlatformID and Name. The cache is cleared after parsing but before filling, so an
		/// exception while filling leaves only the rows added so far.
		/// </summary>
		private void RefreshPlatforms()
		{
			if (this.credentials == null) { return; }

			var debugInfo = "host:" + this.credentials.Host + "\r\n\tusername:" + this.credentials.Username + "\r\n\tdomain:" + this.credentials.Domain + "\r\n\t";
			LogManager.LogDebug(string.Format("{0}{1}{2}", DEBUG_HEADER, "RefreshPlatforms entered with parameters \r\n\t", debugInfo));

			var baseUrl = GetUri(BaseUrl(this.credentials.Host));
			if (baseUrl == null) { return; }

			var request = (HttpWebRequest)HttpWebRequest.Create(string.Format("{0}/{1}", baseUrl, GET_PLATFORMS));
			this.SetRequestDefaultHeader(request);

			request.Method = "GET";
			request.CookieContainer = this.cookieContainer;
			request.UserAgent = this.userAgent;
			request.ContentType = "application/json; charset=UTF-8";

			try
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshPlatforms: Getting response"));
				using (var response = (HttpWebResponse)request.GetResponse())
				{
					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshPlatforms: Status code is " + response.StatusCode.ToString()));

					if (response.StatusCode != HttpStatusCode.OK)
					{
						UIManager.ShowErrorMessage(String.Format(MsgResources.RefreshPlatformsFailedX, response.StatusCode));
						return;
					}

					LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshPlatforms: Getting response stream"));
					using (var reader = new StreamReader(response.GetResponseStream()))
					{
						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshPlatforms: Getting reader result"));

						var jarray = JArray.Parse(reader.ReadToEnd());

						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshPlatforms: Clearing platforms cache"));
						this.platformsCache.Clear();

						LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshPlatforms: Filling platforms cache"));
						foreach (var j in jarray)
						{
							if (j["PlatformID"] != null && j["Name"] != null)
							{
								var platform = new BeyondTrustPasswordSafeConsolePlatform
								{
									ID = j["PlatformID"]?.Value<string>(),
									Name = j["Name"]?.Value<string>(),
									DefaultSessionType = j["DefaultSessionType"]?.Value<string>()
								};
								this.platformsCache.Add(platform);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				LogManager.LogDebug(string.Format("{0}{1}", DEBUG_HEADER, "RefreshPlatforms: Exception caught"));
				LogManager.LogDebug(e);
			}
		}

		private void SetRequestDefaultHeader(HttpWebRequest request, string challenge = null)
		{
			if (this.credentials == null) { return; }

			var user = this.credentials.Username;
			if (!string.IsNullOrEmpty(this.credentials.Domain))
			{
				user = this.credentials.Domain + @"\" + this.credentials.Username;
			}
			var runas = string.Format("runas={0};", user);

			var pwd = string.Empty;
			if (!string.IsNullOrEmpty(this.credentials.Password))
			{
				// The password is wrapped in square brackets; an empty password leaves out the pwd
				// part entirely.
				pwd = " pwd=[" + this.credentials.Password + "];";
			}

			var chall = string.Empty;
			if (challenge != null)
			{
				chall = " challenge=" + challenge + ";";
			}

            if (!string.IsNullOrEmpty(this.credentials.ApplicationAPIKey))
            {
				request.Headers.Add("Authorization", string.Format("PS-Auth key={0}; {1}{2}{3}", this.credentials.ApplicationAPIKey, runas, pwd, chall));
			}
        }
    }

}
