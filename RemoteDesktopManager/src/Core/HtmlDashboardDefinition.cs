/*
 * Data model for an HTML dashboard: a definition holds a title and ordered rows, each row holds
 * panels, and each panel has a title and an optional link URL that subclasses extend with their
 * own content.
 */
using System.Collections.Generic;

namespace Core
{
    public class HtmlDashboardDefinition
    {
        /// <summary>
        /// Starts as an empty list, so rows can be added without a null check.
        /// </summary>
        public List<HtmlDashboardRow> Rows { get; set; } = new List<HtmlDashboardRow>();
        public string Title { get; set; }
    }

    public class HtmlDashboardRow
    {
        public List<HtmlDashboardPanel> Panels { get; set; }

        public HtmlDashboardRow(params HtmlDashboardPanel[] panels)
        {
            // Copies the params array into a new list; calling with no panels gives an empty row.
            Panels = new List<HtmlDashboardPanel>(panels);
        }
    }

    public abstract class HtmlDashboardPanel
    {
        public string Title { get; set; }
        public string Url { get; set; }
        protected HtmlDashboardPanel(string title, bool visible = true, string url = null)
        {
            Title = title;
            Url = url;
        }
    }
}
