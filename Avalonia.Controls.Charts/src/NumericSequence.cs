using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Non-allocating, by-value typed accessor over an <see cref="IList"/>. When the underlying list is
/// one of the built-in <see cref="List{T}"/> / array types, indexing skips IList's per-get
/// <c>object</c> boxing for value types.
/// </summary>
internal readonly struct NumericSequence
{
    private readonly IList _list;

    // Typed views of the list. Exactly one is non-null when the runtime type is one we recognize; all are
    // null for everything else, and the indexer falls back to _list.
    private readonly List<double>? _doubleList;
    private readonly double[]? _doubleArray;
    private readonly List<float>? _floatList;
    private readonly float[]? _floatArray;
    private readonly List<int>? _intList;
    private readonly int[]? _intArray;
    private readonly List<decimal>? _decimalList;
    private readonly decimal[]? _decimalArray;

    /// <summary>
    /// The casts are done once here so the indexer only needs null checks. At most one typed view
    /// matches, because the concrete type is either a List or an array of one element type.
    /// </summary>
    public NumericSequence(IList list)
    {
        _list = list;
        _doubleList = list as List<double>;
        _doubleArray = list as double[];
        _floatList = list as List<float>;
        _floatArray = list as float[];
        _intList = list as List<int>;
        _intArray = list as int[];
        _decimalList = list as List<decimal>;
        _decimalArray = list as decimal[];
    }

    /// <summary>Number of items in the underlying list.</summary>
    public int Count => _list.Count;

    /// <summary>Value at <paramref name="index"/>, converted to double without allocating for built-in numeric lists.</summary>
    public double this[int index]
    {
        get
        {
            if (_doubleList != null) return _doubleList[index];
            if (_doubleArray != null) return _doubleArray[index];
            if (_floatList != null) return _floatList[index];
            if (_floatArray != null) return _floatArray[index];
            if (_intList != null) return _intList[index];
            if (_intArray != null) return _intArray[index];
            // The conversion from decimal to double can lose precision at large scales, but it
            // never throws.
            if (_decimalList != null) return (double)_decimalList[index];
            if (_decimalArray != null) return (double)_decimalArray[index];

            // Unrecognized concrete type: boxed numeric values are converted to double, anything else is NaN.
            return _list[index] switch
            {
                double d => d,
                float f => f,
                int i => i,
                decimal de => (double)de,
                long l => l,
                short sh => sh,
                byte by => by,
                _ => double.NaN
            };
        }
    }
}
