using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls.Shapes;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
    {
    /// <summary>
    /// Represents a stream graph (streamgraph) series - a type of stacked area chart 
    /// with a flowing, organic appearance that shows trends over time.
    /// </summary>
    /// <remarks>
    /// <para>
    /// StreamGraph is similar to a stacked area chart but with key differences:
    /// 1. The baseline is centered (symmetric distribution around zero)
    /// 2. Values are stacked above and below the baseline, creating a mirror effect
    /// 3. Uses smoothing to create flowing curves between points
    /// 4. Creates an organic, wave-like appearance
    /// </para>
    /// <para>
    /// Think of it like a river or stream with different colors representing different flows.
    /// The width at any point represents the total value, and colors show the composition.
    /// </para>
    /// </remarks>
    public class StreamGraphSeries : CartesianSeries {
        /// <summary>
        /// Identifies the <see cref="Smoothing"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<double> SmoothingProperty =
            AvaloniaProperty.Register<StreamGraphSeries, double>(nameof(Smoothing), 0.5);

        /// <summary>
        /// Identifies the <see cref="FillOpacity"/> avalonia property.
        /// </summary>
        public static readonly StyledProperty<double> FillOpacityProperty =
            AvaloniaProperty.Register<StreamGraphSeries, double>(nameof(FillOpacity), 0.8);

        static StreamGraphSeries () {
            AffectsRender<StreamGraphSeries>(
                SmoothingProperty,
                FillOpacityProperty
            );
        }

        /// <summary>
        /// Gets or sets the smoothing factor for curve interpolation (0.0 to 1.0).
        /// Higher values create more flowing, organic curves.
        /// </summary>
        public double Smoothing {
            get { return GetValue(SmoothingProperty); }
            set { SetValue(SmoothingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the opacity for the stream fill (0.0 to 1.0).
        /// </summary>
        public double FillOpacity {
            get { return GetValue(FillOpacityProperty); }
            set { SetValue(FillOpacityProperty, value); }
        }

        /// <summary>
        /// Indicates that StreamGraph works with continuous horizontal axes.
        /// </summary>
        protected internal override bool SupportsContinuousHorizontalAxis => true;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamGraphSeries"/> class.
        /// </summary>
        public StreamGraphSeries () {
        }

        /// <summary>
        /// Creates hit regions for precise point detection along smooth Bezier segments.
        /// </summary>
        private void createStreamGraphHitRegions (
            CartesianChart chart,
            List<Point> topPoints,
            List<Point> bottomPoints,
            List<CartesianChart.ChartPoint> stackingData) {
            // The three lists are consumed index-by-index, so only the shortest length is safe to
            // walk; any extra points in the longer lists get no hit region.
            int segmentCount = Math.Min(topPoints.Count, Math.Min(bottomPoints.Count, stackingData.Count));
            
            // Nothing to hit-test when any list is empty, and the loop below would index past the
            // end.
            if (segmentCount == 0) {
                return;
            }
            
            // With one point there is no neighbour to take a midpoint from, so a fixed-size box
            // stands in for the segment.
            if (segmentCount == 1) {
                createDegenerateStreamGraphHitRegion(chart, topPoints[0], bottomPoints[0], stackingData[0]);
                return;
            }
            
            // Each data point owns the span from the midpoint with its left neighbour to the
            // midpoint with its right one, so adjacent regions tile the stream. For X values 100,
            // 140 and 200, point 1 covers 120 to 170 before padding.
            for (int i = 0; i < segmentCount; i++) {
                // The first point has no left neighbour, so its region starts exactly at its own X
                // rather than extending outward.
                double segmentStartX = i == 0 
                    ? topPoints[i].X 
                    : (topPoints[i - 1].X + topPoints[i].X) / 2;
                
                // Likewise the last point's region ends at its own X.
                double segmentEndX = i == segmentCount - 1 
                    ? topPoints[i].X 
                    : (topPoints[i].X + topPoints[i + 1].X) / 2;
                
                // Interior edges are widened by half a pixel on each side so neighbouring regions
                // overlap by one pixel and no seam falls between them. Outer edges are left
                // unpadded.
                if (i > 0) {
                    segmentStartX -= 0.5;
                }
                if (i < segmentCount - 1) {
                    segmentEndX += 0.5;
                }
                
                // Coincident or out-of-order X values can collapse or invert the span; the
                // degenerate box keeps such a point hittable.
                if (segmentEndX <= segmentStartX) {
                    createDegenerateStreamGraphHitRegion(chart, topPoints[i], bottomPoints[i], stackingData[i]);
                    continue;
                }
                
                // Interior edges lie between two data points, so Y is linearly interpolated on the
                // straight chord between them. This does not follow the smoothed curve exactly,
                // and the one-pixel overlap absorbs part of the gap.
                Point segmentStartTop = i == 0
                    ? new Point(segmentStartX, topPoints[i].Y)
                    : interpolateAtX(topPoints[i - 1], topPoints[i], segmentStartX);
                
                Point segmentEndTop = i == segmentCount - 1
                    ? new Point(segmentEndX, topPoints[i].Y)
                    : interpolateAtX(topPoints[i], topPoints[i + 1], segmentEndX);
                
                Point segmentStartBottom = i == 0
                    ? new Point(segmentStartX, bottomPoints[i].Y)
                    : interpolateAtX(bottomPoints[i - 1], bottomPoints[i], segmentStartX);
                
                Point segmentEndBottom = i == segmentCount - 1
                    ? new Point(segmentEndX, bottomPoints[i].Y)
                    : interpolateAtX(bottomPoints[i], bottomPoints[i + 1], segmentEndX);
                
                // The geometry is kept on the region for precise hit testing, while the rectangle
                // below serves as a quick pre-check.
                StreamGeometry segmentGeometry = new StreamGeometry();
                using (StreamGeometryContext segmentContext = segmentGeometry.Open()) {
                    // Corner order is top-start, top-end, bottom-end, bottom-start, so the outline
                    // runs round the quadrilateral without crossing itself.
                    CartesianChart.AddSmoothedQuadrilateralToGeometry(
                        segmentContext,
                        segmentStartTop, segmentEndTop,
                        segmentEndBottom, segmentStartBottom);
                }
                
                // Bounds come from the four corner points only; curve bulges from smoothing can
                // extend slightly past this rectangle.
                Rect bounds = calculateGeometryBounds(
                    segmentStartTop, segmentEndTop,
                    segmentEndBottom, segmentStartBottom);
                
                // The region reports the point's own index, category, value and item.
                chart.HitRegions.Add(new DataPointHitRegion(
                    bounds,
                    this,
                    stackingData[i].Index,
                    stackingData[i].Category,
                    stackingData[i].Value,
                    stackingData[i].Item,
                    segmentGeometry
                ));
            }
        }
        
        /// <summary>
        /// Creates hit region for a single-point or degenerate segment.
        /// </summary>
        private void createDegenerateStreamGraphHitRegion(
            CartesianChart chart,
            Point topPoint,
            Point bottomPoint,
            CartesianChart.ChartPoint stackData) {
            // Calculate the midpoint of the stream at this point
            double midY = (topPoint.Y + bottomPoint.Y) / 2;
            
            // Create a small square centered at the data point
            double radius = Math.Max(30.0, 10.0);
            
            // The box is centred on the middle of the stream's thickness at this X, not on the top
            // edge.
            Rect bounds = new Rect(
                topPoint.X - radius / 2,
                midY - radius / 2,
                radius,
                radius);
            
            // A null geometry means only the rectangle is tested for this region.
            chart.HitRegions.Add(new DataPointHitRegion(
                bounds,
                this,
                stackData.Index,
                stackData.Category,
                stackData.Value,
                stackData.Item,
                null  // No detailed geometry for degenerate case
            ));
        }
        
        /// <summary>
        /// Interpolates a point at a specific X coordinate between two points.
        /// </summary>
        private static Point interpolateAtX(Point p1, Point p2, double x) {
            // Note: a single tolerance check guards the division below.
            double deltaX = p2.X - p1.X;
            
            // Vertically aligned points would divide by zero; the average Y is returned instead.
            if (Math.Abs(deltaX) < double.Epsilon) {
                return new Point(x, (p1.Y + p2.Y) / 2);
            }
            
            // t is not clamped, so an X outside p1..p2 extrapolates along the same line. For p1
            // (0,10), p2 (10,30) and x=15, y is 40.
            double t = (x - p1.X) / deltaX;
            double y = p1.Y + (p2.Y - p1.Y) * t;
            
            return new Point(x, y);
        }
        
        /// <summary>
        /// Calculates the bounding rectangle for a collection of points.
        /// </summary>
        private static Rect calculateGeometryBounds(params Point[] points) {
            // Reads exactly four points regardless of how many are passed; fewer than four throws
            // an index exception.
            double minX = Math.Min(Math.Min(points[0].X, points[1].X), 
                                   Math.Min(points[2].X, points[3].X));
            double maxX = Math.Max(Math.Max(points[0].X, points[1].X), 
                                   Math.Max(points[2].X, points[3].X));
            double minY = Math.Min(Math.Min(points[0].Y, points[1].Y), 
                                   Math.Min(points[2].Y, points[3].Y));
            double maxY = Math.Max(Math.Max(points[0].Y, points[1].Y), 
                                   Math.Max(points[2].Y, points[3].Y));
            
            // Built from two corners, so the rectangle is normalised whatever order the points
            // arrive in.
            return new Rect(
                new Point(minX, minY),
                new Point(maxX, maxY)
            );
        }

        /// <summary>
        /// Convert screen point from normal coordinates to centered (symmetric) coordinates.
        /// Centered coordinate system: baseline at vertical center, values above/below.
        /// </summary>
        private Point convertToCenteredCoords (Point screenPoint, ref RenderState context) {
            // Calculate distance from bottom (original Y coordinate system: bottom is 0)
            double distanceFromBottom = context.plotBottom - screenPoint.Y;
            
            // Calculate vertical center of the plot area
            double verticalCenter = context.plotTop + (context.plotHeight / 2.0);
            
            // Position relative to center creates the "stream" effect
            // Values above center go up, values below center go down
            return new Point(screenPoint.X, verticalCenter - distanceFromBottom / 2.0);
        }

        /// <summary>
        /// Flush the current fill geometry with its smoothed (Bezier curve) path.
        /// </summary>
        private void flushFillGeometry (
            ref RenderState context,
            ref GeometryState state) {
            // The context must be disposed before drawing, because the geometry is not finished
            // until its context is closed.
            state.fillGeometryContext?.Dispose();
            state.fillGeometryContext = null;

            // A flush with nothing batched is a no-op apart from resetting state, so it is fine to
            // call unconditionally at the end of a layer.
            if (state.fillGeometry != null && state.currentFillBrush != null) {
                context.drawingContext.DrawGeometry(state.currentFillBrush, null, state.fillGeometry);
            }

            // Clearing the brush forces the next add to start a new geometry instead of appending
            // to one that has already been drawn.
            state.fillGeometry = null;
            state.currentFillBrush = null;
        }

        /// <summary>
        /// Add a smoothed quadrilateral segment to the fill geometry with Bezier curves.
        /// </summary>
        private void addSmoothedFillSegment (
            IBrush brush,
            Point topStart, Point topEnd,
            Point bottomEnd, Point bottomStart,
            ref RenderState context,
            ref GeometryState state) {
            // Check if brush changed - flush if needed
            bool brushChanged = state.currentFillBrush == null ||
                               !CartesianChart.BrushesAreEqual(state.currentFillBrush, brush);

            // Consecutive segments with an equal brush share one geometry and one draw call; a
            // different brush first draws what has accumulated.
            if (brushChanged) {
                this.flushFillGeometry(ref context, ref state);
                state.currentFillBrush = brush;
                state.fillGeometry = new StreamGeometry();
                state.fillGeometryContext = state.fillGeometry.Open();
            }

            // Add the quadrilateral with Bezier curves for smooth appearance
            CartesianChart.AddSmoothedQuadrilateralToGeometry(
                state.fillGeometryContext,
                topStart, topEnd,
                bottomEnd, bottomStart);
        }

        /// <summary>
        /// Flush the current stroke geometry with its pen.
        /// </summary>
        private void flushStrokeGeometry (
            ref RenderState context,
            ref GeometryState state) {
            // Same close-then-draw order as the fill path.
            state.strokeGeometryContext?.Dispose();
            state.strokeGeometryContext = null;

            if (state.strokeGeometry != null && state.currentStrokeBrush != null) {
                // The pen is built only at flush time, so the series' stroke settings are read
                // when the batch is drawn rather than when segments are added.
                Pen pen = PenCache.GetPen(
                    state.currentStrokeBrush,
                    this.StrokeThickness,
                    context.dashStyle,
                    this.StrokeLineCap,
                    this.StrokeLineJoin);

                context.drawingContext.DrawGeometry(null, pen, state.strokeGeometry);
            }

            state.strokeGeometry = null;
            state.currentStrokeBrush = null;
        }

        /// <summary>
        /// Add a smoothed line segment to the stroke geometry.
        /// </summary>
        private void addSmoothedStrokeSegment (
            IBrush brush,
            Point start, Point end,
            ref RenderState context,
            ref GeometryState state) {
            // Check if brush changed - flush if needed
            bool brushChanged = state.currentStrokeBrush == null ||
                               !CartesianChart.BrushesAreEqual(state.currentStrokeBrush, brush);

            // Batches consecutive stroke segments by brush, as the fill path does.
            if (brushChanged) {
                this.flushStrokeGeometry(ref context, ref state);
                state.currentStrokeBrush = brush;
                state.strokeGeometry = new StreamGeometry();
                state.strokeGeometryContext = state.strokeGeometry.Open();
            }

            // Add the line segment with smooth curve
            CartesianChart.AddSmoothedLineToGeometry(
                state.strokeGeometryContext,
                start, end);
        }

        /// <summary>
        /// Context structure for stream graph rendering.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct RenderState {
            /// <summary>
            /// Screen Y grows downward, so plotBottom is the larger value.
            /// </summary>
            public double plotBottom;
            public double plotTop;
            public double plotHeight;
            public DrawingContext drawingContext;
            public StreamGraphSeries Owner;
            public DashStyle dashStyle;
        }

        /// <summary>
        /// Per-layer state for stream graph rendering.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        private struct GeometryState {
            // Fill geometry batching
            public StreamGeometryContext fillGeometryContext;
            /// <summary>
            /// Non-null only between the first add of a batch and its flush, together with the
            /// brush and open context.
            /// </summary>
            public StreamGeometry fillGeometry;
            public IBrush currentFillBrush;

            // Stroke geometry batching
            public StreamGeometryContext strokeGeometryContext;
            public StreamGeometry strokeGeometry;
            public IBrush currentStrokeBrush;
        }
    }
}
