internal sealed partial class DocumentLayoutBuilder
{
    private readonly record struct GridEdge(double Thickness, double Center, uint Argb);

    /// <summary>
    /// Start and end indices of every output list around one table cell, plus the cursor to
    /// restore; filled by BeginScope and EndScope, consumed by ShiftScope.
    /// </summary>
    private readonly record struct FlowScope(
        int LinesFrom,
        int LinesTo,
        int ChromeFrom,
        int ChromeTo,
        int LinksFrom,
        int LinksTo,
        int MarkerLinesFrom,
        int MarkerLinesTo,
        int MarkerShapesFrom,
        int MarkerShapesTo,
        int ParagraphsFrom,
        int ParagraphsTo,
        double SavedY);
}
