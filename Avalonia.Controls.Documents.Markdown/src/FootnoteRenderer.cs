/*
 * Renders a footnote's body into its own snapshot and attaches it to the outer document under the
 * footnote's number and label. The outer builder is swapped out while the body is written, then
 * restored before AddFootnote is called.
 */
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Markdig.Renderers;
using Markdig.Extensions.Footnotes;

/// <summary>
/// Renders one footnote definition as a nested safe document snapshot.
/// </summary>
internal sealed class FootnoteRenderer : ObjectRenderer<Footnote>
{
    protected override void Write(DocumentSnapshotRenderer renderer, Footnote obj)
    {
        var mapping = renderer.Tracker.GetReference(obj);

        var previousBuilder = renderer.SwapSnapshotBuilder(
            DocumentSnapshotBuilder.Create(TextDocumentNodeKind.Footnote));
        // FootnoteState refuses first-reference marking while its suppress count is above zero.
        // The two calls must stay paired so later references outside the body behave normally.
        renderer.Tracker.BeginSuppress();
        renderer.WriteChildren(obj);
        renderer.Tracker.EndSuppress();
        // A footnote with no blocks still gets one empty paragraph, so its nested snapshot is
        // never empty.
        if (obj.Count == 0)
        {
            renderer.SnapshotBuilder.AddParagraph();
        }

        // Build runs on the footnote builder before the swap back; afterwards SnapshotBuilder is
        // the outer builder again.
        var nested = renderer.SnapshotBuilder.Build();
        renderer.SwapSnapshotBuilder(previousBuilder);
        renderer.SnapshotBuilder.AddFootnote(mapping.Number, nested, mapping.Label);
    }
}
