/*
 * Opens the latest what's-new page in the external browser. The static constructor downloads and
 * deserializes the page list once, the first time the class is used, and blocks for up to five
 * seconds. CheckForNewVersion then picks the last page, and Show opens its tracked URL. After a
 * timeout, an HTTP failure or an exception, the download sets no WhatsNew, and CheckForNewVersion
 * returns early.
 */
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using System;
using System.Linq;
using System.Net.Http;

namespace Client.Managers
{
    public static class WhatsNewManager
    {
        /// <summary>
        /// Guards Show against re-entry while the browser is being opened. The finally block clears
        /// it even if opening throws.
        /// </summary>
        private static bool opening;

        public static WhatsNew WhatsNew { get; set; }

        public static IFormConnectionContainer? FrmWhatsNewContainer { get; set; }

        static WhatsNewManager()
        {
            GetPages();
        }

        public static void CheckForNewVersion(ConnectionEngine engine, bool force = false)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            var pages = WhatsNew?.GetPages("RDM", "Linux");

            // A missing or empty page list means there is nothing to show.
            if (pages == null || pages.Length < 1)
                return;

            WhatsNewPage? page = null;

            page ??= pages.Last();

            Show(engine, page);
        }

        private static void Show(ConnectionEngine engine, WhatsNewPage page)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (opening) return;

            try
            {
                opening = true;
                WebBrowserManager.OpenExternal(TrackingManager.CreateUrl(page.Url, TrackingManager.CampaignHelp));
            }
            finally
            {
                opening = false;
            }
        }


        private static void GetPages()
        {
            try
            {
                using (var httpClient = HttpUtils.CreateHttpClient())
                {
                    var response = httpClient.GetAsync("https://daldevel.net/api/whats-new.xml");
                    // The request is waited on synchronously. After five seconds it is abandoned
                    // and the HttpClient is disposed.
                    if (!response.Wait(TimeSpan.FromSeconds(5)))
                        return;

                    var result = response.Result;

                    if (!result.IsSuccessStatusCode)
                        return;
                    
                    WhatsNew = SerializationManager.LoadObjectFromString<WhatsNew>(result.Content
                        .ReadAsStringAsync()
                        .GetAwaiter()
                        .GetResult());
                }
            }
            catch (Exception ex)
            {
                // Failures are logged without raising an error, and WhatsNew is left unset by the
                // download.
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
            }
        }
    }
}
