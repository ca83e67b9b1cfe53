/*
 * Redo command, enabled when the host is editable and the document's undo manager can redo. The
 * work is passed to the host's Redo.
 */
using System.Linq;
using Avalonia.Input;

namespace Avalonia.Controls.Documents.Primitives.Actions;

public sealed class RedoAction : EditorAction
{
	public override string Id => "Edit.Redo";

	public override string DisplayName => "Redo";

	public override KeyGesture? Gesture => PlatformHotkeys.GetConfiguration(null).Redo.FirstOrDefault();

	public override bool CanExecute(ITextEditorHost host)
	{
		if (!host.IsReadOnly)
		{
			// A missing document or undo manager counts as nothing to redo.
			return ((IInteractiveTextHost)host).TextDocument?.UndoManager?.CanRedo ?? false;
		}
		return false;
	}

	public override void Execute(ITextEditorHost host)
	{
		host.Redo();
	}
}
