/// <summary>
/// A PDF dictionary kept as an ordered list of key/value pairs; Get and HasKey scan it in order and
/// match the first exactly equal key, and Get returns null when none matches.
/// </summary>
internal sealed class PdfDictionary : PdfObject
{
    public required List<KeyValuePair<string, PdfObject>> Pairs { get; init; }

    public PdfObject? Get(string key)
    {
        foreach (KeyValuePair<string, PdfObject> entry in Pairs)
        {
            if (entry.Key == key)
            {
                return entry.Value;
            }
        }

        return null;
    }

    public bool HasKey(string key)
    {
        foreach (KeyValuePair<string, PdfObject> entry in Pairs)
        {
            if (entry.Key == key)
            {
                return true;
            }
        }

        return false;
    }
}
