using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;
using Avalonia.Controls.Primitives;

// Concrete automation peers for the geometry-painted chart families. Each overrides
// GetAutomationControlTypeCore so assistive technologies see an Image or Custom element.

/// <summary>Peer for <see cref="HexbinChart"/>; reports an Image control type.</summary>
internal class HexbinChartAutomationPeer : ChartAutomationPeer
{
    internal HexbinChartAutomationPeer(HexbinChart owner) : base(owner)
    {
    }

    /// <inheritdoc />
    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        // The chart is drawn geometry with no child elements, so assistive technologies see it as
        // a single image.
        return AutomationControlType.Image;
    }

    /// <inheritdoc />
    protected override string GetClassNameCore()
    {
        return "HexbinChart";
    }
}

/// <summary>Peer for <see cref="HeatmapChart"/>; reports a Custom control type.</summary>
internal class HeatmapChartAutomationPeer : ChartAutomationPeer
{
    internal HeatmapChartAutomationPeer(HeatmapChart owner) : base(owner)
    {
    }

    /// <inheritdoc />
    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    /// <inheritdoc />
    protected override string GetClassNameCore()
    {
        return "HeatmapChart";
    }

    /// <summary>
    /// Produces a name from the chart Title first, otherwise falls back to the base composition.
    /// </summary>
    protected override string? GetNameCore()
    {
        // The cast holds because this peer is only constructed with a HeatmapChart owner.
        var heatmapChart = (HeatmapChart)Owner;

        // The title takes priority because it is the author-supplied description; an empty title
        // falls through to the base name.
        if (!string.IsNullOrEmpty(heatmapChart.Title))
        {
            return heatmapChart.Title;
        }

        return base.GetNameCore();
    }

    /// <summary>
    /// Announces the heatmap as a data-density matrix.
    /// </summary>
    protected override string GetHelpTextCore()
    {
        return "Heatmap chart showing data density matrix";
    }
}
