using System;
using System.Collections.Generic;

namespace Avalonia.Controls.Charts;

/// <summary>
/// An overlay whose values at the visible dates widen the financial chart's price range.
/// </summary>
public interface IFinancialChartOverlayBoundsProvider
{
    IEnumerable<double> GetFinancialOverlayValues(IReadOnlyCollection<DateTime> visibleDates);
}
