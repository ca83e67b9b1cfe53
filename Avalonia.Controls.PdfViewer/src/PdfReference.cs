/// <summary>
/// Indirect reference to an object by number and generation.
/// </summary>
internal sealed class PdfReference : PdfObject
{
    public int Number { get; init; }

    public int Gen { get; init; }
}
