/// <summary>
/// Normalizes Markdig footnote labels to visible marker text.
/// </summary>
internal static class FootnoteLabels
{
    /// <summary>
    /// Returns the original footnote label without Markdig's optional citation marker.
    /// </summary>
    public static string NormalizeLabel(string? label)
    {
        // Null and empty labels both become the empty label, so all such footnotes share one
        // entry.
        if (string.IsNullOrEmpty(label))
        {
            return string.Empty;
        }

        return label[0] == '^' ? label[1..] : label;
    }
}
