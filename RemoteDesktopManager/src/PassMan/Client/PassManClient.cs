using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;
using System.Web;
using PassMan.Client.ServiceModels;

namespace PassMan.Client
{
	public class PassManWebClient : WebClient
	{
		#region Properties

		/// <summary>
		/// Gets a <see cref="CookieContainer" /> that can be used to get or set cookies
		/// in addition to the ability to pass a certificate for authentication
		/// to a server
		/// </summary>
		public CookieContainer CookieContainer { get; } = new CookieContainer();

		#endregion Properties

		#region Constructors

		public PassManWebClient()
		{
			Encoding = Encoding.UTF8;
		}

		#endregion Constructors

		#region Override Methods

		public string DownloadString(string address)
		{
			try
			{
				return base.DownloadString(address);
			}
			catch (WebException ex)
			{
				var response = (HttpWebResponse)ex.Response;

				string detailedErrorMsg = null;

				try
				{
					if (response != null)
					{
						using (var resp = response.GetResponseStream())
						{
							using (var sr = new StreamReader(resp))
							{
								var result = sr.ReadToEnd();

								detailedErrorMsg = JsonConvert.DeserializeObject<Dictionary<string, string>>(result)["error_description"];
							}
						}
					}
				}
				catch (Exception)
				{
					//do nothing since this might not be a json response.
				}

				CheckConnectionRefused(ex);

				throw new WebException((response != null ? (detailedErrorMsg ?? response.StatusDescription) : ex.Message), ex);
			}
		}

		public string UploadString(string address, string method, string data)
		{
			try
			{
				return base.UploadString(address, method, data);
			}
			catch (WebException ex)
			{
				var response = (HttpWebResponse)ex.Response;

				string detailedErrorMsg = null;

				try
				{
					if (response != null)
					{
						using (var resp = response.GetResponseStream())
						{
							using (var sr = new StreamReader(resp))
							{
								var result = sr.ReadToEnd();

								detailedErrorMsg = JsonConvert.DeserializeObject<Dictionary<string, string>>(result)["error_description"];
							}
						}
					}
				}
				catch (Exception)
				{
					//do nothing since this might not be a json response.
				}

				CheckConnectionRefused(ex);

				throw new WebException((response != null ? detailedErrorMsg ?? response.StatusDescription : ex.Message), ex);
			}
		}

		protected override WebRequest GetWebRequest(Uri address)
		{
			var wr = base.GetWebRequest(address);
			if (wr == null)
				return null;
			var httpWebRequest = wr as HttpWebRequest;
			if (httpWebRequest != null)
			{
				httpWebRequest.CookieContainer = CookieContainer;
			}
			wr.Timeout = 900000;
			return wr;
		}

		#endregion Override Methods

		private static void CheckConnectionRefused(WebException ex)
		{
			if (ex.InnerException != null)
			{
				if (ex.InnerException is System.Net.Sockets.SocketException inner)
				{
					if (inner.ErrorCode == 10061)
					{
						throw new UnableToConnectException(ex.Message, ex);
					}
				}
			}

			if (ex.Status == WebExceptionStatus.ConnectFailure || ex.Status == WebExceptionStatus.NameResolutionFailure)
			{
				throw new UnableToConnectException(ex.Message, ex);
			}
		}
	}

	public class PassManClient : IDisposable
	{
		#region Nested Types

		public class PassManClientTransportCertificateValidator
		{
			/// <summary>
			/// Calling method should set this value prior to any PassManClient API calls
			/// if it wants to specifically validate the Web Service SSL Certificate(s).
			/// </summary>
			private static SslPolicyErrorsQuery _sslValidator;
			private static UntrustedCertificateQuery _validator;


			/// <summary>
			/// Use this to enable validating the certificate, including accepting self-issued certs
			/// </summary>
			/// <param name="validator"></param>
			/// <param name="sslValidator"></param>
			public static void EnableValidator(UntrustedCertificateQuery validator, SslPolicyErrorsQuery sslValidator = null)
			{
				_validator = validator;
				if (sslValidator != null)
				{
					//override the ServerCertificateValidationCallback unconditionally.
					//This event occurs even when not using a certificate to connect,
					//so check for our specific cert here
					//which could have been issued from PKI or otherwise.
					_sslValidator = sslValidator;
					ServicePointManager.ServerCertificateValidationCallback =
						new System.Net.Security.RemoteCertificateValidationCallback((sender, certificate, chain, sslPolicyErrors) =>
					{
						//check for SSL Policy Errors that we don't want to accept:
						if (!_sslValidator(sender, certificate, chain, sslPolicyErrors))
						{
							throw new Exception("Unaccepted SSL policy errors: " + SslPolicyErrorString(sslPolicyErrors));
						}

						var cert = new X509Certificate2(certificate);

						if (!cert.Verify() && !IsTrustedPeer(cert))
						{
							//cert was self-issued or otherwise not trusted.
							//Prompt the user to accept the untrusted issuer.
							if (!_validator())
							{
								throw new Exception("Certificate was not issued by a trusted issuer.");
							}
							//cert has been accepted, so import it into the local cert store.
							var store = new X509Store(StoreName.TrustedPeople, StoreLocation.CurrentUser);
							try
							{
								store.Open(OpenFlags.ReadWrite);
								store.Add(cert);
							}
							finally
							{
								store.Close();
							}
						}

						return true;
					});
				}
			}

			private static bool IsTrustedPeer(X509Certificate2 cert)
			{
				var store = new X509Store(StoreName.TrustedPeople, StoreLocation.CurrentUser);
				try
				{
					store.Open(OpenFlags.ReadOnly);
					return store.Certificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, false).Count > 0;
				}
				finally
				{
					store.Close();
				}
			}

			private static bool IsWinXp()
			{
				var os = Environment.OSVersion;

				return os.Platform == PlatformID.Win32NT &&
					os.Version.Major == 5 && os.Version.Minor == 1;
			}

			private static string SslPolicyErrorString(SslPolicyErrors errors)
			{
				var result = new List<string>();

				if (errors.HasFlag(SslPolicyErrors.RemoteCertificateChainErrors))
				{
					result.Add("remote certificate chain errors");
				}

				if (errors.HasFlag(SslPolicyErrors.RemoteCertificateNameMismatch))
				{
					result.Add("remote certificate name mismatch");
				}

				if (errors.HasFlag(SslPolicyErrors.RemoteCertificateNotAvailable))
				{
					result.Add("remote certificate not available");
				}

				return string.Join(", ", result);
			}
		}
		#endregion Nested Types

		#region Inner Classes

		// Delegate to be called when needing to authenticate with SSO
		public delegate void SSOLogin(CookieCollection container);

		public delegate bool SslPolicyErrorsQuery(object sender, X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors errors);

		public delegate bool UntrustedCertificateQuery();

		#endregion Inner Classes

		#region Fields

		// Static credentials so that other connections can reuse the same authentication
		private static string _token;
		private static DateTimeOffset _tokenExpiry;

		private static readonly CookieCollection _cookieCollection = new CookieCollection();
		private readonly SecureString _password;
		private readonly string _serviceEndpoint;
		private readonly string _tokenEndpoint;
		private readonly string _username;

		private WebHeaderCollection _headers = new WebHeaderCollection();
		private static readonly string TwoFactorHeader = "X-Pleasant-OTP";
		private static readonly string TwoFactorProviderHeader = "X-Pleasant-OTP-Provider";

		#endregion Fields

		#region Properties

		// called to load the cookies for Single Sign On
		public SSOLogin OnSSOLogin { get; set; }

		public string TwoFactorProvider { get; set; }
		public string TwoFactorToken { get; set; }

		public bool UseSSO { get; set; }

		private static string Token
		{
			get
			{
				if (DateTimeOffset.Now < _tokenExpiry)
				{
					return _token;
				}
				ClearToken();

				return null;
			}
			set { _token = value; }
		}

		#endregion Properties

		#region Constructors

		public PassManClient(string tokenEndpoint,
			string serviceEndpoint,
			string username,
			SecureString password,
			UntrustedCertificateQuery validator,
			SslPolicyErrorsQuery sslValidator = null)
		{
			PassManClientTransportCertificateValidator.EnableValidator(validator, sslValidator);

			_serviceEndpoint = serviceEndpoint.TrimEnd('/');
			_tokenEndpoint = tokenEndpoint;

			_headers[HttpRequestHeader.Accept] = "application/json; charset=utf-8";
			_headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";

			_username = username;
			_password = password.Copy();

			try
			{
				//"Secure Sockets Layer (SSL) 3.0 or Transport Layer Security (TLS) 1.0 are not supported" error will get thrown if neither
				//TLS 1.1 nor TLS 1.2 are supported.
				ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
			}
			catch (NotSupportedException)
			{
				//if the above protocol(s) are not supported by the system, allow MS default handling
			}
		}

		#endregion Constructors

		#region Static Methods

		/// <summary>
		/// Clears the cached access token
		/// </summary>
		public static void ClearToken()
		{
			Token = null;
			_tokenExpiry = DateTimeOffset.Now;
		}

		/// <summary>
		/// Decodes a SecureString.
		/// </summary>
		/// <param name="s">The SecureString to decode.</param>
		/// <returns>The plaintext string of the decoded SecureString.</returns>
		public static string DecodeSecureString(SecureString s)
		{
			if (s == null)
				throw new ArgumentNullException(nameof(s));

			var ptr = IntPtr.Zero;
			try
			{
				ptr = Marshal.SecureStringToBSTR(s);
				return Marshal.PtrToStringBSTR(ptr);
			}
			finally
			{
				Marshal.ZeroFreeBSTR(ptr);
			}
		}

		#endregion Static Methods

		#region Public Methods

		/// <summary>
		/// Adds the specified credential to the current user's root folder.
		/// </summary>
		/// <param name="credential">The new credential to add.</param>
		/// <returns>The GUID of the new credential.</returns>
		/// <exception cref="ArgumentNullException"></exception>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public Guid AddCredential(SCredential credential)
		{
			// Get json representation of credential.
			var serializedCredentials = JsonConvert.SerializeObject(credential);

			return AddSerializedCredential(serializedCredentials);
		}

		/// <summary>
		/// Add a new credential group by name
		/// </summary>
		/// <param name="credentialGroup"></param>
		/// <returns>The guid of the newly created group</returns>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public Guid AddCredentialGroup(SCredentialGroup credentialGroup)
		{
			using (var webClient = GetClient())
			{
				var serializedCredentialGroup = JsonConvert.SerializeObject(credentialGroup);
				return JsonConvert.DeserializeObject<Guid>(webClient.UploadString(_serviceEndpoint + "/credentialgroup/", "POST", serializedCredentialGroup));
			}
		}

		public Guid AddSerializedCredential(string serializedCredential)
		{
			using (var webClient = GetClient())
			{
				return JsonConvert.DeserializeObject<Guid>(webClient.UploadString(_serviceEndpoint + "/credential/", "POST", serializedCredential));
			}
		}

		/// <summary>
		/// Changes the logged-in user's password
		/// </summary>
		/// <param name="args"></param>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public void ChangeUserPassword(ChangePasswordArguments args)
		{
			using (var webClient = GetClient())
			{
				var serializedChangePasswordParams = JsonConvert.SerializeObject(args);
				try
				{
					webClient.UploadString(_serviceEndpoint + "/currentuser/password", "PUT", serializedChangePasswordParams);
				}
				catch (WebException ex)
				{
					if (ex.InnerException is WebException && ((WebException)ex.InnerException).Response != null)
					{
						throw new PassManAuthException(ex.Message, ex);
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Deletes the specified credential
		/// </summary>
		/// <param name="id">the id of the credential</param>
		/// <param name="comment">comment to describe why the setting was changed</param>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public void DeleteCredential(Guid id, string comment = null)
		{
			using (var webClient = GetClient())
			{
				var serializedCommentObject = JsonConvert.SerializeObject(new SUsageComment { Comment = comment });
				webClient.UploadString(_serviceEndpoint + "/credential/" + id.ToString(), "DELETE", serializedCommentObject);
			}
		}

		/// <summary>
		/// Deletes the specified credentialgroup
		/// </summary>
		/// <param name="id">The id of the credential group</param>
		/// <param name="comment">comment to describe why the credential group was deleted</param>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public void DeleteCredentialGroup(Guid id, string comment = null)
		{
			using (var webClient = GetClient())
			{
				var serializedCommentObject = JsonConvert.SerializeObject(new SUsageComment { Comment = comment });
				webClient.UploadString(_serviceEndpoint + "/credentialgroup/" + id.ToString(), "DELETE", serializedCommentObject);
			}
		}

		/// <summary>
		/// Returns true if current user has add permissions in the specified group
		/// </summary>
		/// <param name="id">The id of the group you are trying to check for permissions</param>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public bool GetCanUserAddEntry(Guid id)
		{
			using (var webClient = GetClient())
			{
				return
					JsonConvert.DeserializeObject<bool>(webClient.DownloadString(_serviceEndpoint + "/canuseraddentry/" + id.ToString()));
			}
		}

		/// <summary>
		/// Returns true if current user has add permissions in the specified group
		/// </summary>
		/// <param name="id">The id of the group you are trying to check for permissions</param>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public bool GetCanUserAddGroup(Guid id)
		{
			using (var webClient = GetClient())
			{
				return
					JsonConvert.DeserializeObject<bool>(webClient.DownloadString(_serviceEndpoint + "/canuseraddgroup/" + id.ToString()));
			}
		}

		/// <summary>
		/// Gets the configuration being used by the specified client.
		/// </summary>
		/// <param name="client">The client where the configuration comes from</param>
		/// <returns>The configuration</returns>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public SClientConfig GetClientConfiguration(string client)
		{
			using (var webClient = GetClient())
			{
				return JsonConvert.DeserializeObject<SClientConfig>(webClient.DownloadString(_serviceEndpoint + "/configuration/" + client));
			}
		}

		/// <summary>
		/// Returns the credential that has the desired id
		/// </summary>
		/// <param name="id">The id of the credential you want to grab</param>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public SCredential GetCredential(Guid id)
		{
			using (var webClient = GetClient())
			{
				return JsonConvert.DeserializeObject<SCredential>(webClient.DownloadString(_serviceEndpoint + "/credential/" + id.ToString()));
			}
		}

		/// <summary>
		/// Returns the credential group that has the desired id
		/// </summary>
		/// <param name="id">The id of the credential group you want to grab</param>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public SCredentialGroup GetCredentialGroup(Guid id)
		{
			using (var webClient = GetClient())
			{
				return JsonConvert.DeserializeObject<SCredentialGroup>(webClient.DownloadString(_serviceEndpoint + "/credentialgroup/" + id.ToString()));
			}
		}

		public string GetCredentialPassword(Guid id, string usageComment = null)
		{
			using (var webClient = GetClient())
			{
				var usageCommentObject = JsonConvert.SerializeObject(new SUsageComment { Comment = usageComment });

				return JsonConvert.DeserializeObject<string>(webClient.UploadString(_serviceEndpoint + "/credential/" + id.ToString() + "/password", "POST", usageCommentObject));
			}
		}

		/// <summary>
		/// Returns the database hierarchy. The database is filtered by permissions so the user will only see
		/// the tree that they are allowed to see.
		/// </summary>
		/// <returns>A credentialgroup with the root id</returns>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public SCredentialGroup GetDatabaseHierarchy()
		{
			using (var webClient = GetClient())
			{
				return JsonConvert.DeserializeObject<SCredentialGroup>(webClient.DownloadString(_serviceEndpoint + "/credentialgroup"));
			}
		}

		/// <summary>
		/// Returns the credential group tree of viewable items.
		/// </summary>
		/// <returns>A credentialgroup with the root id</returns>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public SCredentialGroup GetDatabaseHierarchyOffline()
		{
			using (var webClient = GetClient())
			{
				return JsonConvert.DeserializeObject<SCredentialGroup>(webClient.DownloadString(_serviceEndpoint + "/credentialgroupoffline"));
			}
		}

		/// <summary>
		/// Returns the number of days till the offline setting is expired.
		/// </summary>
		/// <returns>A int of the number of days left</returns>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public int GetDaysTillOfflineExpiry()
		{
			using (var webClient = GetClient())
			{
				return JsonConvert.DeserializeObject<int>(webClient.DownloadString(_serviceEndpoint + "/GetDaysTillOfflineExpiry"));
			}
		}

		/// <summary>
		/// Gets the root credential group id of this datasource
		/// </summary>
		/// <returns>'A guid with the root group id</returns>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public Guid GetRootCredentialGroupId()
		{
			using (var webClient = GetClient())
			{
				return JsonConvert.DeserializeObject<Guid>(webClient.DownloadString(_serviceEndpoint + "/credentialgroup/root"));
			}
		}

		/// <summary>
		/// Gets about information from server
		/// </summary>
		/// <returns>information about the server</returns>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public SAboutServer GetServerInfo()
		{
			using (var webClient = GetClient())
			{
				return JsonConvert.DeserializeObject<SAboutServer>(webClient.DownloadString(_serviceEndpoint + "/about"));
			}
		}

		/// <summary>
		/// Gets the user's favorite credentials
		/// </summary>
		/// <returns>An IList of SCredential</returns>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public IList<SCredential> GetUserFavourites()
		{
			using (var webClient = GetClient())
			{
				return JsonConvert.DeserializeObject<IList<SCredential>>(webClient.DownloadString(_serviceEndpoint + "/UserFavourites"));
			}
		}

		/// <summary>
		/// Returns true if user must record a comment for the specified credential action
		/// </summary>
		/// <param name="id">The id of the credential to check</param>
		/// <param name="actionName">The action that the user wants to perform on the credential</param>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public bool IsCommentRequired(Guid id, string actionName)
		{
			using (var webClient = GetClient())
			{
				var serializedCommentActionObject = JsonConvert.SerializeObject(new SCommentAction { ActionName = actionName });

				return JsonConvert.DeserializeObject<bool>(webClient.UploadString(_serviceEndpoint + "/iscommentrequired/" + id.ToString(), "POST", serializedCommentActionObject));
			}
		}

		/// <summary>
		/// Returns true if offline mode is available
		/// </summary>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public bool IsOfflineAvailable()
		{
			using (var webClient = GetClient())
			{
				return JsonConvert.DeserializeObject<bool>(webClient.DownloadString(_serviceEndpoint + "/isofflineavailable"));
			}
		}

		/// <summary>
		/// Decrypts and returns a Dictionary of remote credential GUIDs and their passwords that have locally cached credentials and are newer than the local cache.
		/// </summary>
		/// <param name="usageComment">A message explaining why these passwords are being decrypted.</param>
		/// <returns>A dictionary of decrypted passwords.</returns>
		public Dictionary<Guid, string> OfflineSync(string usageComment = null)
		{
			using (var webClient = GetClient())
			{
				var usageCommentObject = JsonConvert.SerializeObject(new SUsageComment { Comment = usageComment });
				return JsonConvert.DeserializeObject<Dictionary<Guid, string>>(webClient.UploadString(_serviceEndpoint + "/credential/sync", "POST", usageCommentObject)) ?? new Dictionary<Guid, string>();
			}
		}

		/// <summary>
		/// Searches the database. Passwords are not available from the search results. Call GetCredentialPassword instead.
		/// </summary>
		/// <returns>An SSearchResults with the root id</returns>
		/// <exception cref="ArgumentNullException"></exception>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public SSearchResults Search(SearchArguments args)
		{
			using (var webClient = GetClient())
			{
				var json = JsonConvert.SerializeObject(args);

				return JsonConvert.DeserializeObject<SSearchResults>(webClient.UploadString(_serviceEndpoint + "/search", "POST", json));
			}
		}

		public string SerializeCredential(SCredential credential)
		{
			return JsonConvert.SerializeObject(credential);
		}

		public void UpdateCredential(SCredential credential)
		{
			UpdateSerializedCredential(credential.Id, JsonConvert.SerializeObject(credential));
		}

		/// <summary>
		/// Updates the details of a credential group.
		/// </summary>
		/// <param name="credentialGroup">The new credential group information</param>
		/// <exception cref="WebException"></exception>
		/// <exception cref="UnableToConnectException"></exception>
		public void UpdateCredentialGroup(SCredentialGroup credentialGroup)
		{
			using (var webClient = GetClient())
			{
				var json = JsonConvert.SerializeObject(credentialGroup);
				webClient.UploadString(_serviceEndpoint + "/credentialgroup/" + credentialGroup.Id.ToString(), "PUT", json);
			}
		}

		public void UpdateSerializedCredential(Guid id, string serializedCredential)
		{
			using (var webClient = GetClient())
			{
				webClient.UploadString(_serviceEndpoint + "/credential/" + id.ToString(), "PUT", serializedCredential);
			}
		}

		#endregion Public Methods

		#region Private Methods

		private void CheckTwoFactor(Exception ex)
		{
			if (!(ex is WebException exp) || exp.Response == null)
			{
				return;
			}

			var otpHeader = exp.Response.Headers.Get(TwoFactorHeader);
			var otpProvider = exp.Response.Headers.Get(TwoFactorProviderHeader);

			if (!string.IsNullOrEmpty(otpHeader) && otpHeader.Equals("required"))
			{
				TwoFactorProvider = otpProvider ?? "";
				throw new PassManTwoFactorException("Two-Factor Authentication is required by this user.");
			}
		}

		private string GetAccessToken()
		{
			if (Token != null)
			{
				return Token;
			}

			using (var webClient = new PassManWebClient())
			{
				webClient.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";

				if (!string.IsNullOrWhiteSpace(TwoFactorToken) && !string.IsNullOrWhiteSpace(TwoFactorProvider))
				{
					webClient.Headers[TwoFactorHeader] = TwoFactorToken;
					webClient.Headers[TwoFactorProviderHeader] = TwoFactorProvider;
				}

				var requestParams = string.Format("grant_type=password&username={0}&password={1}",
					HttpUtility.UrlEncode(_username),
					HttpUtility.UrlEncode(DecodeSecureString(_password)));

				string tokenString;
				try
				{
					tokenString = webClient.UploadString(_tokenEndpoint, "POST", requestParams);
				}
				catch (WebException ex)
				{
					CheckTwoFactor(ex.InnerException);
					throw new PassManAuthException(ex.Message, ex);
				}

				var jsonResponse = JsonConvert.DeserializeObject<Dictionary<string, string>>(tokenString) ?? new Dictionary<string, string>();

				if (!jsonResponse.ContainsKey("access_token") || string.IsNullOrEmpty(jsonResponse["access_token"]))
				{
					throw new PassManAuthException("Failed to receive access token from authorization server.");
				}

				Token = jsonResponse["access_token"];
				_tokenExpiry = DateTimeOffset.Now.AddSeconds(double.Parse(jsonResponse["expires_in"]));

				return jsonResponse["access_token"];
			}
		}

		private PassManWebClient GetClient()
		{
			var webClient = new PassManWebClient();
			webClient.Headers = _headers;

			if (UseSSO)
			{
				LoadSSOCookies();
				webClient.CookieContainer.Add(_cookieCollection);
			}
			else
			{
				webClient.Headers[HttpRequestHeader.Authorization] = GetAccessToken();
			}

			return webClient;
		}

		private void LoadSSOCookies()
		{
			if (_cookieCollection.Count > 0)
			{
				return;
			}
			OnSSOLogin?.Invoke(_cookieCollection);

		}

		#endregion Private Methods

		#region IDisposable Support

		public void Dispose()
		{
			_headers = null;
			_password?.Dispose();
		}

		#endregion IDisposable Support
	}

	/// <summary>
	/// This is defined as the exception that is thrown when authentication with the server fails.
	/// </summary>
	public class PassManAuthException : Exception
	{
		#region Constructors

		public PassManAuthException()
		{
		}

		public PassManAuthException(string message)
			: base(message)
		{
		}

		public PassManAuthException(string message, Exception inner)
			: base(message, inner)
		{
		}

		#endregion Constructors
	}

	/// <summary>
	/// This class is defined to encapsulate all of the parameters for changing a password.
	/// </summary>
	public class ChangePasswordArguments
	{
		#region Properties

		public string NewPassword { get; set; }

		public string OldPassword { get; set; }

		#endregion Properties
	}

	public class UnableToConnectException : Exception
	{
		#region Constructors

		public UnableToConnectException()
		{
		}

		public UnableToConnectException(string message)
			: base(message)
		{
		}

		public UnableToConnectException(string message, Exception inner)
			: base(message, inner)
		{
		}

		#endregion Constructors
	}

	[AttributeUsage(AttributeTargets.All)]
	public class AliasesAttribute : Attribute
	{
		#region Constructors

		public AliasesAttribute(params string[] aliases)
		{
			Aliases = aliases;
		}

		#endregion Constructors

		#region Properties

		public string[] Aliases { get; }

		#endregion Properties
	}
}
