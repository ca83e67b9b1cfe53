using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Serialization.Rtf;

/// <summary>
/// Row-level table layout read from RTF so export can reproduce it. Nullable members stay null when
/// the source omitted the control, keeping absence distinct from an explicit value. Record equality
/// compares the array members by reference, not by contents.
/// </summary>
internal sealed record TableFormatMetadata : RtfNodeMetadata
{
    internal string UnknownControlWords { get; init; }
    /// <summary>
    /// Parsed column widths; the raw \cellx boundaries are kept separately in
    /// OriginalColumnWidthsTwips.
    /// </summary>
    internal TableColumnWidth[] ColumnWidths { get; init; }

    /// <summary>
    /// Raw <c>\cellx</c> column boundaries in twips, preserved verbatim from the
    /// RTF source so they can be echoed on re-export.
    /// </summary>
    public int[]? OriginalColumnWidthsTwips { get; init; }

    /// <summary>Row height in twips from <c>\trrh</c>. Positive = exact; negative = at-least.</summary>
    public int? RowHeightTwips { get; init; }

    /// <summary>Top row-level border from <c>\trbrdrt</c> group.</summary>
    public RtfBorderMetadata? RowBorderTop { get; init; }

    /// <summary>Left row-level border from <c>\trbrdrl</c> group.</summary>
    public RtfBorderMetadata? RowBorderLeft { get; init; }

    /// <summary>Right row-level border from <c>\trbrdrr</c> group.</summary>
    public RtfBorderMetadata? RowBorderRight { get; init; }

    /// <summary>Bottom row-level border from <c>\trbrdrb</c> group.</summary>
    public RtfBorderMetadata? RowBorderBottom { get; init; }

    /// <summary>True when <c>\trhdr</c> was present in the source row (header row).</summary>
    public bool? IsHeaderRow { get; init; }

    /// <summary>True when <c>\trkeep</c> was present (keep row together across page breaks).</summary>
    public bool? KeepTogether { get; init; }

    /// <summary>
    /// Cell margin overrides from <c>\trpaddl/t/r/b</c> row-level RTF controls.
    /// Tuple values are (Left, Top, Right, Bottom) in twips; null = absent (document default applies).
    /// </summary>
    public (int? Left, int? Top, int? Right, int? Bottom)? CellPaddingTwips { get; init; }

    /// <summary>
    /// Horizontal/vertical merge flags from <c>\clmgf</c> (merge-from),
    /// <c>\clmrg</c> (merge-continue), and <c>\clvmgf</c>/<c>\clvmrg</c>.
    /// Null means no merge flags were emitted.
    /// </summary>
    public (bool MergeWithPrevious, bool MergeWithAbove)? CellMerge { get; init; }

    /// <summary>
    /// Row-level default vertical cell alignment from <c>\trvalign{t,c,b}</c>. Null when absent.
    /// </summary>
    public int? CellVerticalAlignment { get; init; }

    /// <summary>The column definitions the canonical writer emits, as written.</summary>
    public string? CanonicalColumns { get; init; }
}
