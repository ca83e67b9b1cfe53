using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Gives the shapes whose value it matches a brush; the first matching mapping of a layer wins.
/// </summary>
public abstract class ColorMapping : AvaloniaObject
{
    public static readonly StyledProperty<IBrush?> BrushProperty = AvaloniaProperty.Register<ColorMapping, IBrush?>(nameof(Brush));
    public static readonly StyledProperty<string?> LabelProperty = AvaloniaProperty.Register<ColorMapping, string?>(nameof(Label));

    public IBrush? Brush { get => GetValue(BrushProperty); set => SetValue(BrushProperty, value); }

    /// <summary>Gets or sets the legend text; without it the legend shows the value or range.</summary>
    public string? Label { get => GetValue(LabelProperty); set => SetValue(LabelProperty, value); }

    public abstract bool Matches(object value);
}
