/*
 * Draws a cartesian series as a smooth curve through its pixel points, using one cubic Bezier per
 * pair of neighbouring points, with control points taken from the points on either side and scaled
 * by SplineTension. RenderSeries copies the chart's render context into a SplineRenderState struct
 * and lets the shared SeriesRenderer take over when it can. Otherwise it fetches the cached pixel
 * points and passes the state by reference to RenderGeometryContent inside a clip. That method
 * strokes either one geometry per unbroken run of finite points or, when PointBrushPath is set,
 * each segment on its own. RenderSeries then draws markers, labels and hit regions from the
 * visible resolved points inside a second clip.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.Reactive;

namespace Avalonia.Controls.Charts;

public class SplineSeries : CartesianSeries
{
	/// <summary>
	/// Defaults to 0.25. With 0, each control point sits on its own end point, so every segment is
	/// a straight line.
	/// </summary>
	public static readonly StyledProperty<double> SplineTensionProperty = AvaloniaProperty.Register<SplineSeries, double>("SplineTension", 0.25, false, BindingMode.OneWay, (Func<double, bool>)null, (Func<AvaloniaObject, double, double>)null, false);

	protected internal override bool SupportsContinuousHorizontalAxis => true;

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

	/// <summary>
	/// AffectsRender makes a change to SplineTension invalidate the visual, so the curve is redrawn
	/// with the new control points.
	/// </summary>
	static SplineSeries()
	{
		global::Avalonia.Visual.AffectsRender<SplineSeries>(new global::Avalonia.AvaloniaProperty[1] { SplineTensionProperty });
	}

	public override LegendMarkerShape GetMarkerShape()
	{
		return LegendMarkerShape.Line;
	}

	/// <summary>
	/// Draws the curve, then markers, labels and hit regions inside a depth-biased animated clip.
	/// Large series without markers stop once the line is drawn.
	/// </summary>
	public override void RenderSeries(in SeriesRenderContext context)
	{
		SplineRenderState state = default;
		state.OwnerSeries = this;
		state.plotArea = context.PlotArea;
		state.categories = context.Categories;
		state.categoryMap = context.CategoryMap;
		state.axisMin = context.AxisMin;
		state.axisMax = context.AxisMax;
		state.strokeBrush = context.StrokeBrush;
		state.minX = context.MinX;
		state.maxX = context.MaxX;
		state.dc = context.DrawingContext;
		state.chart = context.Chart;
		// This flag is read before the shared renderer is tried. It later decides whether the
		// capped visible count or the category count sets the detail threshold.
		bool usesSparseVisibleData = state.chart.UsesSparseVisibleDataSeries(this);
		if (SeriesRenderer.DrawSplineSeries(in context, this))
		{
			return;
		}
		state.points = state.chart.GetCachedPixelPoints(state.plotArea, this, state.categories, state.axisMin, state.axisMax, state.categoryMap, state.minX, state.maxX);
		// One point is counted as skipped but still goes on, so its marker, label and hit region
		// can be drawn. The single-colour run loop builds no curve from it.
		if (state.points.Count < 2)
		{
			state.chart.IncrementSkippedSeriesRenderCounter();
			if (state.points.Count == 0)
			{
				return;
			}
		}
		state.isMultiColored = !string.IsNullOrEmpty(PointBrushPath);
		state.dashStyle = StrokeDashStyle;
		state.pen = PenCache.GetPen(state.strokeBrush, StrokeThickness, state.dashStyle, StrokeLineCap, StrokeLineJoin);
		// The visible resolved points are fetched only if the marker, label or hit-region pass
		// needs them.
		List<CartesianChart.ChartPoint> visibleResolvedPoints = null;
		state.geometryResolvedPoints = null;
		// While animating or zoomed, the shared animated clip is used with a depth bias of 0, so
		// the line stays inside the revealed part of the plot area.
		if (AnimationProgress < 1.0 || state.chart.IsZoomed)
		{
			using (ChartBase.PushAnimatedClip(state.dc, state.plotArea, AnimationProgress, state.chart.IsZoomed, 0.0))
			{
				RenderGeometryContent(ref state);
			}
		}
		else
		{
			// With the animation finished and no zoom, the clip is half a pixel narrower than the
			// plot area on the right side.
			using (DrawingContext.PushedState clip = state.dc.PushClip(new Rect(state.plotArea.X, state.plotArea.Y, state.plotArea.Width - 0.5, state.plotArea.Height)))
			{
				RenderGeometryContent(ref state);
			}
		}
		// In multi-coloured mode each segment is its own draw. For example, five geometry points
		// give four draws. A single-point series is not counted here.
		if (state.chart.AreRenderDiagnosticsEnabled && state.points.Count >= 2)
		{
			state.chart.IncrementRenderDiagnosticsCounter(state.points.Count, state.isMultiColored ? Math.Max(1, (state.geometryResolvedPoints?.Count ?? state.points.Count) - 1) : 1);
		}
		int? visibleDataPointCount = null;
		if (usesSparseVisibleData)
		{
			visibleDataPointCount = state.chart.GetCappedVisibleSeriesDataPointCount(this, state.categoryMap, state.minX, state.maxX, 1001);
			// More than 1000 visible points with no markers means there is nothing left to draw
			// after the line.
			if (visibleDataPointCount > 1000 && !ShowMarkers)
			{
				return;
			}
		}
		// Markers and labels get a second clip, passed true for the zoom flag and a bias from the
		// chart, so their clip can differ from the line's clip.
		double depthBias = state.chart.ComputeSparseMarkerDepthBiasPixels(this);
		using (IDisposable clip = ChartBase.PushAnimatedClip(state.dc, state.plotArea, AnimationProgress, true, depthBias))
		{
			double effectiveCount = (usesSparseVisibleData ? visibleDataPointCount.Value : context.GetEffectiveCategoryCount(ChartBase.GetKnownEnumerableCount(ItemsSource)));
			if (effectiveCount > 1000.0 && !ShowMarkers)
			{
				return;
			}
			// Above 1000 effective points, markers are still drawn, but labels and hit regions are
			// dropped.
			bool skipDetails = effectiveCount > 1000.0;
			bool drawLabels = ShowLabels && !skipDetails;
			bool buildHitRegions = !skipDetails && ((ChartBase)state.chart).HasSeriesPointerInteractions(this);
			// Returning here avoids resolving the visible points when nothing would use them.
			if (!ShowMarkers && !drawLabels && !buildHitRegions)
			{
				return;
			}
			if (visibleResolvedPoints == null)
			{
				visibleResolvedPoints = state.chart.GetCachedResolvedPoints(state.plotArea, this, state.categories, state.axisMin, state.axisMax, state.categoryMap, state.minX, state.maxX, includeVisibleOnly: true, ignoreBarShiftWhenRequested: false, visitEachValueDataPoint: false);
			}
			foreach (CartesianChart.ChartPoint item in visibleResolvedPoints)
			{
				Point point = item.Point;
				if (!IsFinite(point))
				{
					continue;
				}
				if (ShowMarkers)
				{
					// Markers use the stroke brush for both fill and stroke. A null size defers to
					// the chart's own marker sizing.
					state.chart.DrawSeriesMarker(state.dc, point, this, state.strokeBrush, state.strokeBrush, null, item.Item, state.dashStyle);
				}
				if (drawLabels)
				{
					state.chart.DrawValueLabel(state.dc, point, item.Category, item.Value, this);
				}
				if (buildHitRegions)
				{
					// The hit square grows with large markers but is never smaller than 30 pixels.
					double hitSize = Math.Max(30.0, MarkerSize);
					// With MarkerSize 40, the square is 40 pixels wide and its top-left corner is
					// 20 pixels left of and above the point.
					Rect rect = new Rect(point.X - hitSize / 2.0, point.Y - hitSize / 2.0, hitSize, hitSize);
					state.chart.HitRegions.Add(new DataPointHitRegion(rect, this, item.Index, item.Category, item.Value, item.Item));
				}
			}
		}
	}

	/// <summary>
	/// A point counts only if both coordinates are finite. A NaN or an infinity in either one
	/// breaks a run or drops a segment.
	/// </summary>
	private static bool IsFinite(Point p)
	{
		if (double.IsFinite(p.X))
		{
			return double.IsFinite(p.Y);
		}
		return false;
	}

	private void RenderGeometryContent(ref SplineRenderState state)
	{
		if (state.isMultiColored)
		{
			if (state.geometryResolvedPoints == null)
			{
				state.geometryResolvedPoints = state.chart.GetCachedGeometryResolvedPoints(state.plotArea, this, state.categories, state.axisMin, state.axisMax, state.categoryMap, state.minX, state.maxX);
			}
			// In multi-coloured mode, each segment is drawn as its own geometry. Its pen takes the
			// brush of the segment's end point.
			for (int i = 0; i < state.geometryResolvedPoints.Count - 1; i++)
			{
				Point start = state.geometryResolvedPoints[i].Point;
				Point end = state.geometryResolvedPoints[i + 1].Point;
				if (!IsFinite(start) || !IsFinite(end))
				{
					continue;
				}
				// Neighbours that are out of range or not finite fall back to the segment's own
				// ends. With tension 0.25, previous (0,0), start (10,0) and end (20,10), control1
				// is (15, 2.5).
				Point before = ((i > 0) ? state.geometryResolvedPoints[i - 1].Point : start);
				Point after = ((i < state.geometryResolvedPoints.Count - 2) ? state.geometryResolvedPoints[i + 2].Point : end);
				Point previous = (IsFinite(before) ? before : start);
				Point next = (IsFinite(after) ? after : end);
				double tension = SplineTension;
				Point control1 = new Point(start.X + (end.X - previous.X) * tension, start.Y + (end.Y - previous.Y) * tension);
				Point control2 = new Point(end.X - (next.X - start.X) * tension, end.Y - (next.Y - start.Y) * tension);
				Pen pen = PenCache.GetPen(state.chart.GetSegmentPointBrush(state.geometryResolvedPoints[i + 1].Item, PointBrushPath, state.strokeBrush), StrokeThickness, state.dashStyle, StrokeLineCap, StrokeLineJoin);
				// Each segment gets its own StreamGeometry and draw call, so the cost grows with
				// the number of segments rather than the number of colour changes.
				StreamGeometry streamGeometry = new StreamGeometry();
				using (StreamGeometryContext ctx = streamGeometry.Open())
				{
					ctx.BeginFigure(start, false);
					ctx.CubicBezierTo(control1, control2, end, true);
					ctx.EndFigure(false);
				}
				state.dc.DrawGeometry(null, pen, streamGeometry);
			}
			return;
		}
		// In the single-colour path, every run goes into one geometry drawn with one pen.
		StreamGeometry streamGeometry2 = new StreamGeometry();
		using (StreamGeometryContext ctx2 = streamGeometry2.Open())
		{
			int runStart = 0;
			// For points finite, finite, NaN, finite, finite, finite, this scan builds two
			// figures, over indices 0 to 1 and 3 to 5. A lone finite point between gaps adds
			// nothing.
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
					// Open figures are used here because a line series must not close back to its
					// first point.
					ctx2.BeginFigure(state.points[runStart], false);
					for (int j = runStart; j < runEnd; j++)
					{
						// At the edges of a run, the missing neighbour repeats the current or next
						// point, so no tangent reaches across a gap.
						Point previous = ((j > runStart) ? state.points[j - 1] : state.points[j]);
						Point current = state.points[j];
						Point next = state.points[j + 1];
						Point afterNext = ((j < runEnd - 1) ? state.points[j + 2] : state.points[j + 1]);
						double tension = SplineTension;
						Point control1 = new Point(current.X + (next.X - previous.X) * tension, current.Y + (next.Y - previous.Y) * tension);
						Point control2 = new Point(next.X - (afterNext.X - current.X) * tension, next.Y - (afterNext.Y - current.Y) * tension);
						ctx2.CubicBezierTo(control1, control2, next, true);
					}
					ctx2.EndFigure(false);
				}
				runStart = runEnd + 1;
			}
		}
		// The fill is null, so only the outline is painted.
		state.dc.DrawGeometry(null, state.pen, streamGeometry2);
	}

	/// <summary>
	/// This struct is passed by reference, so the geometry points that RenderGeometryContent
	/// fetches are still there when RenderSeries computes its diagnostics.
	/// </summary>
	private struct SplineRenderState
	{
		public bool isMultiColored;

		public List<CartesianChart.ChartPoint> geometryResolvedPoints;

		public CartesianChart chart;

		public Rect plotArea;

		public SplineSeries OwnerSeries;

		public List<object> categories;

		public double axisMin;

		public double axisMax;

		public Dictionary<object, int> categoryMap;

		public double minX;

		public double maxX;

		public IBrush strokeBrush;

		public DashStyle dashStyle;

		public DrawingContext dc;

		public List<Point> points;

		public Pen pen;
	}
}
