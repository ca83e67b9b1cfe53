/*
 * Leaves header or footer editing by clearing the active document. It is enabled only while one is
 * active.
 */
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;

internal sealed class ReturnToBodyAction : EditorAction
{
	public override string Id => "Document.ReturnToBody";

	public override string DisplayName => "Return to Body";

	public override bool CanExecute(ITextEditorHost host)
	{
		return ((IInteractiveTextHost)host).ActiveDocument != null;
	}

	public override void Execute(ITextEditorHost host)
	{
		((IInteractiveTextHost)host).ActivateDocument(null, null);
	}
}
