namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// An action with an on/off state, which toggle tools and menu items show as checked.
/// </summary>
public interface IToggleAction
{
    bool IsChecked(ITextEditorHost host);
}
