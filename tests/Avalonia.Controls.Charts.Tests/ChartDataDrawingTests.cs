using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace Avalonia.Controls.Charts.Tests;

/// <summary>Maps, radial, slope and point-and-figure charts draw, and answer the pointer, as their data says.</summary>
public class ChartDataDrawingTests
{
    public record Sale(string Month, double Amount);

    public record Change(string Name, double Before, double After);

    public record Price(DateTime Date, double Open, double High, double Low, double Close);

    private const string TwoSquares = """
        {"type":"FeatureCollection","features":[
         {"type":"Feature","id":"A","properties":{"name":"Alpha"},"geometry":{"type":"Polygon","coordinates":[[[0,0],[10,0],[10,10],[0,10],[0,0]]]}},
         {"type":"Feature","id":"B","properties":{"name":"Beta"},"geometry":{"type":"Polygon","coordinates":[[[10,0],[20,0],[20,10],[10,10],[10,0]]]}}]}
        """;

    private static Window Show(Control chart)
    {
        var window = new Window { Width = 400, Height = 300, Content = chart, Background = Brushes.White };
        window.Show();
        window.CaptureRenderedFrame()?.Dispose();
        return window;
    }

    /// <summary>How much colour the pixels of an area hold against white, 1 for each black pixel.</summary>
    private static double Ink(Window window, Rect area)
    {
        using var frame = window.CaptureRenderedFrame()!;
        using var pixels = frame.Lock();
        var row = new byte[pixels.RowBytes];
        var ink = 0.0;
        for (var y = (int)area.Top; y < (int)area.Bottom; y++)
        {
            Marshal.Copy(pixels.Address + y * pixels.RowBytes, row, 0, row.Length);
            for (var x = (int)area.Left; x < (int)area.Right; x++)
            {
                // Premultiplied pixels laid on white.
                var white = 255 - row[x * 4 + 3];
                ink += (765 - row[x * 4] - row[x * 4 + 1] - row[x * 4 + 2] - 3 * white) / 765.0;
            }
        }

        return ink;
    }

    [AvaloniaFact]
    public void MapWithoutLayersDrawsAndFollowsThePointer()
    {
        var map = new ShapeMap { IsAnimationEnabled = false, Layers = null };
        var window = Show(map);

        window.MouseMove(new Point(200, 150));

        Assert.Null(map.Layers);
    }

    [AvaloniaFact]
    public void MapKeepsItsOwnBackgroundAndPaddingWhileThePointerCrossesIt()
    {
        var map = new ShapeMap { IsAnimationEnabled = false, Background = Brushes.Yellow, Padding = new Thickness(4) };
        map.Layers!.Add(new ShapeLayer { GeoJson = TwoSquares });
        var window = Show(map);

        // Over a shape, then over the empty band above the map, then out of the window.
        window.MouseMove(new Point(100, 150));
        window.MouseMove(new Point(200, 20));
        window.MouseMove(new Point(-10, -10));

        Assert.Same(Brushes.Yellow, map.Background);
        Assert.Equal(new Thickness(4), map.Padding);
    }

    [AvaloniaFact]
    public void ChartKeepsItsOwnBackgroundWhenItsTooltipCloses()
    {
        var pie = new PieChart { IsAnimationEnabled = false, Background = Brushes.Yellow };
        pie.Series.Add(new PieSeries { ItemsSource = new[] { new Sale("Jan", 3), new Sale("Feb", 7) }, ValuePath = "Amount" });
        var window = Show(pie);

        // Over a slice, then off the pie.
        window.MouseMove(new Point(130, 110));
        window.MouseMove(new Point(5, 5));

        Assert.Same(Brushes.Yellow, pie.Background);
    }

    [AvaloniaFact]
    public void SlopeChartDrawsItsLabelsBesideBothEnds()
    {
        var chart = new SlopeChart
        {
            IsAnimationEnabled = false,
            ItemsSource = new[] { new Change("North", 3, 7), new Change("South", 6, 2) },
            LabelPath = "Name",
            StartValuePath = "Before",
            EndValuePath = "After",
        };
        var window = Show(chart);

        // The plot spans about x 106 to 294; start labels end 10px left of it, end labels begin
        // 10px right of it.
        Assert.True(Ink(window, new Rect(0, 0, 88, 300)) > 20, "start labels");
        Assert.True(Ink(window, new Rect(312, 0, 88, 300)) > 20, "end labels");
    }

    [AvaloniaFact]
    public void RadialBarChartForgetsItsBarsWhenItsDataGoes()
    {
        var chart = new RadialBarChart { IsAnimationEnabled = false, ItemsSource = new[] { new Sale("Jan", 3), new Sale("Feb", 7) }, CategoryPath = "Month", ValuePath = "Amount" };
        var window = Show(chart);
        Assert.NotEmpty(chart.HitRegions);

        chart.ItemsSource = Array.Empty<Sale>();
        window.CaptureRenderedFrame()?.Dispose();

        Assert.Empty(chart.HitRegions);
    }

    [AvaloniaFact]
    public void PointAndFigureReversalGetsABoxForEachBoxThePriceFell()
    {
        var chart = new FinancialChart { IsAnimationEnabled = false };
        var day = new DateTime(2024, 1, 1);
        var series = new PointAndFigureSeries
        {
            BoxSize = 1,
            ReversalAmount = 3,
            // Up from 10 to 14 (X at 11 to 14), down to 10.5 (O at 13, 12 and 11, not at 10, which
            // the price never reached), then on down to 9.5 (O at 10, not at 9).
            ItemsSource = new[]
            {
                new Price(day, 10, 10, 10, 10), new Price(day.AddDays(1), 10, 14, 10, 14),
                new Price(day.AddDays(2), 14, 14, 10.5, 11), new Price(day.AddDays(3), 11, 11, 9.5, 10),
            },
        };
        chart.Series.Add(series);
        Show(chart);

        var boxes = chart.HitRegions.Where(r => r.Source == series).OrderBy(r => r.DataPointIndex).Select(r => r.Value).ToList();

        Assert.Equal(new[] { 11.0, 12, 13, 14, 13, 12, 11, 10 }, boxes);
    }
}
