namespace Avalonia.Controls.Documents.Primitives.Adorners;

/// <summary>
/// The editor's adorner for the footnote and band documents it edits; it draws nothing of its own.
/// </summary>
public sealed class DocumentAdorner(RichTextEditor editor) : BlockAdorner
{
    public RichTextEditor Editor { get; } = editor;

    public override ToolbarTargetAreas TargetAreas => ToolbarTargetAreas.PageBand | ToolbarTargetAreas.Footnote;
}
