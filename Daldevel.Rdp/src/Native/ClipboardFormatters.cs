namespace Daldevel.Rdp.Native;

/// <summary>
/// The conversions between clipboard formats: at most one function for each pair of format ids.
/// </summary>
internal class ClipboardFormatters
{
    private readonly Dictionary<ClipboardFormatterKey, ConversionFunction> conversions = new();

    /// <summary>
    /// A later function for the same pair replaces the earlier one.
    /// </summary>
    public void SetConversionFunction(uint from, uint to, ConversionFunction function)
    {
        conversions[new ClipboardFormatterKey(from, to)] = function;
    }

    public bool TryGetConversionFunction(uint from, uint to, out ConversionFunction function)
    {
        return conversions.TryGetValue(new ClipboardFormatterKey(from, to), out function);
    }

    public ClipboardBuffer InvokeConversionFunction(uint from, nint data, uint size, ConversionFunction function)
    {
        return function(from, data, size) ?? ClipboardBuffer.Empty();
    }

    public IEnumerable<ClipboardFormatterKey> GetConversions() => conversions.Keys;

    /// <summary>
    /// The formats the given format can be converted to.
    /// </summary>
    public IEnumerable<uint> GetConversionsFrom(uint from) => conversions.Keys.Where(x => x.From == from).Select(x => x.To);

    /// <summary>
    /// The formats that can be converted to the given format.
    /// </summary>
    public IEnumerable<uint> GetConversionsTo(uint to) => conversions.Keys.Where(x => x.To == to).Select(x => x.From);
}
