using System;
using Avalonia;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Matches values equal to Value; text is compared ignoring case.
/// </summary>
public class EqualColorMapping : ColorMapping
{
    public static readonly StyledProperty<object?> ValueProperty = AvaloniaProperty.Register<EqualColorMapping, object?>(nameof(Value));

    public object? Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

    public override bool Matches(object value) =>
        Equals(Value, value) || string.Equals(Value?.ToString(), value.ToString(), StringComparison.OrdinalIgnoreCase);
}
