using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Represents the X-position for a vertical caret origin.
/// </summary>
internal readonly struct HitPosition
{
    public HitPosition(double x, DocumentNode? node, int index)
    {
        X = x;
        Node = node;
        Index = index;
    }

    /// <summary>
    /// Gets the X-value to use when computing the caret position.
    /// </summary>
    public double X { get; }

    /// <summary>
    /// Gets the document node at the start position of the line.
    /// </summary>
    public DocumentNode? Node { get; }

    /// <summary>
    /// Gets the node-relative offset at the start position of the line.
    /// </summary>
    public int Index { get; }

    /// <summary>
    /// Gets a boolean value indicating whether a node and a node-relative offset are set.
    /// </summary>
    public bool HasNode => Node is not null && !(Index < 0);

    /// <summary>
    /// Creates a new <see cref="HitPosition"/> instance without a node.
    /// </summary>
    /// <param name="x">The X-value to use when computing the caret position.</param>
    /// <returns>A new hit position instance.</returns>
    public static HitPosition FromX(double x)
        => new(x, null, -1);

    /// <summary>
    /// Creates a new <see cref="HitPosition"/> instance based on this instance
    /// but with a node and offset.
    /// </summary>
    /// <param name="node">The node to be used when navigating node-relative.</param>
    /// <param name="index">The node-relative offset to be used when navigating node-relative.</param>
    /// <returns>A new <see cref="HitPosition"/> instance.</returns>
    public HitPosition WithNode(
        DocumentNode? node,
        int index)
        => new(X, node, index);

    /// <summary>
    /// Creates a new <see cref="HitPosition"/> instance with the node cleared.
    /// </summary>
    /// <returns>A new <see cref="HitPosition"/> instance.</returns>
    public HitPosition WithoutNode()
        => new(X, null, -1);
}

/// <summary>
/// None means the move failed; Boundary means the document edge was reached with no pointer; Found
/// carries the target.
/// </summary>
internal readonly struct NavigationResult
{
    public NavigationResult(TextPointer? pointer, bool isBoundary)
    {
        Pointer = pointer;
        IsBoundary = isBoundary;
    }

    public TextPointer? Pointer { get; }

    public bool IsBoundary { get; }

    public static NavigationResult None => default;

    public static NavigationResult Boundary => new(null, true);

    public static NavigationResult Found(TextPointer pointer)
        => new(pointer, false);
}
