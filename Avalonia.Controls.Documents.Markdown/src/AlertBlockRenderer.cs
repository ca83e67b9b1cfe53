/*
 * Wraps an alert's child blocks in an AlertBlock container and stores the alert kind as the
 * container's custom data. The container is started and its data set before the children are
 * written, and it is closed only after them, so every child block lands inside it.
 */
using System.Globalization;
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Markdig.Extensions.Alerts;
using Markdig.Renderers;

/// <summary>
/// Renders GitHub-style admonition blocks into container-based documents.
/// </summary>
internal sealed class AlertBlockRenderer : ObjectRenderer<AlertBlock>
{
    protected override void Write(DocumentSnapshotRenderer renderer, AlertBlock obj)
    {
        var kind = obj.Kind.ToString();
        // Keeps the first character in upper case and lowers the rest, so WARNING becomes Warning
        // and note becomes Note.
        kind = char.ToUpperInvariant(kind[0]) + kind[1..].ToLower(CultureInfo.InvariantCulture);

        renderer.SnapshotBuilder.StartContainer(MarkdownNodeKinds.AlertBlock);
        renderer.SnapshotBuilder.SetContainerCustomData(kind);
        renderer.WriteChildren(obj);
        renderer.SnapshotBuilder.EndContainer();
    }
}
