using System.Collections.Generic;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A labelled box drawn around nodes of a <see cref="FlowChart"/>: at Bounds, or around the nodes
/// named in NodeIds when Bounds is empty.
/// </summary>
public class FlowGroup : AvaloniaObject
{
    public static readonly StyledProperty<string?> LabelProperty = AvaloniaProperty.Register<FlowGroup, string?>(nameof(Label));
    public static readonly StyledProperty<IList<string>?> NodeIdsProperty = AvaloniaProperty.Register<FlowGroup, IList<string>?>(nameof(NodeIds));
    public static readonly StyledProperty<Rect> BoundsProperty = AvaloniaProperty.Register<FlowGroup, Rect>(nameof(Bounds));
    public static readonly StyledProperty<IBrush?> BackgroundProperty = AvaloniaProperty.Register<FlowGroup, IBrush?>(nameof(Background));
    public static readonly StyledProperty<IBrush?> BorderBrushProperty = AvaloniaProperty.Register<FlowGroup, IBrush?>(nameof(BorderBrush));
    public static readonly StyledProperty<double> BorderThicknessProperty = AvaloniaProperty.Register<FlowGroup, double>(nameof(BorderThickness), 1.0);

    public string? Label { get => GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
    public IList<string>? NodeIds { get => GetValue(NodeIdsProperty); set => SetValue(NodeIdsProperty, value); }
    public Rect Bounds { get => GetValue(BoundsProperty); set => SetValue(BoundsProperty, value); }
    public IBrush? Background { get => GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
    public IBrush? BorderBrush { get => GetValue(BorderBrushProperty); set => SetValue(BorderBrushProperty, value); }
    public double BorderThickness { get => GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
}
