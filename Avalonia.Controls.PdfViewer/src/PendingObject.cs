/// <summary>A pending change to one existing object, written in place of the original.</summary>
internal sealed class PendingObject
{
    public required int ObjectNumber { get; init; }

    public required int GenerationNumber { get; init; }

    public required PdfObject Value { get; init; }

    /// <summary>
    /// Optional raw bytes for the object. It may be null.
    /// </summary>
    public byte[]? Payload { get; init; }
}
