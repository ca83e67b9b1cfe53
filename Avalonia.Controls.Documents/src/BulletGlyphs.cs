using Avalonia.Controls.Documents.Primitives.DocumentNodes;

/// <summary>
/// The marker text of a bulleted list item.
/// </summary>
internal static class BulletGlyphs
{
    /// <summary>
    /// A bullet is the same for every item, so the item count does not change it.
    /// </summary>
    public static string GetBulletText(TextMarkerStyle markerStyle, int totalItems) => MarkerGlyphs.GetMarkerText(markerStyle, 0);
}
