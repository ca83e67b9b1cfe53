/*
 * Turns chart series values into reduced drawing geometry, so dense data costs about one primitive
 * per pixel instead of one per item. The line, bar and range builders walk the visible index
 * window in batches of skipFactor items. Each batch becomes a min/max point pair or one rectangle.
 * The financial builders merge runs of OHLC points into MetricSample records. The grouping helpers
 * bucket markers into a pixel grid, so overlapping markers become one PointInfo with a count.
 * Typed List/array fast paths avoid boxing, and other IList contents go through
 * TryConvertToDouble. The class keeps no state of its own; the Try builders clear the caller's
 * output collections on entry and again on failure, so buffers can be reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls.Charts;

/// <summary>
/// Small pure render helpers used to reduce item-count and pixel-density overhead
/// without depending on Avalonia visual infrastructure or interactive hosts.
/// </summary>
internal static class ChartPointMath
{
    /// <summary>
    /// Default items-per-pixel limit for the bar and range builders: at most one item per
    /// horizontal pixel before batching starts.
    /// </summary>
    internal const double UnitValue = 1.0;

    /// <summary>
    /// Only these four boxed types count, although TryConvertToDouble also accepts long, short and
    /// byte.
    /// </summary>
    public static bool IsNumeric(object value) =>
        value is double or float or int or decimal;

    /// <summary>
    /// Only the first element is inspected. A null or empty list gives false because the property
    /// pattern does not match.
    /// </summary>
    public static bool HasNumericFirstItem(IList values) =>
        values is { Count: > 0 } && IsNumeric(values[0]);

    /// <summary>
    /// The index is not range-checked, so an out-of-range index throws from the indexer. The result
    /// is false both for values that cannot be converted and for NaN or infinity.
    /// </summary>
    public static bool TryGetNumber(IList values, int index, out double value)
    {
        switch (values)
        {
            // Typed cases read the element directly, without the boxing that the IList indexer
            // would cause.
            case List<double> listDouble:
                value = listDouble[index];
                break;
            case double[] arrayDouble:
                value = arrayDouble[index];
                break;
            case List<float> listFloat:
                value = listFloat[index];
                break;
            case float[] arrayFloat:
                value = arrayFloat[index];
                break;
            case List<int> listInt:
                value = listInt[index];
                break;
            case int[] arrayInt:
                value = arrayInt[index];
                break;
            case List<decimal> listDecimal:
                // The decimal-to-double cast can round values that have more significant digits
                // than a double holds.
                value = (double)listDecimal[index];
                break;
            case decimal[] arrayDecimal:
                value = (double)arrayDecimal[index];
                break;
            default:
                {
                    // Boxed or mixed lists take this slower path through the non-generic indexer.
                    if (!TryConvertToDouble(values[index], out value))
                        return false;
                    break;
                }
        }

        // A float NaN or infinity widens to the same double value, so it is rejected here too.
        return double.IsFinite(value);
    }

    /// <summary>
    /// Compares items per pixel with the limit. For example, 5000 points over 1000 px is 5 per
    /// pixel, which is above 2, so the data is dense. Any non-positive argument gives false.
    /// </summary>
    public static bool IsDataDense(int pointCount, double width, double maxSamplesPerPixel = 2.0)
    {
        if (pointCount <= 0 || width <= 0 || maxSamplesPerPixel <= 0)
            return false;

        return pointCount / width > maxSamplesPerPixel;
    }

    /// <summary>
    /// Returns how many items to merge per drawn sample. For example, width 500 at 2 per pixel
    /// allows 1000 points: 5000 points give step 5, and 1500 points give 1500/1000 = 1, which is
    /// raised to 2. When no thinning is needed, the result is 1.
    /// </summary>
    public static int ComputeSampleStep(int pointCount, double width, double maxSamplesPerPixel = 2.0)
    {
        if (pointCount <= 0 || width <= 0 || maxSamplesPerPixel <= 0)
            return 1;

        // The cast truncates, and the Max keeps at least one allowed point for widths under one
        // sample.
        int maxPoints = Math.Max(1, (int)(width * maxSamplesPerPixel));
        if (maxPoints >= pointCount)
            return 1;

        // Integer division rounds the step down, so the sampled count can slightly exceed
        // maxPoints.
        return Math.Max(2, pointCount / maxPoints);
    }

    /// <summary>
    /// Null means the caller should draw the raw values: the input is empty or not dense enough.
    /// Otherwise the result is a fresh list filled by BuildMinMaxLinePoints.
    /// </summary>
    public static List<Avalonia.Point>? CreateLinePoints(
        IList values,
        double width,
        double left,
        double bottom,
        double height,
        double pixelsPerUnit,
        double visibleMinItemIndex,
        double axisMin,
        double axisMax,
        double maxSamplesPerPixel = 2.0,
        Func<double, double>? normalizeValue = null)
    {
        if (values == null || values.Count == 0)
            return null;

        // 1 / pixelsPerUnit is items per pixel. At pixelsPerUnit 0.1 that is 10 items per pixel,
        // which is above 2, so reduction goes ahead. A negative spacing always lands here.
        if (1.0 / pixelsPerUnit <= maxSamplesPerPixel)
            return null;

        // The capacity is sized for the expected sample count plus some slack, so the list rarely
        // grows while it is filled.
        var points = new List<Avalonia.Point>(Math.Max(1, (int)(width * maxSamplesPerPixel)) + 100);
        return BuildMinMaxLinePoints(
            values,
            points,
            width,
            left,
            bottom,
            height,
            pixelsPerUnit,
            visibleMinItemIndex,
            axisMin,
            axisMax,
            maxSamplesPerPixel,
            normalizeValue);
    }

    /// <summary>
    /// Checks that every item in the visible window can be read as a finite number. The window is
    /// computed the same way as in the builders below, so a true result means TryBuildLinePoints
    /// will not fail on the input values.
    /// </summary>
    public static bool HasFiniteRange(
        IList values,
        double width,
        double pixelsPerUnit,
        double visibleMinItemIndex)
    {
        if (values == null || values.Count == 0 || pixelsPerUnit <= 0)
            return false;

        // The window runs from the truncated first visible index to the last index that fits in
        // width. For example, min 10.5, width 100 and 0.5 px per item give 10 to (int)210.5 = 210,
        // clamped to Count - 1.
        int startIdx = (int)Math.Max(0, visibleMinItemIndex);
        int endIdx = Math.Min(values.Count - 1, (int)(visibleMinItemIndex + width / pixelsPerUnit));

        // This happens when the visible start lies past the end of the data.
        if (startIdx > endIdx)
            return false;

        // Each type test is done once, outside the loop; at most one of these is non-null.
        var listDouble = values as List<double>;
        var arrayDouble = values as double[];
        var listFloat = values as List<float>;
        var arrayFloat = values as float[];
        var listInt = values as List<int>;
        var arrayInt = values as int[];
        var listDecimal = values as List<decimal>;
        var arrayDecimal = values as decimal[];

        for (int i = startIdx; i <= endIdx; i++)
        {
            double numericValue;
            if (listDouble != null)
            {
                numericValue = listDouble[i];
            }
            else if (arrayDouble != null)
            {
                numericValue = arrayDouble[i];
            }
            else if (listFloat != null)
            {
                numericValue = listFloat[i];
            }
            else if (arrayFloat != null)
            {
                numericValue = arrayFloat[i];
            }
            else if (listInt != null)
            {
                numericValue = listInt[i];
            }
            else if (arrayInt != null)
            {
                numericValue = arrayInt[i];
            }
            else if (listDecimal != null)
            {
                numericValue = (double)listDecimal[i];
            }
            else if (arrayDecimal != null)
            {
                numericValue = (double)arrayDecimal[i];
            }
            else if (!TryConvertToDouble(values[i], out numericValue))
            {
                // A single element that is not numeric makes the whole window fail.
                return false;
            }

            if (!double.IsFinite(numericValue))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Fills the caller's list with one or two points per batch: the batch minimum and, if
    /// different, the maximum, both at the batch's x. This keeps each batch's vertical extent.
    /// Non-finite or unconvertible items are skipped rather than failing. A batch with no finite
    /// item adds nothing.
    /// </summary>
    public static List<Avalonia.Point>? BuildMinMaxLinePoints(
        IList values,
        List<Avalonia.Point> points,
        double width,
        double left,
        double bottom,
        double height,
        double pixelsPerUnit,
        double visibleMinItemIndex,
        double axisMin,
        double axisMax,
        double maxSamplesPerPixel = 2.0,
        Func<double, double>? normalizeValue = null)
    {
        if (values == null || values.Count == 0)
            return null;

        int originalCount = values.Count;
        // Returns null before touching points, so on that path the caller's list keeps its old
        // contents.
        if (1.0 / pixelsPerUnit <= maxSamplesPerPixel)
            return null;

        // Items per batch is items per pixel divided by the allowed samples per pixel. For
        // example, pixelsPerUnit 0.05 and limit 2 give 1 / 0.1 = 10. The floor of 2 ensures that
        // batching always merges at least two items.
        int skipFactor = (int)(1.0 / (pixelsPerUnit * maxSamplesPerPixel));
        if (skipFactor < 2) skipFactor = 2;

        points.Clear();
        int startIdx = (int)Math.Max(0, visibleMinItemIndex);
        int endIdx = Math.Min(originalCount - 1, (int)(visibleMinItemIndex + width / pixelsPerUnit));
        double axisRange = axisMax - axisMin;
        // A flat axis would divide by zero, so a range of 1 is used and values map by their offset
        // from axisMin.
        if (axisRange == 0) axisRange = 1;

        var listDouble = values as List<double>;
        var arrayDouble = values as double[];
        var listFloat = values as List<float>;
        var arrayFloat = values as float[];
        var listInt = values as List<int>;
        var arrayInt = values as int[];

        for (int i = startIdx; i <= endIdx; i += skipFactor)
        {
            double minValue = double.PositiveInfinity;
            double maxValue = double.NegativeInfinity;
            bool foundSample = false;

            int batchEnd = Math.Min(endIdx, i + skipFactor - 1);
            for (int j = i; j <= batchEnd; j++)
            {
                // NaN marks an item to skip in the finite check below.
                double numericValue = double.NaN;
                if (listDouble != null) numericValue = listDouble[j];
                else if (arrayDouble != null) numericValue = arrayDouble[j];
                else if (listFloat != null) numericValue = listFloat[j];
                else if (arrayFloat != null) numericValue = arrayFloat[j];
                else if (listInt != null) numericValue = listInt[j];
                else if (arrayInt != null) numericValue = arrayInt[j];
                else
                {
                    if (!TryConvertToDouble(values[j], out numericValue))
                        numericValue = double.NaN;
                }

                if (!double.IsFinite(numericValue))
                    continue;

                if (numericValue < minValue) minValue = numericValue;
                if (numericValue > maxValue) maxValue = numericValue;
                foundSample = true;
            }

            if (foundSample)
            {
                // x is taken at the batch's first index, relative to the possibly fractional left
                // edge. For example, i = 10, visibleMin 10.5 and 0.05 px per item give left -
                // 0.025.
                double x = left + (i - visibleMinItemIndex) * pixelsPerUnit;
                double minNormalized = normalizeValue == null
                    ? (minValue - axisMin) / axisRange
                    : normalizeValue(minValue);
                // Screen y grows downward, so the value is flipped. With axis 0..100, height 200
                // and bottom 300, a value of 25 normalizes to 0.25 and gives y = 250.
                double y1 = bottom - (minNormalized * height);

                points.Add(new Avalonia.Point(x, y1));
                // When every finite item in the batch is equal, only one point is added. Otherwise
                // the min then the max form a vertical stroke at one x.
                if (maxValue > minValue)
                {
                    double maxNormalized = normalizeValue == null
                        ? (maxValue - axisMin) / axisRange
                        : normalizeValue(maxValue);
                    double y2 = bottom - (maxNormalized * height);
                    points.Add(new Avalonia.Point(x, y2));
                }
            }
        }

        return points;
    }

    /// <summary>
    /// Strict variant of BuildMinMaxLinePoints. Any unconvertible or non-finite input, or any
    /// non-finite computed coordinate, clears the list and returns false. True means at least one
    /// point was added.
    /// </summary>
    public static bool TryBuildLinePoints(
        IList values,
        List<Avalonia.Point> points,
        double width,
        double left,
        double bottom,
        double height,
        double pixelsPerUnit,
        double visibleMinItemIndex,
        double axisMin,
        double axisMax,
        double maxSamplesPerPixel = 2.0,
        Func<double, double>? normalizeValue = null)
    {
        points.Clear();

        // A non-positive spacing is rejected up front here, unlike in BuildMinMaxLinePoints.
        if (values == null || values.Count == 0 || pixelsPerUnit <= 0)
            return false;

        int originalCount = values.Count;
        if (1.0 / pixelsPerUnit <= maxSamplesPerPixel)
            return false;

        int skipFactor = (int)(1.0 / (pixelsPerUnit * maxSamplesPerPixel));
        if (skipFactor < 2) skipFactor = 2;

        int startIdx = (int)Math.Max(0, visibleMinItemIndex);
        int endIdx = Math.Min(originalCount - 1, (int)(visibleMinItemIndex + width / pixelsPerUnit));

        if (startIdx > endIdx)
            return false;

        double axisRange = axisMax - axisMin;
        if (axisRange == 0) axisRange = 1;

        var listDouble = values as List<double>;
        var arrayDouble = values as double[];
        var listFloat = values as List<float>;
        var arrayFloat = values as float[];
        var listInt = values as List<int>;
        var arrayInt = values as int[];
        var listDecimal = values as List<decimal>;
        var arrayDecimal = values as decimal[];

        // batchEnd is never before i, so each batch reads at least one item. Because any bad item
        // returns early, minValue and maxValue are always finite when a point is added.
        for (int i = startIdx; i <= endIdx; i += skipFactor)
        {
            double minValue = double.PositiveInfinity;
            double maxValue = double.NegativeInfinity;

            int batchEnd = Math.Min(endIdx, i + skipFactor - 1);
            for (int j = i; j <= batchEnd; j++)
            {
                double numericValue;

                if (listDouble != null) numericValue = listDouble[j];
                else if (arrayDouble != null) numericValue = arrayDouble[j];
                else if (listFloat != null) numericValue = listFloat[j];
                else if (arrayFloat != null) numericValue = arrayFloat[j];
                else if (listInt != null) numericValue = listInt[j];
                else if (arrayInt != null) numericValue = arrayInt[j];
                else if (listDecimal != null) numericValue = (double)listDecimal[j];
                else if (arrayDecimal != null) numericValue = (double)arrayDecimal[j];
                else if (!TryConvertToDouble(values[j], out numericValue))
                {
                    points.Clear();
                    return false;
                }

                if (!double.IsFinite(numericValue))
                {
                    points.Clear();
                    return false;
                }

                if (numericValue < minValue) minValue = numericValue;
                if (numericValue > maxValue) maxValue = numericValue;
            }

            double x = left + (i - visibleMinItemIndex) * pixelsPerUnit;

            double minNormalized = normalizeValue == null
                ? (minValue - axisMin) / axisRange
                : normalizeValue(minValue);
            double y1 = bottom - (minNormalized * height);
            // The result of normalizeValue is not otherwise checked, so a non-finite coordinate is
            // caught here and fails the whole build.
            if (!double.IsFinite(x) || !double.IsFinite(y1))
            {
                points.Clear();
                return false;
            }

            points.Add(new Avalonia.Point(x, y1));

            if (maxValue > minValue)
            {
                double maxNormalized = normalizeValue == null
                    ? (maxValue - axisMin) / axisRange
                    : normalizeValue(maxValue);
                double y2 = bottom - (maxNormalized * height);
                if (!double.IsFinite(y2))
                {
                    points.Clear();
                    return false;
                }

                points.Add(new Avalonia.Point(x, y2));
            }
        }

        return points.Count > 0;
    }

    /// <summary>
    /// Merges each batch of bars into one rectangle that spans from the plot bottom to the most
    /// extreme bar top in the batch. Any non-numeric or non-finite value, or any non-finite
    /// coordinate, clears rects and returns false.
    /// </summary>
    public static bool TryBuildBarRects(
        IList values,
        List<Avalonia.Rect> rects,
        double plotWidth,
        double left,
        double bottom,
        double height,
        double pixelsPerStep,
        double visibleMinItemIndex,
        double axisMin,
        double axisMax,
        double offsetX,
        double barWidth,
        double maxSamplesPerPixel = UnitValue,
        Func<double, double>? normalizeValue = null)
    {
        rects.Clear();

        if (values == null || values.Count == 0
            || pixelsPerStep <= 0
            || barWidth <= 0
            || plotWidth <= 0
            || maxSamplesPerPixel <= 0)
        {
            return false;
        }

        // Same density gate as the line builders, but with a default limit of one item per pixel.
        if (1.0 / pixelsPerStep <= maxSamplesPerPixel)
            return false;

        int skipFactor = (int)(1.0 / (pixelsPerStep * maxSamplesPerPixel));
        if (skipFactor < 2) skipFactor = 2;

        int startIdx = (int)Math.Max(0, visibleMinItemIndex);
        int endIdx = Math.Min(values.Count - 1, (int)(visibleMinItemIndex + plotWidth / pixelsPerStep));

        if (startIdx > endIdx)
            return false;

        double axisRange = axisMax - axisMin;
        if (axisRange == 0) axisRange = 1;

        for (int i = startIdx; i <= endIdx; i += skipFactor)
        {
            // Both edges start at bottom, so the rectangle always reaches the baseline. For
            // example, bars at y 250 and 280 with bottom 300 give top 250 and height 50. A value
            // below axisMin maps under bottom and extends batchBottom downward.
            double batchTop = bottom;
            double batchBottom = bottom;
            bool foundSample = false;

            int batchEnd = Math.Min(endIdx, i + skipFactor - 1);
            for (int j = i; j <= batchEnd; j++)
            {
                if (!TryGetNumber(values, j, out double numericValue))
                {
                    rects.Clear();
                    return false;
                }

                double normalized = normalizeValue == null
                    ? (numericValue - axisMin) / axisRange
                    : normalizeValue(numericValue);
                double yValue = bottom - (normalized * height);
                if (!double.IsFinite(yValue))
                {
                    rects.Clear();
                    return false;
                }

                if (yValue < batchTop)
                    batchTop = yValue;
                if (yValue > batchBottom)
                    batchBottom = yValue;

                foundSample = true;
            }

            if (foundSample)
            {
                double x = left + (i - visibleMinItemIndex) * pixelsPerStep + offsetX;
                // The width covers the steps between the first and last bar of the batch plus one
                // bar width. For example, 10 items at 0.05 px per step with barWidth 3 give 9 *
                // 0.05 + 3 = 3.45.
                double spanWidth = (batchEnd - i) * pixelsPerStep + barWidth;
                // Widths and heights under one pixel are raised to 1 so that the merged bar stays
                // visible.
                double rectWidth = Math.Max(1, spanWidth);
                double rectTop = Math.Min(batchTop, batchBottom);
                double rectHeight = Math.Max(1, Math.Abs(batchBottom - batchTop));
                if (!double.IsFinite(x) || !double.IsFinite(rectWidth) || !double.IsFinite(rectTop) || !double.IsFinite(rectHeight))
                {
                    rects.Clear();
                    return false;
                }

                rects.Add(new Avalonia.Rect(x, rectTop, rectWidth, rectHeight));
            }
        }

        return rects.Count > 0;
    }

    /// <summary>
    /// Like TryBuildBarRects, but each batch is split by baselineValue. Values at or above it go
    /// into positiveRects, and values below it go into negativeRects. Each rectangle spans from
    /// baselineY to the farthest value on its side within the batch.
    /// </summary>
    public static bool TryBuildRangeRects(
        IList values,
        List<Avalonia.Rect> positiveRects,
        List<Avalonia.Rect> negativeRects,
        double plotWidth,
        double left,
        double bottom,
        double height,
        double pixelsPerStep,
        double visibleMinItemIndex,
        double axisMin,
        double axisMax,
        double baselineValue,
        double baselineY,
        double offsetX,
        double barWidth,
        double maxSamplesPerPixel = UnitValue,
        Func<double, double>? normalizeValue = null)
    {
        positiveRects.Clear();
        negativeRects.Clear();

        if (values == null || values.Count == 0
            || pixelsPerStep <= 0
            || barWidth <= 0
            || plotWidth <= 0
            || maxSamplesPerPixel <= 0
            || !double.IsFinite(baselineY))
        {
            return false;
        }

        if (1.0 / pixelsPerStep <= maxSamplesPerPixel)
            return false;

        int skipFactor = (int)(1.0 / (pixelsPerStep * maxSamplesPerPixel));
        if (skipFactor < 2) skipFactor = 2;

        int startIdx = (int)Math.Max(0, visibleMinItemIndex);
        int endIdx = Math.Min(values.Count - 1, (int)(visibleMinItemIndex + plotWidth / pixelsPerStep));

        if (startIdx > endIdx)
            return false;

        double axisRange = axisMax - axisMin;
        if (axisRange == 0) axisRange = 1;

        for (int i = startIdx; i <= endIdx; i += skipFactor)
        {
            // The infinite start values let the first sample on either side set both edges.
            double positiveTop = double.PositiveInfinity;
            double positiveBottom = double.NegativeInfinity;
            double negativeTop = double.PositiveInfinity;
            double negativeBottom = double.NegativeInfinity;
            bool hasPositive = false;
            bool hasNegative = false;

            int batchEnd = Math.Min(endIdx, i + skipFactor - 1);
            for (int j = i; j <= batchEnd; j++)
            {
                if (!TryGetNumber(values, j, out double numericValue))
                {
                    positiveRects.Clear();
                    negativeRects.Clear();
                    return false;
                }

                double normalized = normalizeValue == null
                    ? (numericValue - axisMin) / axisRange
                    : normalizeValue(numericValue);
                double yValue = bottom - (normalized * height);
                if (!double.IsFinite(yValue))
                {
                    positiveRects.Clear();
                    negativeRects.Clear();
                    return false;
                }

                // Each value contributes the segment between itself and baselineY. For example,
                // baselineY 200 and y values 150 and 180 give a positive span of 150..200, and y
                // 230 gives a negative span of 200..230.
                double yClamped = Math.Min(yValue, baselineY);
                double yMax = Math.Max(yValue, baselineY);

                // The side is chosen from the raw value, not from the screen position, so a custom
                // normalizer does not change which list a value goes into.
                if (numericValue >= baselineValue)
                {
                    if (yClamped < positiveTop)
                        positiveTop = yClamped;
                    if (yMax > positiveBottom)
                        positiveBottom = yMax;

                    hasPositive = true;
                }
                else
                {
                    if (yClamped < negativeTop)
                        negativeTop = yClamped;
                    if (yMax > negativeBottom)
                        negativeBottom = yMax;

                    hasNegative = true;
                }
            }

            double x = left + (i - visibleMinItemIndex) * pixelsPerStep + offsetX;
            double spanWidth = (batchEnd - i) * pixelsPerStep + barWidth;
            double rectWidth = Math.Max(1, spanWidth);
            if (!double.IsFinite(x) || !double.IsFinite(rectWidth))
            {
                positiveRects.Clear();
                negativeRects.Clear();
                return false;
            }

            if (hasPositive)
                AddRangeRect(positiveRects, x, rectWidth, positiveTop, positiveBottom);

            if (hasNegative)
                AddRangeRect(negativeRects, x, rectWidth, negativeTop, negativeBottom);
        }

        return positiveRects.Count > 0 || negativeRects.Count > 0;
    }

    /// <summary>
    /// Adds one range rectangle with a height of at least one pixel. A non-finite top or height
    /// empties the target list instead of adding a rectangle.
    /// </summary>
    internal static void AddRangeRect(List<Avalonia.Rect> rects, double x, double width, double top, double bottom)
    {
        double rectTop = Math.Min(top, bottom);
        double rectHeight = Math.Max(1, Math.Abs(bottom - top));
        if (!double.IsFinite(rectTop) || !double.IsFinite(rectHeight))
        {
            rects.Clear();
            return;
        }

        rects.Add(new Avalonia.Rect(x, rectTop, width, rectHeight));
    }

    /// <summary>
    /// Same test as IsDataDense, with a default limit of one item per pixel for bars.
    /// </summary>
    public static bool IsDataDenseForBars(int pointCount, double width, double maxSamplesPerPixel = 1.0)
    {
        if (pointCount <= 0 || width <= 0 || maxSamplesPerPixel <= 0)
            return false;

        return pointCount / width > maxSamplesPerPixel;
    }

    /// <summary>
    /// Convenience wrapper that allocates the output list. The success flag is dropped, so failure
    /// shows up only as an empty list.
    /// </summary>
    public static List<MetricSample> ToFinancialBars(
        IList<FinancialPoint>? points,
        double width,
        double maxSamplesPerPixel = 1.0)
    {
        var sampled = new List<MetricSample>();
        TryBuildFinancialBars(points, sampled, width, maxSamplesPerPixel);
        return sampled;
    }

    /// <summary>
    /// Unboxes the common numeric types. Null, strings and any other type become NaN, and the
    /// method returns false. Large long values can round when widened to double.
    /// </summary>
    private static bool TryConvertToDouble(object? value, out double result)
    {
        result = value switch
        {
            double d => d,
            float f => f,
            int i => i,
            decimal m => (double)m,
            long l => l,
            short s => s,
            byte b => b,
            _ => double.NaN
        };

        return double.IsFinite(result);
    }

    /// <summary>
    /// Merges OHLC points into MetricSample records. MetricSample fields are reused: X holds Open,
    /// Y holds High, Width holds Low and Height holds Close, so consumers must read them with that
    /// mapping.
    /// </summary>
    public static bool TryBuildFinancialBars(
        IList<FinancialPoint>? points,
        List<MetricSample> sampled,
        double width,
        double maxSamplesPerPixel = 1.0)
    {
        sampled.Clear();

        if (points == null || points.Count == 0 || width <= 0)
            return false;

        int originalCount = points.Count;
        // Despite its name, this is the target number of bars, width times bars per pixel, not a
        // step size.
        int skipFactor = Math.Max(1, (int)(width * maxSamplesPerPixel));

        // When the target is at least the point count, each point is copied as is, without the
        // finite check used for merged batches.
        if (skipFactor >= originalCount)
        {
            for (int i = 0; i < originalCount; i++)
            {
                FinancialPoint point = points[i];
                sampled.Add(new MetricSample
                {
                    Index = i,
                    Timestamp = point.Date,
                    X = point.Open,
                    Y = point.High,
                    Width = point.Low,
                    Height = point.Close,
                    IsVisible = true,
                    Tag = point.DataItem
                });
            }

            return sampled.Count > 0;
        }

        // For example, 10000 points at width 800 and 1 per pixel give a target of 800. The batch
        // size is 12, which produces 834 batches, slightly above the target because of integer
        // division.
        int batchSize = Math.Max(2, originalCount / skipFactor);

        for (int startIdx = 0; startIdx < originalCount; startIdx += batchSize)
        {
            int endIdx = Math.Min(originalCount - 1, startIdx + batchSize - 1);

            // Sentinels that the first finite High and Low replace.
            double maxHigh = double.MinValue;
            double minLow = double.MaxValue;
            bool foundFinitePoint = false;

            for (int j = startIdx; j <= endIdx; j++)
            {
                FinancialPoint point = points[j];
                // Points with a non-finite High or Low are left out of the extremes, but the batch
                // still takes Open from its first point and Close from its last point regardless.
                if (!double.IsFinite(point.High) || !double.IsFinite(point.Low))
                    continue;

                if (point.High > maxHigh) maxHigh = point.High;
                if (point.Low < minLow) minLow = point.Low;
                foundFinitePoint = true;
            }

            // A batch in which no point had finite High and Low is dropped entirely.
            if (foundFinitePoint)
            {
                sampled.Add(new MetricSample
                {
                    Index = startIdx,
                    Timestamp = points[startIdx].Date,
                    X = points[startIdx].Open,
                    Y = maxHigh,
                    Width = minLow,
                    Height = points[endIdx].Close,
                    IsVisible = true,
                    Tag = points[startIdx].DataItem
                });
            }
        }

        return sampled.Count > 0;
    }

    /// <summary>
    /// Single-pass streaming variant for sequences without an indexer. estimatedCount alone decides
    /// between pass-through and batching and sets the batch size. Every item is still consumed
    /// whatever the real count, and any point without HasFiniteValues aborts the build.
    /// </summary>
    public static bool TryBuildFinancialBarsFromSequence(
        IEnumerable<FinancialPoint>? points,
        int estimatedCount,
        List<MetricSample> sampled,
        double width,
        double maxSamplesPerPixel = 1.0)
    {
        sampled.Clear();

        if (points == null || estimatedCount <= 0 || width <= 0)
            return false;

        int skipFactor = Math.Max(1, (int)(width * maxSamplesPerPixel));
        // The choice uses the estimate, so a sequence longer than estimatedCount can still be
        // copied one point per sample here.
        if (skipFactor >= estimatedCount)
        {
            int originalIndex = 0;
            foreach (FinancialPoint point in points)
            {
                if (!point.HasFiniteValues)
                {
                    sampled.Clear();
                    return false;
                }

                sampled.Add(new MetricSample
                {
                    Index = originalIndex,
                    Timestamp = point.Date,
                    X = point.Open,
                    Y = point.High,
                    Width = point.Low,
                    Height = point.Close,
                    IsVisible = true,
                    Tag = point.DataItem
                });
                originalIndex++;
            }

            return sampled.Count > 0;
        }

        int batchSize = Math.Max(2, estimatedCount / skipFactor);
        int sourceIndex = 0;
        FinancialPoint firstPoint = default;
        FinancialPoint lastPoint = default;
        double maxHigh = double.MinValue;
        double minLow = double.MaxValue;
        int startBatchSourceIndex = 0;
        int batchCount = 0;

        foreach (FinancialPoint point in points)
        {
            if (!point.HasFiniteValues)
            {
                sampled.Clear();
                return false;
            }

            // The first point of each batch resets the extremes and records the open and the
            // source index.
            if (batchCount == 0)
            {
                firstPoint = point;
                maxHigh = double.MinValue;
                minLow = double.MaxValue;
                startBatchSourceIndex = sourceIndex;
            }

            lastPoint = point;

            if (point.High > maxHigh) maxHigh = point.High;
            if (point.Low < minLow) minLow = point.Low;
            batchCount++;

            // A full batch is emitted right away, and the counter resets so that the next point
            // starts a new batch.
            if (batchCount == batchSize)
            {
                sampled.Add(new MetricSample
                {
                    Index = startBatchSourceIndex,
                    Timestamp = firstPoint.Date,
                    X = firstPoint.Open,
                    Y = maxHigh,
                    Width = minLow,
                    Height = lastPoint.Close,
                    IsVisible = true,
                    Tag = firstPoint.DataItem
                });
                batchCount = 0;
            }

            sourceIndex++;
        }

        // Emits the trailing partial batch. For example, 25 points with a batch size of 12 give
        // two full batches and one batch of 1.
        if (batchCount > 0)
        {
            sampled.Add(new MetricSample
            {
                Index = startBatchSourceIndex,
                Timestamp = firstPoint.Date,
                X = firstPoint.Open,
                Y = maxHigh,
                Width = minLow,
                Height = lastPoint.Close,
                IsVisible = true,
                Tag = firstPoint.DataItem
            });
        }

        return sampled.Count > 0;
    }

    /// <summary>
    /// Estimates whether markers would overlap by counting marker-sized cells in the plot. For
    /// example, 400 by 300 with marker 8 gives 50 * 37.5 = 1875 cells, so 2000 points count as
    /// overplotted. Markers under 4 px are treated as 4.
    /// </summary>
    public static bool IsOverplottedForRect(int pointCount, Rect plotArea, double markerSize)
    {
        if (pointCount <= 0 || plotArea.Width <= 0 || plotArea.Height <= 0)
            return false;

        double gridCellSize = Math.Max(markerSize, 4);
        int maxVisible = (int)(plotArea.Width / gridCellSize * (plotArea.Height / gridCellSize));

        return pointCount > maxVisible;
    }

    /// <summary>
    /// Adapts tuples to CartesianDataPointWithItem. ToCartesian is a lazy iterator, so the tuples
    /// are read only while GroupPointsByPixel enumerates them.
    /// </summary>
    public static List<PointInfo> GroupTuplePointsByPixel(
        IEnumerable<(object X, double Y, object? DataItem)> points,
        Rect plot,
        Dictionary<object, int> categoryIndexMap,
        double minY,
        double maxY,
        double visibleMinIndex,
        double visibleMaxIndex,
        double markerSize,
        double offset = 0.5,
        Func<double, double>? normalizeValueFunc = null)
    {
        return GroupPointsByPixel(
            ToCartesian(points),
            plot,
            categoryIndexMap,
            minY,
            maxY,
            visibleMinIndex,
            visibleMaxIndex,
            markerSize,
            offset,
            normalizeValueFunc);
    }

    /// <summary>
    /// Maps each point to its screen position and buckets it into a grid of marker-sized cells. The
    /// first point in a cell becomes the representative PointInfo, and SeriesIndex counts how many
    /// points fell into that cell.
    /// </summary>
    public static List<PointInfo> GroupPointsByPixel(
        IEnumerable<CartesianDataPointWithItem>? points,
        Rect plot,
        Dictionary<object, int> categoryIndexMap,
        double minY,
        double maxY,
        double visibleMinIndex,
        double visibleMaxIndex,
        double markerSize,
        double offset = 0.5,
        Func<double, double>? normalizeValueFunc = null)
    {
        if (points == null || plot.Width <= 0 || plot.Height <= 0)
            return new List<PointInfo>();

        // When there is no valid visible range (max not above min), the whole category map is
        // taken as visible; an empty map then gives no usable width per point, and an empty
        // list is returned.
        double visibleCount = visibleMaxIndex > visibleMinIndex
            ? Math.Max(1, visibleMaxIndex - visibleMinIndex + 1)
            : categoryIndexMap.Count;

        double pixelsPerPoint = plot.Width / visibleCount;
        if (pixelsPerPoint <= 0 || !double.IsFinite(pixelsPerPoint))
            return new List<PointInfo>();

        // The cell size is at least 2 / offset pixels, which is 4 px at the default offset of 0.5,
        // and never smaller than the marker.
        double gridCellSize = Math.Max(markerSize, 2.0 / offset);
        int gridColumns = Math.Max(1, (int)(plot.Width / gridCellSize));
        int gridRows = Math.Max(1, (int)(plot.Height / gridCellSize));
        var grid = new Dictionary<(int, int), PointInfo>(gridColumns * gridRows);

        double axisRange = maxY - minY;
        if (axisRange == 0) axisRange = 1;

        // The default normalizer captures axisRange after the zero-range fix, so flat axes do not
        // divide by zero.
        normalizeValueFunc ??= value => (value - minY) / axisRange;

        bool visibleRangeOverride = visibleMaxIndex > visibleMinIndex;

        int i = 0;
        foreach (var (xVal, yVal, dataItem) in points)
        {
            // i advances for every input, including skipped ones, so Index is always the point's
            // position in the original sequence.
            if (!double.IsFinite(yVal))
            {
                i++;
                continue;
            }

            // Points are filtered by the visible range only when a valid range was given. Without
            // one, any point with an index is placed.
            if (!TryGetRenderIndex(xVal, categoryIndexMap, out var plotIndex)
                || (visibleRangeOverride && (plotIndex < visibleMinIndex || plotIndex > visibleMaxIndex)))
            {
                i++;
                continue;
            }

            // Points are centred in their slot. For example, index 3, visibleMin 0, 20 px per
            // point and plot left 10 give 10 + 3.5 * 20 = 80.
            double px = plot.Left + (plotIndex - visibleMinIndex + 0.5) * pixelsPerPoint;
            double normalized = normalizeValueFunc(yVal);
            double py = plot.Bottom - normalized * plot.Height;

            // Clamping puts points that fall outside the plot into the edge cells instead of
            // dropping them.
            int gridX = Math.Clamp((int)((px - plot.Left) / gridCellSize), 0, gridColumns - 1);
            int gridY = Math.Clamp((int)((plot.Bottom - py) / gridCellSize), 0, gridRows - 1);
            var key = (gridX, gridY);

            if (!grid.TryGetValue(key, out var existing))
            {
                grid[key] = new PointInfo
                {
                    Index = i,
                    X = px,
                    Y = py,
                    Item = xVal,
                    Value = yVal,
                    Series = dataItem,
                    SeriesIndex = 1
                };
            }
            else
            {
                // Writing the copy back keeps the increment whether PointInfo is a value type or a
                // reference type.
                existing.SeriesIndex++;
                grid[key] = existing;
            }

            i++;
        }

        // The result follows the dictionary's enumeration, which is not guaranteed to match input
        // order.
        return grid.Values.ToList();
    }

    private static IEnumerable<CartesianDataPointWithItem> ToCartesian(
        IEnumerable<(object X, double Y, object? DataItem)>? points)
    {
        if (points == null)
            yield break;

        foreach ((object X, double Y, object? DataItem) in points)
        {
            yield return new CartesianDataPointWithItem(X, Y, DataItem);
        }
    }

    /// <summary>
    /// With a non-empty map, only values that are keys in the map get an index, and null never
    /// does. A null or empty map falls back to reading the value itself as an index.
    /// </summary>
    private static bool TryGetRenderIndex(object? value, Dictionary<object, int> indexMap, out int index)
    {
        if (indexMap is { Count: > 0 })
        {
            if (value != null && indexMap.TryGetValue(value, out index))
                return true;

            index = -1;
            return false;
        }

        return TryFallbackIndex(value, out index);
    }

    /// <summary>
    /// Accepts only non-negative whole numbers up to int.MaxValue. For doubles and floats, the
    /// comparison with Epsilon passes only when the truncated value is exactly equal, so 3.0 gives
    /// 3 and 3.5 gives false. On false, index may still hold the truncated value.
    /// </summary>
    private static bool TryFallbackIndex(object? value, out int index)
    {
        switch (value)
        {
            case int i when i >= 0:
                index = i;
                return true;

            case long l when l >= 0 && l <= int.MaxValue:
                index = (int)l;
                return true;

            case double d when double.IsFinite(d) && d >= 0 && d <= int.MaxValue:
            {
                index = (int)d;
                return Math.Abs(d - index) < double.Epsilon;
            }
            case float f when float.IsFinite(f) && f >= 0 && f <= int.MaxValue:
            {
                index = (int)f;
                return Math.Abs(f - index) < float.Epsilon;
            }

            case decimal dec when dec >= 0 && dec <= int.MaxValue:
            {
                index = (int)dec;
                return dec == index;
            }

            default:
            {
                index = -1;
                return false;
            }
        }
    }

    /// <summary>
    /// Grid grouping for plain value lists, where an item's position is its x index. The grid maps
    /// each cell to the position of its representative in renderPoints. Both collections are
    /// caller-owned and cleared on entry.
    /// </summary>
    public static bool TryGroupIndexedPoints(
        IList values,
        List<PointInfo> renderPoints,
        Dictionary<(int X, int Y), int> grid,
        Rect plot,
        double minY,
        double maxY,
        double visibleMinIndex,
        double visibleMaxIndex,
        double markerSize,
        double offset = 0.5,
        Func<double, double>? normalizeValueFunc = null)
    {
        renderPoints.Clear();
        grid.Clear();

        if (values.Count == 0 || plot.Width <= 0 || plot.Height <= 0)
            return false;

        // Without a valid visible range, the whole list is spread across the plot width.
        double visibleCount = visibleMaxIndex > visibleMinIndex
            ? Math.Max(1, visibleMaxIndex - visibleMinIndex + 1)
            : values.Count;

        double pixelsPerPoint = plot.Width / visibleCount;
        if (pixelsPerPoint <= 0 || !double.IsFinite(pixelsPerPoint))
            return false;

        double gridCellSize = Math.Max(markerSize, 2.0 / offset);
        int gridColumns = Math.Max(1, (int)(plot.Width / gridCellSize));
        int gridRows = Math.Max(1, (int)(plot.Height / gridCellSize));

        // The product of columns and rows is used only when it cannot overflow int. It is also
        // capped at the item count, because there cannot be more occupied cells than items.
        int initCap = gridColumns <= int.MaxValue / gridRows
            ? Math.Min(gridColumns * gridRows, values.Count)
            : values.Count;
        grid.EnsureCapacity(initCap);

        double axisRange = maxY - minY;
        if (axisRange == 0) axisRange = 1;

        normalizeValueFunc ??= value => (value - minY) / axisRange;

        int startIdx = 0;
        int endIdx = values.Count - 1;
        // The window keeps only whole indices inside the range. For example, 2.3..7.8 gives 3..7.
        if (visibleMaxIndex > visibleMinIndex)
        {
            startIdx = Math.Max(0, (int)Math.Ceiling(visibleMinIndex));
            endIdx = Math.Min(values.Count - 1, (int)Math.Floor(visibleMaxIndex));
        }

        for (int i = startIdx; i <= endIdx; i++)
        {
            // Unlike GroupPointsByPixel, which skips a non-finite y, any non-finite or non-numeric
            // value here fails the whole call and clears both outputs.
            if (!TryGetNumber(values, i, out double yVal))
            {
                renderPoints.Clear();
                grid.Clear();
                return false;
            }

            double px = plot.Left + (i - visibleMinIndex + 0.5) * pixelsPerPoint;
            double normalized = normalizeValueFunc(yVal);
            double py = plot.Bottom - normalized * plot.Height;
            // A non-finite coordinate, for example from the normalizer, skips only that item.
            if (!double.IsFinite(px) || !double.IsFinite(py))
                continue;

            int gridX = Math.Clamp((int)((px - plot.Left) / gridCellSize), 0, gridColumns - 1);
            int gridY = Math.Clamp((int)((plot.Bottom - py) / gridCellSize), 0, gridRows - 1);
            var key = (gridX, gridY);

            if (!grid.TryGetValue(key, out int index))
            {
                grid[key] = renderPoints.Count;
                renderPoints.Add(new PointInfo
                {
                    Index = i,
                    X = px,
                    Y = py,
                    Value = yVal,
                    SeriesIndex = 1
                });
            }
            else
            {
                PointInfo existing = renderPoints[index];
                existing.SeriesIndex++;
                renderPoints[index] = existing;
            }
        }

        // True can come with an empty renderPoints, for example when the window holds no indices.
        return true;
    }
}
