/*
 * Holds the settings and session state for one CyberArk PVWA connection: addresses, credentials,
 * authentication mode, token and cookies. Instances come from CreateForPVWA, which marks the
 * context as cloud when the base URL ends in .cyberark.cloud. LoadBootstrap then fetches bootstrap
 * data for cloud contexts and takes the JIT URL from it. GeneratePvwaApiUrl builds request URLs
 * from a PVWA root it caches on first use, and ExtractWebAppPath reads the web app segment that
 * follows that same root. A timer renews the session through CyberArkManager while a token is set
 * and the keep-alive option is on.
 */
using System;
using System.Linq;
using System.Net;
using System.Security;
using System.Timers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using Timer = System.Timers.Timer;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class CyberArkContext
    {
        private readonly Timer keepAliveTimer;

        private string resolvedPvwaUrl;
        private string token;

        public CookieContainer CookieContainer { get; set; } = new CookieContainer();

        /// <summary>
        /// A null password stays null instead of becoming an empty SecureString. The timer gets no
        /// interval here, so it does not run until ResumeKeepAlive sets one and starts it.
        /// </summary>
        private CyberArkContext(string baseUrl, string pvwaUrl, bool isCloud, string pvwaVirtualAppName, CyberArkApiVersion apiVersion, CyberArkAuthenticationMode authMode, string username, string password)
        {
            BaseUrl = baseUrl;
            PvwaUrl = pvwaUrl;
            IsCloud = isCloud;
            PvwaVirtualAppName = pvwaVirtualAppName;
            ApiVersion = apiVersion;
            AuthMode = authMode;
            Username = username;
            Password = password?.ToSecureString();

            keepAliveTimer = new Timer();
            keepAliveTimer.Elapsed += KeepAliveTimer_OnElapsed;
        }

        public static CyberArkContext CreateForPVWA(string baseUrl, string pvwaUrl, string virtualAppName, CyberArkApiVersion apiVersion, CyberArkAuthenticationMode authMode, string username, string password)
        {
            var isCloud = baseUrl.EndsWith(".cyberark.cloud", StringComparison.InvariantCultureIgnoreCase);
            return new CyberArkContext(baseUrl, pvwaUrl, isCloud, virtualAppName, apiVersion, authMode, username, password);
        }

        public CyberArkApiVersion ApiVersion { get; }

        public CyberArkAuthenticationMode AuthMode { get; }

        public string BaseUrl { get; }

        public CyberArkBootstrap Bootstrap { get; private set; }

        public bool IsCloud { get; }

        /// <summary>
        /// False until LoadBootstrap has stored bootstrap data, which never happens for non-cloud
        /// contexts.
        /// </summary>
        public bool IsSiaAllowed => Bootstrap?.UserInfo?.Rights?.Contains("dpaShowTile") ?? false;

        public string JitUrl { get; private set; }

        public SecureString Password { get; }

        public string Token
        {
            get => token;
            // Surrounding double quotes are stripped, so a token received as "abc" with its quotes
            // is stored as abc.
            set => token = value?.Trim(new []{'"'});
        }

        public string PvwaUrl { get; }

        public string Username { get; }

        public string PvwaVirtualAppName { get; }

        public string WebAppPath { get; private set; }

        public void ExtractWebAppPath(string uri)
        {
            // The path is captured once, and later calls keep the first value.
            if (!string.IsNullOrEmpty(WebAppPath))
                return;

            if (string.IsNullOrEmpty(uri))
                return;

            var pvwaUrl = GeneratePvwaApiUrl();

            if (string.IsNullOrEmpty(pvwaUrl))
                return;

            try
            {
                var startPosition = pvwaUrl.Length;
                var endPosition = uri.IndexOf('/', startPosition + 1);
                WebAppPath = uri.Substring(startPosition + 1, endPosition - startPosition - 1);
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }
        }

        public string GeneratePvwaApiUrl(bool api, params string[] path)
        {
            // The root is resolved once and cached, so the virtual app name and cloud rewrite are
            // applied a single time.
            var url = resolvedPvwaUrl;

            if (string.IsNullOrEmpty(url))
            {
                url = PvwaUrl;

                if (string.IsNullOrEmpty(url))
                    return string.Empty;

                if (!string.IsNullOrEmpty(PvwaVirtualAppName) && !url.EndsWith($"/{PvwaVirtualAppName}", StringComparison.InvariantCultureIgnoreCase))
                    url = $"{url}/{PvwaVirtualAppName}";

                // This is addressing the issue experienced with the JIT Rest endpoint path. 
                // TL;DR: When the user types https://tenant.xxx.xxx.cyberark.cloud/privilegecloud it fails when trying to connect to jit endpoint through vault endpoint.                
                // The swagger API page (https://tenant.xxx.xxx.cyberark.cloud/privilegecloud/api-explorer)  gets access to various rest endpoints. 
                // One of them in disclosure is https://docs.cyberark.com/PAS/latest/en/Content/WebServices/CheckoutSingleUseAccountPassword.htm
                // However, the REST endpoint prefix PasswordVault for Privilegecloud is different than the JIT rest endpoint path, which is PasswordVault/jit. 
                // JIT rest endpoint URL through postman https://tenant.privilegecloud.cyberark.cloud/PasswordVault/jit/recordings/
                // This block of code identifies if the current API endpoint is pointing to privilege cloud and replaces portions of the URL to support pointing back to Vault rest endpoint.
                if (url.Contains(".cyberark.cloud/privilegecloud", StringComparison.OrdinalIgnoreCase))
                {
                    url = url.Replace("/privilegecloud", "/PasswordVault", StringComparison.OrdinalIgnoreCase)
                             .Replace(".cyberark", ".privilegecloud.cyberark", StringComparison.OrdinalIgnoreCase);
                }

                resolvedPvwaUrl = url;
            }

            // Slashes are trimmed from each segment and empty or null segments are dropped. When
            // none remain, the bare root is returned without an api segment.
            path = path?.Select(t => t?.Trim('/')).Where(p => !string.IsNullOrEmpty(p)).ToArray();

            if (path.IsNullOrEmpty())
                return url;

            // Example: GeneratePvwaApiUrl(true, "Accounts", "/123/") gives root/api/Accounts/123.
            // With api false, the web app path is used, or v10 if none was extracted.
            var apiSegment = api ? "/api/" : $"/{(WebAppPath ?? "v10")}/";

            return $"{url}{apiSegment}{path?.Aggregate((p, n) => $"{p}/{n}")}";
        }

        public string GeneratePvwaApiUrl(params string[] path)
        {
            return GeneratePvwaApiUrl(true, path);
        }

        public void LoadBootstrap()
        {
            if (!IsCloud)
                return;

            Bootstrap = CyberArkManager.GetBootstrap(this);
            // JitUrl is null when the bootstrap lists no application named jit. Trailing slashes
            // are removed so paths can be appended.
            JitUrl = Bootstrap?.Applications?.FirstOrDefault(app => app.Name == "jit")?.BaseUrl?.Trim('/');
        }

        public void ResumeKeepAlive()
        {
            if (keepAliveTimer == null)
                return;

            // Stopping first cancels any earlier schedule before a new interval is set, and it
            // leaves the timer stopped if a check below returns early.
            keepAliveTimer.Stop();

            if (!OptionManager.Options.CyberArkKeepAuthenticatedSessionsAlive)
                return;

            if (!string.IsNullOrEmpty(Token))
            {
                var minutes = CyberArkManager.GetTimeout(this);
                if (minutes > 0)
                {
                    // Example: a 20-minute timeout gives 1,200,000 − 30,000 = 1,170,000 ms. A
                    // timeout of zero or less leaves the timer stopped.
                    keepAliveTimer.Interval = minutes * 60 * 1000 - 30 * 1000; // In milliseconds, we keep 30 seconds in case the API call are a bit long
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
            // The timer repeats at the same interval, because AutoReset defaults to true. It is
            // stopped here when the option has been turned off, or below when the session cannot
            // be renewed. A null token skips a tick without stopping the timer.
            if (!OptionManager.Options.CyberArkKeepAuthenticatedSessionsAlive)
            {
                SuspendKeepAlive();
                return;
            }

            if (Token == null)
                return;

            if (!CyberArkManager.KeepSessionAlive(this))
                SuspendKeepAlive();
        }
    }
}
