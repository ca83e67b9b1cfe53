/*
 * Turns an autolink into a hyperlink whose only child is a text run showing the bare URL.
 */
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.TextModel;
using Markdig.Renderers;
using Markdig.Syntax.Inlines;

/// <summary>
/// Renders autolinked URLs as clickable inline hyperlinks.
/// </summary>
internal sealed class AutolinkRenderer : ObjectRenderer<AutolinkInline>
{
    protected override void Write(DocumentSnapshotRenderer renderer, AutolinkInline obj)
    {
        var url = obj.Url ?? string.Empty;
        // Email autolinks get mailto: prepended to the target only, so the visible run still shows
        // the plain address.
        var hyperlink = new HyperlinkInlineDraft(obj.IsEmail ? $"mailto:{url}" : url);
        hyperlink.Inlines.Add(new RunInlineDraft(url));
        renderer.AddInline(hyperlink);
    }
}
