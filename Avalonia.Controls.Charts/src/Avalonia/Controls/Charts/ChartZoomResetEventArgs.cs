/*
 * Init-only record of chart state before a zoom reset: the earlier zoom factor and the optional
 * previous viewport bounds on both axes.
 */
using System;
namespace Avalonia.Controls.Charts
{
	public sealed class ChartZoomResetEventArgs : EventArgs
	{
		public double? PreviousViewportMinX { get; init; }
		public double? PreviousViewportMaxX { get; init; }
		public double? PreviousViewportMinY { get; init; }
		public double? PreviousViewportMaxY { get; init; }
		public double PreviousZoomFactor { get; init; }
	}
}
