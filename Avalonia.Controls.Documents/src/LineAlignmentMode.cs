/// <summary>
/// Pairs widow-control and keep-together flags; ToString labels them BreakScopeFlags.
/// </summary>
internal readonly record struct LineAlignmentMode(bool WidowControl, bool KeepTogether)
{
    public override string ToString() => $"BreakScopeFlags {{ WidowControl = {WidowControl}, KeepTogether = {KeepTogether} }}";
}
