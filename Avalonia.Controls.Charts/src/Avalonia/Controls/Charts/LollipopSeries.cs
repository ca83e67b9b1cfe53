using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a lollipop chart series, consisting of a line (stem) and a marker (candy).
/// </summary>
public class LollipopSeries : CartesianSeries
{
    /// <summary>
/// Identifies the <see cref="StemThickness"/> styled property.
/// </summary>
public static readonly StyledProperty<double> StemThicknessProperty =
        AvaloniaProperty.Register<LollipopSeries, double>(nameof(StemThickness), 2.0);

    /// <summary>
/// Identifies the <see cref="StemBrush"/> styled property.
/// </summary>
public static readonly StyledProperty<IBrush?> StemBrushProperty =
        AvaloniaProperty.Register<LollipopSeries, IBrush?>(nameof(StemBrush));

    /// <summary>
/// Identifies the <see cref="Orientation"/> styled property.
/// </summary>
public static readonly StyledProperty<Orientation> OrientationProperty =
        AvaloniaProperty.Register<LollipopSeries, Orientation>(nameof(Orientation), Orientation.Vertical);

static LollipopSeries()
    {
        // Lollipop markers form the candy, so they are shown by default and larger than the base
        // default.
        ShowMarkersProperty.OverrideDefaultValue<LollipopSeries>(true);
        MarkerSizeProperty.OverrideDefaultValue<LollipopSeries>(12.0);
        // Changing the stem thickness, brush or orientation invalidates rendering so the stems are
        // redrawn.
        AffectsRender<LollipopSeries>(StemThicknessProperty, StemBrushProperty, OrientationProperty);
    }

    /// <summary>
    /// Gets or sets the thickness of the line (stem).
    /// </summary>
    public double StemThickness
    {
        get => GetValue(StemThicknessProperty);
        set => SetValue(StemThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used to paint the line (stem).
    /// </summary>
    public IBrush? StemBrush
    {
        get => GetValue(StemBrushProperty);
        set => SetValue(StemBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the orientation of the stems.
    /// </summary>
    public Orientation Orientation
    {
        get => GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }
}
