using AppKit;

namespace Client
{
	/// <summary>
	/// The colours the views draw with, by the part of the window they paint. The first commit
	/// holds no colour values: each is the system colour of that role, so it follows the
	/// appearance.
	/// </summary>
	public static class ColorConstants
	{
		public static NSColor DefaultBackground => NSColor.WindowBackground;

		public static NSColor MainWindowBackground => NSColor.WindowBackground;

		public static NSColor DashboardDarkBackground => NSColor.UnderPageBackgroundColor;

		public static NSColor ActionBarBackground => NSColor.Control;

		public static NSColor RibbonTabBackground => NSColor.Control;

		public static NSColor Border => NSColor.Grid;

		public static NSColor BorderUnfocused => NSColor.Separator;

		public static NSColor DashboardBoxBorder => NSColor.Separator;

		public static NSColor ActionBarBorder => NSColor.Separator;

		public static NSColor RibbonTabBorder => NSColor.Separator;

		public static NSColor Separator => NSColor.Separator;

		public static NSColor RibbonTabText => NSColor.ControlText;

		public static NSColor RibbonTabSelectedText => NSColor.SelectedText;

		public static NSColor RDMBaseViewText => NSColor.Label;

		public static NSColor RibbonQuickToolbarButtonDisabled => NSColor.DisabledControlText;

		public static NSColor HightlightedGray => NSColor.SecondaryLabel;

		public static NSColor HoveredRibbonButton => NSColor.ControlHighlight;

		public static NSColor HoveredRibbonItem => NSColor.ControlHighlight;

		public static NSColor ClickedRibbonButton => NSColor.ControlShadow;

		public static NSColor ClickedRDMToolbarButton => NSColor.ControlShadow;

		public static NSColor ToggledRibbonButton => NSColor.SelectedContentBackground;

		public static NSColor DarkGreen => NSColor.FromRgb(0, 100, 0);
	}
}
