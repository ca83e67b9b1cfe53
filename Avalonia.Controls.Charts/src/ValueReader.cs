using System;

/// <summary>
/// Read-only view that snapshots a <see cref="CachedPathReader"/>'s path, type and getter, so reads of items of
/// the captured type do not touch the cache.
/// </summary>
internal readonly struct ValueReader
{
    /// <summary>
    /// This field is null only for a Fallback reader; such a reader returns the fallback for every
    /// item.
    /// </summary>
    private readonly CachedPathReader? _cache;
    private readonly Type? _type;
    private readonly string? _path;
    private readonly Func<object, double>? _numeric;
    private readonly string _description;
    private readonly double _fallback;

    public ValueReader(CachedPathReader cache, Type? type, string? path, Func<object, double>? numeric, string description, double fallback)
    {
        _cache = cache;
        _type = type;
        _path = path;
        _numeric = numeric;
        _description = description;
        _fallback = fallback;
    }

    private ValueReader(double fallback)
    {
        _cache = null;
        _type = null;
        _path = null;
        _numeric = null;
        _description = string.Empty;
        _fallback = fallback;
    }

    /// <summary>
    /// Creates a reader that always returns <paramref name="fallback"/>.
    /// </summary>
    public static ValueReader Fallback(double fallback) => new ValueReader(fallback);

    /// <summary>
    /// Extracts the bound member's numeric value from <paramref name="item"/>.
    /// </summary>
    public double Read(object? item) =>
        item is null || string.IsNullOrEmpty(_path)
            ? _fallback
            : (_numeric is not null && item.GetType() == _type
                ? PropertyAccessor.InvokeOrDefault(_numeric, item, _description, _fallback)
                : _cache?.ReadDouble(item, _path, _fallback) ?? _fallback);
}
