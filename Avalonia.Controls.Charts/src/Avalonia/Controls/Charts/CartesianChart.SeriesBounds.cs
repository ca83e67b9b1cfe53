/*
 * Accumulates the data extent of chart series into a BoundsBuilder passed by reference. It also
 * declares the small value types and helpers the chart uses for curve segments, bounds, resolved
 * points and view ranges. Category registration, stacked-bar summing and the per-kind range
 * readers all add to the same scratch fields (minX/maxX, minY/maxY, the hasData flags and the
 * category list), so calling them one after another for each series yields the union of their
 * extents. The range readers write their Y extent back only after every item validates, and return
 * false otherwise. The structs are immutable and compare member by member.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Avalonia;

namespace Avalonia.Controls.Charts;

public partial class CartesianChart : AxisGridPlotAreaChartBase
{
    /// <summary>
    /// Appends a category to scratch.categories, so its position in that list becomes its index.
    /// Null, bare object instances and values IsNonFiniteNumber accepts are ignored.
    /// </summary>
    private void RegisterCategory(object category, ref BoundsBuilder scratch)
    {
        if (category == null || category.GetType() == typeof(object))
        {
            return;
        }

        if (IsNonFiniteNumber(category))
        {
            return;
        }

        // While scratch.hasCategoryMap is false, a non-negative value that converts to an integer
        // is treated as a position. Values 0, 1, 2 then fill the list in order and keep it dense
        // without building a map.
        if (!scratch.hasCategoryMap &&
            TryConvertToIndex(category, out int numericCategoryIndex) &&
            numericCategoryIndex >= 0)
        {
            IncludeGeneratedIndexX(numericCategoryIndex, ref scratch);
            // A position already covered needs no new entry. For example, with three categories
            // the value 1 returns here after widening X.
            if (numericCategoryIndex < scratch.categories.Count)
            {
                return;
            }

            // The next free position is appended only while the count stays within the limit. Past
            // the limit, the flag records that positions exist without list entries.
            if (numericCategoryIndex == scratch.categories.Count)
            {
                if (IsCategoryCountWithinLimit(numericCategoryIndex + 1))
                {
                    scratch.categories.Add(category);
                }
                else
                {
                    scratch.hasVirtualGeneratedIndexCategories = true;
                }

                return;
            }

            // A gap, such as 7 with three categories, falls through to the map below. If positions
            // are already virtual, the value is dropped instead, since its list position would not
            // match 7.
            if (scratch.hasVirtualGeneratedIndexCategories)
            {
                return;
            }
        }

        // Other categories go through the map, keyed by the category with its list position as the
        // value. A category TryAdd reports as already present is not appended again, so a repeated
        // category keeps the position it got first.
        if (GetCategoryIndexMap(ref scratch).TryAdd(category, scratch.categories.Count))
        {
            scratch.categories.Add(category);
        }
    }

    /// <summary>
    /// Adds the extent of a stacked bar group to scratch, treating point i of every series as one
    /// column. It returns false before writing any X or Y field when a visible primary-axis series
    /// lacks an IList source or a numeric first item. Otherwise it returns true, including when
    /// nothing is plottable.
    /// </summary>
    private bool AccumulateStackedBarBounds(List<StackedBarSeries> group, ref BoundsBuilder scratch)
    {
        var sources = new List<IList>(group.Count);
        var pointCount = 0;
        foreach (var series in group)
        {
            if (!series.IsVisible || !IsPrimaryYAxisSeries(series, ref scratch))
            {
                continue;
            }

            if (series.ItemsSource is not IList source || !ChartPointMath.HasNumericFirstItem(source))
            {
                return false;
            }

            sources.Add(source);
            // Columns run to the longest source. A shorter source simply contributes nothing to
            // the later columns.
            pointCount = Math.Max(pointCount, source.Count);
        }

        if (sources.Count == 0 || pointCount == 0)
        {
            return true;
        }

        // X spans the generated indexes 0 to pointCount - 1, for example 0..4 for five points.
        scratch.minX = Math.Min(scratch.minX, 0);
        scratch.maxX = Math.Max(scratch.maxX, pointCount - 1);
        scratch.hasDataX = true;
        if (IsCategoryCountWithinLimit(pointCount))
        {
            EnsureCategories(pointCount, ref scratch);
        }
        else
        {
            scratch.hasVirtualGeneratedIndexCategories = true;
        }

        // With explicit primary Y bounds, the summed totals are not needed, so only X and the
        // categories are updated.
        if (scratch.hasExplicitPrimaryYBounds)
        {
            return true;
        }

        // Values are summed with their signs, so 3 and -5 in one column give a total of -2.
        // Missing or non-numeric entries are skipped.
        for (var index = 0; index < pointCount; index++)
        {
            var total = 0.0;
            var hasValue = false;
            foreach (var source in sources)
            {
                if (index >= source.Count ||
                    !ChartPointMath.TryGetNumber(source, index, out var sourceValue))
                {
                    continue;
                }

                total += sourceValue;
                hasValue = true;
            }

            // A column whose entries were all skipped leaves the Y fields and hasDataY unchanged.
            if (hasValue)
            {
                scratch.maxY = Math.Max(scratch.maxY, total);
                // Including 0 in the minimum keeps the bar baseline inside the range. A total of 6
                // makes minY at most 0 and maxY at least 6. A total of -2 lowers minY to at most
                // -2 and raises maxY only to -2.
                scratch.minY = Math.Min(scratch.minY, Math.Min(0, total));
                scratch.hasDataY = true;
            }
        }

        return true;
    }

    /// <summary>
    /// Widens X to the generated indexes 0..count-1 and ensures one category per index, or sets the
    /// virtual flag when count exceeds the limit. A count of 0 or less changes nothing.
    /// </summary>
    private void ExtendXRangeForCount(int count, ref BoundsBuilder scratch)
    {
        if (count <= 0)
        {
            return;
        }

        scratch.minX = Math.Min(scratch.minX, 0);
        scratch.maxX = Math.Max(scratch.maxX, count - 1);
        scratch.hasDataX = true;
        if (IsCategoryCountWithinLimit(count))
        {
            EnsureCategories(count, ref scratch);
            return;
        }

        scratch.hasVirtualGeneratedIndexCategories = true;
    }

    /// <summary>
    /// Reads the high/low extent of a hilo series. Each item must map to its own position through
    /// TryGetCategoryIndex and have finite high and low values, or the method returns false. In
    /// that case scratch's Y fields keep their prior values, because they are assigned from the
    /// locals only after the loop.
    /// </summary>
    private bool UpdateHiloBounds(HiloSeries series, ref BoundsBuilder scratch)
    {
        if (series.ItemsSource is not IList source)
        {
            return false;
        }

        var minimum = scratch.minY;
        var maximum = scratch.maxY;
        var hasData = scratch.hasDataY;
        for (var index = 0; index < source.Count; index++)
        {
            var item = source[index];
            if (!series.TryGetCategoryIndex(item, out var generatedIndex) || generatedIndex != index)
            {
                return false;
            }

            series.ReadHiloValues(item, out var high, out var low);
            if (!double.IsFinite(high) || !double.IsFinite(low))
            {
                return false;
            }

            // With explicit primary Y bounds, every item is still validated but none widens the
            // range, and X is still extended after the loop.
            if (HasPrimaryYBounds(series, ref scratch))
            {
                continue;
            }

            // Low feeds only the minimum and high only the maximum. The range and area readers
            // below take Math.Min and Math.Max of both values instead.
            minimum = Math.Min(minimum, low);
            maximum = Math.Max(maximum, high);
            hasData = true;
        }

        // X and the categories are extended only after every item passed. An empty source adds
        // nothing to X and writes the unchanged Y values back.
        ExtendXRangeForCount(source.Count, ref scratch);
        scratch.minY = minimum;
        scratch.maxY = maximum;
        scratch.hasDataY = hasData;
        return true;
    }

    /// <summary>
    /// Uses the same validation and write-back as the hilo reader, applied to start/end pairs.
    /// </summary>
    private bool UpdateRangeBarBounds(RangeBarSeries series, ref BoundsBuilder scratch)
    {
        if (series.ItemsSource is not IList source)
        {
            return false;
        }

        var minimum = scratch.minY;
        var maximum = scratch.maxY;
        var hasData = scratch.hasDataY;
        for (var index = 0; index < source.Count; index++)
        {
            var item = source[index];
            if (!series.TryGetCategoryIndex(item, out var generatedIndex) || generatedIndex != index)
            {
                return false;
            }

            series.GetRangeValues(item, out var start, out var end);
            if (!double.IsFinite(start) || !double.IsFinite(end))
            {
                return false;
            }

            if (HasPrimaryYBounds(series, ref scratch))
            {
                continue;
            }

            // Start and end may come in either order: start 8 with end 3 widens the range to cover
            // 3..8.
            minimum = Math.Min(minimum, Math.Min(start, end));
            maximum = Math.Max(maximum, Math.Max(start, end));
            hasData = true;
        }

        ExtendXRangeForCount(source.Count, ref scratch);
        scratch.minY = minimum;
        scratch.maxY = maximum;
        scratch.hasDataY = hasData;
        return true;
    }

    /// <summary>
    /// Uses the same pattern for area ranges. High and low are compared with each other, so a
    /// swapped pair still yields the right extent.
    /// </summary>
    private bool UpdateAreaRangeBounds(AreaRangeSeries series, ref BoundsBuilder scratch)
    {
        if (series.ItemsSource is not IList source)
        {
            return false;
        }

        var minimum = scratch.minY;
        var maximum = scratch.maxY;
        var hasData = scratch.hasDataY;
        for (var index = 0; index < source.Count; index++)
        {
            var item = source[index];
            if (!series.TryGetCategoryIndex(item, out var generatedIndex) || generatedIndex != index)
            {
                return false;
            }

            series.GetRange(item, out var high, out var low);
            if (!double.IsFinite(high) || !double.IsFinite(low))
            {
                return false;
            }

            if (HasPrimaryYBounds(series, ref scratch))
            {
                continue;
            }

            minimum = Math.Min(minimum, Math.Min(high, low));
            maximum = Math.Max(maximum, Math.Max(high, low));
            hasData = true;
        }

        ExtendXRangeForCount(source.Count, ref scratch);
        scratch.minY = minimum;
        scratch.maxY = maximum;
        scratch.hasDataY = hasData;
        return true;
    }

    /// <summary>
    /// Uses the same pattern for box plots. All five values must be finite, but only the two
    /// whiskers are used for the range.
    /// </summary>
    private bool UpdateBoxPlotBounds(BoxPlotSeries series, ref BoundsBuilder scratch)
    {
        if (series.ItemsSource is not IList source)
        {
            return false;
        }

        var minimum = scratch.minY;
        var maximum = scratch.maxY;
        var hasData = scratch.hasDataY;
        for (var index = 0; index < source.Count; index++)
        {
            var item = source[index];
            if (!series.TryGetCategoryIndex(item, out var generatedIndex) || generatedIndex != index)
            {
                return false;
            }

            series.ReadBoxValues(item, out var minimumWhisker, out var lower, out var median, out var upper, out var maximumWhisker);
            if (!double.IsFinite(minimumWhisker) ||
                !double.IsFinite(lower) ||
                !double.IsFinite(median) ||
                !double.IsFinite(upper) ||
                !double.IsFinite(maximumWhisker))
            {
                return false;
            }

            if (HasPrimaryYBounds(series, ref scratch))
            {
                continue;
            }

            // The whiskers are compared with each other, so their order does not matter. A
            // quartile or median outside them does not extend the range.
            minimum = Math.Min(minimum, Math.Min(minimumWhisker, maximumWhisker));
            maximum = Math.Max(maximum, Math.Max(minimumWhisker, maximumWhisker));
            hasData = true;
        }

        ExtendXRangeForCount(source.Count, ref scratch);
        scratch.minY = minimum;
        scratch.maxY = maximum;
        scratch.hasDataY = hasData;
        return true;
    }

    /// <summary>
    /// Reads a value plus optional error spans. ErrorMode flags choose which error sides must be
    /// finite and which widen the range; a disabled side is neither checked nor used.
    /// </summary>
    private bool UpdateErrorBarBounds(ErrorBarSeries series, ref BoundsBuilder scratch)
    {
        if (series.ItemsSource is not IList source)
        {
            return false;
        }

        // Each test requires its whole flag bit to be set, so with only Low set, upper is false.
        var lower = (series.ErrorMode & ErrorBarMode.Low) == ErrorBarMode.Low;
        var upper = (series.ErrorMode & ErrorBarMode.High) == ErrorBarMode.High;
        var minimum = scratch.minY;
        var maximum = scratch.maxY;
        var hasData = scratch.hasDataY;
        for (var index = 0; index < source.Count; index++)
        {
            var item = source[index];
            if (!series.TryGetCategoryIndex(item, out var generatedIndex) || generatedIndex != index)
            {
                return false;
            }

            series.GetErrorValues(item, out var value, out var lowerError, out var upperError);
            if (!double.IsFinite(value) ||
                (lower && !double.IsFinite(lowerError)) ||
                (upper && !double.IsFinite(upperError)))
            {
                return false;
            }

            if (HasPrimaryYBounds(series, ref scratch))
            {
                continue;
            }

            // With both sides on, value 10, lowerError 2 and upperError 3 give 8..13. A negative
            // error never pulls the range inside the value: lowerError -2 gives min(10, 12) = 10.
            var itemMinimum = lower ? Math.Min(value, value - lowerError) : value;
            var itemMaximum = upper ? Math.Max(value, value + upperError) : value;
            minimum = Math.Min(minimum, itemMinimum);
            maximum = Math.Max(maximum, itemMaximum);
            hasData = true;
        }

        ExtendXRangeForCount(source.Count, ref scratch);
        scratch.minY = minimum;
        scratch.maxY = maximum;
        scratch.hasDataY = hasData;
        return true;
    }

    /// <summary>
    /// Immutable cubic Bézier segment made of four points. Equality covers all four points in
    /// declaration order, and ToString lists them.
    /// </summary>
    internal readonly struct BezierSegment : IEquatable<BezierSegment>
    {
        public BezierSegment(Point start, Point control1, Point control2, Point end)
        {
            Start = start;
            Control1 = control1;
            Control2 = control2;
            End = end;
        }

        public Point Start { get; init; }

        public Point Control1 { get; init; }

        public Point Control2 { get; init; }

        public Point End { get; init; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("CubicBezierSegment");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Start = ");
            builder.Append(Start);
            builder.Append(", Control1 = ");
            builder.Append(Control1);
            builder.Append(", Control2 = ");
            builder.Append(Control2);
            builder.Append(", End = ");
            builder.Append(End);
            return true;
        }

        public static bool operator !=(BezierSegment left, BezierSegment right)
        {
            return !(left == right);
        }

        public static bool operator ==(BezierSegment left, BezierSegment right)
        {
            return left.Equals(right);
        }

        public override int GetHashCode()
        {
            // Folds the four point hashes by multiply-and-add in member order, so the same points
            // in different roles usually hash differently. Int overflow wraps silently in the
            // default unchecked context.
            return ((EqualityComparer<Point>.Default.GetHashCode(Start) * -1521134295 + EqualityComparer<Point>.Default.GetHashCode(Control1)) * -1521134295 + EqualityComparer<Point>.Default.GetHashCode(Control2)) * -1521134295 + EqualityComparer<Point>.Default.GetHashCode(End);
        }

        public override bool Equals(object? obj)
        {
            return obj is BezierSegment && Equals((BezierSegment)obj);
        }

        public bool Equals(BezierSegment other)
        {
            return EqualityComparer<Point>.Default.Equals(Start, other.Start) && EqualityComparer<Point>.Default.Equals(Control1, other.Control1) && EqualityComparer<Point>.Default.Equals(Control2, other.Control2) && EqualityComparer<Point>.Default.Equals(End, other.End);
        }

        /// <summary>
        /// Enables positional deconstruction, as in var (s, c1, c2, e) = segment.
        /// </summary>
        public void Deconstruct(out Point Start, out Point Control1, out Point Control2, out Point End)
        {
            Start = this.Start;
            Control1 = this.Control1;
            Control2 = this.Control2;
            End = this.End;
        }
    }

    /// <summary>
    /// Immutable bundle of a category list, a numeric range, and spacing, padding and stacking
    /// values. Items holds a reference, so the list it points to can still change after
    /// construction.
    /// </summary>
    internal readonly struct DataBounds
    {
        public readonly List<object> Items;
        public readonly double Minimum;
        public readonly double Maximum;
        public readonly double Spacing;
        public readonly double Padding;
        public readonly bool IsStacked;

        public DataBounds(
            List<object> items,
            double minimum,
            double maximum,
            double spacing,
            double padding,
            bool isStacked)
        {
            Items = items;
            Minimum = minimum;
            Maximum = maximum;
            Spacing = spacing;
            Padding = padding;
            IsStacked = isStacked;
        }

        /// <summary>
        /// Returns only the list and the range; Spacing, Padding and IsStacked must be read from
        /// the fields.
        /// </summary>
        public void Deconstruct2(
            out List<object> items,
            out double minimum,
            out double maximum)
        {
            items = Items;
            minimum = Minimum;
            maximum = Maximum;
        }
    }

    /// <summary>
    /// Immutable data point resolved to both an axis value and a screen position, with member-wise
    /// equality and hashing over all seven members.
    /// </summary>
    internal readonly struct ResolvedCartesianPoint : IEquatable<ResolvedCartesianPoint>
    {
        public ResolvedCartesianPoint(int dataPointIndex, object? category, double value, double effectiveValue, object? dataItem, double axisValue, Point screenPoint)
        {
            DataPointIndex = dataPointIndex;
            Category = category;
            Value = value;
            EffectiveValue = effectiveValue;
            DataItem = dataItem;
            AxisValue = axisValue;
            ScreenPoint = screenPoint;
        }

        public int DataPointIndex { get; init; }

        public object? Category { get; init; }

        public double Value { get; init; }

        public double EffectiveValue { get; init; }

        public object? DataItem { get; init; }

        public double AxisValue { get; init; }

        public Point ScreenPoint { get; init; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("ResolvedCartesianPoint");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("DataPointIndex = ");
            builder.Append(DataPointIndex);
            builder.Append(", Category = ");
            builder.Append(Category);
            builder.Append(", Value = ");
            builder.Append(Value);
            builder.Append(", EffectiveValue = ");
            builder.Append(EffectiveValue);
            builder.Append(", DataItem = ");
            builder.Append(DataItem);
            builder.Append(", AxisValue = ");
            builder.Append(AxisValue);
            builder.Append(", ScreenPoint = ");
            builder.Append(ScreenPoint);
            return true;
        }

        public static bool operator !=(ResolvedCartesianPoint left, ResolvedCartesianPoint right)
        {
            return !(left == right);
        }

        public static bool operator ==(ResolvedCartesianPoint left, ResolvedCartesianPoint right)
        {
            return left.Equals(right);
        }

        public override int GetHashCode()
        {
            // Member hashes are folded in declaration order, the same way as in BezierSegment.
            return (((((EqualityComparer<int>.Default.GetHashCode(DataPointIndex) * -1521134295 + EqualityComparer<object>.Default.GetHashCode(Category)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(Value)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(EffectiveValue)) * -1521134295 + EqualityComparer<object>.Default.GetHashCode(DataItem)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(AxisValue)) * -1521134295 + EqualityComparer<Point>.Default.GetHashCode(ScreenPoint);
        }

        public override bool Equals(object? obj)
        {
            return obj is ResolvedCartesianPoint && Equals((ResolvedCartesianPoint)obj);
        }

        public bool Equals(ResolvedCartesianPoint other)
        {
            // Doubles are compared with EqualityComparer<double>.Default, which uses
            // double.Equals, so two NaN values count as equal here although NaN == NaN is false.
            // Category and DataItem use object equality and treat two nulls as equal.
            return EqualityComparer<int>.Default.Equals(DataPointIndex, other.DataPointIndex) && EqualityComparer<object>.Default.Equals(Category, other.Category) && EqualityComparer<double>.Default.Equals(Value, other.Value) && EqualityComparer<double>.Default.Equals(EffectiveValue, other.EffectiveValue) && EqualityComparer<object>.Default.Equals(DataItem, other.DataItem) && EqualityComparer<double>.Default.Equals(AxisValue, other.AxisValue) && EqualityComparer<Point>.Default.Equals(ScreenPoint, other.ScreenPoint);
        }

        public void Deconstruct(
            out int DataPointIndex,
            out object? Category,
            out double Value,
            out double EffectiveValue,
            out object? DataItem,
            out double AxisValue,
            out Point ScreenPoint)
        {
            DataPointIndex = this.DataPointIndex;
            Category = this.Category;
            Value = this.Value;
            EffectiveValue = this.EffectiveValue;
            DataItem = this.DataItem;
            AxisValue = this.AxisValue;
            ScreenPoint = this.ScreenPoint;
        }
    }

    /// <summary>
    /// Holds the same members as ResolvedCartesianPoint except ScreenPoint, stored in readonly
    /// fields behind init properties. Equality and hashing cover the six fields.
    /// </summary>
    private readonly struct RawPlotPoint : IEquatable<RawPlotPoint>
    {
        private readonly int dataPointIndex;
        private readonly object? category;
        private readonly double value;
        private readonly double effectiveValue;
        private readonly object? dataItem;
        private readonly double axisValue;

        public RawPlotPoint(int dataPointIndex, object? category, double value, double effectiveValue, object? dataItem, double axisValue)
        {
            this.dataPointIndex = dataPointIndex;
            this.category = category;
            this.value = value;
            this.effectiveValue = effectiveValue;
            this.dataItem = dataItem;
            this.axisValue = axisValue;
        }

        public int DataPointIndex { get => dataPointIndex; init => dataPointIndex = value; }

        public object? Category { get => category; init => category = value; }

        /// <summary>
        /// Writing this.value separates the field from the init accessor's implicit value
        /// parameter.
        /// </summary>
        public double Value { get => value; init => this.value = value; }

        public double EffectiveValue { get => effectiveValue; init => this.effectiveValue = value; }

        public object? DataItem { get => dataItem; init => dataItem = value; }

        public double AxisValue { get => axisValue; init => this.axisValue = value; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("RawResolvedCartesianPoint");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("DataPointIndex = ");
            builder.Append(dataPointIndex);
            builder.Append(", Category = ");
            builder.Append(category);
            builder.Append(", Value = ");
            builder.Append(value);
            builder.Append(", EffectiveValue = ");
            builder.Append(effectiveValue);
            builder.Append(", DataItem = ");
            builder.Append(dataItem);
            builder.Append(", AxisValue = ");
            builder.Append(axisValue);
            return true;
        }

        public static bool operator !=(RawPlotPoint left, RawPlotPoint right)
        {
            return !(left == right);
        }

        public static bool operator ==(RawPlotPoint left, RawPlotPoint right)
        {
            return left.Equals(right);
        }

        public override int GetHashCode()
        {
            // The fold order matches the field order used by Equals and Deconstruct.
            return ((((EqualityComparer<int>.Default.GetHashCode(dataPointIndex) * -1521134295 + EqualityComparer<object>.Default.GetHashCode(category)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(value)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(effectiveValue)) * -1521134295 + EqualityComparer<object>.Default.GetHashCode(dataItem)) * -1521134295 + EqualityComparer<double>.Default.GetHashCode(axisValue);
        }

        public override bool Equals(object? obj)
        {
            return obj is RawPlotPoint && Equals((RawPlotPoint)obj);
        }

        public bool Equals(RawPlotPoint other)
        {
            return EqualityComparer<int>.Default.Equals(dataPointIndex, other.dataPointIndex) && EqualityComparer<object>.Default.Equals(category, other.category) && EqualityComparer<double>.Default.Equals(value, other.value) && EqualityComparer<double>.Default.Equals(effectiveValue, other.effectiveValue) && EqualityComparer<object>.Default.Equals(dataItem, other.dataItem) && EqualityComparer<double>.Default.Equals(axisValue, other.axisValue);
        }

        public void Deconstruct(
            out int DataPointIndex,
            out object? Category,
            out double Value,
            out double EffectiveValue,
            out object? DataItem,
            out double AxisValue)
        {
            DataPointIndex = dataPointIndex;
            Category = category;
            Value = value;
            EffectiveValue = effectiveValue;
            DataItem = dataItem;
            AxisValue = axisValue;
        }
    }

    /// <summary>
    /// Four nullable bounds stored in fields behind init properties. Equality treats two nulls as
    /// equal and a null as different from any number.
    /// </summary>
    private readonly struct ViewSnapshot : IEquatable<ViewSnapshot>
    {
        private readonly double? minX2;
        private readonly double? maxX2;
        private readonly double? minY2;
        private readonly double? maxY2;

        public ViewSnapshot(double? minX, double? maxX, double? minY, double? maxY)
        {
            minX2 = minX;
            maxX2 = maxX;
            minY2 = minY;
            maxY2 = maxY;
        }

        public double? MinX { get => minX2; init => minX2 = value; }

        public double? MaxX { get => maxX2; init => maxX2 = value; }

        public double? MinY { get => minY2; init => minY2 = value; }

        public double? MaxY { get => maxY2; init => maxY2 = value; }

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("ZoomViewportState");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }

            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("MinX = ");
            builder.Append(minX2);
            builder.Append(", MaxX = ");
            builder.Append(maxX2);
            builder.Append(", MinY = ");
            builder.Append(minY2);
            builder.Append(", MaxY = ");
            builder.Append(maxY2);
            return true;
        }

        public static bool operator !=(ViewSnapshot left, ViewSnapshot right)
        {
            return !(left == right);
        }

        public static bool operator ==(ViewSnapshot left, ViewSnapshot right)
        {
            return left.Equals(right);
        }

        public override int GetHashCode()
        {
            // Nullable hashes are folded in the order MinX, MaxX, MinY, MaxY.
            return ((EqualityComparer<double?>.Default.GetHashCode(minX2) * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(maxX2)) * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(minY2)) * -1521134295 + EqualityComparer<double?>.Default.GetHashCode(maxY2);
        }

        public override bool Equals(object? obj)
        {
            return obj is ViewSnapshot && Equals((ViewSnapshot)obj);
        }

        public bool Equals(ViewSnapshot other)
        {
            return EqualityComparer<double?>.Default.Equals(minX2, other.minX2) && EqualityComparer<double?>.Default.Equals(maxX2, other.maxX2) && EqualityComparer<double?>.Default.Equals(minY2, other.minY2) && EqualityComparer<double?>.Default.Equals(maxY2, other.maxY2);
        }

        public void Deconstruct(out double? MinX, out double? MaxX, out double? MinY, out double? MaxY)
        {
            MinX = minX2;
            MaxX = maxX2;
            MinY = minY2;
            MaxY = maxY2;
        }
    }

    /// <summary>
    /// Maps a value onto the secondary vertical axis using the range held in secondaryMin and
    /// secondaryMax. Chart starts as null! and must be assigned before TransformSecondaryValue is
    /// called.
    /// </summary>
    private sealed class SecondaryAxisMapper
    {
        public CartesianChart Chart = null!;
        public double secondaryMin;
        public double secondaryMax;

        internal double TransformSecondaryValue(double value)
        {
            // The bounds are read on every call, so updating secondaryMin or secondaryMax changes
            // later results without a new instance.
            return Chart.ValueToAxisPosition(Chart.SecondaryVerticalAxis, value, secondaryMin, secondaryMax);
        }
    }

    private sealed partial class SeriesPointEnumerator : IEnumerable<double>, IEnumerable, IEnumerator<double>, IEnumerator, IDisposable
    {
        /// <summary>
        /// Holds the current step of the enumeration, which the constructor sets from its argument.
        /// </summary>
        private int state;
        private double current;
        /// <summary>
        /// Records the id of the thread that created the instance, taken at construction.
        /// </summary>
        private int initialThreadId;
        private CartesianSeries? series;
        public CartesianSeries? Source;
        private ErrorBarSeries? errorBarSeries;
        /// <summary>
        /// Each series kind has its own enumerator field, and some also keep a current item, so the
        /// enumeration can resume where it stopped between values.
        /// </summary>
        private IEnumerator<HiloDataPoint>? hiloEnumerator;
        private double pendingX;
        private IEnumerator<RangeDataPoint>? rangeEnumerator;
        private IEnumerator<BoxPlotDataPoint>? boxPlotEnumerator;
        private BoxPlotDataPoint boxPlotCurrent;
        private IEnumerator<ErrorBarDataPoint>? errorBarEnumerator;
        private ErrorBarDataPoint errorBarCurrent;
        private IEnumerator<FinancialPoint>? financialEnumerator;
        private FinancialPoint financialCurrent;
        private IEnumerator<CartesianDataPoint>? cartesianEnumerator;

        /// <summary>
        /// DebuggerHidden keeps the debugger from stepping into this constructor.
        /// </summary>
        [DebuggerHidden]
        public SeriesPointEnumerator(int initialState)
        {
            state = initialState;
            initialThreadId = Environment.CurrentManagedThreadId;
        }
    }
}
