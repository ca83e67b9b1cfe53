/*
 * Draws a ternary plot, in which each item in ItemsSource supplies three numbers through APath,
 * BPath and CPath, and each item becomes a dot at the weighted average of the three triangle
 * corners. Getters for those paths are cached per item type. Changes to the paths or the source
 * clear the cache, and Render rebuilds it lazily. Collection-change handlers are moved when the
 * source changes, and added or removed when the base class attaches or detaches live
 * subscriptions. Data changes replay the animation, and the dot radius grows with
 * AnimationProgress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    public class TernaryChart : ChartBase
    {
        /// <summary>
        /// Item type the cached getters were built for; null forces a rebuild on the next rendered
        /// item.
        /// </summary>
        private Type? _propertyType;
        /// <summary>
        /// When a getter is null, GetNumericValue falls back to a per-call property lookup by name.
        /// </summary>
        private Func<object, double>? _getA;
        private Func<object, double>? _getB;
        private Func<object, double>? _getC;

        public static readonly StyledProperty<System.Collections.IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<TernaryChart, System.Collections.IEnumerable?>(nameof(ItemsSource));

        public static readonly StyledProperty<string?> APathProperty =
            AvaloniaProperty.Register<TernaryChart, string?>(nameof(APath));

        public static readonly StyledProperty<string?> BPathProperty =
            AvaloniaProperty.Register<TernaryChart, string?>(nameof(BPath));

        public static readonly StyledProperty<string?> CPathProperty =
            AvaloniaProperty.Register<TernaryChart, string?>(nameof(CPath));

        public static readonly StyledProperty<string?> ALabelProperty =
            AvaloniaProperty.Register<TernaryChart, string?>(nameof(ALabel));

        public static readonly StyledProperty<string?> BLabelProperty =
            AvaloniaProperty.Register<TernaryChart, string?>(nameof(BLabel));

        public static readonly StyledProperty<string?> CLabelProperty =
            AvaloniaProperty.Register<TernaryChart, string?>(nameof(CLabel));

        public static readonly StyledProperty<bool> ShowGridLinesProperty =
            AvaloniaProperty.Register<TernaryChart, bool>(nameof(ShowGridLines), true);

        public static readonly StyledProperty<double> DotSizeProperty =
            AvaloniaProperty.Register<TernaryChart, double>(nameof(DotSize), 5.0);

        static TernaryChart()
        {
            // Any change to these properties invalidates the visual, so Render runs again with the
            // new values.
            Visual.AffectsRender<TernaryChart>(ItemsSourceProperty, APathProperty, BPathProperty, CPathProperty, ShowGridLinesProperty, ALabelProperty, BLabelProperty, CLabelProperty, DotSizeProperty);

            ItemsSourceProperty.Changed.AddClassHandler<TernaryChart>((x, e) =>
            {
                x.OnItemsSourcePropertyChanged(e);
            });

            // Clearing the getters here stops a stale getter from reading the old property after
            // the path changes.
            APathProperty.Changed.AddClassHandler<TernaryChart>((x, _) =>
            {
                x.InvalidatePropertyAccessors();
            });

            BPathProperty.Changed.AddClassHandler<TernaryChart>((x, _) =>
            {
                x.InvalidatePropertyAccessors();
            });

            CPathProperty.Changed.AddClassHandler<TernaryChart>((x, _) =>
            {
                x.InvalidatePropertyAccessors();
            });
        }

        private void OnItemsSourcePropertyChanged(AvaloniaPropertyChangedEventArgs e)
        {
            // Passes the old and new source with the handler to the base subscription helper, so
            // only the current source raises redraws.
            UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, ItemsSource_CollectionChanged);
            // The new source may hold a different item type, so the cached getters cannot be
            // reused.
            InvalidatePropertyAccessors();
            ReplayAnimation();
        }

        private void ItemsSource_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ReplayAnimation();
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();
            // Null as the old value means this only subscribes to the current source.
            UpdateCollectionChangedSubscription(null, ItemsSource, ItemsSource_CollectionChanged);
            ReplayAnimation();
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            // Unsubscribes from the current source before the base class finishes detaching.
            UpdateCollectionChangedSubscription(ItemsSource, null, ItemsSource_CollectionChanged);
            base.OnLiveCollectionSubscriptionsDetached();
        }

        public System.Collections.IEnumerable? ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string? APath
        {
            get => GetValue(APathProperty);
            set => SetValue(APathProperty, value);
        }

        public string? BPath
        {
            get => GetValue(BPathProperty);
            set => SetValue(BPathProperty, value);
        }

        public string? CPath
        {
            get => GetValue(CPathProperty);
            set => SetValue(CPathProperty, value);
        }

        public string? ALabel
        {
            get => GetValue(ALabelProperty);
            set => SetValue(ALabelProperty, value);
        }

        public string? BLabel
        {
            get => GetValue(BLabelProperty);
            set => SetValue(BLabelProperty, value);
        }

        public string? CLabel
        {
            get => GetValue(CLabelProperty);
            set => SetValue(CLabelProperty, value);
        }

        public bool ShowGridLines
        {
            get => GetValue(ShowGridLinesProperty);
            set => SetValue(ShowGridLinesProperty, value);
        }

        public double DotSize
        {
            get => GetValue(DotSizeProperty);
            set => SetValue(DotSizeProperty, value);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new TernaryChartAutomationPeer(this);
        }

        public override void Render(DrawingContext context)
        {
            base.Render(context);

            var bounds = new Rect(Bounds.Size);
            // A zero or negative size draws nothing at all, including the title.
            if (bounds.Width <= 0 || bounds.Height <= 0) return;

            double titleHeight = MeasureTitleHeight();

            if (!string.IsNullOrEmpty(Title))
                DrawTitle(context, bounds);

            // Side length is the smaller of the width and the height left after the title and a 20
            // px margin, times 0.9; for example, 400x300 with a 20 px title gives min(400, 260) *
            // 0.9 = 234.
            var size = Math.Min(bounds.Width, bounds.Height - titleHeight - 20) * 0.9;
            var centerX = bounds.Width / 2;
            // Nudge content down into the region below the title.
            var centerY = (bounds.Height + titleHeight) / 2 + size * 0.1;

            // Equilateral triangle with side size around (centerX, centerY). A sits the
            // circumradius size/√3 above, and B and C sit the inradius size/(2√3) below and
            // ±size/2 sideways; with size 234, A is about 135 px up and B and C about 68 px down.
            var pA = new Point(centerX, centerY - size / Math.Sqrt(3));
            var pB = new Point(centerX - size / 2, centerY + size / (2 * Math.Sqrt(3)));
            var pC = new Point(centerX + size / 2, centerY + size / (2 * Math.Sqrt(3)));

            var axisPen = PenCache.GetPen(GetTextBrush(), 1, null,
                PenLineCap.Flat, PenLineJoin.Miter);

            context.DrawLine(axisPen, pA, pB);
            context.DrawLine(axisPen, pB, pC);
            context.DrawLine(axisPen, pC, pA);

            var bodyFont = CachedBoldTypeface;
            var textBrush = GetTextBrush();

            // Labels fall back to "A", "B" and "C". Each offset pushes the text outward from its
            // vertex, and DrawLabel centres the text on that shifted point.
            DrawLabel(context, ALabel ?? "A", pA, new Point(0, -15), bodyFont, textBrush);
            DrawLabel(context, BLabel ?? "B", pB, new Point(-15, 10), bodyFont, textBrush);
            DrawLabel(context, CLabel ?? "C", pC, new Point(15, 10), bodyFont, textBrush);

            if (ShowGridLines)
            {
                var gridPen = PenCache.GetPen(Brushes.Gray, 0.5, null,
                    PenLineCap.Flat, PenLineJoin.Miter);
                // The loop steps by 0.2 while i stays below 1.0, drawing one line parallel to each
                // side per step.
                for (double i = 0.2; i < 1.0; i += 0.2)
                {
                    // These points lie a fraction i of the way from B and from C toward A, so the
                    // segment is parallel to BC and marks the level where the A share equals i;
                    // the next two pairs do the same for B and C.
                    var p1 = GetPointOnLine(pB, pA, i);
                    var p2 = GetPointOnLine(pC, pA, i);
                    context.DrawLine(gridPen, p1, p2);

                    var p1b = GetPointOnLine(pA, pB, i);
                    var p2b = GetPointOnLine(pC, pB, i);
                    context.DrawLine(gridPen, p1b, p2b);

                    var p1c = GetPointOnLine(pA, pC, i);
                    var p2c = GetPointOnLine(pB, pC, i);
                    context.DrawLine(gridPen, p1c, p2c);
                }
            }

            // Without a source, the triangle, labels and grid are still drawn.
            if (ItemsSource == null) return;

            int index = 0;
            foreach (var item in ItemsSource)
            {
                // Getters are rebuilt only when the item type differs from the previous item's, so
                // a source that alternates types rebuilds them repeatedly.
                EnsurePropertyAccessors(item);
                double a = GetNumericValue(item, APath, _getA);
                double b = GetNumericValue(item, BPath, _getB);
                double c = GetNumericValue(item, CPath, _getC);

                double sum = a + b + c;
                // A zero sum cannot be normalized, whether from all-zero values, null items or
                // values that cancel. Such items are skipped without advancing index, so series
                // colours stay consecutive among the drawn dots.
                if (sum == 0) continue;

                // The three fractions sum to 1, so only the proportions matter: (2, 1, 1) and (4,
                // 2, 2) land on the same spot.
                double fa = a / sum;
                double fb = b / sum;
                double fc = c / sum;

                // Barycentric placement: with fractions 0.5, 0.25, 0.25 the dot lies halfway
                // between A and the midpoint of BC.
                var p = new Point(
                    (fa * pA.X + fb * pB.X + fc * pC.X),
                    (fa * pA.Y + fb * pB.Y + fc * pC.Y));

                var brush = GetSeriesBrush(index);
                // Radius starts small and reaches DotSize as AnimationProgress advances;
                // ReplayAnimation restarts this growth.
                double r = DotSize * AnimationProgress;
                context.DrawEllipse(brush, null, p, r, r);
                index++;
            }
        }

        private void InvalidatePropertyAccessors()
        {
            _propertyType = null;
            // Together with a null type, this forces EnsurePropertyAccessors to rebuild on the
            // next Render.
            _getA = _getB = _getC = null;
        }

        private void EnsurePropertyAccessors(object item)
        {
            // A null item leaves the cache untouched, and GetNumericValue returns 0 for it, so it
            // is skipped.
            if (item == null) return;
            var t = item.GetType();
            if (_propertyType == t) return;

            _propertyType = t;
            // A null path becomes an empty string here, but GetNumericValue returns 0 for an empty
            // path before it ever uses the getter.
            _getA = PropertyAccessor.CreateGetter<double>(t, APath ?? string.Empty);
            _getB = PropertyAccessor.CreateGetter<double>(t, BPath ?? string.Empty);
            _getC = PropertyAccessor.CreateGetter<double>(t, CPath ?? string.Empty);
        }

        private void DrawLabel(DrawingContext context, string text, Point vertex, Point offset, Typeface typeface, IBrush textBrush)
        {
            var ft = FormattedTextCache.GetFormattedText(text, 12, textBrush, typeface);
            // Subtracting half the text's width and height centres it on vertex plus offset.
            context.DrawText(ft, new Point(vertex.X + offset.X - ft.Width / 2, vertex.Y + offset.Y - ft.Height / 2));
        }

        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            var typeface = CachedBoldTypeface;
            FormattedText ft = FormattedTextCache.GetFormattedText(Title!, 14, GetTextBrush(), typeface);
            // Centred horizontally, 5 px from the top. The null-forgiving Title! relies on Render
            // calling this only when Title is non-empty.
            context.DrawText(ft, new Point((bounds.Width - ft.Width) / 2, 5));
        }

        private Point GetPointOnLine(Point p1, Point p2, double fraction)
        {
            // Linear interpolation: fraction 0 yields p1, 1 yields p2, and 0.4 yields the point
            // 40% of the way along.
            return new Point(
                p1.X + (p2.X - p1.X) * fraction,
                p1.Y + (p2.Y - p1.Y) * fraction);
        }

        private double GetNumericValue(object? item, string? propertyName, Func<object, double>? getter)
        {
            if (item is null)
                return 0;

            // This check comes before the getter, so an empty path always reads as 0.
            if (string.IsNullOrEmpty(propertyName))
                return 0;

            // Getter failures go through InvokeOrDefault with a message naming the item type and a
            // default of 0.
            if (getter != null)
                return PropertyAccessor.InvokeOrDefault<double>(
                    getter,
                    item,
                    $"reading ternary value from '{item.GetType().Name}'",
                    0);

            // Fallback when there is no getter: the value is read as an object, and common numeric
            // boxes are unboxed directly.
            object? val = PropertyAccessor.GetPropertyValue<object>(item, propertyName);
            if (val == null) return 0;
            if (val is double d) return d;
            if (val is int i) return i;
            if (val is float f) return f;
            if (val is decimal m) return (double)m;
            if (val is long l) return l;
            if (val is short s) return s;
            if (val is byte b) return b;
            // Any other type goes to the shared converter with a default of 0.
            return ConvertToDouble(val);
        }

        private static double ConvertToDouble(object value)
        {
            return PropertyAccessor.ConvertToDoubleOrDefault(
                value,
                $"converting ternary value from '{value.GetType().Name}'",
                0);
        }

        // Theme-aware default: black in light mode, light gray in dark mode
        // for contrast against the dark background.
        private IBrush GetTextBrush()
        {
            return IsDarkMode() ? Brushes.LightGray : Brushes.Black;
        }
	}
}
