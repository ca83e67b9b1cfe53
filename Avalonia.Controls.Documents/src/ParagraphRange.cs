/// <summary>
/// A range of a paragraph's inline text.
/// </summary>
#pragma warning disable CA1815 // Struct equality not needed.
internal readonly record struct ParagraphRange(int Offset, int Length);
#pragma warning restore CA1815
