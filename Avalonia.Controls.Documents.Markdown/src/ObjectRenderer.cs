/*
 * Fixes Markdig's object renderer base so each Write receives a DocumentSnapshotRenderer.
 */
using Markdig.Renderers;

internal abstract class ObjectRenderer<TObject> : MarkdownObjectRenderer<DocumentSnapshotRenderer, TObject>
    where TObject : Markdig.Syntax.MarkdownObject
{
}
