/*
 * Declares the border colour action for table cells. The block-property base applies the brush to
 * the elements that ResolveTargetElements returns, and those targets come from the shared table
 * helper, filtered to the TableCell node kind.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Public and unsealed, unlike the text toggles, so it can be subclassed.
/// </summary>
public class BorderBrushAction : BlockPropertyAction<IBrush?>
{
    public override string Id => "Block.BorderBrush";

    public override string DisplayName => "Border Color";

    public override KeyGesture? Gesture => null;

    protected override StyledProperty<IBrush?> Property => Block.BorderBrushProperty;

    protected override RichTextElement[] ResolveTargetElements(ITextEditorHost host)
        => TableTargets.ResolveTargetElements(host, TextDocumentNodeKind.TableCell);

    public override IEnumerable<IBrush?> GetAvailableValues() => null!;
}
