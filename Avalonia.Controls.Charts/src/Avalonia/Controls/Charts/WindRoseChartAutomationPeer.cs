/*
 * Reports the wind rose chart to accessibility tools as an image element whose class name is the
 * fixed text "WindRoseChart", so assistive software treats the drawing as one picture.
 */
using Avalonia.Automation.Peers;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Provides automation support for <see cref="WindRoseChart"/>.
/// </summary>
internal class WindRoseChartAutomationPeer : ControlAutomationPeer
{
    internal WindRoseChartAutomationPeer(WindRoseChart owner)
        : base(owner)
    {
    }

    /// <inheritdoc/>
    protected override string GetClassNameCore()
    {
        return "WindRoseChart";
    }

    /// <inheritdoc/>
    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Image;
    }
}
