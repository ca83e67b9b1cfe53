/*
 * A numeric chart axis that computes a padded, step-aligned visible range and keeps track of scale
 * breaks, which are numeric ranges removed from the axis. Breaks come from ScaleBreaksSource when
 * it is set, otherwise from the axis's own ScaleBreaks list. GetNiceRange subtracts the clipped,
 * merged breaks from the span before it picks a step. The axis subscribes to the effective
 * collection's CollectionChanged and to each break's PropertyChanged; a change from either clears
 * the sorted-break cache, invalidates the visual and calls NotifyAxisChanged. Attaching, detaching
 * and replacing ScaleBreaksSource all re-run RefreshScaleBreakSubscriptions so these handlers
 * follow the current collection.
 */
using Avalonia;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Avalonia.Collections;
using Avalonia.VisualTree;
using System.Linq;
using System.Collections;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// An axis that displays numbers
    /// </summary>
    public class NumericalAxis : ChartAxis
    {
        /// <summary>
        /// Counts how many times each break is observed. The PropertyChanged handler is attached
        /// only on the first observation and removed only when the count falls back to zero, so a
        /// break listed twice is neither double-subscribed nor dropped while one copy remains.
        /// </summary>
        readonly Dictionary<ScaleBreak, int> scaleBreakObservationCounts = new();
        /// <summary>
        /// Backs the public ScaleBreaks list and is used only while ScaleBreaksSource is null.
        /// </summary>
        readonly AvaloniaList<ScaleBreak> localScaleBreaks = new();
        /// <summary>
        /// Sorted copy of the effective breaks. It is reused only while hasCachedSortedScaleBreaks
        /// is true; every change handler, attach, detach and source change clears that flag.
        /// </summary>
        List<ScaleBreak>? cachedSortedScaleBreaks;
        bool hasCachedSortedScaleBreaks;
        /// <summary>
        /// Collection currently observed, compared by reference so that refreshing with an
        /// unchanged source does nothing.
        /// </summary>
        IList<ScaleBreak>? observedScaleBreaksSource;
        /// <summary>
        /// The observed collection seen as INotifyCollectionChanged, kept so its handler can be
        /// removed later; it stays null when the source raises no notifications.
        /// </summary>
        INotifyCollectionChanged? observedScaleBreaksNotifier;
        /// <summary>
        /// These two flags, together with ScaleBreaksSource, decide ShouldObserveScaleBreaks:
        /// attaching sets both, while detaching clears only the second.
        /// </summary>
        bool isAttachedToVisualTree;
        bool isAttachedOwnObservationActive;

        /// <summary>
        /// True whenever the effective collection has any item, even if clipping to the range later
        /// discards every break.
        /// </summary>
        internal bool HasEffectiveScaleBreaks => EffectiveScaleBreaks.Count > 0;
        static NumericalAxis()
        {
            // Redraws when the range, the steps or the source object changes; edits inside a break
            // collection reach InvalidateVisual through the change handlers instead.
            AffectsRender<NumericalAxis>(MinimumProperty, MaximumProperty, MajorStepProperty, MinorStepProperty, ScaleBreaksSourceProperty);
        }

        /// <summary>
        /// Identifies the Minimum Property.
        /// </summary>
        public static readonly StyledProperty<double?> MinimumProperty =
        AvaloniaProperty.Register<NumericalAxis, double?>(nameof(Minimum), defaultValue: null);

        /// <summary>
        /// Identifies the Maximum Property.
        /// </summary>
        public static readonly StyledProperty<double?> MaximumProperty =
        AvaloniaProperty.Register<NumericalAxis, double?>(nameof(Maximum), defaultValue: null);


        /// <summary>
        /// Identifies the MajorStep Property.
        /// </summary>
        public static readonly StyledProperty<double?> MajorStepProperty =
        AvaloniaProperty.Register<NumericalAxis, double?>(nameof(MajorStep), defaultValue: null);


        /// <summary>
        /// Identifies the MinorStep Property.
        /// </summary>
        public static readonly StyledProperty<double?> MinorStepProperty =
        AvaloniaProperty.Register<NumericalAxis, double?>(nameof(MinorStep), defaultValue: null);

        /// <summary>
        /// Identifies the ScaleBreaks Property.
        /// </summary>
        public static readonly DirectProperty<NumericalAxis, AvaloniaList<ScaleBreak>> ScaleBreaksProperty =
            AvaloniaProperty.RegisterDirect<NumericalAxis, AvaloniaList<ScaleBreak>>(
                nameof(ScaleBreaks),
                o => o.ScaleBreaks);

        /// <summary>
        /// Identifies the optional backing source used to resolve scale breaks at draw time.
        /// </summary>
        public static readonly StyledProperty<IList<ScaleBreak>?> ScaleBreaksSourceProperty =
            AvaloniaProperty.Register<NumericalAxis, IList<ScaleBreak>?>(
                nameof(ScaleBreaksSource),
                defaultValue: null);

        public NumericalAxis()
        {
            // ScaleBreaksSource is still null here, so this subscribes to the local list and its
            // items.
            RefreshScaleBreakSubscriptions();
        }

        /// <summary>
        /// Gets or sets the axis minimum.
        /// </summary>
        /// <value>The axis minimum.</value>
        /// The value can also be set after initialization.
        /// If the axis minimum is not set the axis will automatically
        /// calculate the value so all the values in all charts are in range.
        public double? Minimum
        {
            get { return GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the axis maximum.
        /// </summary>
        /// <value>The axis maximum.</value>
        /// The value can also be set after initialization.
        /// If the axis maximum is not set the axis will automatically
        /// calculate the value so all the values in all charts are in range.
        public double? Maximum
        {
            get { return GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the interval between the major intervals on the axis.
        /// </summary>
        /// <value>The interval between the major intervals on the axis.</value>
        public double? MajorStep
        {
            get { return GetValue(MajorStepProperty); }
            set { SetValue(MajorStepProperty, value); }
        }

        /// <summary>
        /// Gets or sets the interval between minor intervals on the axis.
        /// </summary>
        /// <value>The interval between minor intervals on the axis.</value>
        public double? MinorStep
        {
            get { return GetValue(MinorStepProperty); }
            set { SetValue(MinorStepProperty, value); }
        }

        /// <summary>
        /// Gets the list of scale breaks.
        /// </summary>
        /// <value>The scale breaks.</value>
        public AvaloniaList<ScaleBreak> ScaleBreaks => localScaleBreaks;

        /// <summary>
        /// Gets or sets an optional shared collection backing scale breaks.
        /// </summary>
        public IList<ScaleBreak>? ScaleBreaksSource
        {
            get => GetValue(ScaleBreaksSourceProperty);
            set => SetValue(ScaleBreaksSourceProperty, value);
        }

        /// <summary>
        /// A shared source replaces the local list entirely; the two are never merged.
        /// </summary>
        IList<ScaleBreak> EffectiveScaleBreaks => ScaleBreaksSource ?? (IList<ScaleBreak>)localScaleBreaks;

        /// <summary>
        /// Rounds range/targetSteps up to 1, 2, 5 or 10 times a power of ten. Example: range 87
        /// with 5 steps gives a rough step of 17.4, an exponent of 10 and a fraction of 1.74, which
        /// is above 1 and so yields 20. A range of zero or less returns 1.
        /// </summary>
        public static double CalculateNiceStep(double range, int targetSteps = 5)
        {
            if (range <= 0) return 1;

            double roughStep = range / targetSteps;
            // This is the power of ten at or below roughStep, so fraction falls in [1, 10).
            double exponent = Math.Pow(10, Math.Floor(Math.Log10(roughStep)));
            double fraction = roughStep / exponent;

            double niceFraction;
            if (fraction > 5)
                niceFraction = 10 * exponent;
            else if (fraction > 2)
                niceFraction = 5 * exponent;
            else if (fraction > 1)
                niceFraction = 2 * exponent;
            else
                niceFraction = exponent;

            return niceFraction;
        }

        /// <summary>
        /// Example with natural bounds 3 and 47, no explicit values and no breaks: padding is 4.4,
        /// so the minimum becomes max(0, -1.4) = 0 and the maximum 51.4. The nice step for 51.4 is
        /// 20, and snapping gives (0, 60, 20).
        /// </summary>
        internal (double VisibleMinimum, double VisibleMaximum, double MajorStep) GetNiceRange(double naturalMinimum, double naturalMaximum)
        {
            // A non-finite minimum becomes 0, and a non-finite maximum becomes that minimum plus
            // 1.
            if (!double.IsFinite(naturalMinimum))
                naturalMinimum = 0;

            if (!double.IsFinite(naturalMaximum))
                naturalMaximum = naturalMinimum + 1;

            // Reversed natural bounds are swapped so the padding below starts from a non-negative
            // span.
            if (naturalMaximum < naturalMinimum)
                (naturalMinimum, naturalMaximum) = (naturalMaximum, naturalMinimum);

            double minimum = Minimum ?? naturalMinimum;
            double maximum = Maximum ?? naturalMaximum;

            if (Minimum is null || Maximum is null)
            {
                // Ten percent of the span, measured after any explicit bound has been applied, is
                // added only on the sides left automatic.
                double fallbackPadding = (maximum - minimum) * 0.1;
                if (Minimum is null)
                {
                    if (minimum > 0)
                        minimum = Math.Max(0, minimum - fallbackPadding);
                    else
                        minimum -= fallbackPadding;
                }

                if (Maximum is null)
                {
                    if (maximum < 0)
                        maximum = Math.Min(0, maximum + fallbackPadding);
                    else
                        maximum += fallbackPadding;
                }
            }

            double effectiveRange = maximum - minimum;

            // The lengths of the clipped, merged breaks are removed from the span, so the step
            // reflects only the visible part of the range.
            if (HasEffectiveScaleBreaks)
            {
                foreach (var scaleBreak in GetEffectiveScaleBreaks(minimum, maximum))
                    effectiveRange -= scaleBreak.End - scaleBreak.Start;

                // If the breaks cover the whole span, the full span is used instead, so the step
                // is not derived from zero.
                if (effectiveRange <= double.Epsilon)
                    effectiveRange = maximum - minimum;
            }

            // An explicit MajorStep is used only when it is finite and positive.
            double majorStep = MajorStep is double explicitStep && double.IsFinite(explicitStep) && explicitStep > 0
                ? explicitStep
                : CalculateNiceStep(effectiveRange);

            // Keeps the snapping below from dividing by zero or by a non-finite step.
            if (!double.IsFinite(majorStep) || majorStep <= 0)
                majorStep = 1;

            // Only automatic bounds are snapped outward to multiples of the step; explicit bounds
            // are returned exactly as set.
            if (Minimum is null)
                minimum = Math.Floor(minimum / majorStep) * majorStep;

            if (Maximum is null)
                maximum = Math.Ceiling(maximum / majorStep) * majorStep;

            return (minimum, maximum, majorStep);
        }

        /// <summary>
        /// Returns the effective breaks ordered by Start. Callers receive the cached list itself. A
        /// source that raises no collection notifications is copied and re-sorted on every call.
        /// </summary>
        internal List<ScaleBreak> GetSortedScaleBreaks()
        {
            var source = EffectiveScaleBreaks;

            // A shared source after detaching is the case in which ShouldObserveScaleBreaks is
            // false and no handlers are attached. No change would then clear the cache, so a fresh
            // sorted copy is built on each call.
            if (ScaleBreaksSource is not null && isAttachedToVisualTree && !isAttachedOwnObservationActive)
            {
                var unstableSortedScaleBreaks = new List<ScaleBreak>(source);
                // List.Sort is not stable, but breaks with equal Start merge the same way in
                // either order.
                unstableSortedScaleBreaks.Sort((a, b) => a.Start.CompareTo(b.Start));
                return unstableSortedScaleBreaks;
            }

            if (hasCachedSortedScaleBreaks && cachedSortedScaleBreaks != null && source is INotifyCollectionChanged)
                return cachedSortedScaleBreaks;

            cachedSortedScaleBreaks = new List<ScaleBreak>(source);
            cachedSortedScaleBreaks.Sort((a, b) => a.Start.CompareTo(b.Start));
            hasCachedSortedScaleBreaks = true;
            return cachedSortedScaleBreaks;
        }

        internal List<EffectiveScaleBreak> GetEffectiveScaleBreaks(double minimum, double maximum)
        {
            return GetEffectiveScaleBreaks(GetSortedScaleBreaks(), minimum, maximum);
        }

        /// <summary>
        /// For collections not yet sorted; OrderBy keeps the input order for equal starts.
        /// </summary>
        internal static List<EffectiveScaleBreak> GetOrderedEffectiveScaleBreaks(
            IEnumerable<ScaleBreak> scaleBreaks,
            double minimum,
            double maximum)
        {
            return GetEffectiveScaleBreaks(scaleBreaks.OrderBy(scaleBreak => scaleBreak.Start), minimum, maximum);
        }

        /// <summary>
        /// Requires input sorted by Start, because each break is compared only with the last merged
        /// one. Example: breaks [10,20], [15,30] and [40,50] over the range 0..45 give [10,30] and
        /// [40,45].
        /// </summary>
        private static List<EffectiveScaleBreak> GetEffectiveScaleBreaks(
            IEnumerable<ScaleBreak> scaleBreaks,
            double minimum,
            double maximum)
        {
            if (maximum < minimum)
                (minimum, maximum) = (maximum, minimum);

            var effectiveScaleBreaks = new List<EffectiveScaleBreak>();
            foreach (var scaleBreak in scaleBreaks)
            {
                // Empty or inverted breaks are skipped.
                if (scaleBreak.End <= scaleBreak.Start)
                    continue;

                double clippedStart = Math.Max(minimum, scaleBreak.Start);
                double clippedEnd = Math.Min(maximum, scaleBreak.End);
                // Breaks lying wholly outside the range are skipped.
                if (clippedEnd <= clippedStart)
                    continue;

                // The comparison is strict, so a break starting exactly at the previous end is
                // merged into it.
                if (effectiveScaleBreaks.Count == 0 || clippedStart > effectiveScaleBreaks[^1].End)
                {
                    effectiveScaleBreaks.Add(new EffectiveScaleBreak(clippedStart, clippedEnd));
                    continue;
                }

                var previous = effectiveScaleBreaks[^1];
                effectiveScaleBreaks[^1] = previous with { End = Math.Max(previous.End, clippedEnd) };
            }

            return effectiveScaleBreaks;
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == MinimumProperty ||
                change.Property == MaximumProperty ||
                change.Property == MajorStepProperty ||
                change.Property == MinorStepProperty)
            {
                NotifyAxisChanged();
            }
            else if (change.Property == ScaleBreaksSourceProperty)
            {
                // Subscribes to the new collection before the cache is cleared, so the next sort
                // reads the new source.
                RefreshScaleBreakSubscriptions();
                hasCachedSortedScaleBreaks = false;
                NotifyAxisChanged();
            }
        }

        /// <summary>
        /// Changes made while unobserved were not seen, so this re-subscribes and drops the cache.
        /// </summary>
        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            isAttachedToVisualTree = true;
            isAttachedOwnObservationActive = true;
            RefreshScaleBreakSubscriptions();
            hasCachedSortedScaleBreaks = false;
        }

        /// <summary>
        /// The local list stays observed, but a shared source is unsubscribed because
        /// ShouldObserveScaleBreaks becomes false.
        /// </summary>
        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromVisualTree(e);
            isAttachedOwnObservationActive = false;
            RefreshScaleBreakSubscriptions();
            hasCachedSortedScaleBreaks = false;
        }

        /// <summary>
        /// Unsubscribes before observing the new collection, so item counts start from zero. Item
        /// handlers are added even when the collection raises no notifications; in that case edits
        /// to a break are seen, but additions and removals are not.
        /// </summary>
        void RefreshScaleBreakSubscriptions()
        {
            var resolvedSource = EffectiveScaleBreaks;

            if (!ShouldObserveScaleBreaks)
            {
                UnsubscribeCurrentScaleBreaks();
                return;
            }

            if (ReferenceEquals(observedScaleBreaksSource, resolvedSource))
                return;

            UnsubscribeCurrentScaleBreaks();
            observedScaleBreaksSource = resolvedSource;
            ObserveScaleBreaks(resolvedSource);

            if (resolvedSource is INotifyCollectionChanged collectionChanged)
            {
                observedScaleBreaksNotifier = collectionChanged;
                collectionChanged.CollectionChanged += OnScaleBreaksCollectionChanged;
            }
        }

        bool ShouldObserveScaleBreaks => ScaleBreaksSource is null || !isAttachedToVisualTree || isAttachedOwnObservationActive;

        private void UnsubscribeCurrentScaleBreaks()
        {
            if (observedScaleBreaksNotifier is not null)
            {
                observedScaleBreaksNotifier.CollectionChanged -= OnScaleBreaksCollectionChanged;
                observedScaleBreaksNotifier = null;
            }

            observedScaleBreaksSource = null;
            ClearScaleBreakObservations();
        }

        private void OnScaleBreaksCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A Reset carries no old items, so item observations are rebuilt from the sender's
                // current contents.
                ClearScaleBreakObservations();

                if (sender is IEnumerable<ScaleBreak> resetScaleBreaks)
                    ObserveScaleBreaks(resetScaleBreaks);
            }

            // Replace and Move supply both lists; the old items are unobserved first and the new
            // ones observed, which leaves the count of a moved item unchanged.
            if (e.OldItems is not null)
            {
                foreach (ScaleBreak oldScaleBreak in e.OldItems)
                    UnobserveScaleBreak(oldScaleBreak);
            }

            if (e.NewItems is not null)
            {
                foreach (ScaleBreak newScaleBreak in e.NewItems)
                    ObserveScaleBreak(newScaleBreak);
            }

            hasCachedSortedScaleBreaks = false;
            InvalidateVisual();
            NotifyAxisChanged();
        }

        private void ObserveScaleBreaks(IEnumerable<ScaleBreak> scaleBreaks)
        {
            foreach (var scaleBreak in scaleBreaks)
                ObserveScaleBreak(scaleBreak);
        }

        /// <summary>
        /// Handlers are removed while the keys are enumerated, and the dictionary is cleared only
        /// after the loop ends.
        /// </summary>
        private void ClearScaleBreakObservations()
        {
            foreach (var observedScaleBreak in scaleBreakObservationCounts.Keys)
                observedScaleBreak.PropertyChanged -= OnObservedScaleBreakPropertyChanged;

            scaleBreakObservationCounts.Clear();
        }

        private void ObserveScaleBreak(ScaleBreak scaleBreak)
        {
            if (scaleBreakObservationCounts.TryGetValue(scaleBreak, out int count))
            {
                scaleBreakObservationCounts[scaleBreak] = count + 1;
                return;
            }

            scaleBreakObservationCounts[scaleBreak] = 1;
            scaleBreak.PropertyChanged += OnObservedScaleBreakPropertyChanged;
        }

        private void UnobserveScaleBreak(ScaleBreak scaleBreak)
        {
            if (!scaleBreakObservationCounts.TryGetValue(scaleBreak, out int count))
                return;

            if (count == 1)
            {
                scaleBreakObservationCounts.Remove(scaleBreak);
                scaleBreak.PropertyChanged -= OnObservedScaleBreakPropertyChanged;
            }
            else
            {
                scaleBreakObservationCounts[scaleBreak] = count - 1;
            }
        }

        /// <summary>
        /// Any property change, including Stroke, triggers the full refresh, not only changes to
        /// Start or End.
        /// </summary>
        private void OnObservedScaleBreakPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
        {
            hasCachedSortedScaleBreaks = false;
            InvalidateVisual();
            NotifyAxisChanged();
        }

        /// <summary>
        /// A clipped, merged range held as plain values, separate from the ScaleBreak objects.
        /// </summary>
        internal readonly record struct EffectiveScaleBreak(double Start, double End);
    }
}
