using Client;

namespace AppKit
{
    /// <summary>
    /// The looks of the dashboards' group boxes.
    /// </summary>
    public static class NSBoxExtensions
    {
        /// <summary>
        /// A bordered box with its title on top, filled with the given colour (none by default).
        /// </summary>
        public static void CreateTitledBox(this NSBox box, NSColor fillColor = null)
        {
            box.BoxType = NSBoxType.NSBoxCustom;
            box.TitlePosition = NSTitlePosition.AtTop;
            box.BorderColor = ColorConstants.DashboardBoxBorder;
            box.BorderWidth = 1;
            box.FillColor = fillColor ?? NSColor.Clear;
        }

        /// <summary>
        /// A borderless box over the window's background, as the system's own panels look.
        /// </summary>
        public static void ModernVisualEffect(this NSBox box)
        {
            box.BoxType = NSBoxType.NSBoxCustom;
            box.BorderWidth = 0;
            box.FillColor = NSColor.Clear;
        }

        /// <summary>
        /// The title in the label colour, which follows the appearance.
        /// </summary>
        public static void UseLabelColorForTitle(this NSBox box)
        {
            if (box.TitleCell is NSTextFieldCell titleCell)
            {
                titleCell.TextColor = NSColor.LabelColor;
            }
        }
    }
}
