/// <summary>
/// Stream object: its dictionary plus the byte positions bounding its raw data.
/// </summary>
internal sealed class PdfStream : PdfObject
{
    public required PdfDictionary Dict { get; init; }

    public int ContentStart { get; init; }

    public int StreamEnd { get; init; }
}
