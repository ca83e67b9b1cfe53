using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

// In the macOS namespace, not in Services: under its Kernel property's name in Services, it would make that
// name ambiguous in the files that import both Services and Kernel's members.
namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The web browser service Kernel hands out. Pages open in an outside browser through the macOS "open"
    /// command, as the core's other links do (BusinessHelper); a chosen browser by its application name
    /// ("open -a"). Downloads and uploads go through one HTTP client over the options' proxy settings.
    /// It calls WebBrowserManager nowhere but for CreateWebClient (WebBrowserManager hands on to it).
    /// </summary>
    public class WebBrowserService : IWebBrowserService
    {
        private HttpClient httpClient;

        public string ServiceName => "WebBrowserService";

        /// <summary>
        /// Created on first use, through the default proxy of the options (ProxyManager), sending no default
        /// credentials to the sites it calls.
        /// </summary>
        public HttpClient HttpClient => httpClient ??= WebBrowserManager.CreateWebClient(true, OptionManager.Options.DefaultProxy);

        /// <summary>
        /// The address typed in an entry's URL field: surrounding blanks and quotes dropped.
        /// </summary>
        public string ExtractUrl(string url) => url?.Trim().Trim('"', '\'').Trim();

        /// <summary>
        /// The credential entry of the private vault that the entry's OTP search string names, looked up the way
        /// OtpHelper looks up a credential by its private vault search string.
        /// </summary>
        public Connection FindOTPPrivateVaultSearch(IWebConnection webConnection)
        {
            if (string.IsNullOrEmpty(webConnection?.OTPPrivateVaultSearchString))
            {
                return null;
            }

            var result = PrivateConnectionManager.FindConnectionIDByName(new PrivateVaultSearchParameter
            {
                SearchString = webConnection.OTPPrivateVaultSearchString,
                ConnectionTypes = new[] { ConnectionType.Credential }
            });
            var connectionID = result?.GetConnectionID(true, false, false);
            return string.IsNullOrEmpty(connectionID) ? null : Kernel.PrivateConnectionService.FindConnection(connectionID);
        }

        public WebBrowserApplication GetDefaultWebBrowserApplication() => OptionManager.Options.DefaultWebBrowserApplication;

        /// <summary>
        /// Points the website entry at the proxy tunnel entry it runs through (its VPN's existing session): the
        /// tunnel's local end when it listens locally, else its proxy server, with the tunnel's proxy kind and
        /// credentials.
        /// </summary>
        public void InjectProxy(Connection connection, string existingSessionId)
        {
            var tunnel = EngineCurrencyManager.DataSourceEngine?.FindConnection(existingSessionId)?.ProxyTunnel;
            if (connection?.Web == null || tunnel == null)
            {
                return;
            }

            var local = tunnel.LocalPort > 0;
            connection.Web.ProxyUrl = local ? (string.IsNullOrEmpty(tunnel.LocalHost) ? "127.0.0.1" : tunnel.LocalHost) : tunnel.ProxyHost;
            connection.Web.ProxyPort = local ? tunnel.LocalPort : tunnel.ProxyPort;
            connection.Web.ChromeProxyType = Enum.TryParse(tunnel.ProxyType.ToString(), true, out ChromeProxyType type) ? type
                : tunnel.ProxyType.ToString().StartsWith("Socks5", StringComparison.OrdinalIgnoreCase) ? ChromeProxyType.Socks5 : ChromeProxyType.Http;
            connection.Web.ProxyUsername = tunnel.Username;
            connection.Web.ProxyPassword = tunnel.Password;
        }

        public ConnectionResult OpenBrowser(string url) => OpenBrowser(url, GetDefaultWebBrowserApplication());

        public ConnectionResult OpenBrowser(string url, WebBrowserApplication application) => Open(null, url, application, OpenConnectionMode.Default);

        /// <summary>
        /// The external browser connectors' open: the entry's URL with its variables replaced, in the entry's
        /// browser (Default: the options' browser).
        /// </summary>
        public ConnectionResult OpenBrowser(Connection connection, WebConnection webConnection, string url, WebBrowserApplication webBrowserApplication, OpenConnectionMode openConnectionMode)
        {
            var application = webBrowserApplication == WebBrowserApplication.Default ? GetDefaultWebBrowserApplication() : webBrowserApplication;
            return Open(connection, VariableManager.FormatAddhoc(ExtractUrl(url), true, connection), application, openConnectionMode);
        }

        public ConnectionResult OpenBrowserDefault(string url) => Open(null, url, WebBrowserApplication.DefaultBrowser, OpenConnectionMode.Default);

        /// <summary>
        /// A GET that sends the time as If-Modified-Since; null when the address can't be reached.
        /// </summary>
        public ModifiedSinceResponse ReadBytesFromWebIfModifiedSince(string url, DateTime lastModifiedUtc)
        {
            try
            {
                using var request = new HttpRequestMessage(HttpMethod.Get, url);
                if (lastModifiedUtc > DateTime.MinValue)
                {
                    request.Headers.IfModifiedSince = DateTime.SpecifyKind(lastModifiedUtc, DateTimeKind.Utc);
                }

                using var response = HttpClient.Send(request);
                return new ModifiedSinceResponse
                {
                    StatusCode = response.StatusCode,
                    ByteArray = response.StatusCode == HttpStatusCode.OK ? response.Content.ReadAsByteArrayAsync().Result : null,
                    LastModified = response.Content.Headers.LastModified?.UtcDateTime ?? lastModifiedUtc
                };
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// The entry's custom auto-fill values with their variables replaced against the entry, so the page gets
        /// the resolved values.
        /// </summary>
        public void ResolveCustomAutoFillSettings(Connection connection)
        {
            foreach (var item in connection?.Web?.CustomAutoFillHtmlItems ?? Array.Empty<WebCustomAutoFillHtmlItem>())
            {
                if (item.Secure)
                {
                    item.SecureValue = VariableManager.ReplaceVariables(item.SecureValue, connection);
                }
                else
                {
                    item.Value = VariableManager.ReplaceVariables(item.Value, connection);
                }
            }
        }

        /// <summary>
        /// Writes the text as the file at the address (a PUT), returning the server's answer.
        /// </summary>
        public HttpWebResponse SaveFileStreamToWeb(string url, string content)
        {
#pragma warning disable SYSLIB0014
            var request = (HttpWebRequest)WebRequest.Create(url);
#pragma warning restore SYSLIB0014
            request.Method = "PUT";
            var bytes = System.Text.Encoding.UTF8.GetBytes(content ?? string.Empty);
            request.ContentLength = bytes.Length;
            using (var stream = request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }

            return (HttpWebResponse)request.GetResponse();
        }

        /// <summary>
        /// "open" with the page, and "-a" with the browser's application name when one is chosen (macOS); xdg-open with
        /// the page (Linux).
        /// </summary>
        private static ConnectionResult Open(Connection connection, string url, WebBrowserApplication application, OpenConnectionMode mode)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

#if __MAC__
            var startInfo = new ProcessStartInfo("open") { UseShellExecute = false };
            var applicationName = GetApplicationName(application);
#else
            // The Linux program: the desktop's handler for the page, as its own code opens files and links.
            var startInfo = new ProcessStartInfo("xdg-open") { UseShellExecute = false };
            string applicationName = null;
#endif
            if (applicationName != null)
            {
                startInfo.ArgumentList.Add("-a");
                startInfo.ArgumentList.Add(applicationName);
            }

            startInfo.ArgumentList.Add(url);
            try
            {
                var process = Process.Start(startInfo);
                return new ConnectionResult(connection?.ConnectionType ?? ConnectionType.WebBrowser, connection, mode, process);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// The macOS application of a browser choice; null for the system's default browser.
        /// </summary>
        private static string GetApplicationName(WebBrowserApplication application) => application switch
        {
            WebBrowserApplication.Chrome or WebBrowserApplication.GoogleChrome or WebBrowserApplication.ChromeApp => WebBrowserConnectionTypeDescriptor.GOOGLE_CHROME_APPLICATION_NAME,
            WebBrowserApplication.Firefox or WebBrowserApplication.FireFox => WebBrowserConnectionTypeDescriptor.FIREFOX_APPLICATION_NAME,
            WebBrowserApplication.Safari or WebBrowserApplication.Opera or WebBrowserApplication.Chromium => application.ToString(),
            WebBrowserApplication.Edge or WebBrowserApplication.MicrosoftEdge => "Microsoft Edge",
            _ => null
        };
    }
}
