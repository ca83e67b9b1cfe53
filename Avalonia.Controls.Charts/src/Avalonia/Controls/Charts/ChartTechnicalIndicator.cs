using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a technical indicator that can be plotted on a chart.
/// </summary>
public abstract class ChartTechnicalIndicator : AvaloniaObject {
	/// <summary>
	/// Identifies the <see cref="TargetSeries"/> property.
	/// </summary>
	public static readonly StyledProperty<CartesianSeries?> TargetSeriesProperty =
		AvaloniaProperty.Register<ChartTechnicalIndicator, CartesianSeries?>(nameof(TargetSeries));

	/// <summary>
	/// Identifies the <see cref="IsVisible"/> property.
	/// </summary>
	public static readonly StyledProperty<bool> IsVisibleProperty =
		AvaloniaProperty.Register<ChartTechnicalIndicator, bool>(nameof(IsVisible), true);

	/// <summary>
	/// Identifies the <see cref="Stroke"/> property.
	/// </summary>
	public static readonly StyledProperty<IBrush?> StrokeProperty =
		AvaloniaProperty.Register<ChartTechnicalIndicator, IBrush?>(nameof(Stroke), Brushes.Blue);

	/// <summary>
	/// Identifies the <see cref="StrokeThickness"/> property.
	/// </summary>
	public static readonly StyledProperty<double> StrokeThicknessProperty =
		AvaloniaProperty.Register<ChartTechnicalIndicator, double>(nameof(StrokeThickness), 2.0);

	/// <summary>
	/// Identifies the <see cref="StrokeDashStyle"/> property.
	/// </summary>
	public static readonly StyledProperty<DashStyle?> StrokeDashStyleProperty =
		AvaloniaProperty.Register<ChartTechnicalIndicator, DashStyle?>(nameof(StrokeDashStyle));

	/// <summary>
	/// Identifies the <see cref="StrokeLineCap"/> property.
	/// </summary>
	public static readonly StyledProperty<PenLineCap> StrokeLineCapProperty =
		AvaloniaProperty.Register<ChartTechnicalIndicator, PenLineCap>(nameof(StrokeLineCap), PenLineCap.Round);

	/// <summary>
	/// Identifies the <see cref="StrokeLineJoin"/> property.
	/// </summary>
	public static readonly StyledProperty<PenLineJoin> StrokeLineJoinProperty =
		AvaloniaProperty.Register<ChartTechnicalIndicator, PenLineJoin>(nameof(StrokeLineJoin), PenLineJoin.Round);

	/// <summary>
	/// Identifies the <see cref="Title"/> property.
	/// </summary>
	public static readonly StyledProperty<string?> TitleProperty =
		AvaloniaProperty.Register<ChartTechnicalIndicator, string?>(nameof(Title));

	private readonly Action _toggleVisibilityAction;
	private readonly List<IndicatorPoint> _indicatorPoints = new List<IndicatorPoint>();
	private readonly List<(IndicatorPoint Point, Point ChartPoint)> _renderedChartPoints = new List<(IndicatorPoint Point, Point ChartPoint)>();
	private readonly List<(IndicatorPoint Point, Point ChartPoint)> _routableChartPoints = new List<(IndicatorPoint Point, Point ChartPoint)>();
	private readonly Dictionary<object, int> _syntheticCategoryIndexes = new Dictionary<object, int>();
	private int _dataVersion;

	/// <summary>
	/// Immutable value emitted by chart-owned indicator coordinate helpers.
	/// </summary>
	protected readonly record struct IndicatorPoint(
		object Category,
		double Value,
		object? DataItem = null);

	/// <summary>
	/// Value emitted by chart-owned indicator rendering helpers.
	/// </summary>
	protected readonly record struct IndicatorRenderLayout(
		double EffectiveMinY,
		double EffectiveMaxY,
		double XMin,
		double XMax,
		bool UsesContinuousX,
		Dictionary<object, int> CategoryMap,
		IReadOnlyList<object> Categories,
		ChartAxis VerticalAxis);

	/// <summary>
	/// Value emitted by the common chart-owned indicator plot-layout helper.
	/// </summary>
	protected readonly record struct IndicatorPlotLayout(
		double EffectiveMinY,
		double EffectiveMaxY,
		double XMin,
		double XMax,
		double CategoryWidth);

	/// <summary>
	/// Initializes a new instance of the <see cref="ChartTechnicalIndicator"/> class.
	/// </summary>
	protected ChartTechnicalIndicator() {
		_toggleVisibilityAction = ToggleVisibility;
	}

	/// <summary>
	/// Gets or sets the title of the indicator.
	/// </summary>
	public string? Title {
		get => GetValue(TitleProperty);
		set => SetValue(TitleProperty, value);
	}

	/// <summary>
	/// Gets or sets the cartesian series that this indicator is computed from.
	/// </summary>
	public CartesianSeries? TargetSeries {
		get => GetValue(TargetSeriesProperty);
		set => SetValue(TargetSeriesProperty, value);
	}

	/// <summary>
	/// Gets or sets a value indicating whether the indicator is visible on the chart.
	/// </summary>
	public bool IsVisible {
		get => GetValue(IsVisibleProperty);
		set => SetValue(IsVisibleProperty, value);
	}

	/// <summary>
	/// Gets or sets the stroke used to render the indicator.
	/// </summary>
	public IBrush? Stroke {
		get => GetValue(StrokeProperty);
		set => SetValue(StrokeProperty, value);
	}

	/// <summary>
	/// Gets or sets the stroke thickness used to render the indicator.
	/// </summary>
	public double StrokeThickness {
		get => GetValue(StrokeThicknessProperty);
		set => SetValue(StrokeThicknessProperty, value);
	}

	/// <summary>
	/// Gets or sets the stroke dash style used to render the indicator.
	/// </summary>
	public DashStyle? StrokeDashStyle {
		get => GetValue(StrokeDashStyleProperty);
		set => SetValue(StrokeDashStyleProperty, value);
	}

	/// <summary>
	/// Gets or sets the stroke line cap used to render the indicator.
	/// </summary>
	public PenLineCap StrokeLineCap {
		get => GetValue(StrokeLineCapProperty);
		set => SetValue(StrokeLineCapProperty, value);
	}

	/// <summary>
	/// Gets or sets the stroke line join used to render the indicator.
	/// </summary>
	public PenLineJoin StrokeLineJoin {
		get => GetValue(StrokeLineJoinProperty);
		set => SetValue(StrokeLineJoinProperty, value);
	}

	protected internal CartesianChart? OwnerChart { get; set; }

	/// <inheritdoc />
	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change) {
		base.OnPropertyChanged(change);

		if (change.Property == IsVisibleProperty || change.Property == TargetSeriesProperty) {
			if (change.Property == TargetSeriesProperty) {
				MarkDataDirty();
			}
			OwnerChart?.ExportLegendSnapshotCache();
			NotifyChartChanged(true);
			return;
		}

		if (change.Property == TitleProperty ||
			change.Property == StrokeProperty ||
			change.Property == StrokeThicknessProperty ||
			change.Property == StrokeDashStyleProperty ||
			change.Property == StrokeLineCapProperty ||
			change.Property == StrokeLineJoinProperty) {
			OwnerChart?.ExportLegendSnapshotCache();
			OwnerChart?.RequestUpdate();
		}
	}

	/// <summary>
	/// Requests a cheap chart refresh after the owning indicator changes.
	/// </summary>
	protected void NotifyChartChanged(bool affectsDataBounds = false) {
		if (OwnerChart is null) {
			return;
		}

		if (affectsDataBounds) {
			OwnerChart.NotifyIndicatorDataChanged();
			return;
		}

		OwnerChart.RequestUpdate();
	}

	/// <summary>
	/// Renders the indicator into the supplied drawing context.
	/// </summary>
	public abstract void Render(DrawingContext context, Rect plotArea);

	/// <summary>
	/// Recomputes the indicator from the current series data.
	/// </summary>
	public abstract void Compute();

	/// <summary>
	/// Returns legend items contributed by this indicator.
	/// </summary>
	public virtual IEnumerable<ChartLegendItem> GetLegendItems(int indicatorIndex) {
		yield return new ChartLegendItem {
			Text = Title ?? GetType().Name.Replace("Indicator", string.Empty),
			Fill = Stroke ?? Brushes.Blue,
			Stroke = Stroke,
			MarkerShape = LegendMarkerShape.Line,
			IsVisible = IsVisible,
			SeriesIndex = indicatorIndex,
			Source = this,
			ToggleAction = _toggleVisibilityAction
		};
	}

	private void ToggleVisibility() => IsVisible = !IsVisible;

	/// <summary>
	/// Gets the action used by legend interactions to toggle this indicator.
	/// </summary>
	protected Action ToggleVisibilityAction => _toggleVisibilityAction;

	/// <summary>
	/// Gets the shared input data version used for indicator computed-value caches.
	/// </summary>
	protected int DataVersion => _dataVersion;

	/// <summary>
	/// Marks shared indicator input data as dirty.
	/// </summary>
	protected void MarkDataDirty() => _dataVersion++;

	internal void InvalidateData() => MarkDataDirty();

	internal virtual bool UsesCustomBounds() => false;

	/// <summary>
	/// Returns whether the supplied cached computed data version is still current.
	/// </summary>
	protected bool IsComputedCurrent(int computedDataVersion) => computedDataVersion == _dataVersion;

	/// <summary>
	/// Records that indicator computed output matches the current shared input data version.
	/// </summary>
	protected void MarkComputed(ref int computedDataVersion) => computedDataVersion = _dataVersion;

	/// <summary>
	/// Gets values that should participate in chart Y-axis bounds calculation.
	/// </summary>
	protected internal virtual IEnumerable<double> GetValuesForBounds() {
		yield break;
	}

	/// <summary>
	/// Creates the shared plotting layout used by computed line and band indicator overlays.
	/// </summary>
	protected IndicatorPlotLayout GetRenderLayout(CartesianChart chart, Rect plotArea) {
		IndicatorRenderLayout indicatorLayout = GetIndicatorRenderLayout(chart);
		double categoryWidth = indicatorLayout.XMax > indicatorLayout.XMin
			? Math.Max(1.0, indicatorLayout.XMax - indicatorLayout.XMin + 1.0)
			: Math.Max(1, CartesianChart.GetCategoryIndex(indicatorLayout.Categories, indicatorLayout.XMax));
		double plotCategoryWidth = plotArea.Width / categoryWidth;

		return new IndicatorPlotLayout(
			indicatorLayout.EffectiveMinY,
			indicatorLayout.EffectiveMaxY,
			indicatorLayout.XMin,
			indicatorLayout.XMax,
			plotCategoryWidth);
	}

	/// <summary>
	/// Creates the shared numeric/category layout and Y range used by computed indicator overlays.
	/// </summary>
	protected IndicatorRenderLayout GetIndicatorRenderLayout(CartesianChart chart) {
		CartesianChart.ChartRenderState resolvedWindowData = chart.ResolveCachedSeriesDataWindow();
		bool targetsSecondaryAxis = TargetSeries?.YAxisPosition == YAxisPosition.Secondary &&
		                             chart.SecondaryVerticalAxis is not null;
		ChartAxis verticalAxis = targetsSecondaryAxis
			? chart.SecondaryVerticalAxis!
			: chart.VerticalAxis!;
		(double minValue, double maxValue, _) = targetsSecondaryAxis
			? chart.GetSecondaryVisibleValueRange()
			: chart.GetVisibleValueRange(resolvedWindowData.VisibleStartIndex, resolvedWindowData.VisibleEndIndex);
		double effectiveMinY = targetsSecondaryAxis
			? minValue
			: chart.GetVerticalMinimumOverride() ?? minValue;
		double effectiveMaxY = targetsSecondaryAxis
			? maxValue
			: chart.GetVerticalMaximumOverride() ?? maxValue;

		bool usesContinuousX = chart.UsesDateTimeHorizontalAxis();
		double xMin;
		double xMax;
		if (usesContinuousX) {
			(double minX, double maxX, _) = chart.GetVisibleHorizontalRange(
				resolvedWindowData.CachedHorizontalMinimum,
				resolvedWindowData.CachedHorizontalMaximum);
			xMin = chart.HorizontalMinimumOverride ?? minX;
			xMax = chart.HorizontalMaximumOverride ?? maxX;
		} else {
			double upperCategory = CartesianChart.GetUpperVisibleCategoryIndex(resolvedWindowData.Categories, resolvedWindowData.CachedHorizontalMaximum);
			xMin = chart.HorizontalMinimumOverride ?? resolvedWindowData.CachedHorizontalMinimum;
			xMax = chart.HorizontalMaximumOverride ?? upperCategory;
		}

		Dictionary<object, int> categoryMap = chart.CreateCategoryIndexMap(resolvedWindowData.Categories);
		return new IndicatorRenderLayout(
			effectiveMinY,
			effectiveMaxY,
			xMin,
			xMax,
			usesContinuousX,
			categoryMap,
			resolvedWindowData.Categories,
			verticalAxis);
	}

	/// <summary>
	/// Renders a computed indicator line through categories that may not exist in the source series.
	/// </summary>
	protected void RenderIndicatorLine(
		DrawingContext context,
		Rect plotArea,
		List<Point> points) {
		if (TargetSeries?.OwnerChart is not CartesianChart chart) {
			return;
		}

		if (points.Count < 2) {
			return;
		}

		IndicatorRenderLayout layout = GetIndicatorRenderLayout(chart);

		_indicatorPoints.Clear();
		foreach (Point point in points) {
			object category = point.X;
			int categoryIndex = (int)Math.Round(point.X);
			if (categoryIndex >= 0 && categoryIndex < layout.Categories.Count) {
				category = layout.Categories[categoryIndex];
			}

			_indicatorPoints.Add(new IndicatorPoint(category, point.Y));
		}

		RenderIndicatorLine(context, plotArea, _indicatorPoints);
	}

	/// <summary>
	/// Renders a computed indicator line from explicit point coordinates.
	/// </summary>
	protected void RenderIndicatorLine(
		DrawingContext context,
		Rect plotArea,
		IReadOnlyList<IndicatorPoint> points) {
		if (TargetSeries?.OwnerChart is not CartesianChart chart) {
			return;
		}

		if (points.Count < 2) {
			return;
		}

		IBrush lineBrush = Stroke ?? Brushes.Blue;
		Pen pen = PenCache.GetPen(
			lineBrush,
			StrokeThickness,
			StrokeDashStyle,
			StrokeLineCap,
			StrokeLineJoin);
		IndicatorRenderLayout layout = GetIndicatorRenderLayout(chart);

		// Snap same-X chart pixels within the indicator plot, then simplify vertically.
		_renderedChartPoints.Clear();
		(IndicatorPoint Point, Point ChartPoint)? bufferedPoint = null;
		double bufferedX = double.NaN;
		bool bufferedMultipleValues = false;

		foreach (IndicatorPoint sourcePoint in points) {
			double x;
			double horizontalValue = 0.0;
			if (layout.UsesContinuousX) {
				if (!chart.TryResolveContinuousCategoryValue(
						sourcePoint.Category,
						layout.CategoryMap,
						layout.XMin,
						layout.XMax,
						layout.UsesContinuousX,
						out horizontalValue,
						false)) {
					continue;
				}
				x = plotArea.Left + chart.HorizontalValueToNormalizedPosition(
					horizontalValue,
					layout.XMin,
					layout.XMax) * plotArea.Width;
			} else if (!chart.TryResolveCategoryX(
					plotArea,
					sourcePoint.Category,
					layout.CategoryMap,
					layout.XMin,
					layout.XMax,
					layout.UsesContinuousX,
					out x,
					true)) {
				continue;
			}

			double normalizedValue = chart.GetNormalizedValue(layout.VerticalAxis, sourcePoint.Value, layout.EffectiveMinY, layout.EffectiveMaxY);
			double y = plotArea.Top + (1.0 - normalizedValue) * plotArea.Height;
			(IndicatorPoint Point, Point ChartPoint) chartPoint = (sourcePoint, new Point(x, y));
			if (layout.UsesContinuousX) {
				CartesianChart.AppendContinuousValuePixelSimplified(_renderedChartPoints, chartPoint, horizontalValue, layout.XMin, layout.XMax, ref bufferedPoint, ref bufferedX, ref bufferedMultipleValues);
			} else {
				_renderedChartPoints.Add(chartPoint);
			}
		}

		List<(IndicatorPoint Point, Point ChartPoint)> renderPoints = CartesianChart.DecimatePixelPointsByXY(
			_renderedChartPoints,
			plotArea.Width,
			point => point.ChartPoint.X,
			_routableChartPoints,
			new Func<(IndicatorPoint Point, Point ChartPoint), double>[] { point => point.ChartPoint.Y });

		if (renderPoints.Count < 2) {
			return;
		}

		var geometry = new StreamGeometry();
		using (StreamGeometryContext streamContext = geometry.Open()) {
			bool started = false;
			foreach ((IndicatorPoint Point, Point ChartPoint) renderPoint in renderPoints) {
				if (!started) {
					streamContext.BeginFigure(renderPoint.ChartPoint, false);
					started = true;
				} else {
					streamContext.LineTo(renderPoint.ChartPoint);
				}
			}

			if (started) {
				streamContext.EndFigure(false);
			}
		}

		context.DrawGeometry(null, pen, geometry);
		if (chart.AreRenderDiagnosticsEnabled) {
			chart.RecordRenderSourceDataPoints(points.Count);
			chart.RecordRenderedDataPoints(renderPoints.Count);
			chart.RecordDecimatedDataPoints(points.Count, renderPoints.Count);
			chart.RecordRenderGeometry(1);
		}
		RenderHitRegions(chart, plotArea, points, layout);
	}

	/// <summary>
	/// Registers direct-rendered indicator vertices as interactive chart regions.
	/// Vertex (not bucket) hits preserve exact Value/Category from the computed points.
	/// </summary>
	protected void RenderHitRegions(
		CartesianChart chart,
		Rect plotArea,
		List<Point> points,
		double xMin,
		double xMax,
		double effectiveMinY,
		double effectiveMaxY,
		double categoryWidth) {
		_indicatorPoints.Clear();
		foreach (Point point in points) {
			_indicatorPoints.Add(new IndicatorPoint(point.X, point.Y));
		}

		var layout = new IndicatorRenderLayout(
			effectiveMinY,
			effectiveMaxY,
			xMin,
			xMax,
			UsesContinuousX: false,
			_syntheticCategoryIndexes,
			Array.Empty<object>(),
			chart.VerticalAxis!);
		RenderHitRegions(chart, plotArea, _indicatorPoints, layout);
	}

	/// <summary>
	/// Registers direct-rendered indicator vertices as interactive chart regions
	/// using the exact category objects supplied by the caller.
	/// </summary>
	protected void RenderHitRegions(
		CartesianChart chart,
		Rect plotArea,
		IReadOnlyList<IndicatorPoint> points,
		IndicatorRenderLayout layout) {
		if (points.Count > 1000 || !chart.AreHitRegionsEnabled()) {
			return;
		}

		int pointIndex = 0;
		double hitSize = Math.Max(30.0, StrokeThickness * 2.0);

		foreach (IndicatorPoint point in points) {
			if (!chart.TryResolveCategoryX(
					plotArea,
					point.Category,
					layout.CategoryMap,
					layout.XMin,
					layout.XMax,
					layout.UsesContinuousX,
					out double x,
					true)) {
				pointIndex++;
				continue;
			}

			double normalizedValue = chart.GetNormalizedValue(layout.VerticalAxis, point.Value, layout.EffectiveMinY, layout.EffectiveMaxY);
			double y = plotArea.Top + (1.0 - normalizedValue) * plotArea.Height;

			var hitRect = new Rect(x - hitSize / 2, y - hitSize / 2, hitSize, hitSize);
			chart.HitRegions.Add(new DataPointHitRegion(
				hitRect, this, pointIndex, point.Category, point.Value, point.DataItem, null));

			pointIndex++;
		}
	}
}
