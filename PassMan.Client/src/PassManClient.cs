using System.Net;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Web;
using Newtonsoft.Json;
using PassMan.Client.ServiceModels;

namespace PassMan.Client;

/// <summary>
/// A PassMan client that can set up an OAuth2 security context from a user's credentials.
/// </summary>
public class PassManClient : IDisposable
{
  /// <summary>
  /// Invoked when the PassManClient receives notice of a certificate error condition;
  /// </summary>
  /// <param name="sender">The host object.</param>
  /// <param name="cert">The certificate in question.</param>
  /// <param name="chain">The certificate-chain.</param>
  /// <param name="errors">The errors retrieved.</param>
  /// <returns>Whether to accept the certificates in question.</returns>
  public delegate bool SslPolicyErrorsQuery(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors);

  /// <summary>
  /// Invoked when the PassManClient receives certificate information that is not trusted.
  /// </summary>
  /// <returns>Whether to accept the certificate in question.</returns>
  public delegate bool UntrustedCertificateQuery();

  /// <summary>
  /// Invoked when the PassManClient requests SSO login; accepts the given cookie-jar.
  /// </summary>
  /// <param name="container">The cookie-jar.</param>
  public delegate void SSOLogin(CookieCollection container);

  /// <summary>
  /// Header names used both to read the two-factor demand from the token response and to send the
  /// code back.
  /// </summary>
  private static readonly string TwoFactorHeader = "X-Pleasant-OTP";
  private static readonly string TwoFactorProviderHeader = "X-Pleasant-OTP-Provider";
  /// <summary>
  /// Static, so single sign-on cookies loaded once are reused by every client instance in the
  /// process.
  /// </summary>
  private static readonly CookieCollection _cookieCollection = [];
  /// <summary>
  /// The token and its expiry are static and shared by all instances, whatever endpoint or user
  /// each was built with.
  /// </summary>
  private static string? _token;
  private static DateTimeOffset _tokenExpiry;
  private readonly SecureString? _password;
  private readonly string _serviceEndpoint;
  private readonly string _tokenEndpoint;
  private readonly string? _username;
  /// <summary>
  /// Shared by every web client this instance creates; Dispose sets it to null, after which
  /// GetClient gets no headers.
  /// </summary>
  private WebHeaderCollection? _headers = [];

  /// <summary>
  /// Initializes the OAuth2 access tokens for the given endpoints.
  /// </summary>
  /// <param name="tokenEndpoint">An endpoint that issues OAuth2 access tokens.</param>
  /// <param name="serviceEndpoint">An endpoint that issues calls to the PassMan service.</param>
  /// <param name="username">The username to authenticate with.</param>
  /// <param name="password">The password to authenticate with.</param>
  /// <exception cref="PassManAuthException">The user could not be authenticated.</exception>
  public PassManClient(string tokenEndpoint, string serviceEndpoint, string? username, SecureString password)
  {
    // Set up our endpoints
    _serviceEndpoint = serviceEndpoint.TrimEnd('/');
    // Unlike the service endpoint, the token endpoint is used exactly as given, with no trailing
    // slash trimmed.
    _tokenEndpoint = tokenEndpoint;

    // Set up our headers
    _headers[HttpRequestHeader.Accept] = "application/json; charset=utf-8";
    _headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";

    // Set up our credentials
    _username = username;
    // A copy is kept so that the caller may dispose its own SecureString after construction.
    _password = password.Copy();

    // Let the operating system choose the TLS protocol versions
    try
    {
      // Sets a process-wide setting, so it affects every other ServicePointManager user in the
      // process.
      ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
    }
    catch (NotSupportedException)
    {
      // This only happens in mono if the underlying OS has really archaic or misconfigured TLS providers
      // Since this _is_ a valid configuration though, we don't really _care_ in this case (it only affects things like certificate pinning)
    }
  }

  /// <summary>
  /// Gets or sets the shared access token; an expired token is cleared when read.
  /// </summary>
  private static string? Token
  {
    get
    {
      // The token is returned only while the current time is before the expiry; at or after it the
      // cache is cleared.
      if (DateTimeOffset.Now < _tokenExpiry)
      {
        return _token;
      }
      ClearToken();
      return null;
    }
    set => _token = value;
  }

  /// <summary>
  /// Named security tokens are cached at class level so that they are shared.
  /// Clear the cache so that the next client will be required to authenticate.
  /// </summary>
  public static void ClearToken()
  {
    // Setting the expiry to now as well makes every later read of Token return null until a new
    // token is stored.
    Token = null;
    _tokenExpiry = DateTimeOffset.Now;
  }

  /// <summary>
  /// Decodes a secure string into a plain string.
  /// </summary>
  /// <param name="s">The secure string to decode.</param>
  /// <returns>The string form of the string.</returns>
  public static string DecodeSecureString(SecureString s)
  {
    if (s == null)
    {
      throw new ArgumentNullException(nameof(s));
    }
#pragma warning disable BCL0015
    // Starts at zero so ZeroFreeBSTR in finally has a defined value if the conversion throws.
    var ptr = IntPtr.Zero;
    try
    {
      // .NET 4 way.
      ptr = Marshal.SecureStringToBSTR(s);
      // The returned managed string still holds the plaintext and cannot be wiped; only the
      // unmanaged copy is zeroed.
      return Marshal.PtrToStringBSTR(ptr);
    }
    finally
    {
      // Destroy the BSTR before freeing it so that we don't leave the plaintext password behind
      Marshal.ZeroFreeBSTR(ptr);
      // while we should mark ptr as null, no real point here as we're about to leave this scope
    }
#pragma warning restore BCL0015
  }

  /// <summary>
  /// Adds a new credential to the PassMan server database.
  /// </summary>
  /// <param name="credential">The credential to add.</param>
  /// <returns>The ID received from the server.</returns>
  public Guid AddCredential(SCredential credential)
    => AddSerializedCredential(JsonConvert.SerializeObject(credential));

  /// <summary>
  /// Adds a new credential group to the PassMan server database.
  /// </summary>
  /// <param name="credentialGroup">The credential group to add.</param>
  /// <returns>The ID received from the server.</returns>
  public Guid AddCredentialGroup(SCredentialGroup credentialGroup)
  {
    using var client = GetClient();
    var data = JsonConvert.SerializeObject(credentialGroup);
    var result = client.UploadString(_serviceEndpoint + "/credentialgroup/", "POST", data);
    return JsonConvert.DeserializeObject<Guid>(result);
  }

  /// <summary>
  /// Adds a new credential to the PassMan server database, encoded as JSON if needed.
  /// </summary>
  /// <param name="serializedCredential">The already-JSON credential to add.</param>
  /// <returns>The ID received from the server.</returns>
  public Guid AddSerializedCredential(string serializedCredential)
  {
    using var client = GetClient();
    var result = client.UploadString(_serviceEndpoint + "/credential/", "POST", serializedCredential);
    return JsonConvert.DeserializeObject<Guid>(result);
  }

  /// <summary>
  /// Changes the password of the current user.
  /// </summary>
  /// <param name="args">The arguments.</param>
  /// <exception cref="PassManException">Something bad happened.</exception>
  public void ChangeUserPassword(ChangePasswordArguments args)
  {
    using var client = GetClient();
    var json = JsonConvert.SerializeObject(args);
    try
    {
      client.UploadString(_serviceEndpoint + "/currentuser/password", "PUT", json);
    }
    catch (WebException ex)
    {
      // Only errors whose inner exception carries a server response become authentication errors;
      // connection failures and others are rethrown unchanged.
      if (ex.InnerException is WebException
          { Response: not null })
      {
        throw new PassManAuthException(ex.Message, ex);
      }
      throw;
    }
  }

  /// <summary>
  /// Deletes the given credential on the PassMan server database.
  /// </summary>
  /// <param name="id">The ID of the credential to delete.</param>
  /// <param name="comment">An optional comment for auditing.</param>
  public void DeleteCredential(Guid id, string? comment = null)
  {
    using var client = GetClient();
    var json = JsonConvert.SerializeObject(new SUsageComment { Comment = comment });
    client.UploadString(_serviceEndpoint + "/credential/" + id, "DELETE", json);
  }

  /// <summary>
  /// Deletes the given credential group on the PassMan server database.
  /// </summary>
  /// <param name="id">The ID of the credential to delete.</param>
  /// <param name="comment">An optional comment for auditing.</param>
  public void DeleteCredentialGroup(Guid id, string? comment = null)
  {
    using var client = GetClient();
    var json = JsonConvert.SerializeObject(new SUsageComment { Comment = comment });
    client.UploadString(_serviceEndpoint + "/credentialgroup/" + id, "DELETE", json);
  }

  /// <inheritdoc />
  public void Dispose()
  {
    // After this every later request from this instance gets no headers.
    _headers = null;
    _password?.Dispose();
  }

  /// <summary>
  /// Gets a value indicating whether the client append a new credential to the given group.
  /// </summary>
  /// <param name="id">The group ID to query on.</param>
  /// <returns>Whether the user can add a credential or not.</returns>
  public bool GetCanUserAddEntry(Guid id)
  {
    using var client = GetClient();
    return JsonConvert.DeserializeObject<bool>(client.DownloadString(_serviceEndpoint + "/canuseraddentry/" + id));
  }

  /// <summary>
  /// Gets a value indicating whether the client can add a group to the given group.
  /// </summary>
  /// <param name="id">The group ID to query on.</param>
  /// <returns>Whether the user can add a group or not.</returns>
  public bool GetCanUserAddGroup(Guid id)
  {
    using var client = GetClient();
    return JsonConvert.DeserializeObject<bool>(client.DownloadString(_serviceEndpoint + "/canuseraddgroup/" + id));
  }

  /// <summary>
  /// Retrieves the configuration settings for this client.
  /// </summary>
  /// <param name="client">The client name to use for determining settings.</param>
  /// <returns>The client configuration returned by the server.</returns>
  public SClientConfig GetClientConfiguration(string client)
  {
    using var c = GetClient();
    return JsonConvert.DeserializeObject<SClientConfig>(c.DownloadString(_serviceEndpoint + "/configuration/" + client));
  }

  /// <summary>
  /// Gets the credential with the given ID.
  /// </summary>
  /// <param name="id">The ID of the credential to retrieve.</param>
  /// <returns>The corresponding credential.</returns>
  /// <exception cref="WebException">The server could not return an empty response or was in error.</exception>
  public SCredential GetCredential(Guid id)
  {
    using var client = GetClient();
    return JsonConvert.DeserializeObject<SCredential>(client.DownloadString(_serviceEndpoint + "/credential/" + id));
  }

  /// <summary>
  /// Retrieves the credential group with the given ID.
  /// This is not recommended for frequent use.
  /// </summary>
  /// <param name="id">The ID of the credential group to retrieve.</param>
  /// <returns>The contents of the credential group.</returns>
  public SCredentialGroup GetCredentialGroup(Guid id)
  {
    using var client = GetClient();
    return JsonConvert.DeserializeObject<SCredentialGroup>(client.DownloadString(_serviceEndpoint + "/credentialgroup/" + id));
  }

  /// <summary>
  /// Gets the password from the credential with the given ID, if it exists.
  /// </summary>
  /// <param name="id">The ID of the credential to retrieve.</param>
  /// <param name="usageComment">Usage comment.</param>
  /// <returns>The password of the corresponding credential.</returns>
  /// <exception cref="WebException">The server could not return an empty response or was in error.</exception>
  public string GetCredentialPassword(Guid id, string? usageComment = null)
  {
    using var client = GetClient();
    // Uses the source-generated System.Text.Json context rather than Newtonsoft, so SUsageComment
    // is serialized by that context's settings.
    var json = System.Text.Json.JsonSerializer.Serialize(new SUsageComment { Comment = usageComment }, PassManJsonSerializerContext.Default.SUsageComment);
    // The server replies with the password as a JSON string literal, which is unquoted here.
    return System.Text.Json.JsonSerializer.Deserialize(client.UploadString(_serviceEndpoint + "/credential/" + id + "/password", "POST", json), PassManJsonSerializerContext.Default.String)!;
  }

  /// <summary>
  /// Gets the server-side database hierarchy.
  /// </summary>
  /// <returns>The hierarchy of the server database.</returns>
  public SCredentialGroup GetDatabaseHierarchy()
  {
    using var client = GetClient();
    return JsonConvert.DeserializeObject<SCredentialGroup>(client.DownloadString(_serviceEndpoint + "/credentialgroup"));
  }

  /// <summary>
  /// Gets the server-side for any offline work.
  /// </summary>
  /// <returns>The hierarchy of the server database.</returns>
  public SCredentialGroup GetDatabaseHierarchyOffline()
  {
    using var client = GetClient();
    return JsonConvert.DeserializeObject<SCredentialGroup>(client.DownloadString(_serviceEndpoint + "/credentialgroupoffline"));
  }

  /// <summary>
  /// Gets the number of days that must pass before the server's offline data expires.
  /// </summary>
  /// <returns>The number of days that must pass before the server's offline expires.</returns>
  public int GetDaysTillOfflineExpiry()
  {
    using var client = GetClient();
    return JsonConvert.DeserializeObject<int>(client.DownloadString(_serviceEndpoint + "/GetDaysTillOfflineExpiry"));
  }

  /// <summary>
  /// Gets the root credential group ID.
  /// </summary>
  /// <returns>The root credential group ID.</returns>
  public Guid GetRootCredentialGroupId()
  {
    using var client = GetClient();
    return JsonConvert.DeserializeObject<Guid>(client.DownloadString(_serviceEndpoint + "/credentialgroup/root"));
  }

  /// <summary>
  /// Gets server info for the server; does not need authentication.
  /// </summary>
  /// <returns>The build of the server.</returns>
  public SAboutServer GetServerInfo()
  {
    using var client = GetClient();
    return JsonConvert.DeserializeObject<SAboutServer>(client.DownloadString(_serviceEndpoint + "/about"));
  }

  /// <summary>
  /// Gets the server-side favourites.
  /// </summary>
  /// <returns>The user favourites.</returns>
  public IList<SCredential> GetUserFavourites()
  {
    using var client = GetClient();
    return JsonConvert.DeserializeObject<IList<SCredential>>(client.DownloadString(_serviceEndpoint + "/UserFavourites"));
  }

  /// <summary>
  /// Determines if the specified action name on the specified credential ID requires a comment.
  /// </summary>
  /// <param name="id">The ID of the credential to perform the action.</param>
  /// <param name="actionName">The name of the action to peform.</param>
  /// <returns>True if this action requires a comment, false otherwise.</returns>
  public bool IsCommentRequired(Guid id, string actionName)
  {
    using var client = GetClient();
    var json = JsonConvert.SerializeObject(new SCommentAction { ActionName = actionName });
    return JsonConvert.DeserializeObject<bool>(client.UploadString(_serviceEndpoint + "/iscommentrequired/" + id, "POST", json));
  }

  /// <summary>
  /// Gets a value indicating whether the server offline is available.
  /// </summary>
  /// <returns>Whether the offline functionality is available.</returns>
  public bool IsOfflineAvailable()
  {
    using var client = GetClient();
    return JsonConvert.DeserializeObject<bool>(client.DownloadString(_serviceEndpoint + "/isofflineavailable"));
  }

  /// <summary>
  /// Performs a custom offline sync operation.
  /// </summary>
  /// <param name="usageComment">Usage comment.</param>
  /// <returns>Credential IDs and changed passwords for offline use.</returns>
  public Dictionary<Guid, string> OfflineSync(string? usageComment = null)
  {
    using var client = GetClient();
    var json = JsonConvert.SerializeObject(new SUsageComment { Comment = usageComment });
    // A null or "null" reply yields an empty dictionary rather than null.
    return JsonConvert.DeserializeObject<Dictionary<Guid, string>>(
             client.UploadString(
               _serviceEndpoint + "/credential/sync",
               "POST",
               json)) ?? [];
  }

  /// <summary>
  /// Performs a custom search operation.
  /// </summary>
  /// <param name="args">The search options.</param>
  /// <returns>The server's response string.</returns>
  public SSearchResults Search(SearchArguments args)
  {
    using var client = GetClient();
    var data = JsonConvert.SerializeObject(args);
    return JsonConvert.DeserializeObject<SSearchResults>(client.UploadString(_serviceEndpoint + "/search", "POST", data));
  }

  /// <summary>
  /// Serializes a credential into its string form.
  /// </summary>
  /// <param name="credential">The credential to serialize.</param>
  /// <returns>The serialized credential data.</returns>
  public string SerializeCredential(SCredential credential)
    => JsonConvert.SerializeObject(credential);

  /// <summary>
  /// Updates the existing credential in the PassMan server.
  /// </summary>
  /// <param name="credential">The credential to update.</param>
  public void UpdateCredential(SCredential credential)
    => UpdateSerializedCredential(credential.Id, JsonConvert.SerializeObject(credential));

  /// <summary>
  /// Updates the existing credential group in the PassMan server.
  /// </summary>
  /// <param name="credentialGroup">The credential group to update.</param>
  public void UpdateCredentialGroup(SCredentialGroup credentialGroup)
  {
    using var client = GetClient();
    var data = JsonConvert.SerializeObject(credentialGroup);
    client.UploadString(_serviceEndpoint + "/credentialgroup/" + credentialGroup.Id, "PUT", data);
  }

  /// <summary>
  /// Updates the existing credential in the PassMan server, optionally encoding it.
  /// </summary>
  /// <param name="id">The ID of credential to update</param>
  /// <param name="serializedCredential">The serialized credential to update.</param>
  public void UpdateSerializedCredential(Guid id, string serializedCredential)
  {
    using var client = GetClient();
    client.UploadString(_serviceEndpoint + "/credential/" + id, "PUT", serializedCredential);
  }

  /// <summary>
  /// Checks the give WebException's response to determine if we should perform two-factor authentication.
  /// </summary>
  /// <param name="ex">The WebException generated from the authentication request.</param>
  /// <exception cref="PassManTwoFactorException">Thrown if two-factor is required and/or our authentication failed for other reasons.</exception>
  private void CheckTwoFactor(Exception ex)
  {
    // Only a WebException with a server response can carry the two-factor headers; anything else
    // leaves the caller to report a plain auth error.
    if (ex is not WebException { Response: not null } web)
    {
      return;
    }

    // if our headers indicate two-factor is required, abort further operations and notify user
    var value = web.Response.Headers.Get(TwoFactorHeader);
    var prov = web.Response.Headers.Get(TwoFactorProviderHeader);
    // Matching is exact and case-sensitive; a header value other than "required" is treated as an
    // ordinary login failure.
    if (!string.IsNullOrEmpty(value) && value.Equals("required"))
    {
      // capture the specific provider we were dealt with so we can retransmit the token with the same provider
      TwoFactorProvider = prov ?? "";
      // Thrown here, so two-factor takes precedence over the generic PassManAuthException thrown
      // by the caller.
      throw new PassManTwoFactorException("Two-Factor Authentication is required by this user.");
    }
  }

  /// <summary>
  /// Gets the access token we've received with this client's configured credentials.
  /// </summary>
  /// <remarks>Token is cached statically and shared among clients.</remarks>
  /// <returns>The access token received.</returns>
  /// <exception cref="PassManAuthException">The user could not be authenticated.</exception>
  private string GetAccessToken()
  {
    if (Token != null)
    {
      return Token;
    }

    using var client = new PassManWebClient();
    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
    // Both the code and provider must be set; a code without a known provider is not sent.
    if (!string.IsNullOrWhiteSpace(TwoFactorToken) && !string.IsNullOrWhiteSpace(TwoFactorProvider))
    {
      client.Headers[TwoFactorHeader] = TwoFactorToken;
      client.Headers[TwoFactorProviderHeader] = TwoFactorProvider;
    }

    // Both values are URL-encoded because this is a form body; a null username encodes as empty.
    var reqString = $"grant_type=password&username={HttpUtility.UrlEncode(_username)}&password={HttpUtility.UrlEncode(DecodeSecureString(_password!))}";
    string respString;
    try
    {
      respString = client.UploadString(_tokenEndpoint, "POST", reqString);
    }
    catch (WebException ex)
    {
      // check the response to see if two-factor authencation is required
      CheckTwoFactor(ex.InnerException!);
      throw new PassManAuthException(ex.Message, ex);
    }
    var auth = System.Text.Json.JsonSerializer.Deserialize(respString, PassManJsonSerializerContext.Default.PassManTokenResponse);
    if (string.IsNullOrEmpty(auth?.AccessToken))
    {
      throw new PassManAuthException("Failed to receive access token from authorization server.");
    }
    // Cached before the expiry is checked; if the expiry is missing the throw below leaves the old
    // expiry, so the token may read as null or as valid depending on that old value.
    Token = auth.AccessToken;

    if (auth.ExpiresIn is not { } expiresIn)
    {
      throw new PassManAuthException("Failed to receive token expiry from authorization server.");
    }

    // An expires_in of 3600 keeps the token cached for one hour from now, local clock.
    _tokenExpiry = DateTimeOffset.Now.AddSeconds(expiresIn);

    return auth.AccessToken;
  }

  /// <summary>
  /// Sets up the PassManClient instance.
  /// Ensure that dispose is called for the PassManClient to clear the headers from memory.
  /// </summary>
  /// <returns>A WebClient properly configured for SSL/TLS communication with PassMan.</returns>
  private PassManWebClient GetClient()
  {
    var client = new PassManWebClient
    {
      Headers = _headers!
    };
    // With SSO on no bearer token is requested, so a password is never sent.
    if (UseSSO)
    {
      LoadSSOCookies();
      client.CookieContainer.Add(_cookieCollection);
    }
    else
    {
      // The raw token goes into the Authorization header with no scheme prefix.
      client.Headers[HttpRequestHeader.Authorization] = GetAccessToken();
    }

    return client;
  }

  /// <summary>
  /// Store single sign-on authentication cookies.
  /// </summary>
  private void LoadSSOCookies()
  {
    // Cookies are requested from the callback only while the shared collection is empty; once
    // filled they are never reloaded or cleared here.
    if (_cookieCollection.Count > 0)
    {
      return;
    }
    // If no callback is set the collection stays empty and requests go out without cookies.
    OnSSOLogin?.Invoke(_cookieCollection);
  }

  /// <summary>
  /// Invoked when the PassManClient needs single sign-on cookies.
  /// </summary>
  public SSOLogin? OnSSOLogin { get; set; }

  /// <summary>
  /// Gets or sets the two-factor provider to use. This value is set if and when two-factor is required.
  /// </summary>
  public string? TwoFactorProvider { get; set; }

  /// <summary>
  /// Gets or sets the two-factor token to include in authentication headers.
  /// </summary>
  public string? TwoFactorToken { get; set; }

  /// <summary>
  /// Gets or sets if we should use SSO.
  /// </summary>
  public bool UseSSO { get; set; }
}
