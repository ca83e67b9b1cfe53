/*
 * Plain data holder for one dashboard status entry, carrying display strings for its name, date
 * and time ago, who and what it applied to, styling, tooltip and SVG icon.
 */
using System.Diagnostics.CodeAnalysis;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class DashboardEntryItemStatus
    {
        public string ByLabel { get; set; }
        public string ByUser { get; set; }
        public string ClassName { get; set; }
        public string Date { get; set; }
        public string DateAgo { get; set; }
        public string Name { get; set; }
        public string OnLabel { get; set; }
        public string OnValue { get; set; }
        public string SVGData { get; set; }
        public string Tooltip { get; set; }
    }
}
