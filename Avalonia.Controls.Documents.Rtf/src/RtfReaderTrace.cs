/// <summary>
/// Represents a single trace point in the RTF reader pipeline.
/// </summary>
internal readonly record struct RtfReaderTrace
{
    public int SequenceNumber { get; init; }
    public string Stage { get; init; }
    public string? ControlWord { get; init; }
    public TraceDetail State { get; init; }
    /// <summary>
    /// Zero means no metadata; the analyzer skips such traces.
    /// </summary>
    public int MetadataHashCode { get; init; }
}
