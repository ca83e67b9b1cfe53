using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The release-notes index that WhatsNewManager loads from XML: its pages, each for one application and platform.
    /// </summary>
    public class WhatsNew
    {
        public WhatsNewPage[] Pages { get; set; } = [];

        public WhatsNewPage[] GetPages(string application, string platform)
        {
            return (Pages ?? []).Where(p => string.Equals(p.Application, application, StringComparison.OrdinalIgnoreCase)
                && string.Equals(p.Platform, platform, StringComparison.OrdinalIgnoreCase)).ToArray();
        }
    }

    public class WhatsNewPage
    {
        public string Application { get; set; }

        public string Platform { get; set; }

        public string Url { get; set; }
    }
}
