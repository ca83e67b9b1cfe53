/*
 * Lays out and draws the chart's surroundings and decorations, and handles the first steps of zoom
 * and pan. The two measuring methods each call ComputeDataBounds, pick a continuous range
 * (GetHorizontalRange) or a category range (Spacing to GetClampedMaxValue), sample a few label
 * texts and measure them through FormattedTextCache. The results are the bottom margin and the
 * left and right overhang of the horizontal axis. The drawing methods render the title, series
 * data labels, the legend and the plot bands. The legend reuses the legendItems, legendItemWidths
 * and legendItemHeights lists, clearing them on every draw, and records one hit region per item.
 * The pointer handlers turn wheel, press and multi-touch input into zoom, pinch, pan or
 * range-selection state, which the rest of the class then consumes.
 */
using Avalonia.Collections;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.VisualTree;
using System.Globalization;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents a Cartesian chart that can display multiple series with true cartesian coordinates.
    /// </summary>
    public partial class CartesianChart : AxisGridPlotAreaChartBase
    {
        /// <summary>
        /// Measures the space needed below the plot area for the horizontal axis labels, taking their rotation into account.
        /// </summary>
        /// <returns>The required bottom margin.</returns>
        private double MeasureHorizontalAxisSize()
        {
            var axis = HorizontalAxis;
            // A null axis does not take this early exit; it falls through and is measured like a
            // category axis using the items' ToString text.
            if (axis != null && (!axis.ShowLabels || !axis.IsVisible))
            {
                return 10; // Minimal margin if no labels
            }

            // A null axis counts as unrotated, so the sin/cos step below reduces to the plain
            // label height.
            double rotation = axis?.GetRotationAngle() ?? 0;

            var dataBounds = ComputeDataBounds();
            var values = dataBounds.Items;

            double tempMinX;
            double tempMaxX;
            double testInterval;

            // A continuous axis gets its minimum, maximum and tick interval from
            // GetHorizontalRange. A category axis spans from the spacing to the clamped last index
            // with a fixed interval of 1.
            if (IsHorizontalContinuous())
            {
                (tempMinX, tempMaxX, testInterval) = GetHorizontalRange(dataBounds.Spacing, dataBounds.Padding);
            }
            else
            {
                tempMinX = dataBounds.Spacing;
                tempMaxX = GetClampedMaxValue(values, dataBounds.Padding);
                testInterval = 1.0;
            }

            double maxHeight = 0;
            double maxWidth = 0;

            var testLabels = new List<string>();

            var typeface = GetAxisTypeface(axis);
            // The lifted comparison is false when axis is null, so a missing axis or a
            // non-positive size falls back to 12.
            var fontSize = axis?.LabelFontSize > 0 ? axis.LabelFontSize : 12;

            // Category-style labels are sampled from the items themselves. Any other axis, or an
            // empty item list, uses the formatted range ends instead.
            if ((axis is CategoryAxis || axis == null) && values.Count > 0) // Handle default case
            {
                // If we have few categories, show them all
                if (values.Count <= 10)
                {
                    foreach (var val in values)
                    {
                        if (val is null)
                        {
                            continue;
                        }

                        string? formatted;
                        if (axis == null)
                        {
                            formatted = null;
                        }
                        else
                        {
                            formatted = axis.FormatLabel(val);
                        }
                        // FormatLabel is only consulted when an axis exists. A null result falls
                        // back to ToString and then to an empty string, and empty entries are
                        // skipped during measuring.
                        testLabels.Add(formatted ?? val.ToString() ?? string.Empty);
                    }
                }
                else
                {
                    // Show categories at sampled interval
                    var first = values[0];
                    if (first is not null)
                    {
                        string? firstFormatted;
                        if (axis == null)
                        {
                            firstFormatted = null;
                        }
                        else
                        {
                            firstFormatted = axis.FormatLabel(first);
                        }
                        testLabels.Add(firstFormatted ?? first.ToString() ?? string.Empty);
                    }

                    // With more than ten items only three representatives are measured. For 25
                    // items that is indices 0, 12 and 24.
                    var middle = values[values.Count / 2];
                    if (middle is not null)
                    {
                        string? middleFormatted;
                        if (axis == null)
                        {
                            middleFormatted = null;
                        }
                        else
                        {
                            middleFormatted = axis.FormatLabel(middle);
                        }
                        testLabels.Add(middleFormatted ?? middle.ToString() ?? string.Empty);
                    }

                    var last = values[values.Count - 1];
                    if (last is not null)
                    {
                        string? lastFormatted;
                        if (axis == null)
                        {
                            lastFormatted = null;
                        }
                        else
                        {
                            lastFormatted = axis.FormatLabel(last);
                        }
                        testLabels.Add(lastFormatted ?? last.ToString() ?? string.Empty);
                    }

                    // Also check the end of the range when it lies beyond the categories
                    if (GetPointCount(values, tempMaxX) > values.Count)
                    {
                        // When the range reaches past the last category, the rounded end index is
                        // added as a numeric label so its width is counted too.
                        testLabels.Add(FormatLabelText(Math.Round(tempMaxX), testInterval));
                    }
                }
            }
            else
            {
                // ConvertToAxisValue turns the range ends into DateTime values for a DateTimeAxis,
                // so the measured text matches what that axis prints.
                testLabels.Add(FormatLabelText(ConvertToAxisValue(tempMinX), testInterval));
                testLabels.Add(FormatLabelText(ConvertToAxisValue(tempMaxX), testInterval));
            }

            // The list is empty only when every sampled item was null. Measuring a sample string
            // still gives the font's line height and keeps the margin from collapsing to the tick
            // and padding terms.
            if (testLabels.Count == 0)
            {
                var heightProbePlaceholder = FormattedTextCache.GetFormattedText(
                    "Ag",
                    fontSize,
                    GetEffectiveLabelForeground(),
                    typeface);
                maxHeight = heightProbePlaceholder.Height;
                maxWidth = heightProbePlaceholder.Width;
            }

            // Measure all test labels to find the longest
            foreach (var label in testLabels)
            {
                // Empty labels contribute no width or height. If both range labels format to
                // empty, maxWidth and maxHeight stay 0.
                if (string.IsNullOrEmpty(label))
                {
                    continue;
                }

                var formattedText = FormattedTextCache.GetFormattedText(label, fontSize, GetEffectiveLabelForeground(), typeface);
                maxWidth = Math.Max(maxWidth, formattedText.Width);
                maxHeight = Math.Max(maxHeight, formattedText.Height);
            }

            // Calculate the vertical space needed for rotated labels
            var rotationRad = Math.Abs(rotation) * Math.PI / 180.0;
            // This is the vertical extent of the rotated text box. A 60x16 label at 45 degrees
            // needs 60*0.707 + 16*0.707 ≈ 53.7 px; at 0 degrees it needs just 16.
            var rotatedHeight = (maxWidth * Math.Abs(Math.Sin(rotationRad))) + (maxHeight * Math.Abs(Math.Cos(rotationRad)));

            // Add tick line space if applicable
            var tickLineSpace = axis?.ShowTickLines == true ? axis?.TickLineLength ?? 5.0 : 0;

            // Base margin for labels + additional padding for axis title
            var margin = rotatedHeight + 15 + tickLineSpace;
            // A title adds 25 px. The result is then floored at 40 scaled by fontSize/11 clamped
            // to 0.5..1, so 12 pt gives a floor of 40, 8 pt about 29.1, and 4 pt or smaller 20.
            if (axis?.Title != null)
            {
                margin += 25; // Additional space for title
            }

            // Enforce a minimum margin that scales with the label font size
            return Math.Max(40 * Math.Clamp(fontSize / 11.0, 0.5, 1.0), margin);
        }

        /// <summary>
        /// Gets the left and right padding required to prevent horizontal axis labels from clipping and overlapping the plot area.
        /// </summary>
        /// <returns>A tuple containing the required left and right padding.</returns>
        private (double Left, double Right) MeasureEdgeLabelOverhang()
        {
            // Fast path if labels are not visible
            var axis = HorizontalAxis;
            // Hidden labels need no edge padding. As in MeasureHorizontalAxisSize, a null axis
            // still measures default labels.
            if (axis != null && (!axis.ShowLabels || !axis.IsVisible))
            {
                return (0, 0);
            }

            // We only need to evaluate the first and last labels
            // for dynamic horizontal padding (outer edges of the X-axis).
            var dataBounds = ComputeDataBounds();
            var values = dataBounds.Items;

            double tempMinX;
            double tempMaxX;
            double testInterval;

            if (IsHorizontalContinuous())
            {
                (tempMinX, tempMaxX, testInterval) = GetHorizontalRange(dataBounds.Spacing, dataBounds.Padding);
            }
            else
            {
                tempMinX = dataBounds.Spacing;
                tempMaxX = GetClampedMaxValue(values, dataBounds.Padding);
                testInterval = 1.0;
            }

            // With no items and an empty or inverted range there is nothing to label, so neither
            // edge needs padding.
            if (values.Count == 0 && tempMinX >= tempMaxX)
            {
                return (0, 0); // No labels to display
            }

            string firstLabel = "";
            string lastLabel = "";

            // Only the outermost labels matter here, because the inner ones cannot stick out past
            // the plot edges.
            if ((axis is CategoryAxis || axis == null) && values.Count > 0) // Handle default case
            {
                // 1. First label
                var firstVal = values[0];
                if (firstVal is not null)
                {
                    string? firstFormatted;
                    if (axis == null)
                    {
                        firstFormatted = null;
                    }
                    else
                    {
                        firstFormatted = axis.FormatLabel(firstVal);
                    }
                    firstLabel = firstFormatted ?? firstVal.ToString() ?? string.Empty;
                }

                // 2. Last label
                int safeLastIdx = (int)Math.Round(tempMaxX);
                // The rounded range end is used as an item index. With 5 items and tempMaxX 4.4
                // the index is 4 and the last item's text is used; with tempMaxX 6.6 the index is
                // 7 and falls outside, so the number 7 itself is formatted.
                if (safeLastIdx >= 0 && safeLastIdx < values.Count)
                {
                    var last = values[safeLastIdx];
                    if (last is not null)
                    {
                        string? lastFormatted;
                        if (axis == null)
                        {
                            lastFormatted = null;
                        }
                        else
                        {
                            lastFormatted = axis.FormatLabel(last);
                        }
                        lastLabel = lastFormatted ?? last.ToString() ?? string.Empty;
                    }
                }
                else
                {
                    lastLabel = FormatLabelText(safeLastIdx, testInterval);
                }
            }
            else
            {
                // For a non-category axis, the range ends are converted the same way as in the
                // bottom-margin measurement so both measurements see the same text.
                firstLabel = FormatLabelText(ConvertToAxisValue(tempMinX), testInterval);
                lastLabel = FormatLabelText(ConvertToAxisValue(tempMaxX), testInterval);
            }

            // Measure widths
            double leftLabelWidth = 0;
            double rightLabelWidth = 0;
            var typeface = GetAxisTypeface(axis);
            var fontSize = axis?.LabelFontSize > 0 ? axis.LabelFontSize : 12;
            // An explicit axis label foreground takes precedence over the chart's effective label
            // brush.
            var foreground = axis?.LabelForeground ?? GetEffectiveLabelForeground();

            if (!string.IsNullOrEmpty(firstLabel))
            {
                // Labels are centred on their ticks, so only half of each width extends past the
                // plot edge. An 80 px first label asks for 40 px of left padding.
                leftLabelWidth = FormattedTextCache.GetFormattedText(firstLabel, fontSize, foreground, typeface).Width / 2.0;
            }

            if (!string.IsNullOrEmpty(lastLabel))
            {
                rightLabelWidth = FormattedTextCache.GetFormattedText(lastLabel, fontSize, foreground, typeface).Width / 2.0;
            }

            // If labels are rotated, the center logic is much less severe, text is just slanted rather than pushed perfectly wide.
            if (Math.Abs(axis?.GetRotationAngle() ?? 0) > 45)
            {
                // Beyond 45 degrees in either direction the text mostly leans away from the edge,
                // so only a fifth of the half-width is kept; 40 px becomes 8 px.
                leftLabelWidth *= 0.2;
                rightLabelWidth *= 0.2;
            }

            return (leftLabelWidth, rightLabelWidth);
        }

        /// <summary>
        /// For a DateTimeAxis the double is read as a tick count, passed through ToTicksClamped,
        /// and turned into a DateTime. Other axes receive the boxed double unchanged.
        /// </summary>
        private object ConvertToAxisValue(double value)
        {
            if (HorizontalAxis is DateTimeAxis)
            {
                return new DateTime(ToTicksClamped(value));
            }

            return value;
        }

        /// <summary>
        /// Draws the chart title.
        /// </summary>
        /// <param name="context">The drawing context.</param>
        /// <param name="bounds">The plot area bounds.</param>
        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            var typeface = CachedBoldTypeface;
            // The title uses the cached bold typeface at a fixed 16 pt and is centred across the
            // full width at y = 5. DrawLegend's Top case leaves room below this line.
            var textElement = FormattedTextCache.GetFormattedText(Title, 16, GetEffectiveLabelForeground(), typeface);
            var x = (bounds.Width - textElement.Width) / 2;
            context.DrawText(textElement, new Point(x, 5));
        }

        /// <summary>
        /// Draws the data label for a plotted data point.
        /// </summary>
        /// <param name="context">The drawing context.</param>
        /// <param name="point">The marker position.</param>
        /// <param name="item">The data item.</param>
        /// <param name="value">The data value.</param>
        /// <param name="series">The series this marker belongs to.</param>
        internal void DrawDataLabel(DrawingContext context, Point point, object item, double value, CartesianSeries series)
        {
            // Delegates to DrawSeriesDataLabel. DrawDataMarkerLabel makes the same call, so both
            // entry points draw identical labels.
            DrawSeriesDataLabel(context, point, item, value, series);
        }

        /// <summary>
        /// Draws the data label for a plotted data point marker.
        /// </summary>
        internal void DrawDataMarkerLabel(DrawingContext context, Point point, object item, double value, CartesianSeries series)
        {
            DrawSeriesDataLabel(context, point, item, value, series);
        }

        /// <summary>
        /// Places a series value label beside a point according to the requested alignment,
        /// honouring the series' label offset, padding, background and corner radius.
        /// </summary>
        internal void DrawAlignedLabel(DrawingContext context, Point point, object item, double value, CartesianSeries series, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            if (!series.ShowLabels)
            {
                return;
            }

            // In LabelFormat, {0} is the value and {1} is the item, formatted with the current
            // culture. For example, "{0:N1}" with 3.14159 gives "3.1" in en-US. A format that
            // references an index above 1 makes string.Format throw FormatException.
            var labelText = string.Format(
                CultureInfo.CurrentCulture,
                series.LabelFormat ?? "{0}",
                value,
                item);
            var typeface = CachedTypeface;
            var textElement = FormattedTextCache.GetFormattedText(
                labelText,
                series.LabelFontSize,
                series.LabelForeground ?? GetEffectiveLabelForeground(),
                typeface);

            var labelPadding = series.LabelPadding;
            var labelWidth = textElement.Width + labelPadding.Left + labelPadding.Right;
            var labelHeight = textElement.Height + labelPadding.Top + labelPadding.Bottom;

            // Left alignment puts the label's left edge to the right of the point. For point.X
            // 100, offset 4 and width 30, Left gives x 104, Right gives 66, and any other value
            // centres at 85.
            var labelX = horizontalAlignment switch
            {
                HorizontalAlignment.Left => point.X + series.LabelOffset,
                HorizontalAlignment.Right => point.X - series.LabelOffset - labelWidth,
                _ => point.X - labelWidth / 2.0
            };

            // Screen y grows downward, so Top puts the label below the point and the default puts
            // it above. For point.Y 200, offset 4 and height 20, Top gives 204, Center 190 and the
            // default 176.
            var labelY = verticalAlignment switch
            {
                VerticalAlignment.Top => point.Y + series.LabelOffset,
                VerticalAlignment.Center => point.Y - labelHeight / 2.0,
                _ => point.Y - series.LabelOffset - labelHeight
            };

            // The background covers the padded box. The text is then inset by the left and top
            // padding so it sits inside that box.
            if (series.LabelBackground is not null)
            {
                var backgroundRect = new Rect(labelX, labelY, labelWidth, labelHeight);
                context.DrawRectangle(series.LabelBackground, null, new RoundedRect(backgroundRect, series.LabelCornerRadius));
            }

            context.DrawText(textElement, new Point(labelX + labelPadding.Left, labelY + labelPadding.Top));
        }

        /// <summary>
        /// Draws the legend showing the series.
        /// </summary>
        /// <param name="context">The drawing context.</param>
        /// <param name="bounds">The chart bounds.</param>
        /// <param name="plotBounds">The bounds of the plot area.</param>
        private void DrawLegend(DrawingContext context, Rect bounds, Rect plotBounds)
        {
            // The item list is rebuilt from GetLegendItemsCore on every draw, so series added,
            // removed or renamed since the last frame show up immediately.
            legendItems.Clear();
            legendItems.AddRange(this.GetLegendItemsCore());
            var items = legendItems;
            if (items.Count == 0)
            {
                return;
            }

            var typeface = CachedTypeface;
            var textBrush = GetThemeAwareForeground();

            // Calculate legend item dimensions
            legendItemWidths.Clear();
            legendItemHeights.Clear();
            var itemWidths = legendItemWidths;
            var itemHeights = legendItemHeights;

            foreach (var item in items)
            {
                var textElement = FormattedTextCache.GetFormattedText(
                    item.Text ?? string.Empty,
                    11,
                    textBrush,
                    typeface);
                // 17 is the 12 px marker plus a 5 px gap before the text, matching the text x
                // offset used when drawing. Height is at least the marker's 12 px.
                itemWidths.Add(17 + textElement.Width);
                itemHeights.Add(Math.Max(12, textElement.Height));
            }

            // Calculate legend position
            var isHorizontal = LegendPosition == LegendPosition.Top ||
                              LegendPosition == LegendPosition.Bottom ||
                              LegendPosition == LegendPosition.Floating;

            // Horizontal layouts add a 20 px gap between items; vertical layouts use the widest
            // item. Widths 50, 60 and 70 give 180 + 2*20 = 220 horizontally, or 70 vertically.
            var totalWidth = isHorizontal
                ? itemWidths.Sum() + (items.Count - 1) * 20
                : itemWidths.Count > 0 ? itemWidths.Max() : 0;

            // Vertical layouts stack heights with an 8 px gap; horizontal ones use the tallest
            // item.
            var totalHeight = isHorizontal
                ? (itemHeights.Count > 0 ? itemHeights.Max() : 0)
                : itemHeights.Sum() + (items.Count - 1) * 8;

            // Determine legend placement
            double legendX = 0;
            double legendY = 0;

            switch (LegendPosition)
            {
                case LegendPosition.Top:
                    legendX = GetLegendOffset(bounds.Width, totalWidth, LegendAlignment);
                    // 35 clears the 16 pt title drawn at y = 5. Without a title the legend starts
                    // at the same y = 5.
                    legendY = string.IsNullOrEmpty(Title) ? 5 : 35;
                    break;

                case LegendPosition.Bottom:
                    legendX = GetLegendOffset(bounds.Width, totalWidth, LegendAlignment);
                    // Bottom places the row 20 px above the chart's bottom edge, using the full
                    // chart bounds rather than the plot area.
                    legendY = bounds.Height - 20;
                    break;

                case LegendPosition.Left:
                    legendX = 5;
                    legendY = GetLegendOffset(bounds.Height, totalHeight, LegendAlignment);
                    break;

                case LegendPosition.Right:
                    // Right keeps a 15 px gap between the widest item and the chart's right edge.
                    legendX = bounds.Width - totalWidth - 15;
                    legendY = GetLegendOffset(bounds.Height, totalHeight, LegendAlignment);
                    break;

                case LegendPosition.Floating:
                    // Floating is positioned from the plot area's top-left corner plus
                    // LegendOffset. A LegendPosition outside these cases leaves the legend at (0,
                    // 0).
                    legendX = plotBounds.Left + LegendOffset.X;
                    legendY = plotBounds.Top + LegendOffset.Y;
                    break;
            }

            // Draw legend items
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var isVisible = item.IsVisible;
                // When the item comes from a series or indicator, that object's live IsVisible
                // overrides the item's own flag.
                if (item.Source is CartesianSeries cartesianSeries)
                {
                    isVisible = cartesianSeries.IsVisible;
                }
                else if (item.Source is ChartTechnicalIndicator technicalIndicator)
                {
                    isVisible = technicalIndicator.IsVisible;
                }

                // Hidden entries keep their place in the layout but are drawn at half opacity.
                var opacity = isVisible ? 1.0 : 0.5;

                // Items without their own fill take the series palette brush at the same index.
                var legendColor = item.Fill ?? GetSeriesBrush(i);
                var itemWidth = itemWidths[i];
                var itemHeight = itemHeights[i];
                // The hit region covers the marker and the text, using the same rectangle size as
                // the layout above.
                AddLegendHitRegion(new Rect(legendX, legendY, itemWidth, itemHeight), item, i);

                // Draw legend marker symbol
                LegendMarkerRenderer.DrawMarker(context, new Rect(legendX, legendY, 12, 12), item, legendColor, opacity);

                // Draw text
                var textElement = FormattedTextCache.GetFormattedText(
                    item.Text ?? string.Empty,
                    11,
                    textBrush,
                    typeface);

                if (!isVisible)
                {
                    // Draw hidden items with faded text.
                    var faintBrush = SolidBrushCache.GetBrushOrFallback(textBrush, 0.5, Colors.Black);
                    var faintText = FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, 11, faintBrush, typeface);
                    // Text is vertically centred on the 12 px marker. A 15 px text line therefore
                    // starts 1.5 px above the marker.
                    context.DrawText(faintText, new Point(legendX + 12 + 5, legendY + (12 - textElement.Height) / 2));
                }
                else
                {
                    context.DrawText(textElement, new Point(legendX + 12 + 5, legendY + (12 - textElement.Height) / 2));
                }

                // Move to next item position
                if (isHorizontal)
                {
                    // Items advance by their own width plus the same 20 px or 8 px gaps used to
                    // compute the totals, so the alignment offsets stay accurate.
                    legendX += itemWidth + 20;
                }
                else
                {
                    legendY += itemHeight + 8;
                }
            }
        }

        /// <summary>
        /// Positions the legend along one axis of the container. With a 400 px container and a 220
        /// px legend, Near gives 5, Center 90 and Far 175. An unrecognised alignment gives 0.
        /// </summary>
        private double GetLegendOffset(double containerWidth, double legendWidth, LegendAlignment alignment) => alignment switch
        {
            LegendAlignment.Near => 5,
            LegendAlignment.Center => (containerWidth - legendWidth) / 2,
            LegendAlignment.Far => containerWidth - legendWidth - 5,
            _ => 0
        };

        /// <summary>
        /// Calculates the maximum amount to pad the plot area to avoid clipping markers at the boundaries.
        /// </summary>
        public double CalculateMarkerPadding()
        {
            // Returns the largest padding among the visible series in Series2, or 0 when none are
            // visible, so one inset fits every series.
            var maxPadding = 0.0;

            foreach (var series in Series2)
            {
                if (!series.IsVisible)
                {
                    continue;
                }

                var seriesPadding = this.GetSeriesMarkerPadding(series);
                if (seriesPadding > maxPadding)
                {
                    maxPadding = seriesPadding;
                }
            }

            return maxPadding;
        }

        /// <summary>
        /// Combines marker radius, line stroke, label height and selection outline, then returns
        /// the largest of them. Series with markers of size 8, marker stroke 2 and line stroke 2
        /// get max(4 + 1, 1) = 5. Labels at 11 pt with offset 5 raise this to 20, and the final
        /// margin makes it 22.
        /// </summary>
        internal double GetSeriesMarkerPadding(CartesianSeries series)
        {
            var padding = 0.0;

            if (series is BubbleSeries bubbleSeries)
            {
                if (bubbleSeries.ShowMarkers)
                {
                    double borderAndStroke = GetEffectiveMarkerStrokeThickness(series) / 2.0;
                    // Bubbles use the largest possible radius, because the actual bubble sizes are
                    // not known here.
                    padding = (bubbleSeries.MaxBubbleSize / 2.0) + borderAndStroke;
                }
                else
                {
                    padding = series.StrokeThickness / 2.0;
                }
            }
            else if (series.ShowMarkers)
            {
                var markerSize = series is DotPlotSeries dotPlot
                    ? dotPlot.DotSize
                    : series.MarkerSize;

                var markerStroke = GetEffectiveMarkerStrokeThickness(series);
                var markerPadding = (markerSize / 2.0) + (markerStroke / 2.0);
                var strokePadding = series.StrokeThickness / 2.0;
                padding = Math.Max(markerPadding, strokePadding);
            }
            else
            {
                padding = series.StrokeThickness / 2.0;
            }

            if (series.ShowLabels)
            {
                // Labels sit about one font height plus the offset away from the point, with 4 px
                // extra. A negative sum is treated as 0.
                var labelPadding = Math.Max(0, series.LabelFontSize + series.LabelOffset + 4);
                padding = Math.Max(padding, labelPadding);
            }

            if (series.IsSelectionEnabled && series.SelectionMode != ChartSelectionMode.None)
            {
                // The selection outline is sized from GetMarkerSize, so it is at least 8 px wide
                // even when markers are hidden.
                var selectionPadding = (GetMarkerSize(series) / 2.0) +
                                       (System.Math.Max(0, series.SelectionStrokeThickness) / 2.0);
                padding = Math.Max(padding, selectionPadding);
            }

            // A 2 px margin is added only when some padding is needed, so a series with no stroke
            // and no markers stays at 0.
            return padding > 0 ? padding + 2.0 : 0.0;
        }

        internal static double GetMarkerSize(CartesianSeries series)
        {
            // A bubble counts as half its MaxBubbleSize. With 80 that gives 40, which the clamp
            // below reduces to 28.
            var markerSize = series switch
            {
                DotPlotSeries dotPlot => dotPlot.DotSize,
                BubbleSeries bubbleSeries => bubbleSeries.MaxBubbleSize * 0.5,
                _ => series.MarkerSize
            };

            // NaN, zero or negative sizes fall back to 8, which is also the clamp's lower bound.
            if (double.IsNaN(markerSize) || markerSize <= 0)
            {
                markerSize = 8;
            }

            return Math.Clamp(markerSize, 8d, 28d);
        }

        /// <summary>
        /// Draws the plot bands.
        /// </summary>
        private void DrawPlotBands(DrawingContext context, Rect bounds, int maxCount, double minY, double maxY, double minX, double maxX, bool renderAboveSeries)
        {
            // Draw Y-axis bands (horizontal bands)
            if (VerticalAxis != null)
            {
                // Vertical-axis bands become horizontal strips and horizontal-axis bands become
                // vertical strips. The renderAboveSeries filter lets one method serve both the
                // behind-series pass and the above-series pass.
                foreach (var band in VerticalAxis.PlotBands)
                {
                    if (band.IsVisible && band.RenderAboveSeries == renderAboveSeries)
                    {
                        this.DrawPlotBand(context, bounds, band, minY, maxY);
                    }
                }
            }

            // Draw X-axis bands (vertical bands)
            if (HorizontalAxis != null)
            {
                foreach (var band in HorizontalAxis.PlotBands)
                {
                    if (band.IsVisible && band.RenderAboveSeries == renderAboveSeries)
                    {
                        this.DrawCategoryPlotBand(context, bounds, band, maxCount, minX, maxX);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a horizontal plot band based on Y-axis values.
        /// </summary>
        private void DrawPlotBand(DrawingContext context, Rect bounds, ChartPlotBand band, double minY, double maxY)
        {
            // A NaN start or end makes the band open-ended, reaching the visible minimum or
            // maximum.
            var start = double.IsNaN(band.Start) ? minY : band.Start;
            var end = double.IsNaN(band.End) ? maxY : band.End;

            // Handle repeating bands
            if (band.IsRepeating && !double.IsNaN(band.RepeatEvery) && band.RepeatEvery > 0)
            {
                var repeatUntil = double.IsNaN(band.RepeatUntil) ? maxY : band.RepeatUntil;
                var bandHeight = end - start;

                // Each copy keeps the original band height and starts RepeatEvery later, cut off
                // at repeatUntil. Start 0, end 10, every 25, until 100 draws 0–10, 25–35, 50–60
                // and 75–85. The positive step check keeps this loop finite.
                for (var current = start; current < repeatUntil; current += band.RepeatEvery)
                {
                    var repeatedEnd = Math.Min(current + bandHeight, repeatUntil);
                    DrawPlotBandRect(context, bounds, band, current, repeatedEnd, minY, maxY);
                }
            }
            else
            {
                DrawPlotBandRect(context, bounds, band, start, end, minY, maxY);
            }
        }

        /// <summary>
        /// Draws a single horizontal band based on normalized Y values.
        /// </summary>
        private void DrawPlotBandRect(DrawingContext context, Rect bounds, ChartPlotBand band, double start, double end, double minY, double maxY)
        {
            // Clip to visible range
            start = Math.Max(start, minY);
            // Clipping to the visible range means a band partly off-screen is drawn only where it
            // overlaps. A band entirely outside, or one with end at or before start, is rejected
            // by the check below.
            end = Math.Min(end, maxY);

            if (start >= end)
            {
                return;
            }

            // Calculate pixel positions
            var normalizedStart = ValueToNormalizedPosition(start, minY, maxY);
            var normalizedEnd = ValueToNormalizedPosition(end, minY, maxY);

            // The band's end value maps to the top edge, because screen y grows downward. With
            // bottom 400, height 300 and normalized 0.2–0.5, the rectangle runs from y 250 to 340.
            var yStart = bounds.Bottom - (normalizedEnd * bounds.Height);
            var yEnd = bounds.Bottom - (normalizedStart * bounds.Height);

            var bandRect = new Rect(bounds.Left, yStart, bounds.Width, yEnd - yStart);

            // Draw fill
            if (band.Fill != null)
            {
                // Opacity is pushed only around the fill, so the stroke and text draw at full
                // strength.
                using (context.PushOpacity(band.Opacity))
                {
                    context.DrawRectangle(band.Fill, null, bandRect);
                }
            }

            // Draw stroke
            if (band.Stroke != null && band.StrokeThickness > 0)
            {
                context.DrawRectangle(null, PenCache.GetPen(band.Stroke, band.StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter), bandRect);
            }

            // Draw text
            this.DrawPlotBandText(context, bandRect, band);
        }

        /// <summary>
        /// Draws a vertical plot band based on X-axis values.
        /// </summary>
        private void DrawCategoryPlotBand(DrawingContext context, Rect bounds, ChartPlotBand band, int maxCount, double minX, double maxX)
        {
            var useValueBounds = IsHorizontalContinuous();

            // Category mode needs at least one category to size the slots. Value mode needs a
            // non-empty range.
            if (!useValueBounds && maxCount <= 0)
            {
                return;
            }

            if (useValueBounds && maxX <= minX)
            {
                return;
            }

            var visibleStart = useValueBounds ? minX : 0;
            // In category mode, default and open-ended bands span from index 0 to the last index,
            // maxCount - 1.
            var visibleEnd = useValueBounds ? maxX : maxCount - 1;

            var start = double.IsNaN(band.Start) ? visibleStart : band.Start;
            var end = double.IsNaN(band.End) ? visibleEnd : band.End;

            // Handle repeating bands
            if (band.IsRepeating && !double.IsNaN(band.RepeatEvery) && band.RepeatEvery > 0)
            {
                var repeatUntil = double.IsNaN(band.RepeatUntil) ? visibleEnd : band.RepeatUntil;
                var bandWidth = end - start;

                // Repeats work like the vertical-axis version, but in X units: category indices or
                // axis values, depending on the mode.
                for (var current = start; current < repeatUntil; current += band.RepeatEvery)
                {
                    var repeatedEnd = Math.Min(current + bandWidth, repeatUntil);
                    DrawPlotBandSegment(context, bounds, band, current, repeatedEnd, maxCount, minX, maxX, useValueBounds);
                }
            }
            else
            {
                DrawPlotBandSegment(context, bounds, band, start, end, maxCount, minX, maxX, useValueBounds);
            }
        }

        /// <summary>
        /// Draws a single vertical band based on X categories.
        /// </summary>
        private void DrawPlotBandSegment(DrawingContext context, Rect bounds, ChartPlotBand band, double start, double end, int maxCount, double minX, double maxX, bool useValueBounds)
        {
            // A null rectangle means the segment falls outside the plot or its position could not
            // be computed, so nothing is drawn.
            var xBounds = GetPlotBandRect(bounds, start, end, maxCount, minX, maxX, useValueBounds);
            if (xBounds is null)
            {
                return;
            }

            var bandRect = xBounds.Value;

            // Draw fill
            if (band.Fill != null)
            {
                using (context.PushOpacity(band.Opacity))
                {
                    context.DrawRectangle(band.Fill, null, bandRect);
                }
            }

            // Draw stroke
            if (band.Stroke != null && band.StrokeThickness > 0)
            {
                context.DrawRectangle(null, PenCache.GetPen(band.Stroke, band.StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter), bandRect);
            }

            // Draw text
            this.DrawPlotBandText(context, bandRect, band);
        }

        internal Rect? GetPlotBandRect(Rect bounds, double start, double end, int maxCount, double minX, double maxX, bool useValueBounds)
        {
            double xStart;
            double xEnd;

            if (useValueBounds)
            {
                start = Math.Max(start, minX);
                end = Math.Min(end, maxX);

                if (start >= end)
                {
                    return null;
                }

                var normalizedStart = HorizontalValueToNormalizedPosition(start, minX, maxX);
                var normalizedEnd = HorizontalValueToNormalizedPosition(end, minX, maxX);
                // HorizontalValueToNormalizedPosition can yield NaN or infinity, and such a band
                // is skipped rather than turned into an invalid rectangle.
                if (double.IsNaN(normalizedStart) ||
                    double.IsNaN(normalizedEnd) ||
                    double.IsInfinity(normalizedStart) ||
                    double.IsInfinity(normalizedEnd))
                {
                    return null;
                }

                xStart = bounds.Left + (normalizedStart * bounds.Width);
                xEnd = bounds.Left + (normalizedEnd * bounds.Width);
            }
            else
            {
                if (maxCount <= 0)
                {
                    return null;
                }

                // Each category owns an equal slot. With width 500 and 5 categories each slot is
                // 100 px, so start 1 and end 2 cover x 100 to 300 from the left edge, including
                // the whole end slot.
                var categoryWidth = bounds.Width / maxCount;
                xStart = bounds.Left + (start * categoryWidth);
                xEnd = bounds.Left + ((end + 1) * categoryWidth); // +1 because category 0 starts at 0
            }

            // Clip to chart bounds
            xStart = Math.Max(xStart, bounds.Left);
            xEnd = Math.Min(xEnd, bounds.Right);

            if (xStart >= xEnd)
            {
                return null;
            }

            return new Rect(xStart, bounds.Top, xEnd - xStart, bounds.Height);
        }

        /// <summary>
        /// Draws the text label for a plot band.
        /// </summary>
        private void DrawPlotBandText(DrawingContext context, Rect bandRect, ChartPlotBand band)
        {
            if (string.IsNullOrEmpty(band.Text))
            {
                return;
            }

            var typeface = CachedTypeface;
            // Band text falls back to the chart's label brush when the band has no Foreground.
            var textBrush = band.Foreground ?? GetEffectiveLabelForeground();
            var textElement = FormattedTextCache.GetFormattedText(band.Text, band.TextFontSize, textBrush, typeface);

            // Horizontal alignment
            double x;
            switch (band.HorizontalTextAlignment)
            {
                case PlotBandTextAlignment.Start:
                    // Start and End keep the text 4 px inside the band horizontally and 2 px
                    // vertically. Any other value centres it.
                    x = bandRect.Left + 4;
                    break;
                case PlotBandTextAlignment.End:
                    x = bandRect.Right - textElement.Width - 4;
                    break;
                case PlotBandTextAlignment.Center:
                default:
                    x = bandRect.Left + (bandRect.Width - textElement.Width) / 2;
                    break;
            }

            // Vertical alignment
            double y;
            switch (band.VerticalTextAlignment)
            {
                case PlotBandTextAlignment.Start:
                    y = bandRect.Top + 2;
                    break;
                case PlotBandTextAlignment.End:
                    y = bandRect.Bottom - textElement.Height - 2;
                    break;
                case PlotBandTextAlignment.Center:
                default:
                    y = bandRect.Top + (bandRect.Height - textElement.Height) / 2;
                    break;
            }

            context.DrawText(textElement, new Point(x, y));
        }

        #region Interaction Overrides

        /// <summary>
        /// Handles pointer wheel events to implement zooming functionality.
        /// </summary>
        /// <param name="e">The pointer wheel event arguments.</param>
        protected override void OnPointerWheelChanged(PointerWheelEventArgs e)
        {
            base.OnPointerWheelChanged(e);
            // Wheel events coming from the range selector are left to that part, so they neither
            // zoom the chart nor get marked handled here.
            if (this.IsRangeSelectorPart(e.Source))
            {
                return;
            }

            var plotBounds = this.GetPlotArea();
            var position = e.GetPosition(this);

            if (!IsZoomEnabled || !plotBounds.Contains(position))
            {
                return;
            }

            var dataBounds = ComputeDataBounds();
            // Zooming is skipped when there are no items and no padding, since there is no range
            // to scale.
            if (dataBounds.Padding <= dataBounds.Spacing &&
                dataBounds.Padding == 0 &&
                dataBounds.Items.Count == 0)
            {
                return;
            }

            var zoomFactor = GetZoomFactor(ZoomSensitivity, e.Delta.Y);
            // A factor of exactly 1, returned for zero or invalid input, is a no-op. In that case
            // no history is pushed and the event stays unhandled.
            if (zoomFactor == 1)
            {
                return;
            }

            // The history entry is recorded before ZoomAt changes the ranges, so it holds the
            // state from before this wheel step.
            PushZoomHistory();
            ZoomAt(zoomFactor, position.X, position.Y);
            e.Handled = true;
        }

        /// <summary>
        /// Computes (1 + sensitivity) raised to -wheelDelta. With sensitivity 0.1, a delta of 1
        /// gives 1/1.1 ≈ 0.909 and a delta of -1 gives 1.1. Non-finite or non-positive inputs and
        /// results give 1.
        /// </summary>
        private static double GetZoomFactor(double sensitivity, double wheelDelta)
        {
            if (!double.IsFinite(sensitivity) || sensitivity <= 0 || !double.IsFinite(wheelDelta) || wheelDelta == 0)
            {
                return 1;
            }

            var baseFactor = 1 + sensitivity;
            if (!double.IsFinite(baseFactor))
            {
                return 1;
            }

            var zoomFactor = Math.Pow(baseFactor, -wheelDelta);
            return double.IsFinite(zoomFactor) && zoomFactor > 0 ? zoomFactor : 1;
        }

        /// <summary>
        /// Handles pointer pressed events to initiate panning.
        /// </summary>
        /// <param name="e">The pointer pressed event arguments.</param>
        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);
            if (this.IsRangeSelectorPart(e.Source))
            {
                return;
            }

            // Check for double-tap to reset zoom
            if (e.ClickCount == 2 && IsZoomEnabled)
            {
                ResetZoom();
                e.Handled = true;
                return;
            }

            var plotBounds = this.GetPlotArea();
            var position = e.GetPosition(this);
            if (!plotBounds.Contains(position))
            {
                return;
            }
            var properties = e.GetCurrentPoint(this).Properties;
            // Each press inside the plot area is recorded by pointer id. The count of recorded
            // pointers decides when pinch begins.
            activePointers[e.Pointer.Id] = position;

            // Two-finger pinch zoom on touch screens while zoom is enabled.
            if (activePointers.Count == 2 && IsZoomEnabled)
            {
                this.EndPan();
                this.CancelRangeSelect();
                this.BeginPinchZoom();

                e.Handled = true;
                return;
            }

            // Pan starts on a middle button press, on Ctrl with the left button (even if Shift is
            // also held), or on a plain left press while zoomed. Shift without Ctrl is excluded so
            // that Shift-drag reaches range selection below.
            if (IsPanEnabled &&
                (properties.IsMiddleButtonPressed ||
                 (properties.IsLeftButtonPressed && e.KeyModifiers.HasFlag(KeyModifiers.Control)) ||
                 (properties.IsLeftButtonPressed && IsZoomed && !e.KeyModifiers.HasFlag(KeyModifiers.Shift))))
            {
                isPanning = true;
                IsPanning = false;
                panStartPoint = position;
                PrimaryPointer = e.Pointer;

                var dataBounds = this.ComputeDataBounds();
                var (minY, maxY, _) = this.GetVerticalRange(dataBounds.Minimum, dataBounds.Maximum);
                var (minX, maxX, _) = GetDataRange(dataBounds);

                // The ranges at the start of the pan are stored, with existing overrides taking
                // precedence over the computed data ranges. PanOffsetX and PanOffsetY receive the
                // X minimum and maximum; ZoomAnchorX and ZoomAnchorY receive the Y minimum and
                // maximum.
                PanOffsetX = MinXOverride.GetValueOrDefault(minX);
                PanOffsetY = MaxXOverride.GetValueOrDefault(maxX);
                ZoomAnchorX = MinYOverride.GetValueOrDefault(minY);
                ZoomAnchorY = MaxYOverride.GetValueOrDefault(maxY);
                // Capturing the pointer keeps move and release events coming to the chart when the
                // drag leaves its bounds.
                e.Pointer.Capture(this);

                e.Handled = true;
                return;
            }

            // In-chart selection drag (hold Shift to drag a selection rectangle).
            if (IsZoomEnabled &&
                properties.IsLeftButtonPressed &&
                e.KeyModifiers.HasFlag(KeyModifiers.Shift))
            {
                IsRangeSelecting = true;
                SelectionStartPoint = position;
                // Selection begins as a zero-size rectangle at the press point. The pointer is
                // captured so the rectangle can keep growing outside the chart.
                SelectionRect = new Rect(position, new Size(0, 0));
                SecondaryPointer = e.Pointer;
                e.Pointer.Capture(this);
                e.Handled = true;
            }
        }
        #endregion
    }
}
