/// <summary>
/// Outcome of checking numeric source data: unchanged, patched in place, or full rebuild needed.
/// </summary>
internal enum CacheStatus
{
    None,
    Incremental,
    FullRecompute
}
