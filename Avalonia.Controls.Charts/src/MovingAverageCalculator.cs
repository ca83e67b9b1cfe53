/*
 * Computes simple, exponential, weighted and triangular moving averages into a caller-supplied
 * list, always one output per input, with NaN wherever no average exists. Each full calculation
 * has two overloads with the same logic: one reads an IReadOnlyList<double>, the other reads any
 * IList through NumericSequence. The two range methods recompute only a slice of an existing
 * output after edits, for the incremental path. A non-finite input excludes every simple or
 * weighted window that contains it, and it restarts the warm-up of the exponential and full
 * weighted calculations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia.Controls.Charts;

internal static class MovingAverageCalculator
{
    public static List<double> Calculate(IReadOnlyList<double> values, int period, MovingAverageType type)
    {
        // Convenience form that allocates a fresh list sized to the input.
        var result = new List<double>(values.Count);
        CalculateInto(values, period, type, result);
        return result;
    }

    public static void CalculateInto(IReadOnlyList<double> values, int period, MovingAverageType type, List<double> output)
    {
        // Checked before dispatch because every algorithm divides by or indexes with the period.
        if (period <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(period), "Period must be greater than zero.");
        }

        switch (type)
        {
            case MovingAverageType.Simple:
                CalculateSimple(values, period, output);
                break;
            case MovingAverageType.Exponential:
                CalculateExponential(values, period, output);
                break;
            case MovingAverageType.Weighted:
                CalculateWeighted(values, period, output);
                break;
            case MovingAverageType.Triangular:
                CalculateTriangular(values, period, output);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, "Unsupported moving average type.");
        }
    }

    public static void CalculateFromSeries(IList values, int period, MovingAverageType type, List<double> output)
    {
        if (period <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(period), "Period must be greater than zero.");
        }

        // Wraps the untyped list so the same algorithms can read it as doubles.
        var source = new NumericSequence(values);
        switch (type)
        {
            case MovingAverageType.Simple:
                CalculateSimple(source, period, output);
                break;
            case MovingAverageType.Exponential:
                CalculateExponential(source, period, output);
                break;
            case MovingAverageType.Weighted:
                CalculateWeighted(source, period, output);
                break;
            case MovingAverageType.Triangular:
                CalculateTriangular(source, period, output);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(type), type, "Unsupported moving average type.");
        }
    }

    public static void ComputeSimpleRange(IList values, int period, int firstChangedIndex, int lastChangedIndex, List<double> output)
    {
        if (period <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(period), "Period must be greater than zero.");
        }

        var source = new NumericSequence(values);
        // An edit at index k affects outputs k through k+period-1; outputs before period-1 have no
        // full window. With period 3 and an edit at 5..5, outputs 5..7 are recomputed, clamped to
        // both list lengths.
        var start = Math.Max(period - 1, firstChangedIndex);
        var end = Math.Min(Math.Min(source.Count, output.Count) - 1, lastChangedIndex + period - 1);
        if (start > end)
        {
            return;
        }

        // Seeds the running sum with the window ending at start.
        var validWindowStart = start - period + 1;
        var sum = 0.0;
        var validCount = 0;
        for (var i = validWindowStart; i <= start; i++)
        {
            var value = source[i];
            if (!double.IsFinite(value))
            {
                continue;
            }

            sum += value;
            validCount++;
        }

        for (var i = start; i <= end; i++)
        {
            // An average is written only when every value in the window is finite; otherwise the
            // slot becomes NaN.
            output[i] = validCount == period ? sum / period : double.NaN;
            if (i == end)
            {
                // Stopping here avoids reading source[end + 1], which may be past the end of the
                // list.
                break;
            }

            // Slides the window one step: the oldest value leaves and the next one enters.
            var outgoing = source[i - period + 1];
            if (double.IsFinite(outgoing))
            {
                sum -= outgoing;
                validCount--;
            }

            var incoming = source[i + 1];
            if (double.IsFinite(incoming))
            {
                sum += incoming;
                validCount++;
            }
        }
    }

    public static void ComputeWeightedRange(IList values, int period, int firstChangedIndex, int lastChangedIndex, List<double> output)
    {
        if (period <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(period), "Period must be greater than zero.");
        }

        var source = new NumericSequence(values);
        // Same affected range as the simple update, but each window below is summed from scratch,
        // costing period reads per output.
        var start = Math.Max(period - 1, firstChangedIndex);
        var end = Math.Min(Math.Min(source.Count, output.Count) - 1, lastChangedIndex + period - 1);
        if (start > end)
        {
            return;
        }

        // Sum of the weights 1 through period; period 4 gives 10.
        var denominator = period * (period + 1.0) / 2.0;
        for (var i = start; i <= end; i++)
        {
            var windowStart = i - period + 1;
            var weightedSum = 0.0;
            var validCount = 0;
            for (var j = 0; j < period; j++)
            {
                var value = source[windowStart + j];
                if (!double.IsFinite(value))
                {
                    continue;
                }

                // The oldest value in the window gets weight 1 and the newest gets weight period.
                weightedSum += value * (j + 1);
                validCount++;
            }

            output[i] = validCount == period ? weightedSum / denominator : double.NaN;
        }
    }

    private static void PrepareOutput(List<double> output, int length)
    {
        // Every slot starts as NaN, so warm-up and skipped slots stay NaN and indexed writes stay
        // in range.
        output.Clear();
        if (output.Capacity < length)
        {
            output.Capacity = length;
        }

        for (var i = 0; i < length; i++)
        {
            output.Add(double.NaN);
        }
    }

    private static void CalculateSimple(IReadOnlyList<double> values, int period, List<double> output)
    {
        PrepareOutput(output, values.Count);
        // Fewer values than the period leaves the output all NaN.
        if (values.Count < period)
        {
            return;
        }

        var sum = 0.0;
        var validCount = 0;

        // Keeps a running sum and count of the finite values among the last period items. With
        // period 3 and inputs 1, 2, 3, 4, the outputs are NaN, NaN, 2, 3.
        for (var i = 0; i < values.Count; i++)
        {
            if (double.IsFinite(values[i]))
            {
                sum += values[i];
                validCount++;
            }

            if (i >= period)
            {
                var outgoing = values[i - period];
                if (double.IsFinite(outgoing))
                {
                    sum -= outgoing;
                    validCount--;
                }
            }

            // A non-finite value inside the window keeps validCount below period, so that slot
            // stays NaN.
            if (i >= period - 1 && validCount == period)
            {
                output[i] = sum / period;
            }
        }
    }

    private static void CalculateSimple(NumericSequence values, int period, List<double> output)
    {
        // Same algorithm as the IReadOnlyList<double> overload, reading through NumericSequence.
        PrepareOutput(output, values.Count);
        if (values.Count < period)
        {
            return;
        }

        var sum = 0.0;
        var validCount = 0;

        for (var i = 0; i < values.Count; i++)
        {
            var current = values[i];
            if (double.IsFinite(current))
            {
                sum += current;
                validCount++;
            }

            if (i >= period)
            {
                var outgoing = values[i - period];
                if (double.IsFinite(outgoing))
                {
                    sum -= outgoing;
                    validCount--;
                }
            }

            if (i >= period - 1 && validCount == period)
            {
                output[i] = sum / period;
            }
        }
    }

    private static void CalculateExponential(IReadOnlyList<double> values, int period, List<double> output)
    {
        PrepareOutput(output, values.Count);
        if (values.Count < period)
        {
            return;
        }

        // The smoothing weight; period 9 gives 0.2.
        var factor = 2.0 / (period + 1.0);
        var seedSum = 0.0;
        var count = 0;
        var ema = double.NaN;

        for (var i = 0; i < values.Count; i++)
        {
            var current = values[i];
            // A non-finite value restarts seeding, so the next period finite values rebuild the
            // seed and the outputs in between stay NaN.
            if (!double.IsFinite(current))
            {
                seedSum = 0.0;
                count = 0;
                ema = double.NaN;
                continue;
            }

            // The first output is the plain average of the first period finite values.
            if (count < period)
            {
                seedSum += current;
                count++;
                if (count == period)
                {
                    ema = seedSum / period;
                    output[i] = ema;
                }

                continue;
            }

            // With ema 10, current 15 and factor 0.2, the new ema is 11.
            ema = (current - ema) * factor + ema;
            output[i] = ema;
        }
    }

    private static void CalculateExponential(NumericSequence values, int period, List<double> output)
    {
        // Same algorithm as the IReadOnlyList<double> overload, reading through NumericSequence.
        PrepareOutput(output, values.Count);
        if (values.Count < period)
        {
            return;
        }

        var factor = 2.0 / (period + 1.0);
        var seedSum = 0.0;
        var count = 0;
        var ema = double.NaN;

        for (var i = 0; i < values.Count; i++)
        {
            var current = values[i];
            if (!double.IsFinite(current))
            {
                seedSum = 0.0;
                count = 0;
                ema = double.NaN;
                continue;
            }

            if (count < period)
            {
                seedSum += current;
                count++;
                if (count == period)
                {
                    ema = seedSum / period;
                    output[i] = ema;
                }

                continue;
            }

            ema = (current - ema) * factor + ema;
            output[i] = ema;
        }
    }

    private static void CalculateWeighted(IReadOnlyList<double> values, int period, List<double> output)
    {
        PrepareOutput(output, values.Count);
        if (values.Count < period)
        {
            return;
        }

        var denominator = period * (period + 1.0) / 2.0;
        // A circular buffer of the last period values. rawSum is their plain sum; weightedSum
        // gives them weights 1 through period, from oldest to newest.
        var window = new double[period];
        var windowCount = 0;
        var windowStart = 0;
        var rawSum = 0.0;
        var weightedSum = 0.0;

        for (var i = 0; i < values.Count; i++)
        {
            var current = values[i];
            // A non-finite value empties the window, so outputs stay NaN until period more finite
            // values arrive.
            if (!double.IsFinite(current))
            {
                windowCount = 0;
                windowStart = 0;
                rawSum = 0.0;
                weightedSum = 0.0;
                continue;
            }

            if (windowCount < period)
            {
                window[windowCount] = current;
                windowCount++;
                rawSum += current;
                // While filling, the value just added gets the next weight, so the newest value
                // ends with weight period.
                weightedSum += current * windowCount;

                if (windowCount == period)
                {
                    windowStart = 0;
                    output[i] = weightedSum / denominator;
                }

                continue;
            }

            // Overwrites the oldest slot and advances the ring start to the next-oldest.
            var outgoing = window[windowStart];
            window[windowStart] = current;
            windowStart = (windowStart + 1) % period;

            var previousRawSum = rawSum;
            // Every old value drops one weight step, so subtracting rawSum removes the oldest
            // entirely, and the new value enters at weight period. With period 3, window 1, 2, 3
            // and new value 4: weightedSum 14 - 6 + 12 = 20, and rawSum becomes 9.
            weightedSum = weightedSum - previousRawSum + current * period;
            rawSum = previousRawSum - outgoing + current;
            output[i] = weightedSum / denominator;
        }
    }

    private static void CalculateWeighted(NumericSequence values, int period, List<double> output)
    {
        // Same algorithm as the IReadOnlyList<double> overload, reading through NumericSequence.
        PrepareOutput(output, values.Count);
        if (values.Count < period)
        {
            return;
        }

        var denominator = period * (period + 1.0) / 2.0;
        var window = new double[period];
        var windowCount = 0;
        var windowStart = 0;
        var rawSum = 0.0;
        var weightedSum = 0.0;

        for (var i = 0; i < values.Count; i++)
        {
            var current = values[i];
            if (!double.IsFinite(current))
            {
                windowCount = 0;
                windowStart = 0;
                rawSum = 0.0;
                weightedSum = 0.0;
                continue;
            }

            if (windowCount < period)
            {
                window[windowCount] = current;
                windowCount++;
                rawSum += current;
                weightedSum += current * windowCount;

                if (windowCount == period)
                {
                    windowStart = 0;
                    output[i] = weightedSum / denominator;
                }

                continue;
            }

            var outgoing = window[windowStart];
            window[windowStart] = current;
            windowStart = (windowStart + 1) % period;

            var previousRawSum = rawSum;
            weightedSum = weightedSum - previousRawSum + current * period;
            rawSum = previousRawSum - outgoing + current;
            output[i] = weightedSum / denominator;
        }
    }

    private static void CalculateTriangular(IReadOnlyList<double> values, int period, List<double> output)
    {
        // Filling with NaN first means a too-short input still returns an all-NaN output of the
        // right length.
        PrepareOutput(output, values.Count);
        if (values.Count < period)
        {
            return;
        }

        // Integer division: period 5 gives 3. This second, shorter average runs over the first
        // pass, so with period 5 the first finite output is at index 4 + 2 = 6.
        var firstPeriod = (period + 1) / 2;
        var firstPass = new List<double>(values.Count);
        CalculateSimple(values, period, firstPass);
        CalculateSimple(firstPass, firstPeriod, output);
    }

    private static void CalculateTriangular(NumericSequence values, int period, List<double> output)
    {
        // Filling with NaN first means a too-short input still returns an all-NaN output of the
        // right length.
        PrepareOutput(output, values.Count);
        if (values.Count < period)
        {
            return;
        }

        var firstPeriod = (period + 1) / 2;
        var firstPass = new List<double>(values.Count);
        // The first pass reads through NumericSequence; the second pass reads the List<double>
        // result through the IReadOnlyList<double> overload.
        CalculateSimple(values, period, firstPass);
        CalculateSimple(firstPass, firstPeriod, output);
    }
}
