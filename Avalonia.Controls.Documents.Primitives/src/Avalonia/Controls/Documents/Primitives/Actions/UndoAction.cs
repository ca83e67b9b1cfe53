using Avalonia.Input;
using Avalonia.Input.Platform;
using System.Linq;

namespace Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Undo the last mutation in the document.
/// </summary>
public sealed class UndoAction : EditorAction
{
    /// <inheritdoc/>
    public override string Id => "Edit.Undo";

    /// <inheritdoc/>
    public override string DisplayName => "Undo";

    /// <inheritdoc/>
    public override KeyGesture? Gesture => PlatformHotkeys.GetConfiguration(null).Undo.FirstOrDefault();

    /// <inheritdoc/>
    public override bool CanExecute(ITextEditorHost host) => !host.IsReadOnly && (host.TextDocument?.UndoManager?.CanUndo ?? false);

    /// <inheritdoc/>
    public override void Execute(ITextEditorHost host) => host.Undo();
}
