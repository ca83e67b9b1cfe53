/*
 * Keeps a plain copy of numeric source values and reports how the live list differs from it.
 * ListDiffers only compares. UpdateAndDiff compares, writes changed values back, and returns the
 * span between the first and last change. CopyIntoTarget replaces the copy wholesale. Double
 * arrays and List<double> get typed paths; any other list is read through NumericSequence. NaN
 * counts as equal to NaN, so a missing value that stays missing is not reported as an edit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Changed indices are -1 when nothing changed; a length change sets RequiresFullRecompute and
/// spans the whole list.
/// </summary>
internal readonly record struct CacheCheckResult(
    bool RequiresFullRecompute,
    bool HasChanges,
    int FirstChangedIndex,
    int LastChangedIndex)
{
    /// <summary>
    /// Produces the usual record form, for example "CacheCheckResult { RequiresFullRecompute =
    /// False, HasChanges = True, FirstChangedIndex = 3, LastChangedIndex = 7 }". The extra space is
    /// added only when PrintMembers wrote something.
    /// </summary>
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append(nameof(CacheCheckResult));
        builder.Append(" { ");
        if (PrintMembers(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');
        return builder.ToString();
    }
}

internal static class SourceCache
{
    public static bool ListDiffers(IList values, List<double> cache)
    {
        var list = new NumericSequence(values);
        // A length change counts as a difference before any element is compared.
        if (cache.Count != list.Count)
        {
            return true;
        }

        for (var i = 0; i < list.Count; i++)
        {
            if (!AreEqual(list[i], cache[i]))
            {
                return true;
            }
        }

        return false;
    }

    public static CacheCheckResult UpdateAndDiff(IList values, List<double> cache)
    {
        // Typed lists avoid reading through NumericSequence for each element.
        if (values is double[] array)
        {
            return TrackChanges(array, cache);
        }

        if (values is List<double> list)
        {
            return TrackChanges(list, cache);
        }

        var priceList = new NumericSequence(values);
        // A length change replaces the whole copy and reports the full span: 50 items give 0..49,
        // while an empty list gives -1..-1 with HasChanges false.
        if (cache.Count != priceList.Count)
        {
            RefreshCache(priceList, cache);
            return new CacheCheckResult(true, priceList.Count > 0, priceList.Count > 0 ? 0 : -1, priceList.Count - 1);
        }

        var firstChanged = -1;
        var lastChanged = -1;
        // Only the outermost changed indices are kept. Edits at 3 and 40 report 3..40, so the
        // unchanged items in between are recomputed too.
        for (var i = 0; i < priceList.Count; i++)
        {
            var value = priceList[i];
            if (AreEqual(value, cache[i]))
            {
                continue;
            }

            cache[i] = value;
            if (firstChanged < 0)
            {
                firstChanged = i;
            }

            lastChanged = i;
        }

        return firstChanged < 0
            ? new CacheCheckResult(false, false, -1, -1)
            : new CacheCheckResult(false, true, firstChanged, lastChanged);
    }

    public static void CopyIntoTarget(IList values, List<double> cache)
    {
        // Uses the same typed fast paths as UpdateAndDiff.
        if (values is double[] array)
        {
            RefreshCache(array, cache);
            return;
        }

        if (values is List<double> list)
        {
            RefreshCache(list, cache);
            return;
        }

        RefreshCache(new NumericSequence(values), cache);
    }

    private static CacheCheckResult TrackChanges(double[] values, List<double> cache)
    {
        // Same comparison as the IList path, indexing the array directly.
        if (cache.Count != values.Length)
        {
            RefreshCache(values, cache);
            return new CacheCheckResult(true, values.Length > 0, values.Length > 0 ? 0 : -1, values.Length - 1);
        }

        var firstChanged = -1;
        var lastChanged = -1;
        for (var i = 0; i < values.Length; i++)
        {
            var value = values[i];
            if (AreEqual(value, cache[i]))
            {
                continue;
            }

            cache[i] = value;
            if (firstChanged < 0)
            {
                firstChanged = i;
            }

            lastChanged = i;
        }

        return firstChanged < 0
            ? new CacheCheckResult(false, false, -1, -1)
            : new CacheCheckResult(false, true, firstChanged, lastChanged);
    }

    private static CacheCheckResult TrackChanges(List<double> values, List<double> cache)
    {
        // Same comparison as the IList path, indexing the list directly.
        if (cache.Count != values.Count)
        {
            RefreshCache(values, cache);
            return new CacheCheckResult(true, values.Count > 0, values.Count > 0 ? 0 : -1, values.Count - 1);
        }

        var firstChanged = -1;
        var lastChanged = -1;
        for (var i = 0; i < values.Count; i++)
        {
            var value = values[i];
            if (AreEqual(value, cache[i]))
            {
                continue;
            }

            cache[i] = value;
            if (firstChanged < 0)
            {
                firstChanged = i;
            }

            lastChanged = i;
        }

        return firstChanged < 0
            ? new CacheCheckResult(false, false, -1, -1)
            : new CacheCheckResult(false, true, firstChanged, lastChanged);
    }

    private static void RefreshCache(double[] values, List<double> cache)
    {
        cache.Clear();
        // Growing the capacity once avoids repeated reallocation while adding.
        if (cache.Capacity < values.Length)
        {
            cache.Capacity = values.Length;
        }

        cache.AddRange(values);
    }

    private static void RefreshCache(List<double> values, List<double> cache)
    {
        cache.Clear();
        if (cache.Capacity < values.Count)
        {
            cache.Capacity = values.Count;
        }

        cache.AddRange(values);
    }

    private static void RefreshCache(NumericSequence values, List<double> cache)
    {
        cache.Clear();
        if (cache.Capacity < values.Count)
        {
            cache.Capacity = values.Count;
        }

        for (var i = 0; i < values.Count; i++)
        {
            cache.Add(values[i]);
        }
    }

    private static bool AreEqual(double left, double right)
    {
        // Treats two NaN values as equal, where the == operator would report them as different.
        return left.Equals(right) || (double.IsNaN(left) && double.IsNaN(right));
    }
}
