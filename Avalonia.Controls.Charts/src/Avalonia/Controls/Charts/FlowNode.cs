using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A node of a <see cref="FlowChart"/>: a shape with text at X, Y (unless the chart lays it out).
/// </summary>
public class FlowNode : AvaloniaObject
{
    public static readonly StyledProperty<string?> IdProperty = AvaloniaProperty.Register<FlowNode, string?>(nameof(Id));
    public static readonly StyledProperty<string?> TextProperty = AvaloniaProperty.Register<FlowNode, string?>(nameof(Text));
    public static readonly StyledProperty<double> XProperty = AvaloniaProperty.Register<FlowNode, double>(nameof(X));
    public static readonly StyledProperty<double> YProperty = AvaloniaProperty.Register<FlowNode, double>(nameof(Y));
    public static readonly StyledProperty<double> WidthProperty = AvaloniaProperty.Register<FlowNode, double>(nameof(Width), 120);
    public static readonly StyledProperty<double> HeightProperty = AvaloniaProperty.Register<FlowNode, double>(nameof(Height), 50);
    public static readonly StyledProperty<FlowShape> ShapeProperty = AvaloniaProperty.Register<FlowNode, FlowShape>(nameof(Shape));
    public static readonly StyledProperty<object?> IconProperty = AvaloniaProperty.Register<FlowNode, object?>(nameof(Icon));
    public static readonly StyledProperty<IBrush?> BackgroundProperty = AvaloniaProperty.Register<FlowNode, IBrush?>(nameof(Background));
    public static readonly StyledProperty<IBrush?> ForegroundProperty = AvaloniaProperty.Register<FlowNode, IBrush?>(nameof(Foreground));

    public string? Id { get => GetValue(IdProperty); set => SetValue(IdProperty, value); }
    public string? Text { get => GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public double X { get => GetValue(XProperty); set => SetValue(XProperty, value); }
    public double Y { get => GetValue(YProperty); set => SetValue(YProperty, value); }
    public double Width { get => GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    public double Height { get => GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    public FlowShape Shape { get => GetValue(ShapeProperty); set => SetValue(ShapeProperty, value); }
    /// <summary>Gets or sets the geometry or path data drawn for an Icon node.</summary>
    public object? Icon { get => GetValue(IconProperty); set => SetValue(IconProperty, value); }
    public IBrush? Background { get => GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
    public IBrush? Foreground { get => GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }
}
