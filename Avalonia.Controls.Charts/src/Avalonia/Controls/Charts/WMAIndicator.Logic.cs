/*
 * Supplies the weighted average type and a default title of "WMA" to the shared moving-average
 * base class.
 */
using Avalonia;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Weighted Moving Average indicator.
    /// </summary>
    public class WMAIndicator : MovingAverageIndicatorBase
    {
        static WMAIndicator()
        {
            TitleProperty.OverrideDefaultValue<WMAIndicator>("WMA");
        }

        protected override MovingAverageType AverageType => MovingAverageType.Weighted;
    }
}
