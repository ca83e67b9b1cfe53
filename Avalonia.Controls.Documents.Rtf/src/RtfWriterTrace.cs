/// <summary>
/// Represents a single state transition recorded while tracing document generation.
/// </summary>
internal readonly record struct RtfWriterTrace
{
    /// <summary>
    /// Gets the zero-based sequence identifier for the event.
    /// </summary>
    public int SequenceNumber { get; init; }

    /// <summary>
    /// Gets the stage of the pipeline that produced the event.
    /// </summary>
    public string Stage { get; init; }

    /// <summary>
    /// Gets the textual representation of the node kind associated with the event.
    /// </summary>
    public string NodeKind { get; init; }

    /// <summary>
    /// Gets a value indicating whether the event carried metadata.
    /// </summary>
    public bool HasMetadata { get; init; }

    /// <summary>
    /// Gets the computed metadata hash code or <c>0</c> when no metadata payload was available.
    /// </summary>
    public int MetadataHashCode { get; init; }

    /// <summary>
    /// Gets the optional <see cref="TraceDetail" /> snapshot attached to the event.
    /// </summary>
    public TraceDetail? State { get; init; }

    /// <summary>
    /// Gets the emitted text or additional detail captured for the event.
    /// </summary>
    public string EmittedText { get; init; }
}
