using Avalonia.Controls.Documents.Primitives.Actions;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

/// <summary>
/// A color tool whose swatch palette shows the "No Fill" option by default.
/// </summary>
public class ColorSwatchTool : ColorTool
{
    static ColorSwatchTool()
    {
        // Only this subclass changes the default to true; the base ColorTool registers false,
        // which keeps No Fill hidden.
        IsNoFillEnabledProperty.OverrideDefaultValue<ColorSwatchTool>(true);
    }
}
