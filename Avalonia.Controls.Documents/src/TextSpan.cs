/// <summary>
/// A span relative to a start offset.
/// </summary>
internal readonly record struct TextSpan(int RelativeStart, int Length)
{
    /// <summary>End offset: start plus length.</summary>
    public int RelativeEnd => RelativeStart + Length;

    public TextSpan WithLength(int length) => new TextSpan(RelativeStart, length);

    /// <summary>
    /// Start 0 and length 0, the same as default.
    /// </summary>
    public static TextSpan Zero => default;
}
