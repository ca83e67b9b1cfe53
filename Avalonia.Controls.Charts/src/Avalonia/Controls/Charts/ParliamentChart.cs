using System;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Collections;
using Avalonia.Media;
using Avalonia.Metadata;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A hemicycle of seats, one dot per seat, coloured by party in collection order from left to
/// right.
/// </summary>
public class ParliamentChart : ChartBase
{
    public static readonly StyledProperty<double> InnerRadiusFactorProperty =
        AvaloniaProperty.Register<ParliamentChart, double>(nameof(InnerRadiusFactor), 0.4);

    private readonly AvaloniaList<ParliamentParty> _parties = new();

    static ParliamentChart()
    {
        AffectsRender<ParliamentChart>(InnerRadiusFactorProperty);
    }

    public ParliamentChart()
    {
        _parties.CollectionChanged += (_, _) =>
        {
            InvalidateLegendItems();
            InvalidateVisual();
        };
    }

    /// <summary>Gets the parties, in seating order.</summary>
    [Content]
    public AvaloniaList<ParliamentParty> Parties => _parties;

    /// <summary>Gets or sets the empty centre's share of the radius, from 0 to 0.9.</summary>
    public double InnerRadiusFactor
    {
        get => GetValue(InnerRadiusFactorProperty);
        set => SetValue(InnerRadiusFactorProperty, value);
    }

    /// <summary>Gets the number of seats of all parties.</summary>
    public int TotalSeats => _parties.Sum(p => Math.Max(0, p.Seats));

    protected override AutomationPeer OnCreateAutomationPeer() => new ParliamentChartAutomationPeer(this);

    protected override System.Collections.Generic.IReadOnlyList<ChartLegendItem> GetLegendItemsCore() =>
        _parties.Select((p, i) => new ChartLegendItem
        {
            Text = $"{p.Name} ({p.Seats})",
            Fill = SolidBrushCache.GetSolidBrush(p.Color),
            MarkerShape = LegendMarkerShape.Circle,
            SeriesIndex = i,
            Source = p
        }).ToList();

    public override void Render(DrawingContext context)
    {
        using var diagnostics = BeginRenderDiagnosticsScope(context);
        base.Render(context);
        HitRegions.Clear();
        var bounds = new Rect(Bounds.Size);
        if (bounds.Width <= 0 || bounds.Height <= 0)
            return;

        DrawTitle(context, bounds);
        var plot = GetPlotBoundsWithTitleAndLegend(bounds, out var legend).Deflate(10);
        var total = TotalSeats;
        RecordRenderSourceDataPoints(total);
        if (total > 0 && plot.Width > 0 && plot.Height > 0)
        {
            var outer = Math.Min(plot.Width / 2, plot.Height);
            var inner = outer * Math.Clamp(InnerRadiusFactor, 0, 0.9);
            var center = new Point(plot.Center.X, plot.Top + (plot.Height + outer) / 2);
            var rows = Math.Max(1, (int)Math.Round(Math.Sqrt(total * (outer - inner) / (Math.PI * (outer + inner)))));
            var step = (outer - inner) / rows;
            var seats = Seats(total, rows, inner, step);
            var seatRadius = Math.Max(1, step * 0.4);
            var party = 0;
            var partyEnd = _parties.Count > 0 ? Math.Max(0, _parties[0].Seats) : 0;
            for (var i = 0; i < seats.Length; i++)
            {
                while (i >= partyEnd && party < _parties.Count - 1)
                    partyEnd += Math.Max(0, _parties[++party].Seats);

                var (angle, radius) = seats[i];
                var point = new Point(center.X - radius * Math.Cos(angle), center.Y - radius * Math.Sin(angle));
                var brush = SolidBrushCache.GetSolidBrush(_parties[party].Color);
                context.DrawEllipse(GetHighlightBrush(brush, this, party), null, point, seatRadius * EasedProgress, seatRadius * EasedProgress);
                if (IsInteractive())
                    HitRegions.Add(new DataPointHitRegion(new Rect(point.X - seatRadius, point.Y - seatRadius, 2 * seatRadius, 2 * seatRadius),
                        this, party, _parties[party].Name, _parties[party].Seats, _parties[party]));
            }
        }

        if (legend.Width > 0 && legend.Height > 0)
            DrawLegendContent(context, legend);
    }

    /// <summary>
    /// Spreads the seats over the rows in proportion to each row's length and orders them by
    /// angle, so each party fills a wedge.
    /// </summary>
    private static (double Angle, double Radius)[] Seats(int total, int rows, double inner, double step)
    {
        var radii = Enumerable.Range(0, rows).Select(r => inner + step * (r + 0.5)).ToArray();
        var sum = radii.Sum();
        var counts = radii.Select(r => (int)Math.Floor(total * r / sum)).ToArray();
        for (var r = rows - 1; counts.Sum() < total; r = (r + rows - 1) % rows)
            counts[r]++;

        return Enumerable.Range(0, rows)
            .SelectMany(r => Enumerable.Range(0, counts[r]).Select(i => (Angle: counts[r] == 1 ? Math.PI / 2 : Math.PI * i / (counts[r] - 1), Radius: radii[r])))
            .OrderBy(s => s.Angle).ThenByDescending(s => s.Radius)
            .ToArray();
    }
}
