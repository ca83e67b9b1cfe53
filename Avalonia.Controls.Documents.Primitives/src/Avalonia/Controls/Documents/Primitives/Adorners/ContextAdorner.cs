namespace Avalonia.Controls.Documents.Primitives.Adorners;

/// <summary>
/// Follows the element at the editor's caret, the table or block its tools act on.
/// </summary>
public sealed class ContextAdorner(RichTextEditor editor) : BlockAdorner
{
    private RichTextElement? _context;

    public RichTextEditor Editor { get; } = editor;

    /// <summary>The element at the caret; null without a selection.</summary>
    public RichTextElement? Context => _context;

    public override ToolbarTargetAreas TargetAreas => _context is Table ? ToolbarTargetAreas.Table : ToolbarTargetAreas.Block;

    public override bool ShouldRender(DocumentNodes.DocumentNode node) => ReferenceEquals(node.Element, _context);

    public void Update(RichTextElement? context)
    {
        if (ReferenceEquals(_context, context))
            return;

        _context = context;
        RaiseChanged();
    }
}
