/*
 * Flattens one chart series into a single sequence of doubles, yielding every value each data
 * point carries, such as both ends of a range or a box plot's Min and Max. MoveNext drives an
 * integer state. Start picks a branch by the series' runtime type and opens that series' point
 * enumerator. An Advance method then reads one point and yields its first value, and positive
 * states yield the point's remaining values before advancing again. Negative states mark which
 * inner enumerator is open, so Dispose and the exception path in MoveNext release the right one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Avalonia.Controls.Charts
{
    public partial class CartesianChart : AxisGridPlotAreaChartBase
    {
        private sealed partial class SeriesPointEnumerator : IEnumerable<double>, IEnumerable, IEnumerator<double>, IEnumerator, IDisposable
        {
            /// <summary>
            /// Each series kind owns one negative state, set while its inner enumerator is live,
            /// plus the positive states it pauses in between values; all of them route to the same
            /// helper here. States 0, -1 and -2 match no case because no inner enumerator is open
            /// then. Afterwards every field is cleared and state becomes -2, which GetEnumerator
            /// checks before handing this instance out again.
            /// </summary>
            void IDisposable.Dispose()
            {
                switch (state)
                {
                    case -3:
                    case 1:
                    case 2:
                        DisposeHiloEnumerator();
                        break;
                    case -4:
                    case 3:
                    case 4:
                        DisposeRangeEnumerator();
                        break;
                    case -5:
                    case 5:
                    case 6:
                        DisposeBoxPlotEnumerator();
                        break;
                    case -6:
                    case 7:
                    case 8:
                        DisposeAreaRangeEnumerator();
                        break;
                    // Error bars pause in three states, one after each of the up to three values a
                    // point can yield.
                    case -7:
                    case 9:
                    case 10:
                    case 11:
                        DisposeErrorBarEnumerator();
                        break;
                    case -8:
                    case 12:
                    case 13:
                        DisposeFinancialEnumerator();
                        break;
                    // Plain data points yield one value each, so this branch has a single paused
                    // state.
                    case -9:
                    case 14:
                        DisposeDataPointEnumerator();
                        break;
                }

                // Clearing references and per-point copies releases the series and its points even
                // if this enumerator object itself stays reachable.
                errorBarSeries = null;
                hiloEnumerator = null;
                rangeEnumerator = null;
                boxPlotEnumerator = null;
                boxPlotCurrent = default(BoxPlotDataPoint);
                errorBarEnumerator = null;
                errorBarCurrent = default(ErrorBarDataPoint);
                financialEnumerator = null;
                financialCurrent = default(FinancialPoint);
                cartesianEnumerator = null;
                state = -2;
            }

            /// <summary>
            /// Each case first sets the branch's negative state, so a throw from the code that
            /// follows still lets Dispose find the open inner enumerator. A case that yields a
            /// stored value sets the next positive state and returns true. A case that needs a new
            /// point calls the branch's Advance method, which disposes the inner enumerator and
            /// returns false at the end of the data.
            /// </summary>
            bool IEnumerator.MoveNext()
            {
                // completed stays false only when an exception leaves the switch; the finally
                // block then disposes before the exception propagates.
                bool completed = false;
                try
                {
                    bool result;
                    switch (state)
                    {
                        // State -1 covers the moment before Start opens anything; Start sets the
                        // branch's own negative state once its enumerator exists.
                        case 0:
                            state = -1;
                            result = Start();
                            break;
                        // Hilo, range bar and area range points store their second yielded value
                        // in pendingX during Advance; it is yielded here, and state 2 makes the
                        // next call fetch a new point.
                        case 1:
                            state = -3;
                            current = pendingX;
                            state = 2;
                            result = true;
                            break;
                        case 2:
                            state = -3;
                            result = AdvanceHilo();
                            break;
                        case 3:
                            state = -4;
                            current = pendingX;
                            state = 4;
                            result = true;
                            break;
                        case 4:
                            state = -4;
                            result = AdvanceRangeBar();
                            break;
                        case 5:
                            state = -5;
                            // Box plots yield Min when advanced and Max here, read from the stored
                            // boxPlotCurrent.
                            current = boxPlotCurrent.Max;
                            state = 6;
                            result = true;
                            break;
                        case 6:
                            state = -5;
                            boxPlotCurrent = default(BoxPlotDataPoint);
                            result = AdvanceBoxPlot();
                            break;
                        case 7:
                            state = -6;
                            current = pendingX;
                            state = 8;
                            result = true;
                            break;
                        case 8:
                            state = -6;
                            result = AdvanceAreaRange();
                            break;
                        // Error bars yield up to three values per point, gated by the ErrorMode
                        // flags: Value (state 9), then Value - LowError if Low is set (state 10),
                        // then Value + HighError if High is set (state 11). For Value 10, LowError
                        // 2 and HighError 3 with both flags set the sequence is 10, 8, 13; with
                        // only High it is 10, 13.
                        case 9:
                            state = -7;
                            if ((errorBarSeries.ErrorMode & ErrorBarMode.Low) == ErrorBarMode.Low)
                            {
                                current = errorBarCurrent.Value - errorBarCurrent.LowError;
                                state = 10;
                                result = true;
                            }
                            else
                            {
                                result = YieldErrorBarHigh();
                            }

                            break;
                        case 10:
                            state = -7;
                            result = YieldErrorBarHigh();
                            break;
                        case 11:
                            state = -7;
                            errorBarCurrent = default(ErrorBarDataPoint);
                            result = AdvanceErrorBar();
                            break;
                        // Financial points yield Low when advanced and High here; no other member
                        // of the point is yielded.
                        case 12:
                            state = -8;
                            current = financialCurrent.High;
                            state = 13;
                            result = true;
                            break;
                        case 13:
                            state = -8;
                            financialCurrent = default(FinancialPoint);
                            result = AdvanceFinancial();
                            break;
                        case 14:
                            state = -9;
                            result = AdvanceDataPoint();
                            break;
                        // Any other state, including -1 after the data ends and -2 after Dispose,
                        // ends enumeration with false.
                        default:
                            result = false;
                            break;
                    }

                    completed = true;
                    return result;
                }
                finally
                {
                    if (!completed)
                    {
                        ((IDisposable)this).Dispose();
                    }
                }
            }

            /// <summary>
            /// Tests the series against the specialised types in a fixed order and takes the first
            /// match; a type derived from an earlier one would be caught by the earlier test. A
            /// series matching none falls through to GetDataPoints, so series must be non-null by
            /// the time Start runs. Each branch sets its negative state before the first Advance so
            /// that Dispose can find the enumerator if Advance throws.
            /// </summary>
            private bool Start()
            {
                if (series is HiloSeries hiloSeries)
                {
                    hiloEnumerator = hiloSeries.GetHiloDataPoints().GetEnumerator();
                    state = -3;
                    return AdvanceHilo();
                }

                if (series is RangeBarSeries rangeBarSeries)
                {
                    rangeEnumerator = rangeBarSeries.GetRangeDataPoints().GetEnumerator();
                    state = -4;
                    return AdvanceRangeBar();
                }

                if (series is BoxPlotSeries boxPlotSeries)
                {
                    boxPlotEnumerator = boxPlotSeries.GetBoxPlotDataPoints().GetEnumerator();
                    state = -5;
                    return AdvanceBoxPlot();
                }

                if (series is AreaRangeSeries areaRangeSeries)
                {
                    // Area range reuses rangeEnumerator, the same field range bars use; only one
                    // branch runs per instance, and the distinct state -6 tells Dispose which
                    // helper to call.
                    rangeEnumerator = areaRangeSeries.GetAreaRangeDataPoints().GetEnumerator();
                    state = -6;
                    return AdvanceAreaRange();
                }

                // Kept in a field rather than a pattern variable because cases 9 and 10 and
                // YieldErrorBarHigh read its ErrorMode on later calls.
                errorBarSeries = series as ErrorBarSeries;
                if (errorBarSeries != null)
                {
                    errorBarEnumerator = errorBarSeries.GetErrorBarDataPoints().GetEnumerator();
                    state = -7;
                    return AdvanceErrorBar();
                }

                if (series is FinancialSeries financialSeries)
                {
                    financialEnumerator = financialSeries.GetFinancialPoints().GetEnumerator();
                    state = -8;
                    return AdvanceFinancial();
                }

                cartesianEnumerator = series.GetDataPoints().GetEnumerator();
                state = -9;
                return AdvanceDataPoint();
            }

            /// <summary>
            /// Yields the second deconstructed component first and keeps the first in pendingX for
            /// state 1; the outer two components are ignored. At the end it disposes and nulls the
            /// enumerator, and the helper leaves state at -1, so further MoveNext calls return
            /// false.
            /// </summary>
            private bool AdvanceHilo()
            {
                if (hiloEnumerator.MoveNext())
                {
                    hiloEnumerator.Current.Deconstruct(out _, out double first, out double second, out _);
                    pendingX = first;
                    current = second;
                    state = 1;
                    return true;
                }

                DisposeHiloEnumerator();
                hiloEnumerator = null;
                return false;
            }

            /// <summary>
            /// Range bars yield in the opposite order from hilo: the first component now, the
            /// second via pendingX on the next call.
            /// </summary>
            private bool AdvanceRangeBar()
            {
                if (rangeEnumerator.MoveNext())
                {
                    rangeEnumerator.Current.Deconstruct(out _, out double first, out double second);
                    pendingX = second;
                    current = first;
                    state = 3;
                    return true;
                }

                DisposeRangeEnumerator();
                rangeEnumerator = null;
                return false;
            }

            /// <summary>
            /// Stores the whole point because Max is read on the following call.
            /// </summary>
            private bool AdvanceBoxPlot()
            {
                if (boxPlotEnumerator.MoveNext())
                {
                    boxPlotCurrent = boxPlotEnumerator.Current;
                    current = boxPlotCurrent.Min;
                    state = 5;
                    return true;
                }

                DisposeBoxPlotEnumerator();
                boxPlotEnumerator = null;
                return false;
            }

            private bool AdvanceAreaRange()
            {
                if (rangeEnumerator.MoveNext())
                {
                    rangeEnumerator.Current.Deconstruct(out _, out double first, out double second);
                    pendingX = second;
                    current = first;
                    state = 7;
                    return true;
                }

                DisposeAreaRangeEnumerator();
                rangeEnumerator = null;
                return false;
            }

            /// <summary>
            /// Yields Value at once and stores the point so the low and high offsets can be applied
            /// on later calls.
            /// </summary>
            private bool AdvanceErrorBar()
            {
                if (errorBarEnumerator.MoveNext())
                {
                    errorBarCurrent = errorBarEnumerator.Current;
                    current = errorBarCurrent.Value;
                    state = 9;
                    return true;
                }

                DisposeErrorBarEnumerator();
                errorBarEnumerator = null;
                return false;
            }

            /// <summary>
            /// Reached from state 9 when Low is off and from state 10. If High is off too, it moves
            /// straight to the next point, so a point with neither flag yields only its Value.
            /// </summary>
            private bool YieldErrorBarHigh()
            {
                if ((errorBarSeries.ErrorMode & ErrorBarMode.High) == ErrorBarMode.High)
                {
                    current = errorBarCurrent.Value + errorBarCurrent.HighError;
                    state = 11;
                    return true;
                }

                errorBarCurrent = default(ErrorBarDataPoint);
                return AdvanceErrorBar();
            }

            private bool AdvanceFinancial()
            {
                if (financialEnumerator.MoveNext())
                {
                    financialCurrent = financialEnumerator.Current;
                    current = financialCurrent.Low;
                    state = 12;
                    return true;
                }

                DisposeFinancialEnumerator();
                financialEnumerator = null;
                return false;
            }

            /// <summary>
            /// Yields the second deconstructed component of each plain data point, one value per
            /// point.
            /// </summary>
            private bool AdvanceDataPoint()
            {
                if (cartesianEnumerator.MoveNext())
                {
                    cartesianEnumerator.Current.Deconstruct(out _, out double value);
                    current = value;
                    state = 14;
                    return true;
                }

                DisposeDataPointEnumerator();
                cartesianEnumerator = null;
                return false;
            }

            /// <summary>
            /// Every Dispose helper sets state -1 before disposing, so a MoveNext after disposal
            /// returns false; the caller nulls the field.
            /// </summary>
            private void DisposeHiloEnumerator()
            {
                state = -1;
                if (hiloEnumerator != null)
                {
                    hiloEnumerator.Dispose();
                }
            }

            private void DisposeRangeEnumerator()
            {
                state = -1;
                if (rangeEnumerator != null)
                {
                    rangeEnumerator.Dispose();
                }
            }

            private void DisposeBoxPlotEnumerator()
            {
                state = -1;
                if (boxPlotEnumerator != null)
                {
                    boxPlotEnumerator.Dispose();
                }
            }

            private void DisposeAreaRangeEnumerator()
            {
                state = -1;
                if (rangeEnumerator != null)
                {
                    rangeEnumerator.Dispose();
                }
            }

            private void DisposeErrorBarEnumerator()
            {
                state = -1;
                if (errorBarEnumerator != null)
                {
                    errorBarEnumerator.Dispose();
                }
            }

            private void DisposeFinancialEnumerator()
            {
                state = -1;
                if (financialEnumerator != null)
                {
                    financialEnumerator.Dispose();
                }
            }

            private void DisposeDataPointEnumerator()
            {
                state = -1;
                if (cartesianEnumerator != null)
                {
                    cartesianEnumerator.Dispose();
                }
            }

            /// <summary>
            /// Returns the last stored value; Dispose does not reset it.
            /// </summary>
            double IEnumerator<double>.Current
            {
                get
                {
                    return current;
                }
            }

            /// <summary>
            /// A new pass needs a new call to GetEnumerator.
            /// </summary>
            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }

            object IEnumerator.Current
            {
                get
                {
                    return current;
                }
            }

            /// <summary>
            /// Hands out this same object only when state is -2, the value Dispose leaves, and the
            /// caller is on the thread recorded in initialThreadId. Otherwise it creates a new
            /// instance in state 0, so parallel or repeated enumerations never share state. Either
            /// way the series is copied from Source, and Start reads it on the first MoveNext.
            /// </summary>
            IEnumerator<double> IEnumerable<double>.GetEnumerator()
            {
                SeriesPointEnumerator enumerator;
                if (state == -2 && initialThreadId == Environment.CurrentManagedThreadId)
                {
                    state = 0;
                    enumerator = this;
                }
                else
                {
                    enumerator = new SeriesPointEnumerator(0);
                }

                enumerator.series = Source;
                return enumerator;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<double>)this).GetEnumerator();
            }
        }

        private enum AxisKind
        {
            Primary,
            Secondary,
            Tertiary
        }

        /// <summary>
        /// Bundles mutable accumulators for computing axis bounds. LayoutKind.Auto lets the runtime
        /// reorder the fields, so nothing may depend on their order or memory layout. As a struct
        /// it is copied on assignment, but reusableCategoryMap and categories still refer to the
        /// same collections in every copy.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct BoundsBuilder
        {
            public CartesianChart Owner;

            public bool hasExplicitPrimaryYBounds;

            public double minY;

            public double maxY;

            public bool hasDataY;

            public double minX;

            public double maxX;

            public bool hasCategoryMap;

            public Dictionary<object, int> reusableCategoryMap;

            public List<object> categories;

            public bool useContinuousHorizontalAxis;

            public bool hasDataX;

            public bool hasVirtualGeneratedIndexCategories;
        }
    }
}
