/*
 * Reads polar points by index from a list source, using angle and radius getters compiled once
 * from the series' paths at construction. It is valid only when the source is an IReadOnlyList<T>
 * or IList<T> and both getters compiled. TryGetPoint turns getter exceptions into a reported
 * warning and a false result.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.Charts;

/// <summary>
/// Optimized polar point reader for IReadOnlyList&lt;T&gt; and IList&lt;T&gt; sources.
/// </summary>
internal sealed class PolarPointReader<T>(PolarLineSeries series, object source) : PolarPointReaderBase
{
    /// <summary>
    /// Both casts are kept; TryGetItem prefers the read-only list when the source implements both.
    /// </summary>
    private readonly IReadOnlyList<T>? readOnlyList = source as IReadOnlyList<T>;
    private readonly IList<T>? list = source as IList<T>;
    private readonly Func<T, double>? angleReader = PropertyAccessor.CompileDoubleGetter<T>(series.AnglePath);
    private readonly Func<T, double>? radiusReader = PropertyAccessor.CompileDoubleGetter<T>(series.RadiusPath);
    /// <summary>
    /// The warning text is built once per reader rather than on each failure.
    /// </summary>
    private readonly string exceptionOperation = $"reading polar point from '{typeof(T).Name}'";

    public override bool IsValid => (readOnlyList != null || list != null) && angleReader != null && radiusReader != null;

    /// <summary>
    /// 0 when the source is neither list type.
    /// </summary>
    public override int Count => readOnlyList?.Count ?? list?.Count ?? 0;

    public override bool TryGetPoint(int index, out Point point)
    {
        if (angleReader == null || radiusReader == null || !TryGetItem(index, out var item))
        {
            point = default;
            return false;
        }

        try
        {
            // A throwing getter makes only this point fail; GetMaxRadius then returns 0 for the
            // whole series.
            point = new Point(angleReader(item), radiusReader(item));
            return true;
        }
        catch (Exception ex)
        {
            PropertyAccessor.ReportWarning(exceptionOperation, ex);
            point = default;
            return false;
        }
    }

    private bool TryGetItem(int index, out T item)
    {
        if (readOnlyList != null)
        {
            item = readOnlyList[index];
            return true;
        }

        if (list != null)
        {
            item = list[index];
            return true;
        }

        item = default!;
        return false;
    }
}
