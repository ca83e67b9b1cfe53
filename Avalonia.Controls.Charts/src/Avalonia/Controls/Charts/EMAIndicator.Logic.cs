/*
 * Supplies the exponential average type and a default title of "EMA"; all computing and drawing
 * happens in the shared moving-average base class.
 */
using Avalonia;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Exponential Moving Average indicator.
    /// </summary>
    public class EMAIndicator : MovingAverageIndicatorBase
    {
        static EMAIndicator()
        {
            TitleProperty.OverrideDefaultValue<EMAIndicator>("EMA");
        }

        protected override MovingAverageType AverageType => MovingAverageType.Exponential;
    }
}
