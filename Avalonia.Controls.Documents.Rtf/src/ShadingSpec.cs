/// <summary>
/// Immutable shading description holding a pattern number and foreground and background ARGB colors
/// as uints, printed by ToString under the label BlockShading.
/// </summary>
internal readonly record struct ShadingSpec
{
    public int Pattern { get; init; }

    public uint ForegroundArgb { get; init; }

    public uint BackgroundArgb { get; init; }

    public override string ToString()
    {
        return $"BlockShading {{ Pattern = {Pattern}, ForegroundArgb = {ForegroundArgb}, BackgroundArgb = {BackgroundArgb} }}";
    }
}
