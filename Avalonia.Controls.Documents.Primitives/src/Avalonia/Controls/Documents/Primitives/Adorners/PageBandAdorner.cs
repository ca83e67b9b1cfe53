namespace Avalonia.Controls.Documents.Primitives.Adorners;

/// <summary>
/// The editor's adorner for the blocks of page bands; it draws nothing of its own.
/// </summary>
public sealed class PageBandAdorner : BlockAdorner
{
    public override ToolbarTargetAreas TargetAreas => ToolbarTargetAreas.PageBand;
}
