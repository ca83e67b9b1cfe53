/*
 * Measures and draws a stamp annotation from a style, a primary label and an optional secondary
 * line. CreateLayout upper-cases both texts, measures them with two fixed typefaces and passes the
 * widths to PdfStampLayout.ComputeLayout. MeasureStamp returns that layout's unscaled size.
 * DrawStamp scales the same layout uniformly to fit a target rectangle, centres it, then paints
 * the panel, optional inner frame, optional rule and text. Both paths use the same typefaces and
 * sizes (18 for primary, BodyFontSize for secondary), so a measured size matches what is drawn at
 * scale 1.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Media;

internal static class StampRenderer
{
    private static readonly Typeface s_primaryTypeface = new Typeface("Helvetica", FontStyle.Normal, FontWeight.Bold, FontStretch.Normal);
    private static readonly Typeface s_secondaryTypeface = new Typeface(new FontFamily("Courier New, Courier, monospace"));

    /// <summary>
    /// The result is in layout units at scale 1, with both texts already upper-cased, so it
    /// reflects the natural aspect ratio of the stamp.
    /// </summary>
    public static Size MeasureStamp(PdfStampStyle style, string primaryText, string? secondaryText)
    {
        var layout = CreateLayout(style, primaryText, secondaryText, out _, out _);
        return new Size(layout.Width, layout.Height);
    }

    public static void DrawStamp(
        DrawingContext context,
        Rect rect,
        PdfStampStyle style,
        PdfAnnotationColor color,
        string primaryText,
        string? secondaryText)
    {
        // An empty or negative target draws nothing; it would otherwise give a zero or negative
        // scale.
        if (rect.Width <= 0 || rect.Height <= 0)
        {
            return;
        }

        var descriptor = PdfStampLayout.GetMetrics(style);
        var metrics = CreateLayout(style, primaryText, secondaryText, out var resolvedPrimaryText, out var resolvedSecondaryText);
        // Uniform scale that fits the layout inside rect: a 200x60 layout in a 100x60 rect gives
        // min(0.5, 1) = 0.5, so a 100x30 panel centred in the rect. The 0.05 floor means a tiny
        // rect can get a panel larger than itself.
        var scale = Math.Max(0.05, Math.Min(
            rect.Width / metrics.Width,
            rect.Height / metrics.Height));

        var resolvedColor = PdfStampLayout.ClampColorAlpha(style, color);
        var contentColor = ToBrush(resolvedColor);
        var whiteBrush = (IBrush)Brushes.White;
        // Filled styles paint the panel in the stamp colour and draw text and rule in white; other
        // styles draw them in the stamp colour.
        var foregroundBrush = descriptor.Filled ? whiteBrush : contentColor;
        var panelWidth = metrics.Width * scale;
        var panelHeight = metrics.Height * scale;
        var panelOrigin = new Point(rect.Center.X - panelWidth / 2.0, rect.Center.Y - panelHeight / 2.0);
        var panelRect = new Rect(panelOrigin, new Size(panelWidth, panelHeight));
        var strokeThickness = descriptor.Stroke * scale;
        // Deflating by half the stroke keeps the centred stroke inside panelRect; the corner
        // radius is the style's ratio times half the shorter side.
        var panelRect2 = panelRect.Deflate(strokeThickness / 2.0);
        var panelRadius = PdfStampLayout.GetCornerRatio(descriptor.Corner, (float)panelRect2.Width, (float)panelRect2.Height) * Math.Min(panelRect2.Width, panelRect2.Height) / 2.0;

        // Filled gives a solid colour, Tinted a lightened colour, and any other style no fill,
        // leaving only the outline.
        var panelFill = descriptor.Filled
            ? contentColor
            : (descriptor.Tinted
                ? ToBrush(PdfStampLayout.Lighten(resolvedColor))
                : null);
        var panelPen = strokeThickness > 0
            ? new Pen(contentColor, strokeThickness, null, PenLineCap.Flat, PenLineJoin.Round)
            : null;

        // With no fill and a zero stroke there is nothing to paint, so the call is skipped.
        if (panelFill is not null || panelPen is not null)
        {
            context.DrawRectangle(
                panelFill,
                panelPen,
                panelRect2,
                panelRadius,
                panelRadius);
        }

        if (descriptor.Inner > 0)
        {
            // Inset from the outer panelRect: the full outer stroke, then the gap, then half the
            // inner pen so its outer edge sits InnerGap inside the outer stroke.
            var innerInset = strokeThickness
                + descriptor.InnerGap * scale
                + descriptor.Inner * scale / 2.0;
            var innerRect = panelRect.Deflate(innerInset);
            var innerRadius = PdfStampLayout.GetCornerRatio(descriptor.InnerCorner, (float)innerRect.Width, (float)innerRect.Height) * Math.Min(innerRect.Width, innerRect.Height) / 2.0;

            context.DrawRectangle(
                null,
                new Pen(
                    descriptor.Filled ? whiteBrush : contentColor,
                    descriptor.Inner * scale,
                    null,
                    PenLineCap.Flat,
                    PenLineJoin.Round),
                innerRect,
                innerRadius,
                innerRadius);
        }

        if (metrics.HasRule)
        {
            // Each side is kept at least 1 pixel so the rule stays visible at small scales.
            var markRect = new Rect(
                panelOrigin.X + metrics.RuleX * scale,
                panelOrigin.Y + metrics.RuleY * scale,
                Math.Max(1.0, metrics.RuleW * scale),
                Math.Max(1.0, metrics.RuleH * scale));
            context.DrawRectangle(foregroundBrush, null, markRect);
        }

        DrawCenteredText(
            context,
            resolvedPrimaryText,
            s_primaryTypeface,
            18.0 * scale,
            foregroundBrush,
            new Rect(
                panelOrigin.X + metrics.LabelX * scale,
                panelOrigin.Y + metrics.LabelY * scale,
                metrics.LabelW * scale,
                metrics.LabelH * scale));

        // The secondary line is drawn only when the layout reserved a slot for it and the text was
        // not blank.
        if (metrics.HasDate && resolvedSecondaryText is not null)
        {
            DrawCenteredText(
                context,
                resolvedSecondaryText,
                s_secondaryTypeface,
                PdfStampLayout.BodyFontSize * scale,
                foregroundBrush,
                new Rect(
                    panelOrigin.X + metrics.DateX * scale,
                    panelOrigin.Y + metrics.DateY * scale,
                    metrics.DateW * scale,
                    metrics.DateH * scale));
        }
    }

    private static PdfStampLayout.StampLayout CreateLayout(
        PdfStampStyle style,
        string primaryText,
        string? secondaryText,
        out string resolvedPrimaryText,
        out string? resolvedSecondaryText)
    {
        resolvedPrimaryText = primaryText.ToUpperInvariant();
        // Blank or whitespace-only secondary text becomes null, so ComputeLayout receives false
        // and reserves no date slot.
        resolvedSecondaryText = string.IsNullOrWhiteSpace(secondaryText) ? null : secondaryText.ToUpperInvariant();
        var primaryWidth = (float)Measure(resolvedPrimaryText, s_primaryTypeface, 18.0).Width;
        var secondaryWidth = resolvedSecondaryText is null
            ? 0f
            : (float)Measure(resolvedSecondaryText, s_secondaryTypeface, PdfStampLayout.BodyFontSize).Width;
        return PdfStampLayout.ComputeLayout(style, primaryWidth, secondaryWidth, resolvedSecondaryText is not null);
    }

    private static IBrush ToBrush(PdfAnnotationColor color)
    {
        // FromArgb takes alpha first, so the channels are reordered from the R, G, B, A fields.
        return new SolidColorBrush(
            Color.FromArgb(color.A, color.R, color.G, color.B));
    }

    /// <summary>
    /// Used only for widths; the brush does not affect measurement.
    /// </summary>
    private static FormattedText Measure(string text, Typeface typeface, double pointSize)
    {
        return new FormattedText(
            text,
            System.Globalization.CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight,
            typeface,
            pointSize,
            Brushes.Black);
    }

    private static void DrawCenteredText(
        DrawingContext context,
        string text,
        Typeface typeface,
        double pointSize,
        IBrush brush,
        Rect textRect)
    {
        var formattedText = new FormattedText(
            text,
            System.Globalization.CultureInfo.InvariantCulture,
            FlowDirection.LeftToRight,
            typeface,
            pointSize,
            brush);
        // Centres the text's measured box in the slot; text wider than the slot spreads equally
        // past both sides and is not clipped.
        context.DrawText(formattedText, new Point(
            textRect.Center.X - formattedText.Width / 2.0,
            textRect.Center.Y - formattedText.Height / 2.0));
    }
}
