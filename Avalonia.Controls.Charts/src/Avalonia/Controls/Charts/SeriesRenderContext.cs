/*
 * Bundles everything one series needs for a single render pass (drawing target, plot rectangle,
 * category lookup, value-axis range, brushes, horizontal range and owning chart) into an immutable
 * value that is passed by `in`. It also works out how many category slots the series spans, which
 * callers use to size their work.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

public readonly struct SeriesRenderContext
{
	public readonly DrawingContext DrawingContext;

	public readonly Rect PlotArea;

	public readonly List<object> Categories;

	public readonly Dictionary<object, int> CategoryMap;

	public readonly double AxisMin;

	public readonly double AxisMax;

	public readonly IBrush FillBrush;

	public readonly IBrush? StrokeBrush;

	public readonly double MinX;

	public readonly double MaxX;

	public readonly int SeriesIndex;

	public readonly CartesianChart Chart;

	public SeriesRenderContext(DrawingContext drawingContext, Rect plotArea, List<object> categories, Dictionary<object, int> categoryMap, double axisMin, double axisMax, IBrush fillBrush, IBrush strokeBrush, double minX, double maxX, int seriesIndex, CartesianChart chart)
	{
		DrawingContext = drawingContext;
		PlotArea = plotArea;
		Categories = categories;
		CategoryMap = categoryMap;
		AxisMin = axisMin;
		AxisMax = axisMax;
		FillBrush = fillBrush;
		StrokeBrush = strokeBrush;
		MinX = minX;
		MaxX = maxX;
		SeriesIndex = seriesIndex;
		Chart = chart;
	}

	public double GetEffectiveCategoryCount(int fallbackCount = 0)
	{
		// A real horizontal range wins: MinX 2 and MaxX 5 give 5 - 2 + 1 = 4 slots. Otherwise the
		// category list is used, and if that is empty the fallback, with negatives clamped to 0.
		if (MaxX > MinX)
		{
			return Math.Max(1.0, MaxX - MinX + 1.0);
		}
		if (Categories.Count > 0)
		{
			return Categories.Count;
		}
		return Math.Max(0, fallbackCount);
	}
}
