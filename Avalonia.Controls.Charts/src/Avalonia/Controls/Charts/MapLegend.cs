using System;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A legend of a shape layer's colour mappings, shown in the map's legend area: one swatch and
/// label per mapping with a brush.
/// </summary>
public class MapLegend : Control
{
    public static readonly StyledProperty<ShapeLayer?> SourceProperty = AvaloniaProperty.Register<MapLegend, ShapeLayer?>(nameof(Source));

    static MapLegend()
    {
        AffectsMeasure<MapLegend>(SourceProperty);
        AffectsRender<MapLegend>(SourceProperty);
    }

    /// <summary>Gets or sets the layer whose mappings are listed; the map sets it to the owning layer.</summary>
    public ShapeLayer? Source { get => GetValue(SourceProperty); set => SetValue(SourceProperty, value); }

    protected override Size MeasureOverride(Size availableSize)
    {
        double width = 0, height = 0;
        foreach (var (text, _) in Entries())
        {
            width = Math.Max(width, 18 + text.Width);
            height += 18;
        }

        return new Size(width, height);
    }

    public override void Render(DrawingContext context)
    {
        double y = 0;
        foreach (var (text, brush) in Entries())
        {
            context.DrawRectangle(brush, null, new Rect(0, y + 2, 12, 12), 2, 2);
            context.DrawText(text, new Point(18, y));
            y += 18;
        }
    }

    private System.Collections.Generic.IEnumerable<(FormattedText Text, IBrush Brush)> Entries()
    {
        if (Source?.ColorMappings is not { } mappings)
            yield break;

        var foreground = Source.LabelForeground ?? Brushes.Gray;
        foreach (var mapping in mappings)
        {
            if (mapping.Brush == null)
                continue;

            var label = mapping.Label ?? mapping switch
            {
                EqualColorMapping equal => equal.Value?.ToString() ?? "Null",
                RangeColorMapping range => $"{range.From} - {range.To}",
                _ => string.Empty
            };
            yield return (FormattedTextCache.GetFormattedText(label, 11, foreground, Typeface.Default), mapping.Brush);
        }
    }
}
