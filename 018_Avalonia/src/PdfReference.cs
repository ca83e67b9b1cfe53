internal sealed class PdfReference : PdfObject
{
    public int Start { get; init; }

    public int End { get; init; }
}
