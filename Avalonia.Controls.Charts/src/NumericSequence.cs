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
    private readonly List<double>? _d;
    private readonly double[]? _a;
    private readonly List<float>? _f;
    private readonly float[]? _fa;
    private readonly List<int>? _i;
    private readonly int[]? _ia;
    private readonly List<decimal>? _de;
    private readonly decimal[]? _daa;

    /// <summary>
    /// The casts are done once here so the indexer only needs null checks. At most one typed view
    /// matches, because the concrete type is either a List or an array of one element type.
    /// </summary>
    public NumericSequence(IList list)
    {
        _list = list;
        _d = list as List<double>;
        _a = list as double[];
        _f = list as List<float>;
        _fa = list as float[];
        _i = list as List<int>;
        _ia = list as int[];
        _de = list as List<decimal>;
        _daa = list as decimal[];
    }

    /// <summary>Number of items in the underlying list.</summary>
    public int Count => _list.Count;

    /// <summary>Value at <paramref name="index"/>, converted to double without allocating for built-in numeric lists.</summary>
    public double this[int index]
    {
        get
        {
            if (_d != null) return _d[index];
            if (_a != null) return _a[index];
            if (_f != null) return _f[index];
            if (_fa != null) return _fa[index];
            if (_i != null) return _i[index];
            if (_ia != null) return _ia[index];
            // The conversion from decimal to double can lose precision at large scales, but it
            // never throws.
            if (_de != null) return (double)_de[index];
            if (_daa != null) return (double)_daa[index];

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
