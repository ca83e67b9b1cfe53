using System;
using System.Runtime.CompilerServices;

/// <summary>
/// Single-entry per-property value extractor for one chart's current value path. The slot compiles a
/// getter on first use and re-resolves it only when the data item's type or the path string changes.
/// Every read returns the supplied fallback when no value can be obtained.
/// </summary>
internal sealed class CachedPathReader
{
    private string? _path;
    private Type? _type;
    private Func<object, double>? _numeric;
    /// <summary>
    /// Without this flag, a path that cannot be compiled would try to compile the getter again on
    /// every read.
    /// </summary>
    private bool _resolved; // a slot is resolved even when no getter could be compiled — cache that outcome
    private string _description = string.Empty;

    /// <summary>
    /// Clears the cached slot so the next use recompiles against the (new) path.
    /// </summary>
    public void ClearCache()
    {
        _path = null;
        _type = null;
        _numeric = null;
        _description = string.Empty;
        _resolved = false;
    }

    /// <summary>
    /// Gets the numeric value of <paramref name="item"/>'s bound member at <paramref name="path"/>,
    /// or <paramref name="fallback"/> when it cannot be read.
    /// </summary>
    public double ReadDouble(object? item, string? path, double fallback = double.NaN)
    {
        if (item is null || string.IsNullOrEmpty(path))
            return fallback;

        // Only one slot is kept, so items of different types that alternate in one list recompile
        // on every read.
        Recompile(item.GetType(), path);
        if (_numeric is null)
            return PropertyAccessor.TryGetPropertyValue<double>(item, path, out var v) ? v : fallback;
        return PropertyAccessor.InvokeOrDefault(_numeric, item, _description, fallback);
    }

    /// <summary>
    /// Resolves the accessor for <paramref name="item"/>'s type and <paramref name="path"/> and captures it in a
    /// <see cref="ValueReader"/>, so repeated reads of items of the same type skip the cache lookup.
    /// </summary>
    public ValueReader GetReader(object? item, string? path, double fallback = double.NaN)
    {
        if (item is null || string.IsNullOrEmpty(path))
            return ValueReader.Fallback(fallback);

        Recompile(item.GetType(), path);
        // The snapshot keeps whatever getter was compiled, even a null one. Later reads through
        // the reader for another type go back to this cache.
        return new ValueReader(this, _type, path, _numeric, _description, fallback);
    }

    private void Recompile(Type type, string path)
    {
        // Paths are compared with ordinal comparison, so a path that differs only in case counts
        // as a new path and is compiled again.
        if (_resolved && _type == type && string.Equals(_path, path, StringComparison.Ordinal))
            return;

        _path = path;
        _type = type;
        _numeric = PropertyAccessor.CreateGetter<double>(type, path);
        _description = $"reading '{path}' from '{type.Name}'";
        _resolved = true;
    }
}
