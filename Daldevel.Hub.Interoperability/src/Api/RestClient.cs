using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Authentication;
using Daldevel.Hub.Interoperability.Entities.Instances;
using Daldevel.Hub.Interoperability.Exceptions;
using Daldevel.Hub.Interoperability.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Daldevel.Hub.Interoperability.Api
{
    /// <summary>
    /// wraps JSON.NET flavors of serialization / deserialization into a single class
    /// </summary>
    public partial class RestClient
    {
        #region Fields
        private const string Accept = "application/json";
        private const string Authorization_Header = "Authorization";
        private const string Bearer_Prefix = "Bearer ";
        private const string ContentType = "text/json";
        private const string DeleteVerb = "DELETE";
        private const string GetVerb = "GET";
        private const string PostVerb = "POST";
        private const string PutVerb = "PUT";
        private const string TokenId_Header = "tokenId";
        #endregion

        #region Properties

            /// <summary>
            /// Gets or sets the session key.
            /// </summary>
            /// <value>
            /// The session key.
            /// </value>
            public byte[] SessionKey { get; set; } = null;

        #endregion Properties

        #region Properties (Privates)

            /// <summary>
            /// Gets or sets the lucid token endpoint retry recursion.
            /// </summary>
            /// <value>
            /// The lucid token endpoint retry recursion.
            /// </value>
            private bool LucidTokenEndPointRetry { get; set; } = false;

        #endregion

        #region ctor

            /// <summary>
            /// Initializes a new instance of the <see cref="RestClient"/> class.
            /// </summary>
            /// <param name="baseAddress">The base address.</param>
            /// <param name="sessionKey">The session key.</param>
            /// <param name="lucidContext">The lucid context.</param>
            /// <param name="serverInfo">The server information.</param>
            public RestClient(string baseAddress, byte[] sessionKey, LucidContext lucidContext, AssetServerInformation serverInfo)
            {
                Cookie = new CookieContainer();
                // Built lazily once per client; SerializeObject uses it, while DeserializeObject
                // reads with Json.NET defaults.
                JsonSerializerSettings = new Lazy<JsonSerializerSettings>(GetJsonSerializerSettings);
                BaseAddress = baseAddress.TrimEnd('/');
                SessionKey = sessionKey;
                LucidContext = lucidContext;
                ServerInfo = serverInfo;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="RestClient"/> class.
            /// </summary>
            /// <param name="baseAddress">The base address.</param>
            /// <param name="lucidContext">The lucid context.</param>
            /// <param name="serverInfo">The server information.</param>
            public RestClient(string baseAddress, LucidContext lucidContext, AssetServerInformation serverInfo)
            {
                Cookie = new CookieContainer();
                JsonSerializerSettings = new Lazy<JsonSerializerSettings>(GetJsonSerializerSettings);
                BaseAddress = baseAddress.TrimEnd('/');
                LucidContext = lucidContext;
                ServerInfo = serverInfo;
            }

        #endregion

        #region Properties

            /// <summary>
            /// Gets or sets the server information.
            /// </summary>
            /// <value>
            /// The server information.
            /// </value>
            public AssetServerInformation ServerInfo { get; set; }

            /// <summary>
            /// Gets or sets the token identifier.
            /// </summary>
            /// <value>
            /// The token identifier.
            /// </value>
            public Guid TokenID { get; set; }

            /// <summary>
            /// Gets or sets the lucid context.
            /// </summary>
            /// <value>
            /// The lucid context.
            /// </value>
            public LucidContext LucidContext { get; set; }

        #endregion

        #region Properties (Private)

            /// <summary>
            /// Gets or sets the base address.
            /// </summary>
            /// <value>
            /// The base address.
            /// </value>
            private string BaseAddress { get; set; }

            /// <summary>
            /// Gets or sets the cookie.
            /// </summary>
            /// <value>
            /// The cookie.
            /// </value>
            private CookieContainer Cookie { get; set; }

            /// <summary>
            /// Gets or sets the json.net settings.
            /// </summary>
            private Lazy<JsonSerializerSettings> JsonSerializerSettings { get; set; }

        #endregion

        #region Methods (Public)

            /// <summary>
            /// Deserializes the specified string into object.
            /// </summary>
            /// <typeparam name="T">Desired object type </typeparam>
            /// <param name="value">The string to deserialize into object.</param>
            /// <returns>
            /// The deserialized string.
            /// </returns>
            public T DeserializeObject<T>(string value)
            {
                return JsonConvert.DeserializeObject<T>(value);
            }

            /// <summary>
            /// Posts the request.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="apiUrl">The API URL.</param>
            /// <param name="postObject">The post object.</param>
            /// <returns></returns>
            public SaveInfoEntity PostRequest<T>(string apiUrl, T postObject) where T : class
            {
                return PostRequest<T, SaveInfoEntity>(apiUrl, postObject);
            }

            /// <summary>
            /// Puts the request.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="apiUrl">The API URL.</param>
            /// <param name="putObject">The put object.</param>
            /// <returns></returns>
            public SaveInfoEntity PutRequest<T>(string apiUrl, T putObject) where T : class
            {
                return PutRequest<T, SaveInfoEntity>(apiUrl, putObject);
            }

            /// <summary>
            /// Serializes the specified object into string.
            /// </summary>
            /// <param name="value">The object to serialize.</param>
            /// <returns>
            /// The serialized object.
            /// </returns>
            public string SerializeObject(object value)
            {
                return JsonConvert.SerializeObject(value, JsonSerializerSettings.Value);
            }

        #endregion

        #region Methods (Internal)

            /// <summary>
            /// Gets the specified API url.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="apiUrl">The API URL.</param>
            /// <returns></returns>
            internal InfoDataEntity<T> GetData<T>(string apiUrl)
            {
                var request = CreateRequest(apiUrl, GetVerb);

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var stream = response.GetResponseStream();
                    var json = ReadResponse(stream);
                    // The server can answer with a normal status but an error body; only this
                    // exact text turns into an exception, other error bodies reach the
                    // deserializer below.
                    if (json?.Contains("\"errorMessage\":\"Unexpected exception.") == true)
                    {
                        var exceptionMessage = "Unexpected exception";
                        // A body that fails to parse leaves the generic message, so the
                        // WebException below is always thrown.
                        try
                        {
                            var messageContainer = DeserializeObject<BaseResultEntity>(json);
                            if (messageContainer != null && !string.IsNullOrEmpty(messageContainer.DetailedErrorMessage))
                                exceptionMessage = "\r\n" + messageContainer.DetailedErrorMessage;
                        }
                        catch
                        {
                            // ignored
                        }
                        throw new WebException(exceptionMessage);
                    }

                    try
                    {
                        var tt = DeserializeObject<T>(json);
                        // SaveResult.Save marks success even when the body was empty and Data is
                        // therefore null.
                        var ret = new InfoDataEntity<T>{ Result = SaveResult.Save, Data = tt };
                        return ret;
                    }
                    catch (JsonReaderException)
                    {
                        var ret = new InfoDataEntity<T>{ Result = SaveResult.UnknownError };
                        return ret;
                    }
                }

            }

        #endregion Methods

        #region Methods (private)

            /// <summary>
            /// Gets the json.net settings.
            /// </summary>
            /// <returns></returns>
            private static JsonSerializerSettings GetJsonSerializerSettings()
            {
                var jsonSerializerSettings = new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore
                };
                return jsonSerializerSettings;
            }

            /// <summary>
            /// Reads the complete stream.
            /// </summary>
            /// <param name="input">The input.</param>
            /// <returns></returns>
            private static byte[] ReadCompleteStream(Stream input)
            {
                if (input == null)
                    return null;

                // Chunks of 16 KB are copied until Read returns 0; a null stream yields null
                // rather than an empty array.
                byte[] buffer = new byte[16384];

                using (MemoryStream ms = new MemoryStream())
                {
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, read);
                    }

                    return ms.ToArray();
                }
            }

            /// <summary>
            /// Reads the response.
            /// </summary>
            /// <param name="stream">The stream.</param>
            /// <returns></returns>
            private static string ReadResponse(Stream stream)
            {
                string content;
                using (var reader = new StreamReader(stream))
                {
                    content = reader.ReadToEnd();
                }
                return content;
            }

            /// <summary>
            /// Creates the request.
            /// </summary>
            /// <param name="apiUrl">The API URL.</param>
            /// <param name="verb">The verb.</param>
            /// <returns></returns>
            private HttpWebRequest CreateRequest(string apiUrl, string verb)
            {
                apiUrl = FormatUrl(apiUrl);

                // set up our request and response objects
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(apiUrl);
                request.ContentType = ContentType;
                request.Accept = Accept;
                request.Method = verb;
                // Every request carries the current access token; a token replaced by
                // RefreshAccessToken only reaches requests created after the refresh, and a null
                // Tokens throws here.
                request.Headers.Add(Authorization_Header, Bearer_Prefix + LucidContext.Tokens.AccessToken);
                // Servers below major version 2 also expect the tokenId header, so TokenID must be
                // set before calling them; newer servers get only the bearer token.
                if (ServerInfo.GetMajorServerVersion() < 2)
                    request.Headers.Add(TokenId_Header, TokenID.ToString());
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                // All requests from one client share this container, so cookies set by one
                // response are sent with later requests.
                request.CookieContainer = Cookie;
                request.Credentials = CredentialCache.DefaultCredentials;

                return request;
            }

            /// <summary>
            /// Formats the URL.
            /// </summary>
            /// <param name="url">The URL.</param>
            /// <returns></returns>
            private string FormatUrl(string url)
            {
                // A null or empty path addresses the base address itself.
                if (string.IsNullOrEmpty(url))
                {
                    return BaseAddress;
                }

                // Trailing slashes are removed and a leading one added, e.g. "items/" becomes
                // "/items".
                url = url.TrimEnd('/');
                if ((url.Length > 0) && (url[0] != '/'))
                {
                    url = "/" + url;
                }

                return BaseAddress + url;
            }

            /// <summary>
            /// Gets the response.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="request">The request.</param>
            /// <returns></returns>
            private T GetResponse<T>(HttpWebRequest request) where T : BaseResultEntity, new()
            {
                var response = (HttpWebResponse)request.GetResponse();
                var stream = response.GetResponseStream();
                // No stream is reported as TechnicalError carrying the HTTP status description
                // instead of throwing.
                if (stream == null)
                    return new T {Result = SaveResult.TechnicalError, ErrorMessage = response.StatusDescription};

                var json = ReadResponse(stream);
                if (json?.Contains("\"errorMessage\":\"Unexpected exception.") == true)
                {
                    var exceptionMessage = "Unexpected exception";
                    try
                    {
                        var messageContainer = DeserializeObject<BaseResultEntity>(json);
                        if (messageContainer != null && !string.IsNullOrEmpty(messageContainer.DetailedErrorMessage))
                            exceptionMessage = "\r\n" + messageContainer.DetailedErrorMessage;
                    }
                    catch
                    {
                        // ignored
                    }
                    throw new WebException(exceptionMessage);
                }

                try
                {
                    return DeserializeObject<T>(json);
                }
                catch (JsonReaderException)
                {
                    return new T { Result = SaveResult.UnknownError };
                }

            }

            /// <summary>
            /// Refreshes the access token.
            /// </summary>
            /// <returns></returns>
            /// <exception cref="LucidTokensIsInvalidHubException">Invalid lucid tokens</exception>
            public bool RefreshAccessToken()
            {
                // Without an endpoint no refresh is attempted and false is returned; the retry
                // branch below clears the endpoint, so a second failure path ends here.
                if (string.IsNullOrEmpty(LucidContext.LucidTokenEndPoint))
                    return false;

                // Form body for the OAuth refresh_token grant; client id and refresh token are
                // form-escaped before appending, and the whole body is ASCII-encoded.
                var postData = "grant_type=" + Uri.EscapeDataString("refresh_token");
                postData += "&client_id=" + Uri.EscapeDataString(LucidContext.ClientID ?? string.Empty);
                postData += "&refresh_token=" + Uri.EscapeDataString(LucidContext.Tokens.RefreshToken ?? string.Empty);

                var dataStream = Encoding.ASCII.GetBytes(postData);

                var request = (HttpWebRequest)WebRequest.Create(LucidContext.LucidTokenEndPoint);
                request.Method = PostVerb;
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength must be set before the request stream is opened and match the
                // bytes written.
                request.ContentLength = dataStream.Length;

                using (var newStream = request.GetRequestStream())
                    newStream.Write(dataStream, 0, dataStream.Length);

                var response = (HttpWebResponse)request.GetResponse();
                // On .NET Framework most error statuses make GetResponse throw a WebException, so
                // this branch sees only non-OK statuses that do not throw.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // The flag limits this to one retry: a second non-OK status while it is set
                    // throws instead of recursing again.
                    if(LucidTokenEndPointRetry)
                        throw new LucidTokensIsInvalidHubException("Invalid lucid tokens");

                    // try to clear then access token endpoint then get from Oauth endpoints
                    LucidTokenEndPointRetry = true;
                    LucidContext.LucidTokenEndPoint = string.Empty;
                    try
                    {
                        // ReSharper disable once TailRecursiveCall
                        return RefreshAccessToken();
                    }
                    finally
                    {
                        LucidTokenEndPointRetry = false;
                    }
                }
                // Reset so the next refresh may retry once again.
                LucidTokenEndPointRetry = false;
                var stream = response.GetResponseStream();
                var json = ReadResponse(stream);
                
                if (json == null)
                    return false;

                AuthenticationLucidData access;
                try
                {
                    access = DeserializeObject<AuthenticationLucidData>(json);
                }
                catch (JsonReaderException)
                {
                    return false;
                }

                // Both tokens are replaced; the server's new refresh token is used for the next
                // refresh.
                var tokens = new LucidTokens { AccessToken = access.AccessToken, RefreshToken = access.RefreshToken };
                LucidContext.Tokens = tokens;

                return true;
            }

            /// <summary>
            /// Prepare the body object - encrypt the password an username if needed.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="bodyObject">The object.</param>
            /// <param name="streamWriter">The stream writer.</param>
            private void PrepareBodyObject<T>(T bodyObject, StreamWriter streamWriter) where T : class
            {
                // A null body writes nothing and leaves the writer open.
                if (bodyObject == null)
                    return;

                string jsonString = SerializeObject(bodyObject);
                streamWriter.Write(jsonString);

                streamWriter.Flush();
                // Closing the writer also closes the request stream under it, so nothing can be
                // written to the request afterwards.
                streamWriter.Close();
            }

        #endregion
    }
}
