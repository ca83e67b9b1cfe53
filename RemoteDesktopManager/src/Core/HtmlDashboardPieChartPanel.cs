/*
 * A pie-chart panel that holds named slices, each with a percentage and a color. An optional link
 * URL is passed through to the base panel.
 */
using System.Collections.Generic;

namespace Core
{
    public class HtmlDashboardPieChartPanel : HtmlDashboardPanel
    {
        public List<HtmlDashboardPieChartValue> Values { get; set; }
        /// <summary>
        /// Because url comes before the params array, a url (or null) must be given first to pass
        /// slices positionally.
        /// </summary>
        public HtmlDashboardPieChartPanel(string title, string url = null,  params HtmlDashboardPieChartValue[] values) : base(title, true, url)
        {
            // Copies the slices in call order.
            Values = new List<HtmlDashboardPieChartValue>(values);
        }
    }

    public class HtmlDashboardPieChartValue
    {
        public Daldevel.Drawing.Color Color { get; set; }
        public string Name { get; set; }
        public float Percent { get; set; }

        public HtmlDashboardPieChartValue(string name, float percent, Daldevel.Drawing.Color color)
        {
            Name = name;
            Percent = percent;
            Color = color;
        }
    }
}
