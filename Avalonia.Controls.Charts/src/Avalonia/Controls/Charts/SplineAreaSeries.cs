/*
 * Draws a series as a filled area under a cubic spline through its points, closed down to the
 * bottom of the plot area. RenderSeries copies the context into a render state struct that is
 * passed by ref, so point lists loaded lazily in RenderGeometryContent are reused afterwards for
 * hit regions. Without a point brush path, each run of finite points becomes one filled and
 * stroked figure. With a point brush path, each segment takes the brushes of its two end items.
 * Consecutive pieces with equal brushes are batched into one geometry per brush, and a batch is
 * drawn when the brush changes or at the end.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.Reactive;

namespace Avalonia.Controls.Charts;

public class SplineAreaSeries : CartesianSeries
{
	/// <summary>
	/// The fill brush is drawn at this opacity (default 0.5). SplineTension (default 0.25) scales
	/// the neighbour-to-neighbour distance used to place the Bezier control points.
	/// </summary>
	public static readonly StyledProperty<double> FillOpacityProperty = AvaloniaProperty.Register<SplineAreaSeries, double>("FillOpacity", 0.5, false, BindingMode.OneWay, (Func<double, bool>)null, (Func<AvaloniaObject, double, double>)null, false);

	public static readonly StyledProperty<double> SplineTensionProperty = AvaloniaProperty.Register<SplineAreaSeries, double>("SplineTension", 0.25, false, BindingMode.OneWay, (Func<double, bool>)null, (Func<AvaloniaObject, double, double>)null, false);

	protected internal override bool SupportsContinuousHorizontalAxis => true;

	public double FillOpacity
	{
		get
		{
			return GetValue<double>(FillOpacityProperty);
		}
		set
		{
			SetValue<double>(FillOpacityProperty, value, BindingPriority.LocalValue);
		}
	}

	public double SplineTension
	{
		get
		{
			return GetValue<double>(SplineTensionProperty);
		}
		set
		{
			SetValue<double>(SplineTensionProperty, value, BindingPriority.LocalValue);
		}
	}

	static SplineAreaSeries()
	{
		// Changing either property triggers a re-render.
		global::Avalonia.Visual.AffectsRender<SplineAreaSeries>(new global::Avalonia.AvaloniaProperty[2] { FillOpacityProperty, SplineTensionProperty });
	}

	/// <summary>
	/// Any point-count cut-off decided here also governs labels and hit regions. Markers are drawn
	/// regardless of it.
	/// </summary>
	public override void RenderSeries(in SeriesRenderContext context)
	{
		SplineAreaRenderState state = default;
		state.OwnerSeries = this;
		state.plotArea = context.PlotArea;
		state.categories = context.Categories;
		state.categoryMap = context.CategoryMap;
		state.axisMin = context.AxisMin;
		state.axisMax = context.AxisMax;
		state.fillBrush = context.FillBrush;
		state.strokeBrush = context.StrokeBrush;
		state.minX = context.MinX;
		state.maxX = context.MaxX;
		state.dc = context.DrawingContext;
		state.chart = context.Chart;
		bool usesSparseVisibleData = state.chart.UsesSparseVisibleDataSeries(this);
		// When SeriesRenderer.DrawSplineAreaSeries reports true, nothing below runs: no pixel
		// points, diagnostics or hit regions.
		if (SeriesRenderer.DrawSplineAreaSeries(in context, this))
		{
			return;
		}
		state.points = state.chart.GetCachedPixelPoints(state.plotArea, this, state.categories, state.axisMin, state.axisMax, state.categoryMap, state.minX, state.maxX);
		// A spline needs at least two points. With fewer, the series is counted as skipped and
		// nothing is drawn.
		if (state.points.Count < 2)
		{
			state.chart.IncrementSkippedSeriesRenderCounter();
			return;
		}
		state.visibleResolvedPoints = null;
		state.geometryResolvedPoints = null;
		state.dashStyle = StrokeDashStyle;
		state.pen = PenCache.GetPen(state.strokeBrush, StrokeThickness, state.dashStyle, StrokeLineCap, StrokeLineJoin);
		int? visibleDataPointCount = null;
		if (usesSparseVisibleData)
		{
			// The count is capped at 1001, which is just enough to tell whether it passes the 1000
			// threshold below.
			visibleDataPointCount = state.chart.GetCappedVisibleSeriesDataPointCount(this, state.categoryMap, state.minX, state.maxX, 1001);
		}
		double effectiveCount = usesSparseVisibleData ? visibleDataPointCount.Value : context.GetEffectiveCategoryCount(ChartBase.GetKnownEnumerableCount(ItemsSource));
		// Above 1000 effective points, labels and pointer hit regions are skipped. Markers are
		// not.
		state.skipDetails = effectiveCount > 1000.0;
		if (AnimationProgress < 1.0)
		{
			// While animating, the clip width grows with progress. At 0.5 on a 400 px wide plot,
			// only the left 200 px are drawn.
			using (DrawingContext.PushedState clip = state.dc.PushClip(new Rect(state.plotArea.X, state.plotArea.Y, state.plotArea.Width * AnimationProgress, state.plotArea.Height)))
			{
				RenderGeometryContent(ref state);
			}
		}
		else
		{
			RenderGeometryContent(ref state);
		}
		if (state.chart.AreRenderDiagnosticsEnabled)
		{
			// Uses the per-segment point list if it was loaded, otherwise the pixel points. With a
			// point brush path, 5 points give 4 segments, so 8 is reported, since each segment may
			// be split into two pieces.
			int segmentCount = Math.Max(0, (state.geometryResolvedPoints?.Count ?? state.points.Count) - 1);
			state.chart.IncrementRenderDiagnosticsCounter(state.points.Count, (!string.IsNullOrEmpty(PointBrushPath)) ? Math.Max(1, segmentCount * 2) : 1);
		}
		if (state.skipDetails || !((ChartBase)state.chart).HasSeriesPointerInteractions(this))
		{
			return;
		}
		// Only loaded here if marker or label drawing did not already load it into the shared
		// state.
		if (state.visibleResolvedPoints == null)
		{
			state.visibleResolvedPoints = state.chart.GetCachedResolvedPoints(state.plotArea, this, state.categories, state.axisMin, state.axisMax, state.categoryMap, state.minX, state.maxX, includeVisibleOnly: true, ignoreBarShiftWhenRequested: false, visitEachValueDataPoint: false);
		}
		foreach (CartesianChart.ChartPoint visibleResolvedPoint in state.visibleResolvedPoints)
		{
			Point point = visibleResolvedPoint.Point;
			if (IsFinite(point))
			{
				// Each point gets a 30 by 30 px hit box centred on it.
				Rect rect = new Rect(point.X - 15.0, point.Y - 15.0, 30.0, 30.0);
				state.chart.HitRegions.Add(new DataPointHitRegion(rect, this, visibleResolvedPoint.Index, visibleResolvedPoint.Category, visibleResolvedPoint.Value, visibleResolvedPoint.Item));
			}
		}
	}

	/// <summary>
	/// True only when both coordinates are neither NaN nor infinite.
	/// </summary>
	private static bool IsFinite(Point p)
	{
		if (double.IsFinite(p.X))
		{
			return double.IsFinite(p.Y);
		}
		return false;
	}

	private void RenderGeometryContent(ref SplineAreaRenderState state)
	{
		// With a point brush path, segments are built one at a time so each can take its end
		// items' brushes. Segments that touch a non-finite point are left out, which leaves a gap.
		if (!string.IsNullOrEmpty(PointBrushPath))
		{
			if (state.geometryResolvedPoints == null)
			{
				state.geometryResolvedPoints = state.chart.GetCachedGeometryResolvedPoints(state.plotArea, this, state.categories, state.axisMin, state.axisMax, state.categoryMap, state.minX, state.maxX);
			}
			AreaGeometryState geometryState = default;
			for (int i = 0; i < state.geometryResolvedPoints.Count - 1; i++)
			{
				Point start = state.geometryResolvedPoints[i].Point;
				Point end = state.geometryResolvedPoints[i + 1].Point;
				if (!IsFinite(start) || !IsFinite(end))
				{
					continue;
				}
				// At the ends of the list, or next to a non-finite point, the missing neighbour
				// falls back to the segment's own endpoint.
				Point before = ((i > 0) ? state.geometryResolvedPoints[i - 1].Point : start);
				Point after = ((i < state.geometryResolvedPoints.Count - 2) ? state.geometryResolvedPoints[i + 2].Point : end);
				Point previous = (IsFinite(before) ? before : start);
				Point next = (IsFinite(after) ? after : end);
				double tension = SplineTension;
				// With tension 0.25, previous (0,100), start (10,80) and end (20,60), control1 =
				// (10 + 20 × 0.25, 80 - 40 × 0.25) = (15,70).
				Point control1 = new Point(start.X + (end.X - previous.X) * tension, start.Y + (end.Y - previous.Y) * tension);
				Point control2 = new Point(end.X - (next.X - start.X) * tension, end.Y - (next.Y - start.Y) * tension);
				IBrush startFillBrush = SolidBrushCache.GetBrushWithOpacity(state.chart.GetSegmentPointBrush(state.geometryResolvedPoints[i].Item, PointBrushPath, state.fillBrush), FillOpacity);
				IBrush endFillBrush = SolidBrushCache.GetBrushWithOpacity(state.chart.GetSegmentPointBrush(state.geometryResolvedPoints[i + 1].Item, PointBrushPath, state.fillBrush), FillOpacity);
				CartesianChart.BezierSegment segment = new CartesianChart.BezierSegment(start, control1, control2, end);
				// If both ends share a fill brush, one piece is filled down to the plot bottom.
				// Otherwise the curve is split by SplitSplineSegment, and the bottom edge is split
				// at the split point's X, so each half fills straight down with its own brush.
				if (CartesianChart.AreBrushesEqual(startFillBrush, endFillBrush))
				{
					AppendMultiColoredFillSegment(startFillBrush, segment, new Point(start.X, state.plotArea.Bottom), new Point(end.X, state.plotArea.Bottom), ref state, ref geometryState);
				}
				else
				{
					var (firstSegment, secondSegment, splitPoint) = CartesianChart.SplitSplineSegment(start, control1, control2, end);
					Point bottomSplit = new Point(splitPoint.X, state.plotArea.Bottom);
					AppendMultiColoredFillSegment(startFillBrush, firstSegment, new Point(start.X, state.plotArea.Bottom), bottomSplit, ref state, ref geometryState);
					AppendMultiColoredFillSegment(endFillBrush, secondSegment, bottomSplit, new Point(end.X, state.plotArea.Bottom), ref state, ref geometryState);
				}
				IBrush startStrokeBrush = state.chart.GetSegmentPointBrush(state.geometryResolvedPoints[i].Item, PointBrushPath, state.strokeBrush);
				IBrush endStrokeBrush = state.chart.GetSegmentPointBrush(state.geometryResolvedPoints[i + 1].Item, PointBrushPath, state.strokeBrush);
				// The stroke is batched separately from the fill, because stroke and fill brushes
				// can change at different segments.
				if (CartesianChart.AreBrushesEqual(startStrokeBrush, endStrokeBrush))
				{
					AppendMultiColoredSplineSegment(startStrokeBrush, segment, ref state, ref geometryState);
					continue;
				}
				var (firstStrokeSegment, secondStrokeSegment, _) = CartesianChart.SplitSplineSegment(start, control1, control2, end);
				AppendMultiColoredSplineSegment(startStrokeBrush, firstStrokeSegment, ref state, ref geometryState);
				AppendMultiColoredSplineSegment(endStrokeBrush, secondStrokeSegment, ref state, ref geometryState);
			}
			// Draws whatever batch is still pending. The fill is flushed first, so the last stroke
			// batch lands on top of the last fill batch.
			FlushMultiColoredFillGeometry(ref state, ref geometryState);
			FlushMultiColoredSplineGeometry(ref state, ref geometryState);
		}
		else
		{
			StreamGeometry geometry = new StreamGeometry();
			using (StreamGeometryContext ctx = geometry.Open())
			{
				// Splits the points into runs of consecutive finite points. For example, finite,
				// NaN, finite, finite gives the runs [0] and [2..3], and only the second is drawn,
				// because a lone point cannot form a figure.
				int runStart = 0;
				while (runStart < state.points.Count)
				{
					if (!IsFinite(state.points[runStart]))
					{
						runStart++;
						continue;
					}
					int runEnd = runStart;
					while (runEnd + 1 < state.points.Count && IsFinite(state.points[runEnd + 1]))
					{
						runEnd++;
					}
					if (runEnd > runStart)
					{
						// Each figure starts on the plot bottom below the run's first point, rises
						// to it, follows the spline, drops back to the bottom and closes.
						ctx.BeginFigure(new Point(state.points[runStart].X, state.plotArea.Bottom), true);
						ctx.LineTo(state.points[runStart], true);
						for (int j = runStart; j < runEnd; j++)
						{
							// Every point in a run is finite, so neighbours are only clamped at
							// the run's ends and need no finiteness check.
							Point previous = ((j > runStart) ? state.points[j - 1] : state.points[j]);
							Point current = state.points[j];
							Point next = state.points[j + 1];
							Point afterNext = ((j < runEnd - 1) ? state.points[j + 2] : state.points[j + 1]);
							double tension = SplineTension;
							Point control1 = new Point(current.X + (next.X - previous.X) * tension, current.Y + (next.Y - previous.Y) * tension);
							Point control2 = new Point(next.X - (afterNext.X - current.X) * tension, next.Y - (afterNext.Y - current.Y) * tension);
							ctx.CubicBezierTo(control1, control2, next, true);
						}
						ctx.LineTo(new Point(state.points[runEnd].X, state.plotArea.Bottom), true);
						ctx.EndFigure(true);
					}
					runStart = runEnd + 1;
				}
			}
			IBrush areaBrush = SolidBrushCache.GetBrushWithOpacity(state.fillBrush, FillOpacity);
			// A single draw call fills all figures at FillOpacity and outlines them with the
			// series pen, including their vertical sides and baseline.
			state.dc.DrawGeometry(areaBrush, state.pen, geometry);
		}
		if (ShowMarkers)
		{
			// Loaded once and kept in the shared state for labels and hit regions.
			if (state.visibleResolvedPoints == null)
			{
				state.visibleResolvedPoints = state.chart.GetCachedResolvedPoints(state.plotArea, this, state.categories, state.axisMin, state.axisMax, state.categoryMap, state.minX, state.maxX, includeVisibleOnly: true, ignoreBarShiftWhenRequested: false, visitEachValueDataPoint: false);
			}
			// MarkerFill and MarkerStroke, when set, override the series brushes for markers only.
			IBrush fillBrush = MarkerFill ?? state.fillBrush;
			IBrush strokeBrush = MarkerStroke ?? state.strokeBrush;
			IDashStyle markerLineDash = StrokeDashStyle;
			foreach (CartesianChart.ChartPoint visibleResolvedPoint in state.visibleResolvedPoints)
			{
				if (IsFinite(visibleResolvedPoint.Point))
				{
					state.chart.DrawSeriesMarker(state.dc, visibleResolvedPoint.Point, this, fillBrush, strokeBrush, MarkerSize, visibleResolvedPoint.Item, markerLineDash);
				}
			}
		}
		if (ShowLabels && !state.skipDetails)
		{
			if (state.visibleResolvedPoints == null)
			{
				state.visibleResolvedPoints = state.chart.GetCachedResolvedPoints(state.plotArea, this, state.categories, state.axisMin, state.axisMax, state.categoryMap, state.minX, state.maxX, includeVisibleOnly: true, ignoreBarShiftWhenRequested: false, visitEachValueDataPoint: false);
			}
			foreach (CartesianChart.ChartPoint visibleResolvedPoint2 in state.visibleResolvedPoints)
			{
				if (IsFinite(visibleResolvedPoint2.Point))
				{
					state.chart.DrawValueLabel(state.dc, visibleResolvedPoint2.Point, visibleResolvedPoint2.Category, visibleResolvedPoint2.Value, this);
				}
			}
		}
	}

	/// <summary>
	/// Disposing the context closes the geometry before it is drawn, fill only with no pen. The
	/// fields are then cleared, so the next append starts a new batch. Calling this with nothing
	/// pending does nothing.
	/// </summary>
	private void FlushMultiColoredFillGeometry(ref SplineAreaRenderState state, ref AreaGeometryState geometryState)
	{
		geometryState.fillGeometryContext?.Dispose();
		geometryState.fillGeometryContext = null;
		if (geometryState.fillGeometry != null && geometryState.currentFillBrush != null)
		{
			state.dc.DrawGeometry(geometryState.currentFillBrush, null, geometryState.fillGeometry);
		}
		geometryState.fillGeometry = null;
		geometryState.currentFillBrush = null;
	}

	/// <summary>
	/// Equal consecutive brushes share one open geometry. For brushes A, A, B, the first two pieces
	/// become one draw call and B starts a second.
	/// </summary>
	private void AppendMultiColoredFillSegment(IBrush brush, CartesianChart.BezierSegment segment, Point bottomStart, Point bottomEnd, ref SplineAreaRenderState state, ref AreaGeometryState geometryState)
	{
		if (geometryState.currentFillBrush == null || !CartesianChart.AreBrushesEqual(geometryState.currentFillBrush, brush))
		{
			FlushMultiColoredFillGeometry(ref state, ref geometryState);
			geometryState.currentFillBrush = brush;
			geometryState.fillGeometry = new StreamGeometry();
			geometryState.fillGeometryContext = geometryState.fillGeometry.Open();
		}
		CartesianChart.AppendSplineFillSegment(geometryState.fillGeometryContext, segment.Start, segment.Control1, segment.Control2, segment.End, bottomStart, bottomEnd);
	}

	/// <summary>
	/// Mirrors the fill flush but strokes with no fill, building the pen from the batch brush and
	/// the series thickness, dash, cap and join.
	/// </summary>
	private void FlushMultiColoredSplineGeometry(ref SplineAreaRenderState state, ref AreaGeometryState geometryState)
	{
		geometryState.strokeGeometryContext?.Dispose();
		geometryState.strokeGeometryContext = null;
		if (geometryState.strokeGeometry != null && geometryState.currentStrokeBrush != null)
		{
			Pen pen = PenCache.GetPen(geometryState.currentStrokeBrush, StrokeThickness, state.dashStyle, StrokeLineCap, StrokeLineJoin);
			state.dc.DrawGeometry(null, pen, geometryState.strokeGeometry);
		}
		geometryState.strokeGeometry = null;
		geometryState.currentStrokeBrush = null;
	}

	/// <summary>
	/// Same batching rule as the fill, applied to the stroke outline only.
	/// </summary>
	private void AppendMultiColoredSplineSegment(IBrush brush, CartesianChart.BezierSegment segment, ref SplineAreaRenderState state, ref AreaGeometryState geometryState)
	{
		if (geometryState.currentStrokeBrush == null || !CartesianChart.AreBrushesEqual(geometryState.currentStrokeBrush, brush))
		{
			FlushMultiColoredSplineGeometry(ref state, ref geometryState);
			geometryState.currentStrokeBrush = brush;
			geometryState.strokeGeometry = new StreamGeometry();
			geometryState.strokeGeometryContext = geometryState.strokeGeometry.Open();
		}
		CartesianChart.AppendSplineSegment(geometryState.strokeGeometryContext, segment);
	}

	/// <summary>
	/// Passed by ref, so point lists loaded inside RenderGeometryContent remain visible to
	/// RenderSeries afterwards.
	/// </summary>
	private struct SplineAreaRenderState
	{
		public SplineAreaSeries OwnerSeries;

		public List<CartesianChart.ChartPoint> geometryResolvedPoints;

		public CartesianChart chart;

		public Rect plotArea;

		public List<object> categories;

		public double axisMin;

		public double axisMax;

		public Dictionary<object, int> categoryMap;

		public double minX;

		public double maxX;

		public DrawingContext dc;

		public DashStyle dashStyle;

		public IBrush fillBrush;

		public IBrush strokeBrush;

		public List<Point> points;

		public Pen pen;

		public List<CartesianChart.ChartPoint> visibleResolvedPoints;

		public bool skipDetails;
	}

	/// <summary>
	/// Holds at most one open fill batch and one open stroke batch. The default value means nothing
	/// is pending.
	/// </summary>
	private struct AreaGeometryState
	{
		public StreamGeometryContext fillGeometryContext;

		public StreamGeometry fillGeometry;

		public IBrush currentFillBrush;

		public StreamGeometryContext strokeGeometryContext;

		public StreamGeometry strokeGeometry;

		public IBrush currentStrokeBrush;
	}
}
