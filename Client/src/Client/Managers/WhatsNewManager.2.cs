using Business = Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
namespace Client.Managers;

using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Business;
using Client.Interfaces;
using Managers;
using Newtonsoft.Json;
using Daldevel.RemoteDesktopManager.Properties;
using Utils;

/// <summary>
/// Fetches release notes once, in the static constructor, and opens the newest page in the web
/// browser.
/// </summary>
public static partial class WhatsNewManager
{
    private static bool opening;

    static WhatsNewManager()
    {
        GetPages();
    }

    public static WhatsNew WhatsNew { get; set; }

    public static void CheckForNewVersion(ConnectionEngine engine, bool force = false)
    {
        EngineCurrencyManager.AssertNotNull(ref engine);

        // Missing data from a failed fetch, or no pages, means nothing is shown.
        var pages = WhatsNew?.GetPages("RDM", "Linux");
        if (pages is null || pages.Length < 1)
        {
            return;
        }

        WhatsNewPage page = null;

        if (page == null)
        {
            // page is always null here, so the last page is always shown; force is not read.
            page = pages.Last();
        }

        WhatsNewManager.Show(engine, page);
    }

    private static void GetPages()
    {
        try
        {
            using HttpClient http = HttpUtils.CreateHttpClient();
            Task<HttpResponseMessage> task = http.GetAsync("https://updates.example/api/whats-new.xml");
            
            // Blocks for at most 5 seconds; on timeout WhatsNew stays null and no page opens.
            if (!task.Wait(TimeSpan.FromSeconds(5)))
            {
                return;
            }

            HttpResponseMessage result = task.Result;

            if (!result.IsSuccessStatusCode)
            {
                return;
            }

            WhatsNewManager.WhatsNew = SerializationManager.LoadObjectFromString<WhatsNew>(result.Content.ReadAsStringAsync().GetAwaiter().GetResult(), true);
        }
        catch (Exception ex)
        {
            // Any fetch or parse failure is logged silently so the type initializer never throws.
            LogManager.LogSilentErrorWithoutErrorHandling(ex);
        }
    }

    private static void Show(ConnectionEngine engine, WhatsNewPage page)
    {
        EngineCurrencyManager.AssertNotNull(ref engine);

        // Guard against reentrant opens while the page is being opened; reset in finally
        // even on failure.
        if (opening)
        {
            return;
        }

        try
        {
            opening = true;

            WebBrowserManager.OpenExternal(TrackingManager.CreateUrl(page.Url, TrackingManager.CampaignHelp)); // this version has no embedded URL view (as the other copy opens it)
        }
        finally
        {
            opening = false;
        }
    }
}
