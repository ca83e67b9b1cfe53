/*
 * Holds the connection settings and session state for one CyberArk vault and keeps its
 * authenticated session alive on a timer. The constructor stores the trimmed URL parts and
 * credentials and wires the timer's Elapsed handler without starting it. ResumeKeepAlive starts
 * the timer once a token exists. Each tick asks CyberArkManager to keep the session alive and
 * stops the timer on failure or when the option is off. GenerateApiUrl builds request URLs from a
 * base that is worked out once and cached, and ExtractWebAppPath records the path segment that
 * follows that base.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Security;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class CyberArkContext
    {
        private readonly System.Timers.Timer keepAliveTimer;
        private string baseUri;
        private string token;
        public CookieContainer CookieContainer { get; set; } = new CookieContainer();

        /// <summary>
        /// CyberArk does not recommend storing the password in memory so don't do it. Create context each time password needs to be decrypted.
        /// </summary>
        internal CyberArkContext(string url, string virtualAppName, CyberArkApiVersion apiVersion, CyberArkAuthenticationMode authMode, string username, string password)
        {
            // Trimming slashes lets GenerateApiUrl join the parts with single '/' separators.
            Url = url?.Trim('/');
            VirtualAppName = virtualAppName?.Trim('/');
            ApiVersion = apiVersion;
            AuthMode = authMode;
            Username = username;
            Password = password != null ? password.ToSecureString() : null;
            keepAliveTimer = new System.Timers.Timer();
            keepAliveTimer.Elapsed += KeepAliveTimer_OnElapsed;
        }

        public CyberArkApiVersion ApiVersion { get; private set; }

        public CyberArkAuthenticationMode AuthMode { get; }

        public SecureString Password { get; }

        public string Token
        {
            get { return token; }
            // Surrounding double quotes are stripped, so a JSON-quoted "\"abc\"" is stored as abc.
            set { token = value?.Trim('"'); }
        }

        public string Url { get; private set; }

        public string Username { get; }

        public string VirtualAppName { get; private set; }
        public string WebAppPath { get; private set; }

        public void ExtractWebAppPath(string uri)
        {
            // Only the first successful extraction is kept; later calls return at once.
            if (!string.IsNullOrEmpty(WebAppPath))
                return;

            if (string.IsNullOrEmpty(uri))
                return;

            var baseUrl = GenerateApiUrl();

            if (string.IsNullOrEmpty(baseUrl))
                return;

            try 
            {
                var baseLength = baseUrl.Length;
                var subStringEnd = uri.IndexOf('/', baseLength + 1);

                WebAppPath = uri.Substring(baseLength + 1, subStringEnd - baseLength - 1);
            }
            catch (Exception ex)
            {
                // A uri with no '/' after that segment makes IndexOf return -1, so Substring
                // throws; the exception is only logged and WebAppPath stays unset.
                LogManager.LogDebug(ex, false, true);
            }
        }

        public string GenerateApiUrl(bool api, params string[] path)
        {
            // The base is computed on the first call and reused on later calls through baseUri.
            var uri = baseUri;

            if (string.IsNullOrEmpty(uri))
            {
                uri = Url;

                if (string.IsNullOrEmpty(uri))
                    return string.Empty;

                if (!string.IsNullOrEmpty(VirtualAppName))
                    uri = $"{uri}/{VirtualAppName}";

                //Privilege Cloud urls use the PasswordVault path on the privilegecloud subdomain
                if (uri.Contains(".cyberark.cloud/privilegecloud", StringComparison.OrdinalIgnoreCase))
                {
                    uri = uri.Replace("/privilegecloud", "/PasswordVault", StringComparison.OrdinalIgnoreCase)
                             .Replace(".cyberark", ".privilegecloud.cyberark", StringComparison.OrdinalIgnoreCase);
                }

                //Update cache version
                baseUri = uri;
            }

            // Segments are trimmed of slashes and empty ones dropped, so ("Accounts", "/42/")
            // yields "{base}/api/Accounts/42".
            path = path?.Select(t => t?.Trim('/'))
                .Where(p => !string.IsNullOrEmpty(p)).ToArray();

            if (ArrayUtils.IsNullOrEmpty(path))
                return uri;

            // Non-API URLs use the extracted WebAppPath, or "v10" when none has been found.
            var apiPath = api ? "/api/" : $"/{WebAppPath ?? "v10"}/";

            return $"{uri}{apiPath}{path?.Aggregate((p, n) => $"{p}/{n}")}";
        }

        public string GenerateApiUrl(params string[] path)
        {
            return GenerateApiUrl(true, path);
        }

        public void ResumeKeepAlive()
        {
            if (keepAliveTimer == null)
                return;
            
            // Stopping first means a restart picks up the new interval, and the early returns
            // below leave the timer stopped.
            keepAliveTimer.Stop();

            if (!OptionManager.Options.CyberArkKeepAuthenticatedSessionsAlive)
                return;

            if (!string.IsNullOrEmpty(Token))
            {
                int timeout = CyberArkManager.GetTimeout(this);

                //Set interval to timeout duration - 30 seconds to reduce the risk of timout.
                //Prevent setting an interval of 30 seconds if timeout equals to 0.
                if (timeout > 0)
                {
                    // The timeout is treated as minutes: 20 gives 1,200,000 − 30,000 = 1,170,000
                    // ms between ticks.
                    keepAliveTimer.Interval = (timeout * 60 * 1000) - (30 * 1000);
                    keepAliveTimer.Start();
                }
            }
        }

        public void SuspendKeepAlive()
        {
            keepAliveTimer?.Stop();
        }

        private void KeepAliveTimer_OnElapsed(object sender, EventArgs e)
        {
            if (!OptionManager.Options.CyberArkKeepAuthenticatedSessionsAlive)
            {
                SuspendKeepAlive();
                return;
            }

            if (Token == null)
                return;

            // Stopping on failure ends the repeated ticks once the session can no longer be kept
            // alive.
            if (!CyberArkManager.KeepSessionAlive(this))
                SuspendKeepAlive();
        }
    }
}
