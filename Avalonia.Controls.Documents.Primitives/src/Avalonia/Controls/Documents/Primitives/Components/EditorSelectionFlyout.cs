namespace Avalonia.Controls.Documents.Primitives.Components;

/// <summary>
/// The flyout an editor shows beside a non-empty selection; its content is usually a toolbar.
/// </summary>
public class EditorSelectionFlyout : Flyout
{
}
