using System;

namespace Avalonia.Controls.Charts;

/// <summary>
/// The equirectangular projection of the map charts: longitude -180..180 maps to X 0..360 and
/// latitude 90..-90 to Y 0..180 in map space, which is scaled to fit the chart area and centred.
/// </summary>
internal static class MapProjection
{
    private static readonly Rect WorldBounds = new(0, 0, 360, 180);

    /// <summary>The map-space point of a latitude and longitude.</summary>
    public static Point LatLonToViewport(double latitude, double longitude) => new(longitude + 180, 90 - latitude);

    /// <summary>The map space shown: the layers' bounds, or the whole world without any.</summary>
    public static Rect CalculateWorldMapBounds(Rect? layerBounds) =>
        layerBounds is { Width: > 0, Height: > 0 } bounds ? bounds : WorldBounds;

    /// <summary>The screen point of a latitude and longitude in the chart area.</summary>
    public static Point LatLonToScreen(double latitude, double longitude, Rect chartArea, Rect? layerBounds)
    {
        var map = CalculateWorldMapBounds(layerBounds);
        var scale = Math.Min(chartArea.Width / map.Width, chartArea.Height / map.Height);
        var offsetX = chartArea.Left + (chartArea.Width - map.Width * scale) / 2 - map.X * scale;
        var offsetY = chartArea.Top + (chartArea.Height - map.Height * scale) / 2 - map.Y * scale;
        var point = LatLonToViewport(latitude, longitude);
        return new Point(point.X * scale + offsetX, point.Y * scale + offsetY);
    }
}
