/*
 * Supplies the simple average type and a default title of "SMA" to the shared moving-average base
 * class.
 */
using Avalonia;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Simple Moving Average indicator.
    /// </summary>
    public class SMAIndicator : MovingAverageIndicatorBase
    {
        static SMAIndicator()
        {
            TitleProperty.OverrideDefaultValue<SMAIndicator>("SMA");
        }

        protected override MovingAverageType AverageType => MovingAverageType.Simple;
    }
}
