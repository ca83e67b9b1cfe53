internal sealed class PdfStream : PdfObject
{
    public required PdfDictionary Start { get; init; }

    public int End { get; init; }

    public int StreamEnd { get; init; }
}
