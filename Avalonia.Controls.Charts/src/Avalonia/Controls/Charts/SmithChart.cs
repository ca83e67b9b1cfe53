/*
 * Plots normalised impedance points on a Smith chart by mapping each item's resistance and
 * reactance, read through property paths, to a reflection coefficient inside a unit circle.
 * Changing ItemsSource moves the collection-changed subscription to the new collection and replays
 * the animation, as does any change inside an observable collection. The live-subscription hooks
 * add or remove that subscription for the current ItemsSource. Render draws the title, then a grid
 * of constant-resistance circles and reactance arcs clipped to the outer circle, then the points
 * joined by a line. Animation progress sets the opacity of the line and dots and the dot size.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Avalonia.Automation.Peers;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// A chart control that displays a Smith Chart (normalized impedance/admittance plot).
    /// </summary>
    public class SmithChart : ChartBase
    {
        /// <summary>
        /// Each item supplies one plotted point; the collection is re-enumerated on every render.
        /// </summary>
        public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<SmithChart, IEnumerable?>(nameof(ItemsSource));

        /// <summary>
        /// Property path read from each item as the normalised resistance.
        /// </summary>
        public static readonly StyledProperty<string?> ResistancePathProperty =
            AvaloniaProperty.Register<SmithChart, string?>(nameof(ResistancePath));

        /// <summary>
        /// Property path read from each item as the normalised reactance.
        /// </summary>
        public static readonly StyledProperty<string?> ReactancePathProperty =
            AvaloniaProperty.Register<SmithChart, string?>(nameof(ReactancePath));

        public static readonly StyledProperty<double> StrokeThicknessProperty =
            AvaloniaProperty.Register<SmithChart, double>(nameof(StrokeThickness), 2);

        static SmithChart()
        {
            Visual.AffectsRender<SmithChart>(
                ItemsSourceProperty,
                ResistancePathProperty,
                ReactancePathProperty,
                StrokeThicknessProperty);

            // Runs for every change of ItemsSource on any SmithChart instance.
            ItemsSourceProperty.Changed.AddClassHandler<SmithChart>(static (x, e) =>
            {
                x.OnItemsSourceChanged(e);
            });
        }

        /// <summary>
        /// Unsubscribes the old collection when it is observable and subscribes the new one when it
        /// is observable.
        /// </summary>
        private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
        {
            UpdateCollectionChangedSubscription(
                e.OldValue as INotifyCollectionChanged,
                e.NewValue as INotifyCollectionChanged,
                OnItemsSourceChangedHandler);
            ReplayAnimation();
        }

        private void OnItemsSourceChangedHandler(object? sender, NotifyCollectionChangedEventArgs e)
        {
            ReplayAnimation();
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();
            UpdateCollectionChangedSubscription(null, ItemsSource as INotifyCollectionChanged, OnItemsSourceChangedHandler);
            ReplayAnimation();
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            // Unsubscribes whatever ItemsSource is current, mirroring the attach hook.
            UpdateCollectionChangedSubscription(ItemsSource as INotifyCollectionChanged, null, OnItemsSourceChangedHandler);
            base.OnLiveCollectionSubscriptionsDetached();
        }

        public IEnumerable? ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string? ResistancePath
        {
            get => GetValue(ResistancePathProperty);
            set => SetValue(ResistancePathProperty, value);
        }

        public string? ReactancePath
        {
            get => GetValue(ReactancePathProperty);
            set => SetValue(ReactancePathProperty, value);
        }

        public double StrokeThickness
        {
            get => GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new SmithChartAutomationPeer(this);
        }

        public override void Render(DrawingContext context)
        {
            base.Render(context);

            var bounds = new Rect(Bounds.Size);
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;

            // A 20-pixel margin on each side, with the centre shifted 10 pixels down to clear the
            // title. A 300x200 control gives radius 80 and centre (150, 110).
            var radius = (System.Math.Min(bounds.Width, bounds.Height) - 40) / 2;
            var center = new Point(bounds.Width / 2, bounds.Height / 2 + 10);

            if (!string.IsNullOrEmpty(Title))
            {
                var titleText = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), CachedBoldTypeface);
                context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 5));
            }

            DrawSmithGrid(context, center, radius);
            DrawPlot(context, center, radius);
        }

        private void DrawSmithGrid(DrawingContext context, Point center, double radius)
        {
            var bgPen = PenCache.GetPen(Brushes.LightGray, 0.5, null, PenLineCap.Flat, PenLineJoin.Miter);
            var gridPen = PenCache.GetPen(Brushes.Gray, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
            var labelBrush = GetEffectiveLabelForeground();

            // Draw outer boundary
            context.DrawEllipse(null, gridPen, center, radius, radius);

            // Draw horizontal resistance axis
            context.DrawLine(gridPen, new Point(center.X - radius, center.Y), new Point(center.X + radius, center.Y));

            // Each resistance circle has centre r/(r+1) and radius 1/(r+1), so all of them touch
            // the right edge at 1. For r = 1 the centre is 0.5 and the radius is 0.5.
            double[] resistanceValues = { 0.2, 0.5, 1, 2, 5 };
            foreach (var r in resistanceValues)
            {
                // Center of resistance circle is at (r/(r+1), 0)
                // Radius is 1/(r+1)
                double cx = r / (r + 1.0);
                double rad = 1.0 / (r + 1.0);

                Point circleCenter = new Point(center.X + cx * radius, center.Y);
                double circleRadius = rad * radius;

                context.DrawEllipse(null, bgPen, circleCenter, circleRadius, circleRadius);

                // Label it
                var text = FormattedTextCache.GetFormattedText(r.ToString("0.##"), 10, labelBrush, CachedTypeface);
                // The left edge of a resistance circle is at (r-1)/(r+1); for r = 1 that is the
                // chart centre, and the label sits just above and right of it.
                var textPos = new Point(center.X + ((r - 1.0) / (r + 1.0)) * radius, center.Y);
                context.DrawText(text, new Point(textPos.X + 2, textPos.Y - text.Height - 2));
            }

            // Draw reactance arcs
            double[] reactanceValues = { 0.2, 0.5, 1, 2, 5 };

            // A rounded rectangle whose corner radius is half its size is a circle, so the full
            // reactance circles show only as arcs inside the chart.
            using (context.PushClip(new RoundedRect(new Rect(center.X - radius, center.Y - radius, radius * 2, radius * 2), radius)))
            {
                foreach (var x in reactanceValues)
                {
                    // Each value is drawn for both signs: positive reactance curves above the axis
                    // and negative below, because screen y is subtracted.
                    DrawReactanceArcs(context, bgPen, center, radius, x);
                    DrawReactanceLabel(context, labelBrush, center, radius, x);
                    DrawReactanceArcs(context, bgPen, center, radius, -x);
                    DrawReactanceLabel(context, labelBrush, center, radius, -x);
                }
            }
        }

        private void DrawReactanceLabel(DrawingContext context, IBrush brush, Point center, double radius, double x)
        {
            // The arc for reactance x meets the unit circle at
            // Gamma = ((x^2 - 1) + 2jx) / (x^2 + 1)
            double denom = x * x + 1.0;
            // The point lies on the unit circle; x = 1 gives Gamma = (0, 1), the top of the chart.
            double gammaReal = (x * x - 1.0) / denom;
            double gammaImag = 2.0 * x / denom;
            Point p = new Point(center.X + gammaReal * radius, center.Y - gammaImag * radius);

            // Negative values show their magnitude followed by "-j", so -0.5 reads "0.5-j".
            var text = FormattedTextCache.GetFormattedText(System.Math.Abs(x).ToString("0.##") + (x > 0 ? "j" : "-j"), 10, brush, CachedTypeface);
            // Move the label inwards along the radius so it stays inside the chart
            double offsetX = gammaReal * 15;
            // (gammaReal, gammaImag) has length 1, so subtracting these offsets moves the label 15
            // pixels toward the centre.
            double offsetY = -gammaImag * 15;

            context.DrawText(text, new Point(p.X - text.Width / 2.0 - offsetX, p.Y - text.Height / 2.0 - offsetY));
        }

        private void DrawReactanceArcs(DrawingContext context, Pen pen, Point center, double radius, double x)
        {
            // Calculate arc center and radius: (Zr - 1)^2 + (Zi - 1/x)^2 = (1/x)^2
            // Center is at (1, 1/x), Radius is 1/abs(x)
            double arcRadiusNorm = 1.0 / System.Math.Abs(x);
            double centerX = 1;
            // The sign of x sets whether the centre lies above or below the axis; the radius uses
            // the magnitude. x = 1 gives centre (1, 1) and radius 1 in normalised units.
            double centerY = 1.0 / x;

            Point pCenter = new Point(center.X + centerX * radius, center.Y - centerY * radius);
            double r = arcRadiusNorm * radius;

            context.DrawEllipse(null, pen, pCenter, r, r);
        }

        private void DrawPlot(DrawingContext context, Point center, double radius)
        {
            // No source means no plot; the grid is still drawn.
            if (ItemsSource == null) return;

            var points = new List<Point>();
            foreach (var item in ItemsSource)
            {
                double r = PropertyAccessor.GetPropertyValue<double>(item, ResistancePath);
                double x = PropertyAccessor.GetPropertyValue<double>(item, ReactancePath);

                // Z_norm to Gamma:
                // Gamma = (Zr^2 + Zi^2 - 1 + 2jZi) / ((Zr + 1)^2 + Zi^2)
                double denom = (r + 1.0) * (r + 1.0) + x * x;
                // The denominator is zero only for r = -1 and x = 0, and such an item is skipped.
                // r = 1, x = 0 maps to the centre; r = 0, x = 1 maps to the top.
                if (denom != 0)
                {
                    double gammaReal = (r * r + x * x - 1.0) / denom;
                    double gammaImag = (2.0 * x) / denom;

                    double screenX = center.X + (gammaReal * radius);
                    double screenY = center.Y - (gammaImag * radius);
                    points.Add(new Point(screenX, screenY));
                }
            }

            var animationProgress = AnimationProgress;

            // A line needs at least two points; its blue brush fades in with the animation.
            if (points.Count > 1)
            {
                var geom = new PolylineGeometry(points, false);
                var color = SolidBrushCache.GetSolidBrush(Colors.Blue, animationProgress);
                context.DrawGeometry(null, PenCache.GetPen(color, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter), geom);
            }

            var pointBrush = SolidBrushCache.GetSolidBrush(Colors.Red, animationProgress);
            // Dots grow from zero to a 3-pixel radius as the animation runs.
            var pointRadius = 3 * animationProgress;

            foreach (var p in points)
            {
                context.DrawEllipse(pointBrush, null, p, pointRadius, pointRadius);
            }
        }
    }
}
