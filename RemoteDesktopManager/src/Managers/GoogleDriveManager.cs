/*
 * Runs Google's OAuth sign-in for a desktop app with PKCE: it makes a random verifier and state,
 * listens on a free loopback port, opens the browser at the consent page, checks the single
 * redirect that comes back, and trades the code for tokens by a form POST. The refresh token is
 * the result, and it is also kept in the shared static GoogleDriveLoginCode. Other helpers pick an
 * export format and file extension for native Docs and Sheets files, confirm an account through
 * the UI service and a GoogleDriveClient, and ask the user what to do about a file that already
 * exists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Services;
using Newtonsoft.Json;

using RestSharp;
using Uri = System.Uri;
using RemoteDesktopManager.GoogleDrive;
using System.Net.Sockets;
using System.Net.Http;
namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class GoogleDriveManager
    {
        /// <summary>
        /// Shared state: after DoGoogleDriveAuthentication it holds the refresh token, or the word
        /// "failed" when none came back. ValidateGoogleDriveAccount sets it to empty on both of its
        /// paths.
        /// </summary>
        public static string GoogleDriveLoginCode;

        /// <summary>
        /// Two credential pairs; the parameterless overloads in this class only ever use the
        /// standard pair.
        /// </summary>
        public const string RESTRICTED_CLIENT_ID = "YOUR_RESTRICTED_CLIENT_ID";
        public const string RESTRICTED_CLIENT_SECRET = "YOUR_RESTRICTED_CLIENT_SECRET";

        public const string STANDARD_CLIENT_ID = "YOUR_STANDARD_CLIENT_ID";
        public const string STANDARD_CLIENT_SECRET = "YOUR_STANDARD_CLIENT_SECRET";

        // Endpoint
        private const string AuthorizationEndpoint = "https://accounts.google.com/o/oauth2/v2/auth";
        /// <summary>
        /// These two native types are the only inputs GetExportMimeType maps. The two Office types
        /// below are the exports it prefers for them.
        /// </summary>
        private const string GOOGLE_DOCS_MIMETYPE = "application/vnd.google-apps.document";
        private const string GOOGLE_SPREADSHEET_MIMETYPE = "application/vnd.google-apps.spreadsheet";
        private const string WORD_EXPORT_MIMETYPE = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
        private const string EXCEL_EXPORT_MIMETYPE = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

       

        /// <summary>
        /// Gives the URL-safe, unpadded form used for PKCE values. For example, bytes FB FF encode
        /// to "+/8=", which becomes "-_8".
        /// </summary>
        public static string Base64urlencodeNoPadding(byte[] buffer)
        {
            var base64 = System.Convert.ToBase64String(buffer);

            // Converts base64 to base64url.
            base64 = base64.Replace("+", "-");
            base64 = base64.Replace("/", "_");
            // Strips padding.
            base64 = base64.Replace("=", string.Empty);

            return base64;
        }

        /// <summary>
        /// Loopback sign-in with the application's standard client.
        /// </summary>
        public static (string, bool) DoGoogleDriveAuthentication()
        {
            return DoGoogleDriveAuthentication(STANDARD_CLIENT_ID, STANDARD_CLIENT_SECRET);
        }

        /// <summary>
        /// Returns (refresh token, true) on success. It returns (empty, false) when the redirect
        /// carries an error, lacks code or state, has a state that differs from ours, or the
        /// exchange yields no refresh token. restrictedPerms narrows the scope from the whole Drive
        /// to the app-data folder.
        /// </summary>
        public static (string, bool) DoGoogleDriveAuthentication(string clientID, string clientSecret,
            bool restrictedPerms = false)
        {

            // Generate PKCE Code Verifier
            string randomDataBase64url = GenerateBase64url(32);

            // Generate State
            string state = GenerateBase64url(32);

            var redirectURI = string.Format("http://{0}:{1}/", IPAddress.Loopback, GenerateUnusedPort());

            var http = new HttpListener();

            try
            {

                http.Prefixes.Add(redirectURI);
                http.Start();

                string perms = restrictedPerms ? "https://www.googleapis.com/auth/drive.appdata" : "https://www.googleapis.com/auth/drive";
                // The challenge is base64url(SHA-256(verifier)), matching method S256. GetTokens
                // later sends the raw verifier so the server can recompute and compare it.
                var authorizationRequest =
                    $"{AuthorizationEndpoint}?response_type=code&scope={perms}&redirect_uri={Uri.EscapeDataString(redirectURI)}&client_id={clientID}&state={state}&code_challenge={Base64urlencodeNoPadding(GenerateSha256(randomDataBase64url))}&code_challenge_method={"S256"}";

                WebBrowserService.OpenBrowser(authorizationRequest);

                // Blocks the calling thread until the first request reaches the listener. Only
                // that one request is read.
                var context = http.GetContext();
                // Redirecting the browser shows the user a finished page; the query string is
                // still readable from context.Request after the response closes.
                context.Response.Redirect("https://login.example/op/success");
                context.Response.Close();

                // The listener is no longer needed once the request is in. The finally block stops
                // and closes it again, so every return path frees the port.
                http.Stop();

                if (context.Request.QueryString.Get("error") != null)
                {
                    return (string.Empty, false);
                }

                // Both code and state are needed: the state check below and the token exchange
                // each depend on one of them.
                if (context.Request.QueryString.Get("code") == null
                    || context.Request.QueryString.Get("state") == null)
                {
                    return (string.Empty, false);
                }

                string code = context.Request.QueryString.Get("code");
                if (context.Request.QueryString.Get("state") != state)
                {
                    return (string.Empty, false);
                }

                // The redirect URI must be the same string sent in the authorization request, or
                // the exchange is refused.
                var tokens = GetTokens(clientID, clientSecret, code, randomDataBase64url, redirectURI);

                GoogleDriveLoginCode = string.IsNullOrEmpty(tokens.Item2) ? "failed" : tokens.Item2;

                return string.IsNullOrEmpty(tokens.Item2) ? (string.Empty, false) : (tokens.Item2, true);
            }
            finally
            {
                http.Stop();
                http.Close();
            }
        }

        /// <summary>
        /// length counts random bytes, not characters; n bytes yield ceil(4n/3) characters.
        /// </summary>
        public static string GenerateBase64url(uint length)
        {
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            var bytes = new byte[length];
            rng.GetBytes(bytes);

            return Base64urlencodeNoPadding(bytes);
        }

        public static byte[] GenerateSha256(string inputStirng)
        {
            // ASCII is enough here because the verifier comes from GenerateBase64url, whose
            // characters are all ASCII.
            byte[] bytes = Encoding.ASCII.GetBytes(inputStirng);
            SHA256Managed sha256 = new SHA256Managed();
            return sha256.ComputeHash(bytes);
        }

        /// <summary>
        /// Port 0 lets the OS choose a free port. The listener is stopped at once so HttpListener
        /// can bind that number.
        /// </summary>
        public static int GenerateUnusedPort()
        {
            // (port number: 0) finds an unused port for us, and then we instantly free it
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var portNumber = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return portNumber;
        }

        /// <summary>
        /// Returns empty for a null or empty dictionary, or for any type other than the two
        /// natives. A spreadsheet gets xlsx if offered, else the first key. A document gets docx,
        /// then text/plain, then the first key. For example, a document with keys {application/pdf,
        /// text/plain} yields text/plain.
        /// </summary>
        public static string GetExportMimeType(string mimeType, IDictionary<string, string> supportedExportTypes)
        {
            if (supportedExportTypes == null || supportedExportTypes.Count < 1)
                return string.Empty;

            switch (mimeType)
            {
                case GOOGLE_SPREADSHEET_MIMETYPE:
                    if (supportedExportTypes.ContainsKey(EXCEL_EXPORT_MIMETYPE))
                    {
                        return EXCEL_EXPORT_MIMETYPE;
                    }

                    return supportedExportTypes.Keys.First();
                case GOOGLE_DOCS_MIMETYPE:
                    if (supportedExportTypes.ContainsKey(WORD_EXPORT_MIMETYPE))
                    {
                        return WORD_EXPORT_MIMETYPE;
                    }

                    if (supportedExportTypes.ContainsKey("text/plain")) //fallback
                    {
                        return "text/plain";
                    }

                    return supportedExportTypes.Keys.First();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Native spreadsheets map to .xlsx and native documents to .txt. Any type not listed
        /// returns empty.
        /// </summary>
        public static string GetExtensionFromMimeType(string mimeType)
        {
            switch (mimeType)
            {
                case GOOGLE_SPREADSHEET_MIMETYPE:
                case EXCEL_EXPORT_MIMETYPE:
                    return ".xlsx";
                case "application/pdf":
                    return ".pdf";
                case WORD_EXPORT_MIMETYPE:
                    return ".docx";
                case "application/vnd.oasis.opendocument.text":
                    return ".odt";
                case "image/svg+xml":
                    return ".svg";
                case "text/plain":
                case GOOGLE_DOCS_MIMETYPE:
                    return ".txt";
                case "text/csv":
                    return ".csv";
                case "image/jpeg":
                    return ".jpg";
                case "text/html":
                    return ".html";
                case "application/rtf":
                    return ".rtf";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Validates with the application's standard client.
        /// </summary>
        public static string ValidateGoogleDriveAccount()
        {
            return ValidateGoogleDriveAccount(STANDARD_CLIENT_ID, STANDARD_CLIENT_SECRET);
        }

        /// <summary>
        /// Returns the refresh token only when the UI sign-in reports success and a
        /// GoogleDriveClient built from that token says it is connected; otherwise it returns null.
        /// The client id, secret and restricted flag go only to that client.
        /// </summary>
        public static string ValidateGoogleDriveAccount(string clientId, string clientSecret, bool restricted = false, GoogleDriveConnectionDataSource datasource = null)
        {
            var authResult = UIService.ShowGoogleDriveAuthentication(datasource);
            if (!authResult.Success)
            {
                GoogleDriveLoginCode = string.Empty;
                return null;
            }
            
            GoogleDriveLoginCode = string.Empty;
            var refreshToken = authResult.RefreshToken;
            var client = new GoogleDriveClient(refreshToken, clientId, clientSecret, restricted);

            if (!client.IsConnected)
                return null;
            
            return refreshToken;
        }
        /// <summary>
        /// Returns (access token, refresh token). On a WebException both are empty. An HTTP error
        /// with a body logs that body; any other case logs the exception.
        /// </summary>
        static (string, string) GetTokens(string clientID, string clientSecret, string code, string verifier, string redirectURI)
        {
            string tokenEndpoint = "https://www.googleapis.com/oauth2/v4/token";
            string _tokenRequestBody =
                $"code={code}&redirect_uri={Uri.EscapeDataString(redirectURI)}&client_id={clientID}&code_verifier={verifier}&client_secret={clientSecret}&scope=&grant_type=authorization_code";

            HttpWebRequest _tokenRequest = (HttpWebRequest)HttpWebRequest.Create(tokenEndpoint);
            _tokenRequest.Method = "POST";
            _tokenRequest.ContentType = "application/x-www-form-urlencoded";
            // Sent as given; the exchange's reply is always read as JSON below.
            _tokenRequest.Accept = "Accept=text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";

            // ContentLength is set from the encoded bytes before the request stream is opened and
            // written.
            byte[] _byteVersion = Encoding.ASCII.GetBytes(_tokenRequestBody);
            _tokenRequest.ContentLength = _byteVersion.Length;
            Stream stream = _tokenRequest.GetRequestStream();
            stream.Write(_byteVersion, 0, _byteVersion.Length);
            stream.Close();

            try
            {
                using (var reader = new StreamReader(_tokenRequest.GetResponse()?.GetResponseStream() ?? Stream.Null))
                {
                    Dictionary<string, string> tokenEndpointDecoded =
                        JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd());
                    // A reply without an access token throws KeyNotFoundException, and the handler
                    // below only catches WebException.
                    var _access_token = tokenEndpointDecoded["access_token"];
                    // A reply without refresh_token leaves null here, which
                    // DoGoogleDriveAuthentication treats as failure through IsNullOrEmpty.
                    tokenEndpointDecoded.TryGetValue("refresh_token", out var _refresh_token);
                    return (_access_token, _refresh_token);
                }
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    if (ex.Response is HttpWebResponse response)
                    {
                        using (var reader = new StreamReader(response.GetResponseStream() ?? Stream.Null))
                        {
                            string text = reader.ReadToEnd();
                            // An empty error body falls through to the generic log below.
                            if (!string.IsNullOrEmpty(text))
                            {
                                LogManager.LogSilentError(text, true);
                                return (string.Empty, string.Empty);
                            }
                        }
                    }
                }

                LogManager.LogSilentErrorWithoutErrorHandling(ex);
                return (string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Shows the dialog with only the file's name and the listed choices. It returns false only
        /// when the choice equals FileExistsResult's default value, and true for any other choice.
        /// </summary>
        public static bool CheckFileExists(string filename)
        {
            var result = UIService.ShowFileExists(Path.GetFileName(filename), FileExistsResult.OverwriteAll, FileExistsResult.OverwriteAllOlder, FileExistsResult.OverwriteIfSizeDiffer,  FileExistsResult.SkipAll, FileExistsResult.Rename, FileExistsResult.Retry);
            if (result == default(FileExistsResult))
                return false;
            return true;
        }
    }
}
