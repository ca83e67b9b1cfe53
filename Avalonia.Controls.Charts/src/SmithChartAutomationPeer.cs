/*
 * Reports a SmithChart to accessibility tools as an image element named by the fixed class text
 * "SmithChart", so assistive software treats the chart as one picture.
 */
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;

/// <summary>
/// Provides automation support for <see cref="SmithChart"/>.
/// </summary>
internal class SmithChartAutomationPeer : ControlAutomationPeer
{
    internal SmithChartAutomationPeer(SmithChart owner)
        : base(owner)
    {
    }

    /// <inheritdoc/>
    protected override string GetClassNameCore()
    {
        return "SmithChart";
    }

    /// <inheritdoc/>
    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Image;
    }
}
