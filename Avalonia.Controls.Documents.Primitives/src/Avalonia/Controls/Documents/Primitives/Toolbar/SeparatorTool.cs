namespace Avalonia.Controls.Documents.Primitives.Toolbar;

/// <summary>
/// A thin rule between groups of tools; the toolbar shows it only between visible tools.
/// </summary>
public class SeparatorTool : EditorTool
{
}
