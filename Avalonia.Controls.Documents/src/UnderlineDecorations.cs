/*
 * Turns an underline style into text decorations appended to a collection. A missing style, or one
 * the visibility check rejects, gets the standard single underline. Other styles are built from
 * one or two underline decorations that differ in dash pattern, line cap, thickness or offset,
 * sized against the font's em size where a fraction is given.
 */
using System;
using System.Collections.Generic;
using Avalonia.Collections;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

internal static class UnderlineDecorations
{
    /// <summary>
    /// Offset of the second line of a double underline as a fraction of the em size; at a 20-unit
    /// font it sits 1.2 units lower.
    /// </summary>
    private const double DoubleOffsetFraction = 0.06;
    /// <summary>
    /// Thick underline stroke as a fraction of the em size; 2 units at a 20-unit font.
    /// </summary>
    private const double ThickThicknessFraction = 0.1;

    internal static bool IsVisibleUnderline(UnderlineStyle style)
    {
        // False for styles drawn with the stock underline rather than a custom decoration.
        return style switch
        {
            UnderlineStyle.None or UnderlineStyle.Single or UnderlineStyle.Word => false,
            _ => true
        };
    }

    internal static void AddUnderlineDecorations(TextDecorationCollection results,
        UnderlineStyle? underlineStyle)
    {
        if (!underlineStyle.HasValue || !IsVisibleUnderline(underlineStyle.Value))
        {
            // Appends the stock underline decorations to results; existing entries stay.
            results.AddRange(TextDecorations.Underline);
            return;
        }

        // A style that passes IsVisibleUnderline but has no case below adds nothing.
        switch (underlineStyle.Value)
        {
            // Two parallel lines, the second offset below the first.
            case UnderlineStyle.Double:
                results.Add(new TextDecoration { Location = TextDecorationLocation.Underline });
                results.Add(new TextDecoration
                {
                    Location = TextDecorationLocation.Underline,
                    StrokeOffsetUnit = TextDecorationUnit.FontRenderingEmSize,
                    StrokeOffset = DoubleOffsetFraction
                });
                break;

            // Round-capped 1 on / 2 off dash approximates dots.
            case UnderlineStyle.Dotted:
                results.Add(Dashed(PenLineCap.Round, 1, 2));
                break;

            case UnderlineStyle.Dashed:
                results.Add(Dashed(PenLineCap.Flat, 4, 2));
                break;

            case UnderlineStyle.DashDot:
                results.Add(Dashed(PenLineCap.Flat, 4, 2, 1, 2));
                break;

            case UnderlineStyle.DashDotDot:
                results.Add(Dashed(PenLineCap.Flat, 4, 2, 1, 2, 1, 2));
                break;

            case UnderlineStyle.Thick:
                results.Add(new TextDecoration
                {
                    Location = TextDecorationLocation.Underline,
                    StrokeThicknessUnit = TextDecorationUnit.FontRenderingEmSize,
                    StrokeThickness = ThickThicknessFraction
                });
                break;

            // Small round dashes stand in for the wave.
            case UnderlineStyle.Wave:
                results.Add(Dashed(PenLineCap.Round, 1.5, 1.5));
                break;
        }
    }

    /// <summary>
    /// Underline with a repeating on/off pattern; 4, 2, 1, 2 draws a dash, a gap, a dot, a gap.
    /// </summary>
    private static TextDecoration Dashed(PenLineCap cap, params double[] dashes)
    {
        return new TextDecoration
        {
            Location = TextDecorationLocation.Underline,
            StrokeDashArray = new AvaloniaList<double>(dashes),
            StrokeLineCap = cap
        };
    }
}
