/// <summary>
/// Holds an index and advance amount; ToString labels it PageSeam.
/// </summary>
internal readonly record struct LineSpacing(int Index, double Advance)
{
    public override string ToString() => $"PageSeam {{ Index = {Index}, Advance = {Advance} }}";
}
