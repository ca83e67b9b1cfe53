/*
 * Carries the details of a zoom change on one ChartAxis: the zoom factor and position before and
 * after, the resulting X and Y viewport bounds, and the earlier bounds, which are nullable. All
 * values are init-only.
 */
using System;
namespace Avalonia.Controls.Charts
{
	public sealed class ChartZoomEventArgs : EventArgs
	{
		public ChartAxis Axis { get; init; }
		public double PreviousZoomFactor { get; init; }
		public double CurrentZoomFactor { get; init; }
		public double PreviousZoomPosition { get; init; }
		public double CurrentZoomPosition { get; init; }
		public double ViewportMinX { get; init; }
		public double ViewportMaxX { get; init; }
		public double ViewportMinY { get; init; }
		public double ViewportMaxY { get; init; }
		public double? PreviousViewportMinX { get; init; }
		public double? PreviousViewportMaxX { get; init; }
		public double? PreviousViewportMinY { get; init; }
		public double? PreviousViewportMaxY { get; init; }
	}
}
