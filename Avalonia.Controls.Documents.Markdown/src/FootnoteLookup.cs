/*
 * Finds a footnote in a TextDocument, either by note id through its footnote collection or by
 * label with a linear, case-sensitive scan.
 */
using System;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Media;

internal static class FootnoteLookup
{
    public static TextFootnote? GetFootnote(TextDocument document, int noteId)
    {
        return document.Footnotes.Find(noteId);
    }

    public static TextFootnote? GetFootnoteByLabel(TextDocument document, string label)
    {
        foreach (var foot in document.Footnotes)
        {
            // The first footnote whose label matches wins, and the method returns null when none
            // match.
            if (string.Equals(foot.Label, label, StringComparison.Ordinal))
                return foot;
        }

        return null;
    }
}
