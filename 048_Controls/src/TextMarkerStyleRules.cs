using Avalonia.Controls.Documents.Primitives.DocumentNodes;

internal static class TextMarkerStyleRules
{
	internal static bool IsExtendedMarkerStyle(TextMarkerStyle style)
	{
		// The "extended" styles are the numbered and lettered ones; every other style counts as
		// standard.
		return style == TextMarkerStyle.Decimal ||
			   style == TextMarkerStyle.LowerAlpha ||
			   style == TextMarkerStyle.UpperAlpha ||
			   style == TextMarkerStyle.LowerRoman ||
			   style == TextMarkerStyle.UpperRoman;
	}

	internal static bool IsStandardMarkerStyle(TextMarkerStyle style)
	{
		return !IsExtendedMarkerStyle(style);
	}
}
