using System;
using System.Globalization;
using Avalonia;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Matches numbers from From (included) up to To (excluded).
/// </summary>
public class RangeColorMapping : ColorMapping
{
    public static readonly StyledProperty<double> FromProperty = AvaloniaProperty.Register<RangeColorMapping, double>(nameof(From));
    public static readonly StyledProperty<double> ToProperty = AvaloniaProperty.Register<RangeColorMapping, double>(nameof(To));

    public double From { get => GetValue(FromProperty); set => SetValue(FromProperty, value); }
    public double To { get => GetValue(ToProperty); set => SetValue(ToProperty, value); }

    public override bool Matches(object value)
    {
        try
        {
            var number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            return number >= From && number < To;
        }
        catch (Exception ex) when (ex is FormatException or InvalidCastException or OverflowException)
        {
            return false;
        }
    }
}
