using System;
using System.Text;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;

/// <summary>
/// Computes stamp appearance metrics and element layout for each stamp style.
/// </summary>
internal static class PdfStampLayout
{
    public const float TitleSize = 18f;

    public const float LineSpacingFactor = 0.6f;

    public const float LeadingFactor = 1.2f;

    public const float UnitScale = 1f;

    public const string BoldFontName = "Helvetica-Bold";

    public const string MonoFontName = "Courier";

    public const float UnlimitedSentinel = -1f;

    public static float BodyFontSize => 10.8f;

    /// <summary>
    /// Builds the metrics for the stamp style.
    /// </summary>
    public static StampMetrics GetMetrics(PdfStampStyle style)
    {
        // Any style not listed here, including values outside the enum, gets the default
        // ring-style metrics.
        return style switch
        {
            PdfStampStyle.Flat => new StampMetrics(0f, 0f, 0f, 3.4f, 0f, 20f, 11f, Filled: true, Tinted: false, DateInline: false, DateRule: true, 5.6f, byte.MaxValue),
            PdfStampStyle.Outline => new StampMetrics(1.7f, 0f, 0f, 0f, 0f, 18f, 10f, Filled: false, Tinted: false, DateInline: false, DateRule: false, 5.6f, byte.MaxValue),
            PdfStampStyle.Legal => new StampMetrics(4.5f, 1.1f, 4.5f, 0f, 0f, 20f, 11f, Filled: false, Tinted: false, DateInline: false, DateRule: true, 6.7f, byte.MaxValue),
            PdfStampStyle.Pill => new StampMetrics(1.1f, 0f, 0f, -1f, 0f, 20f, 10f, Filled: false, Tinted: true, DateInline: true, DateRule: false, 11f, byte.MaxValue),
            _ => new StampMetrics(3.4f, 1.7f, 3.4f, 5.6f, 2.2f, 17f, 9f, Filled: false, Tinted: false, DateInline: false, DateRule: false, 4.5f, 235),
        };
    }

    /// <summary>
    /// Checks whether the variant draws no stroke.
    /// </summary>
    public static bool IsFlatStyle(PdfStampStyle style)
    {
        return style == PdfStampStyle.Flat;
    }

    /// <summary>
    /// Computes frame padding for the stroke and inner ring.
    /// </summary>
    public static float GetOuterInset(in StampMetrics metrics)
    {
        // The inner ring and its gap count only when Inner is positive. For Legal, this gives 4.5
        // + 4.5 + 1.1 = 10.1.
        float inset = metrics.Stroke + ((metrics.Inner > 0f) ? (metrics.InnerGap + metrics.Inner) : 0f);
        return inset;
    }

    /// <summary>
    /// Returns the ink of the style with the variant stroke alpha cap applied.
    /// </summary>
    public static PdfAnnotationColor ClampColorAlpha(PdfStampStyle style, PdfAnnotationColor color)
    {
        byte maxAlpha = GetMetrics(style).MaxAlpha;
        // Alpha is only ever lowered, never raised. Only the default style caps it below 255, at
        // 235.
        if (color.A <= maxAlpha)
        {
            return color;
        }
        return new PdfAnnotationColor(color.R, color.G, color.B, maxAlpha);
    }

    /// <summary>
    /// Harmonizes the ink with the wash: lightens the luminance, preserving the hue, fully opaque.
    /// </summary>
    public static PdfAnnotationColor Lighten(PdfAnnotationColor color)
    {
        return new PdfAnnotationColor(BlendChannel(color.R), BlendChannel(color.G), BlendChannel(color.B), 255);
    }

    /// <summary>
    /// Computes the corner radius as a fraction of half the shorter side, capped at one.
    /// </summary>
    public static double GetCornerRatio(float corner, float width, float height)
    {
        // A corner of -1 (the Pill style) means full rounding, so the ratio is 1 whatever the box
        // size. This is the same value as UnlimitedSentinel.
        if (corner == -1f)
        {
            return 1.0;
        }
        float halfSide = Math.Min(width, height) / 2f;
        // A zero or negative size returns 0 instead of dividing by zero.
        if (halfSide <= 0f)
        {
            return 0.0;
        }
        // Capped so the radius never exceeds half the shorter side.
        return Math.Min(1.0, corner / halfSide);
    }

    /// <summary>
    /// Lays out the label, the date, and the frame.
    /// </summary>
    /// <returns>The box size and the region of each stamp drawing element.</returns>
    public static StampLayout ComputeLayout(PdfStampStyle style, float labelWidth, float dateWidth, bool showDate)
    {
        StampMetrics metrics = GetMetrics(style);
        float inset = GetOuterInset(in metrics);
        // This equals TitleSize * LeadingFactor (18 * 1.2). The date height is 10.8 * 1.2 = 12.96.
        float labelHeight = 21.6f;
        float dateHeight = BodyFontSize * 1.2f;
        float contentWidth;
        float contentHeight;
        if (!showDate)
        {
            contentWidth = labelWidth;
            contentHeight = labelHeight;
        }
        else if (metrics.DateInline)
        {
            // Inline order is label, gap, a 1-unit rule, gap, date. For Pill (gap 11) with label
            // 100 and date 60, this gives 100 + 11 + 1 + 11 + 60 = 183.
            contentWidth = labelWidth + metrics.DateGap + 1f + metrics.DateGap + dateWidth;
            contentHeight = labelHeight;
        }
        else
        {
            contentWidth = Math.Max(labelWidth, dateWidth);
            // Stacked: the label, then a gap, then the 1-unit rule plus another gap only when the
            // style has DateRule, then the date.
            contentHeight = labelHeight + metrics.DateGap + (metrics.DateRule ? (1f + metrics.DateGap) : 0f) + dateHeight;
        }
        // Padding and inset apply on both sides. For Pill with content width 183, the width is 183
        // + 2 * (20 + 1.1) = 225.2.
        float width = contentWidth + 2f * (metrics.PadX + inset);
        float height = contentHeight + 2f * (metrics.PadY + inset);
        float contentX = inset + metrics.PadX;
        float contentY = inset + metrics.PadY;
        if (!showDate)
        {
            return new StampLayout(width, height, contentX, contentY, labelWidth, labelHeight, HasDate: false, 0f, 0f, 0f, 0f, HasRule: false, 0f, 0f, 0f, 0f);
        }
        bool hasRule;
        if (metrics.DateInline)
        {
            float ruleX = contentX + labelWidth + metrics.DateGap;
            // The inline date is centred vertically on the label. The rule shares the date's y and
            // height.
            float dateY = contentY + (labelHeight - dateHeight) / 2f;
            return new StampLayout(width, height, contentX, contentY, labelWidth, labelHeight, HasDate: true, ruleX + 1f + metrics.DateGap, dateY, dateWidth, dateHeight, HasRule: true, ruleX, dateY, 1f, dateHeight);
        }
        float stackedDateY = contentY + labelHeight + metrics.DateGap;
        hasRule = metrics.DateRule;
        // The rule takes the slot just below the label, and the date is pushed down past it.
        float ruleY = stackedDateY;
        if (hasRule)
        {
            stackedDateY += 1f + metrics.DateGap;
        }
        // In stacked mode the label and the date are each centred horizontally within the wider of
        // the two widths.
        return new StampLayout(width, height, contentX + (contentWidth - labelWidth) / 2f, contentY, labelWidth, labelHeight, HasDate: true, contentX + (contentWidth - dateWidth) / 2f, stackedDateY, dateWidth, dateHeight, hasRule, contentX, ruleY, contentWidth, 1f);
    }

    internal static byte BlendChannel(byte channel)
    {
        // Moves the channel toward white and keeps 14% of its distance from 255. For example, 0
        // becomes round(255 - 35.7) = 219, and 255 stays 255.
        return (byte)Math.Round((double)(255f + (channel - 255) * 0.14f));
    }

    /// <summary>
    /// Describes the frame, padding and date arrangement of a stamp style.
    /// </summary>
    public readonly record struct StampMetrics(float Stroke, float Inner, float InnerGap, float Corner, float InnerCorner, float PadX, float PadY, bool Filled, bool Tinted, bool DateInline, bool DateRule, float DateGap, byte MaxAlpha)
    {
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Metrics { ");
            // PrintMembers returns true when it wrote members, so the extra space appears only
            // then.
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }
    }

    /// <summary>
    /// Describes the box size and the regions of the label, the date and the rule.
    /// </summary>
    public readonly record struct StampLayout(float Width, float Height, float LabelX, float LabelY, float LabelW, float LabelH, bool HasDate, float DateX, float DateY, float DateW, float DateH, bool HasRule, float RuleX, float RuleY, float RuleW, float RuleH)
    {
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("Layout { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }
    }
}
