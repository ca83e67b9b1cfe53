/*
 * Copies selected fields of a ParseState into an immutable value snapshot, so each trace keeps the
 * formatting state as it was at that point in the pipeline. Because it is a record struct, two
 * snapshots are equal when every field matches. The trace analyzer relies on this when it compares
 * a whole trace against its default.
 */
using System.Runtime.CompilerServices;
using Avalonia.Controls.Documents.Serialization.Rtf;

/// <summary>
/// Represents a captured snapshot of inline formatting state at a specific point in the RTF pipeline.
/// This is an immutable record of the critical fields that control text color.
/// </summary>
internal readonly record struct TraceDetail
{
    /// <summary>
    /// Fields are read once here, so later changes to the ParseState do not show up in this
    /// snapshot.
    /// </summary>
    public TraceDetail(ParseState state)
    {
        ShadingPattern = state.ParagraphShading.Pattern;
        BackgroundColorIndex = state.ColorIndex;
        ForegroundColorIndex = state.FontIndex;
        BackgroundArgb = state.ParagraphShading.BackgroundArgb;
        ForegroundArgb = state.ParagraphShading.ForegroundArgb;
        LeftIndentTwips = state.LeftIndent;
        RightIndentTwips = state.RightIndent;
        FirstLineIndentTwips = state.FirstLineIndent;
        ListOverrideId = state.ColumnStart;
        ListLevel = state.ListIndex;
        // Starts from None so that each check below ORs in its own bit independently; several bits
        // can be set together.
        InlineFlags = InlineFormattingFlags.None;

        if (state.Strikethrough)
            InlineFlags |= InlineFormattingFlags.Bold;
        if (state.Superscript)
            InlineFlags |= InlineFormattingFlags.Italic;
        if (state.Subscript)
            InlineFlags |= InlineFormattingFlags.Underline;
        if (state.Hidden)
            InlineFlags |= InlineFormattingFlags.Superscript;
        if (state.Outline)
            InlineFlags |= InlineFormattingFlags.Subscript;
        if (state.Caps)
            InlineFlags |= InlineFormattingFlags.Strikethrough;
        if (state.SmallCaps)
            InlineFlags |= InlineFormattingFlags.Overline;
    }

    public int ShadingPattern { get; init; }
    public int BackgroundColorIndex { get; init; }
    public int ForegroundColorIndex { get; init; }
    /// <summary>
    /// Packed ARGB values, which the trace report prints as eight hex digits.
    /// </summary>
    public uint BackgroundArgb { get; init; }
    public uint ForegroundArgb { get; init; }
    public int LeftIndentTwips { get; init; }
    public int RightIndentTwips { get; init; }
    public int FirstLineIndentTwips { get; init; }
    public int ListOverrideId { get; init; }
    public int ListLevel { get; init; }
    public InlineFormattingFlags InlineFlags { get; init; }
}
