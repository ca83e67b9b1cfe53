using System;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Event data for legend item clicked events.
    /// </summary>
    public sealed class LegendItemClickedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the legend item that was clicked.
        /// </summary>
        public ChartLegendItem Item { get; }
        
        /// <summary>
        /// Gets whether the item is now visible (true) or hidden (false).
        /// </summary>
        public bool IsNowVisible { get; }
        
        /// <summary>
        /// Initializes a new instance of the LegendItemClickedEventArgs.
        /// </summary>
        public LegendItemClickedEventArgs(ChartLegendItem item, bool isNowVisible)
        {
            // IsNowVisible is the item's visibility after the click was handled, not before. Both
            // values are fixed when the object is made.
            Item = item;
            IsNowVisible = isNowVisible;
        }
    }
}
