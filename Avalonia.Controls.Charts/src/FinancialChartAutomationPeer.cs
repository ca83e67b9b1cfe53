using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

/// <summary>
/// Automation peer for FinancialChart providing comprehensive screen reader support.
/// </summary>
internal class FinancialChartAutomationPeer : ChartAutomationPeer
{
    /// <summary>
    /// Initializes a new instance of the FinancialChartAutomationPeer class.
    /// </summary>
    /// <param name="owner">The FinancialChart to provide automation for.</param>
    internal FinancialChartAutomationPeer(FinancialChart owner)
        : base(owner)
    {
    }

    /// <summary>
    /// Gets the automation control type for this peer.
    /// </summary>
    /// <returns>The automation control type (Custom for charts).</returns>
    protected override AutomationControlType GetAutomationControlTypeCore() => AutomationControlType.Custom;

    /// <summary>
    /// Gets the class name for this automation peer.
    /// </summary>
    /// <returns>The class name of the financial chart control.</returns>
    protected override string GetClassNameCore() => nameof(FinancialChart);

    /// <summary>
    /// Gets the name of the automation element (title or default).
    /// </summary>
    /// <returns>The chart name for screen readers.</returns>
    protected override string GetNameCore()
    {
        // The peer is only created for a FinancialChart owner, so this cast is expected to hold.
        var chart = (FinancialChart)Owner;

        // Use Title if available and not empty
        if (!string.IsNullOrEmpty(chart.Title))
        {
            // A non-empty Title becomes the spoken name; otherwise the base peer's name is used.
            return chart.Title;
        }

        return base.GetNameCore();
    }

    /// <summary>
    /// Gets the help text describing the financial chart.
    /// </summary>
    /// <returns>Help text about the chart type.</returns>
    protected override string? GetHelpTextCore()
    {
        // This fixed text is returned regardless of the chart's data or display style.
        return "Financial chart showing OHLC or candlestick data";
    }
}
