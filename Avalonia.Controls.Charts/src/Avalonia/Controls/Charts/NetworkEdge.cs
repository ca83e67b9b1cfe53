namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents an edge (link) in a network graph.
    /// </summary>
    public class NetworkEdge
    {
        /// <summary>
        /// Source node identifier.
        /// </summary>
        public string Source { get; set; } = "";

        /// <summary>
        /// Target node identifier.
        /// </summary>
        public string Target { get; set; } = "";

        /// <summary>
        /// Weight of the edge (default: 1.0).
        /// </summary>
        public double Weight { get; set; } = 1.0;
    }
}
