/*
 * A dashboard panel that shows one value as text beside a named SVG icon, with a color and an
 * optional link.
 */
using Daldevel.Drawing;

namespace Core
{
    public class HtmlDashboardSimplePanel : HtmlDashboardPanel
    {
        public string Value { get; set; }
        public string SvgIconName { get; set; }
        public Color Color { get; set; }

        public HtmlDashboardSimplePanel(string title, string svgIconName, object value, Color? color = null, string url = null) : base(title, true, url)
        {
            // Stores the value's text form; for example 42 becomes "42", and null stays null.
            Value = value?.ToString();
            SvgIconName = svgIconName;
            Color = color ?? Color.FromArgb(0x1F, 0x85, 0xEB);
        }
    }
}
