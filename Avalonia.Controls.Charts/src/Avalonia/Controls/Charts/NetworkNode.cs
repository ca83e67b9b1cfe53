namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents a node in a network graph.
    /// </summary>
    public class NetworkNode
    {
        /// <summary>
        /// Unique identifier for the node.
        /// </summary>
        public string Id { get; set; } = "";

        /// <summary>
        /// Display label for the node.
        /// </summary>
        public string Label { get; set; } = "";

        /// <summary>
        /// X coordinate of the node.
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Y coordinate of the node.
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Velocity in X direction.
        /// </summary>
        public double VelocityX { get; set; } = 0;

        /// <summary>
        /// Velocity in Y direction.
        /// </summary>
        public double VelocityY { get; set; } = 0;
    }
}
