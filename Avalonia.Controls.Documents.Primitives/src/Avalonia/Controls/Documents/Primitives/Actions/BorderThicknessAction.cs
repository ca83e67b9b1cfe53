/*
 * Declares the border thickness action for table cells. The block-property base writes the chosen
 * Thickness to the elements resolved through the shared table helper, limited to the TableCell
 * kind, and a fixed list of values is offered for pickers.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Input;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public class BorderThicknessAction : BlockPropertyAction<Thickness>
{
    public override string Id => "Block.BorderThickness";

    public override string DisplayName => "Border Thickness";

    public override KeyGesture? Gesture => null;

    protected override StyledProperty<Thickness> Property => Block.BorderThicknessProperty;

    protected override RichTextElement[] ResolveTargetElements(ITextEditorHost host)
        => TableTargets.ResolveTargetElements(host, TextDocumentNodeKind.TableCell);

    /// <summary>
    /// Offers four uniform thicknesses, from 0 (no border) to 3. A new array is built on each call.
    /// </summary>
    public override IEnumerable<Thickness> GetAvailableValues() => new[]
    {
        new Thickness(0),
        new Thickness(1),
        new Thickness(2),
        new Thickness(3)
    };
}
