using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;

namespace Avalonia.Controls.Charts.Tests;

public class ChartJobTests
{
    public record Sale(string Month, double Amount);

    public record Candle(DateTime Date, double Open, double High, double Low, double Close);

    public record Region(string Code, double Value);

    private const string TwoSquares = """
        {"type":"FeatureCollection","features":[
         {"type":"Feature","id":"A","properties":{"name":"Alpha"},"geometry":{"type":"Polygon","coordinates":[[[0,0],[10,0],[10,10],[0,10],[0,0]]]}},
         {"type":"Feature","id":"B","properties":{"name":"Beta"},"geometry":{"type":"Polygon","coordinates":[[[10,0],[20,0],[20,10],[10,10],[10,0]]]}}]}
        """;

    private static readonly Sale[] Sales = [new("Jan", 3), new("Feb", 7)];

    private static Window Show(Control chart)
    {
        var window = new Window { Width = 400, Height = 300, Content = chart, Background = Brushes.White };
        window.Show();
        // Rendering the frame runs the charts' Render, which records their hit regions.
        window.CaptureRenderedFrame()?.Dispose();
        return window;
    }

    private static (byte R, byte G, byte B)[,] Capture(Window window)
    {
        using var frame = window.CaptureRenderedFrame()!;
        return Pixels(frame);
    }

    /// <summary>The pixels of a PNG file laid on white, as a window shows them.</summary>
    private static (byte R, byte G, byte B)[,] ReadPng(string path)
    {
        using var stream = File.OpenRead(path);
        using var png = WriteableBitmap.Decode(stream);
        return Pixels(png);
    }

    private static (byte R, byte G, byte B)[,] Pixels(WriteableBitmap bitmap)
    {
        using var pixels = bitmap.Lock();
        var bgra = pixels.Format == Avalonia.Platform.PixelFormat.Bgra8888;
        var row = new byte[pixels.RowBytes];
        var image = new (byte, byte, byte)[pixels.Size.Width, pixels.Size.Height];
        for (var y = 0; y < pixels.Size.Height; y++)
        {
            Marshal.Copy(pixels.Address + y * pixels.RowBytes, row, 0, row.Length);
            for (var x = 0; x < pixels.Size.Width; x++)
            {
                // Premultiplied pixels laid on white; opaque ones stay as they are.
                var white = 255 - row[x * 4 + 3];
                image[x, y] = ((byte)(row[x * 4 + (bgra ? 2 : 0)] + white), (byte)(row[x * 4 + 1] + white), (byte)(row[x * 4 + (bgra ? 0 : 2)] + white));
            }
        }

        return image;
    }

    /// <summary>How much dark the pixels of an area hold, 1 for each black pixel.</summary>
    private static double Ink((byte R, byte G, byte B)[,] image, Rect area)
    {
        var ink = 0.0;
        for (var x = (int)area.Left; x < (int)area.Right; x++)
        for (var y = (int)area.Top; y < (int)area.Bottom; y++)
            ink += (765 - image[x, y].R - image[x, y].G - image[x, y].B) / 765.0;
        return ink;
    }

    private static int CountPixels((byte R, byte G, byte B)[,] image, Rect area, Color color, int tolerance = 40)
    {
        var count = 0;
        for (var x = (int)area.Left; x < (int)area.Right; x++)
        for (var y = (int)area.Top; y < (int)area.Bottom; y++)
        {
            var (r, g, b) = image[x, y];
            if (Math.Abs(r - color.R) + Math.Abs(g - color.G) + Math.Abs(b - color.B) <= tolerance)
                count++;
        }

        return count;
    }

    private static int CountPixels(Window window, Color color, int tolerance = 40)
    {
        var image = Capture(window);
        return CountPixels(image, new Rect(0, 0, image.GetLength(0), image.GetLength(1)), color, tolerance);
    }

    private static PieChart Pie(PieSeries series)
    {
        var pie = new PieChart { IsAnimationEnabled = false };
        pie.Series.Add(series);
        return pie;
    }

    [AvaloniaFact]
    public void LineChartDrawsItsSeries()
    {
        var chart = new CartesianChart { IsAnimationEnabled = false };
        chart.Series.Add(new LineSeries { ItemsSource = Sales, CategoryPath = "Month", ValuePath = "Amount", Stroke = Brushes.Red, StrokeThickness = 3 });

        Assert.True(CountPixels(Show(chart), Colors.Red) > 50);
    }

    [AvaloniaFact]
    public void BarChartDrawsOneBarPerCategoryAsHighAsItsValue()
    {
        var chart = new CartesianChart { IsAnimationEnabled = false };
        chart.Series.Add(new BarSeries { ItemsSource = Sales, CategoryPath = "Month", ValuePath = "Amount", Fill = Brushes.Blue });
        var window = Show(chart);

        var series = (BarSeries)chart.Series[0];
        var bars = chart.HitRegions.Where(r => r.Source == series).OrderBy(r => r.DataPointIndex).ToList();
        Assert.Equal(2, bars.Count);
        Assert.Equal(7.0 / 3.0, bars[1].Bounds.Height / bars[0].Bounds.Height, 1);
        Assert.True(CountPixels(window, Colors.Blue) > 5000);
    }

    [AvaloniaFact]
    public void LargeBarSeriesGrowsItsBarsFromZero()
    {
        // 2000 bars take the fast path; the first half stands at 1, the second hangs at -1.
        var chart = new CartesianChart { IsAnimationEnabled = false };
        chart.Series.Add(new BarSeries { ItemsSource = Enumerable.Range(0, 2000).Select(i => i < 1000 ? 1.0 : -1.0).ToArray(), Fill = Brushes.Blue });
        var image = Capture(Show(chart));

        var rising = Enumerable.Range(0, 300).Where(y => CountPixels(image, new Rect(100, y, 60, 1), Colors.Blue) > 0).ToList();
        var falling = Enumerable.Range(0, 300).Where(y => CountPixels(image, new Rect(260, y, 60, 1), Colors.Blue) > 0).ToList();
        Assert.NotEmpty(rising);
        Assert.NotEmpty(falling);
        Assert.True(rising.Max() <= falling.Min() + 1, $"rising bars reach row {rising.Max()}, falling bars start at row {falling.Min()}");
    }

    [Fact]
    public void PathValueReadsAnIntAsANullableDouble()
    {
        Assert.True(PropertyAccessor.TryGetPropertyValue<double?>(new { Count = 3 }, "Count", out var count));
        Assert.Equal(3.0, count);
    }

    [AvaloniaFact]
    public void PieChartDrawsASlicePerValueAndTheHoveredSliceIsReported()
    {
        var series = new PieSeries { ItemsSource = Sales, ValuePath = "Amount" };
        var pie = Pie(series);
        var window = Show(pie);
        var hovered = new List<DataPointHoveredEventArgs>();
        pie.DataPointHovered += (_, e) => hovered.Add(e);

        // The first slice (30%) runs clockwise from 12 o'clock; the left half belongs to the second.
        window.MouseMove(new Point(130, 110));

        var hit = pie.HitTest(new Point(130, 110));
        Assert.NotNull(hit);
        Assert.Same(series, hit.Value.Source);
        Assert.Equal(1, hit.Value.DataPointIndex);
        Assert.Equal(7, hit.Value.Value);
        var e = Assert.Single(hovered);
        Assert.Same(series, e.Source);
        Assert.Equal(1, e.DataPointIndex);
        Assert.Null(pie.HitTest(new Point(5, 5)));
    }

    [AvaloniaFact]
    public void ClickingASliceSelectsItWhenSelectionIsEnabled()
    {
        var series = new PieSeries { ItemsSource = Sales, ValuePath = "Amount", IsSelectionEnabled = true, SelectionMode = ChartSelectionMode.SingleDeselect };
        var window = Show(Pie(series));
        var changes = 0;
        series.SelectionChanged += (_, _) => changes++;

        window.MouseDown(new Point(130, 110), MouseButton.Left);
        window.MouseUp(new Point(130, 110), MouseButton.Left);
        Assert.Equal(1, series.SelectedIndex);
        Assert.True(series.IsDataPointSelected(1));

        window.MouseDown(new Point(130, 110), MouseButton.Left);
        window.MouseUp(new Point(130, 110), MouseButton.Left);
        Assert.Equal(-1, series.SelectedIndex);
        Assert.Equal(2, changes);
    }

    [AvaloniaFact]
    public void ClickingALegendEntryHidesItsSeries()
    {
        var chart = new CartesianChart { IsAnimationEnabled = false };
        var series = new LineSeries { ItemsSource = Sales, CategoryPath = "Month", ValuePath = "Amount", Title = "Sales" };
        chart.Series.Add(series);
        var window = Show(chart);
        LegendItemClickedEventArgs? clicked = null;
        chart.LegendItemClicked += (_, e) => clicked = e;
        var entry = chart.HitRegions.Single(r => r.Category is "LEGEND_ITEM").Bounds.Center;

        window.MouseDown(entry, MouseButton.Left);

        Assert.False(series.IsVisible);
        Assert.NotNull(clicked);
        Assert.Equal("Sales", clicked.Item.Text);
        Assert.False(clicked.IsNowVisible);
    }

    [AvaloniaFact]
    public void FinancialChartDrawsRisingAndFallingCandles()
    {
        var chart = new FinancialChart { IsAnimationEnabled = false };
        var day = new DateTime(2024, 1, 1);
        chart.Series.Add(new CandlestickSeries { ItemsSource = new[] { new Candle(day, 10, 15, 8, 14), new Candle(day.AddDays(1), 14, 16, 9, 10) } });
        var window = Show(chart);

        Assert.True(CountPixels(window, Color.Parse("#4CAF50")) > 1000);
        Assert.True(CountPixels(window, Color.Parse("#F44336")) > 1000);
        Assert.Equal(2, chart.HitRegions.Count(r => r.Category is not "LEGEND_ITEM"));
    }

    [AvaloniaFact]
    public void MapDrawsEachGeoJsonShapeInTheColourOfItsValue()
    {
        var map = new ShapeMap { IsAnimationEnabled = false };
        map.Layers!.Add(new ShapeLayer
        {
            GeoJson = TwoSquares,
            ItemsSource = new[] { new Region("A", 1), new Region("B", 9) },
            RegionPath = "Code",
            ValuePath = "Value",
            MinValue = 0,
            MaxValue = 10,
            LowBrush = Brushes.White,
            HighBrush = Brushes.Black,
        });
        var image = Capture(Show(map));

        var left = image[100, 150];
        var right = image[300, 150];
        Assert.True(left.R > 200, $"low value drawn light, got {left}");
        Assert.True(right.R < 60, $"high value drawn dark, got {right}");
    }

    [AvaloniaFact]
    public void GaugeFillsItsTrackUpToTheValue()
    {
        var gauge = new LinearGaugeChart { IsAnimationEnabled = false, Value = 70, ValueBrush = Brushes.Blue };
        var window = Show(gauge);
        var at70 = CountPixels(window, Colors.Blue);

        gauge.Value = 20;
        var at20 = CountPixels(window, Colors.Blue);

        Assert.True(at20 > 0);
        Assert.InRange(at70 / (double)at20, 2.5, 4.5);
    }

    [AvaloniaFact]
    public async Task ExportWritesAPngAndRaisesItsResultEvent()
    {
        var pie = Pie(new PieSeries { ItemsSource = Sales, ValuePath = "Amount" });
        Show(pie);
        var path = Path.Combine(Path.GetTempPath(), $"chart-{Guid.NewGuid():N}.png");
        ChartExportCompletedEventArgs? completed = null;
        pie.ExportCompleted += (_, e) => completed = e;

        try
        {
            var result = await pie.ExportToPngAsync(path);

            Assert.True(result.Succeeded);
            Assert.NotNull(completed);
            Assert.Equal(path, completed.Target);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(path)[..4]);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [AvaloniaFact]
    public async Task ExportDrawsTheLegendAndItsLabelsAsTheWindowDoesAtAnyDpi()
    {
        var chart = new CartesianChart { IsAnimationEnabled = false };
        chart.Series.Add(new LineSeries { Title = "North", ItemsSource = Sales, CategoryPath = "Month", ValuePath = "Amount", Stroke = Brushes.Blue });
        chart.Series.Add(new LineSeries { Title = "South", ItemsSource = Sales, CategoryPath = "Month", ValuePath = "Amount", Stroke = Brushes.Red });
        var window = Show(chart);
        // The second legend entry, the last thing drawn: its 12px marker, then its label "South".
        var south = chart.HitRegions.Where(r => r.Category is "LEGEND_ITEM").ElementAt(1).Bounds;
        var label = new Rect(south.X + 17, south.Y, south.Width - 17, south.Height);
        var inkInWindow = Ink(Capture(window), label);
        var path = Path.Combine(Path.GetTempPath(), $"chart-{Guid.NewGuid():N}.png");

        try
        {
            foreach (var dpi in new[] { 96, 192 })
            {
                Assert.True((await chart.ExportToPngAsync(path, dpi)).Succeeded);
                var image = ReadPng(path);
                var scale = dpi / 96.0;

                Assert.True(CountPixels(image, new Rect(south.X, south.Y, 12, 12) * scale, Colors.Red) > 0, $"second marker at {dpi} dpi");
                // The label is there and as dark as in the window, neither lost nor thickened.
                Assert.InRange(Ink(image, label * scale) / (inkInWindow * scale * scale), 0.5, 1.5);
            }
        }
        finally
        {
            File.Delete(path);
        }
    }

    [AvaloniaFact]
    public async Task ExportToAnUnwritablePathRaisesTheFailure()
    {
        var pie = Pie(new PieSeries { ItemsSource = Sales, ValuePath = "Amount" });
        Show(pie);
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "missing", "chart.png");
        ChartExportFailedEventArgs? failed = null;
        var completed = false;
        pie.ExportFailed += (_, e) => failed = e;
        pie.ExportCompleted += (_, _) => completed = true;

        var result = await pie.ExportToPngAsync(path);

        Assert.False(result.Succeeded);
        Assert.IsType<DirectoryNotFoundException>(result.Exception);
        Assert.NotNull(failed);
        Assert.Equal(path, failed.Target);
        Assert.False(completed);
    }

    // Charts that failed to draw, or drew in the wrong place, on plain data.

    public record Day(DateTime Date, double Value);

    public record TimelineEvent(DateTime Date, string Label, string Colour);

    public record Flow(string From, string To, double Amount);

    [AvaloniaFact]
    public void CalendarHeatmapAddsUpTwoEntriesOfOneDay()
    {
        var day = new DateTime(2024, 3, 6);
        var heatmap = new CalendarHeatmapChart
        {
            IsAnimationEnabled = false, ReferenceDate = day, WeeksToShow = 4, DatePath = "Date", ValuePath = "Value",
            ItemsSource = new[] { new Day(day.AddHours(9), 1), new Day(day.AddHours(17), 3), new Day(day.AddDays(-1), 2) },
        };

        Show(heatmap);

        var cells = heatmap.HitRegions.Where(r => r.Category is not "LEGEND_ITEM").ToList();
        Assert.NotEmpty(cells);
        Assert.Contains(cells, r => r.Value == 4);
    }

    [AvaloniaFact]
    public void FlameGraphDrawsAStackTooDeepForItsLabels()
    {
        var root = new FlameItem { Label = "main", Value = 10 };
        var frame = root;
        for (var depth = 1; depth < 200; depth++)
        {
            var child = new FlameItem { Label = $"f{depth}", Value = 10 };
            frame.Children.Add(child);
            frame = child;
        }

        var flame = new FlameGraph { IsAnimationEnabled = false, LabelPath = "Label", ValuePath = "Value", ChildrenPath = "Children", ItemsSource = new[] { root } };
        Show(flame);

        Assert.Equal(200, flame.HitRegions.Count);
    }

    [AvaloniaFact]
    public void TimelineDrawsAnEventWhoseColourItCannotRead()
    {
        var day = new DateTime(2024, 1, 1);
        var timeline = new EventTimelineChart
        {
            IsAnimationEnabled = false, DatePath = "Date", LabelPath = "Label", BrushPath = "Colour",
            ItemsSource = new[] { new TimelineEvent(day, "Start", "Red"), new TimelineEvent(day.AddDays(10), "End", "not a colour") },
        };

        Show(timeline);

        Assert.Equal(2, timeline.HitRegions.Count(r => r.Category is not "LEGEND_ITEM"));
    }

    [AvaloniaFact]
    public void AlluvialNodesStayBelowTheTitle()
    {
        var chart = new AlluvialChart
        {
            IsAnimationEnabled = false, Title = "Flows",
            Nodes = new[] { new AlluvialNode { Id = "a", Step = 0, Value = 5 }, new AlluvialNode { Id = "b", Step = 1, Value = 5 } },
            Links = new[] { new AlluvialLink { Source = "a", Target = "b", Value = 5 } },
        };
        var window = Show(chart);

        // The 16 px title takes the top 30 px or so; the nodes fill the height below it, less 20 px padding.
        var nodes = chart.HitRegions.Where(r => r.DataItem is AlluvialNode).ToList();
        Assert.Equal(2, nodes.Count);
        Assert.All(nodes, r => Assert.True(r.Bounds.Top >= 45, $"node top at {r.Bounds.Top}"));
        Assert.All(nodes, r => Assert.InRange(r.Bounds.Bottom, window.Height - 21, window.Height - 19));
    }

    [AvaloniaFact]
    public void BeeswarmDotsTakeANewFill()
    {
        var chart = new BeeswarmPlotChart { IsAnimationEnabled = false, ItemsSource = Sales, CategoryPath = "Month", ValuePath = "Amount", Fill = Brushes.Red, PointRadius = 8 };
        var window = Show(chart);
        Assert.True(CountPixels(window, Colors.Red) > 50);

        chart.Fill = Brushes.Blue;

        Assert.True(CountPixels(window, Colors.Blue) > 50);
        Assert.Equal(0, CountPixels(window, Colors.Red));
    }

    [AvaloniaFact]
    public void ChordDiagramAnswersNoHitOnceItsDataIsGone()
    {
        var chart = new ChordDiagramChart
        {
            IsAnimationEnabled = false, SourcePath = "From", TargetPath = "To", ValuePath = "Amount",
            ItemsSource = new[] { new Flow("A", "B", 5), new Flow("B", "C", 3) },
        };
        var window = Show(chart);
        var node = chart.HitRegions.First().Bounds.Center;
        Assert.NotNull(chart.HitTest(node));

        chart.ItemsSource = null;
        window.CaptureRenderedFrame()?.Dispose();

        Assert.Null(chart.HitTest(node));
    }
}
