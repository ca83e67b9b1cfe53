/*
 * Downloads the what's-new XML once, when the class is first used, and keeps it in the static
 * WhatsNew property. CheckForNewVersion takes the last page listed for the RDM product on MacOS
 * and opens its tracked URL in an embedded web browser view. If the download times out, fails or
 * throws, WhatsNew stays null and CheckForNewVersion returns without opening anything, unless the
 * property was set from elsewhere.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Daldevel.RemoteDesktopManager.Extensions.Network;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class WhatsNewManager
    {
        static WhatsNewManager()
        {
            GetPages();
        }

        public static WhatsNew WhatsNew { get; set; }

        public static void CheckForNewVersion(ConnectionEngine engine, bool force = false)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            var pages = WhatsNew?.GetPages("RDM", "MacOS");

            if (pages == null || pages.Length < 1)
                return;

            var page = pages.Last();

            Show(engine ,page);
        }

        /// <summary>
        /// Set only while Show is opening the view and cleared in finally, so it skips a call that
        /// re-enters during OpenEmbeddedForm; once that call returns it is false again.
        /// </summary>
        static bool opening = false;
        private static void Show(ConnectionEngine engine, WhatsNewPage page)
        {
            EngineCurrencyManager.AssertNotNull(ref engine);

            if (opening)
                return;


            try
            {
                opening = true;
                var url = TrackingManager.CreateUrl(page.Url, TrackingManager.CampaignHelp);
                EmbeddedViewManager.OpenEmbeddedForm(engine, null, new InternalWebBrowserViewController(engine, url, UIResources.lblWhatsNew), ImageResources.RibbonWhatsNewSmall);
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
                    var result = httpClient.GetAsync("https://whatsnew.example/api/whats-new.xml");
                    // Waits at most 5 seconds; on timeout the static constructor finishes and
                    // WhatsNew keeps its null value.
                    if (!result.Wait(TimeSpan.FromSeconds(5)))
                        return;

                    var response = result.Result;
                    if (!response.IsSuccessStatusCode)
                        return;

                    var xml = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    WhatsNew = SerializationManager.LoadObjectFromString<WhatsNew>(xml);
                }
            }
            catch (Exception ex)
            {
                //we are in a static ctor, we don't want to use the Engine.EventManager since the state is not ready.
                LogManager.LogSilentErrorWithoutErrorHandling(ex);
            }
        }
    }
}
