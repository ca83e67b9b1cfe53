using Avalonia;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A connection of a <see cref="FlowChart"/> from one node to another, by node id.
/// </summary>
public class FlowEdge : AvaloniaObject
{
    public static readonly StyledProperty<string?> SourceIdProperty = AvaloniaProperty.Register<FlowEdge, string?>(nameof(SourceId));
    public static readonly StyledProperty<string?> TargetIdProperty = AvaloniaProperty.Register<FlowEdge, string?>(nameof(TargetId));
    public static readonly StyledProperty<string?> LabelProperty = AvaloniaProperty.Register<FlowEdge, string?>(nameof(Label));
    public static readonly StyledProperty<bool> ShowArrowProperty = AvaloniaProperty.Register<FlowEdge, bool>(nameof(ShowArrow), true);

    public string? SourceId { get => GetValue(SourceIdProperty); set => SetValue(SourceIdProperty, value); }
    public string? TargetId { get => GetValue(TargetIdProperty); set => SetValue(TargetIdProperty, value); }
    public string? Label { get => GetValue(LabelProperty); set => SetValue(LabelProperty, value); }
    public bool ShowArrow { get => GetValue(ShowArrowProperty); set => SetValue(ShowArrowProperty, value); }
}
