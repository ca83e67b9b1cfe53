/*
 * Sets the background brush of table cells, so the "Block Background" command colours cells rather
 * than text runs, with no shortcut and no preset brush list.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public class BlockBackgroundAction : BlockPropertyAction<IBrush>
{
    public override string Id => "Block.Background";
    public override string DisplayName => "Block Background";
    public override KeyGesture? Gesture => null;
    protected override StyledProperty<IBrush> Property => RichTextElement.BackgroundProperty;

    /// <summary>
    /// Narrows the inherited target lookup to the containing table cells only.
    /// </summary>
    protected override RichTextElement[] ResolveTargetElements(ITextEditorHost host)
        => TableTargets.GetContainersOfKind(host, TextDocumentNodeKind.TableCell);

    public override IEnumerable<IBrush>? GetAvailableValues() => null;
}
