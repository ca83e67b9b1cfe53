using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Media;

namespace Avalonia.Controls.Charts.Tests;

/// <summary>Charts given edge data: cleared, a single point, equal values, null items, no animation.</summary>
public class ChartEdgeDataTests
{
    public record Sale(string Month, double Amount);

    public record Node(string Id);

    public record Link(string From, string To);

    public record Row(string Name, bool[] Flags);

    private static readonly Sale[] Sales = [new("Jan", 3), new("Feb", 7)];

    private static Window Show(Control chart)
    {
        var window = new Window { Width = 400, Height = 300, Content = chart, Background = Brushes.White };
        window.Show();
        window.CaptureRenderedFrame()?.Dispose();
        return window;
    }

    /// <summary>The centre of the pixels within 40 of a colour.</summary>
    private static Point CentreOf(Window window, Color color)
    {
        using var frame = window.CaptureRenderedFrame()!;
        using var pixels = frame.Lock();
        var bgra = pixels.Format == Avalonia.Platform.PixelFormat.Bgra8888;
        var row = new byte[pixels.RowBytes];
        double sumX = 0, sumY = 0;
        var count = 0;
        for (var y = 0; y < pixels.Size.Height; y++)
        {
            Marshal.Copy(pixels.Address + y * pixels.RowBytes, row, 0, row.Length);
            for (var x = 0; x < pixels.Size.Width; x++)
            {
                int r = row[x * 4 + (bgra ? 2 : 0)], g = row[x * 4 + 1], b = row[x * 4 + (bgra ? 0 : 2)];
                if (row[x * 4 + 3] == 255 && Math.Abs(r - color.R) + Math.Abs(g - color.G) + Math.Abs(b - color.B) <= 40)
                {
                    sumX += x;
                    sumY += y;
                    count++;
                }
            }
        }

        Assert.True(count > 0, $"no pixel of {color}");
        return new Point(sumX / count, sumY / count);
    }

    [AvaloniaFact]
    public void ChartsEmptiedOfDataAnswerNoHitTest()
    {
        var pareto = new ParetoChart { IsAnimationEnabled = false, ItemsSource = Sales, ValuePath = "Amount", LabelPath = "Month" };
        var mirror = new MirrorBarChart { IsAnimationEnabled = false, ItemsSource = Sales, LeftValuePath = "Amount", RightValuePath = "Amount", LabelPath = "Month" };
        var icicle = new IcicleChart { IsAnimationEnabled = false, ItemsSource = Sales, ValuePath = "Amount", LabelPath = "Month" };
        (ChartBase Chart, Action Clear)[] charts =
        [
            (pareto, () => pareto.ItemsSource = null),
            (mirror, () => mirror.ItemsSource = null),
            (icicle, () => icicle.ItemsSource = null),
        ];

        foreach (var (chart, clear) in charts)
        {
            var window = Show(chart);
            var drawn = chart.HitRegions.First(r => r.Category is not "LEGEND_ITEM").Bounds.Center;
            Assert.NotNull(chart.HitTest(drawn));

            clear();
            window.CaptureRenderedFrame()?.Dispose();

            Assert.Null(chart.HitTest(drawn));
            window.Close();
        }
    }

    [AvaloniaFact]
    public void LineWithOnePointStillHasItsPoint()
    {
        var one = new[] { new Sale("Jan", 3) };
        foreach (CartesianSeries series in new CartesianSeries[]
                 {
                     new LineSeries { ItemsSource = one, CategoryPath = "Month", ValuePath = "Amount" },
                     new SplineSeries { ItemsSource = one, CategoryPath = "Month", ValuePath = "Amount" },
                 })
        {
            var chart = new CartesianChart { IsAnimationEnabled = false };
            chart.Series.Add(series);
            Show(chart);

            var point = Assert.Single(chart.HitRegions, r => r.Source == series);
            Assert.Equal(3, point.Value);
        }
    }

    [AvaloniaFact]
    public void HistogramOfEqualValuesCountsThemInTheBinThatHoldsThem()
    {
        var histogram = new HistogramSeries { ItemsSource = new[] { 50.0, 50.0, 50.0 } };

        var bins = histogram.GetDataPoints().ToList();

        Assert.Equal(3, bins[0].Value);
        Assert.Equal(3, bins.Sum(b => b.Value));
    }

    [AvaloniaFact]
    public void GraphWithoutAnimationIsLaidOutAtOnce()
    {
        var graph = new ForceDirectedGraph
        {
            IsAnimationEnabled = false,
            NodeIdPath = "Id",
            EdgeSourcePath = "From",
            EdgeTargetPath = "To",
            NodesSource = new[] { new Node("a"), new Node("b") },
            EdgesSource = new[] { new Link("a", "b") },
        };
        var window = Show(graph);

        // Two linked nodes settle where repulsion, the link's pull and the pull to the centre balance, about 70 apart.
        var first = CentreOf(window, Color.FromRgb(66, 133, 244));
        var second = CentreOf(window, Color.FromRgb(234, 67, 53));
        Assert.InRange(Point.Distance(first, second), 60, 80);
    }

    [AvaloniaFact]
    public void GaugeWithANullRangeDrawsTheOthers()
    {
        var gauge = new LinearGaugeChart
        {
            IsAnimationEnabled = false,
            Value = 50,
            ValueBrush = Brushes.Transparent,
            // A live collection is kept as it is, null entry included.
            Ranges = new ObservableCollection<LinearGaugeRange> { null!, new() { Start = 0, End = 100, Brush = Brushes.Red } },
        };
        var window = Show(gauge);

        CentreOf(window, Colors.Red);
    }

    [AvaloniaFact]
    public void MatrixCellsCarryTheirRowsItemWhenAnItemIsNull()
    {
        var second = new Row("B", [true, false]);
        var chart = new MatrixChart
        {
            IsAnimationEnabled = false,
            ItemsSource = new[] { new Row("A", [false, true]), null, second },
            RowLabelPath = "Name",
            ValuesPath = "Flags",
        };
        chart.SetValue(MatrixChart.ColumnLabelsProperty, new List<string> { "x", "y" });
        Show(chart);

        var cells = chart.HitRegions.Where(r => r.Source == chart).ToList();
        Assert.Equal(4, cells.Count);
        Assert.All(cells.Where(c => c.Category is "B: x" or "B: y"), c => Assert.Same(second, c.DataItem));
    }
}
