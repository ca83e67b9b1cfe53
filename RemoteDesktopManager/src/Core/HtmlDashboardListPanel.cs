/*
 * A dashboard panel that shows an ordered list of entries. Each entry has a title and may also
 * have a value, details text, an image, a link and a color. Any entry created without a color gets
 * one fixed default.
 */
using System.Collections.Generic;
using Daldevel.Drawing;

namespace Core
{
    public class HtmlDashboardListPanel : HtmlDashboardPanel
    {
        public List<HtmlDashboardListValue> Values { get; set; }
        public HtmlDashboardListPanel(string title, params HtmlDashboardListValue[] values) : base(title)
        {
            // Copies the params array into a new list, so an empty call gives an empty list.
            Values = new List<HtmlDashboardListValue>(values);
        }
    }

    public class HtmlDashboardListValue
    {
        public string Title { get; set; }
        public string Value { get; set; }
        public string Details { get; set; }
        public string Image { get; set; }
        public string Url { get; set; }
        public Color Color { get; set; }
        public HtmlDashboardListValue(string title, string value = null, string details = null, string url = null, string image = null, Color? color = null)
        {
            Title = title;
            Value = value;
            Details = details;
            // A null color falls back to the same default RGB value that HtmlDashboardSimplePanel
            // uses.
            Color = color ?? Color.FromArgb(0x1F, 0x85, 0xEB);
            Image = image;
            Url = url;
        }
    }
}
