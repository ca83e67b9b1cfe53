using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Inserts a footnote at the current selection and activates the new footnote's document.
/// </summary>
internal sealed class InsertFootnoteAction : EditorAction
{
	public override string Id => "Footnote.Insert";
	public override string DisplayName => "Insert Footnote";

	public override bool CanExecute(ITextEditorHost host)
	{
		if (host.IsReadOnly)
			return false;
		if (((IInteractiveTextHost)host).TextDocument == null)
			return false;
		if (((IInteractiveTextHost)host).Selection == null)
			return false;
		// Don't allow inserting a footnote from inside a sub-document.
		if (((IInteractiveTextHost)host).ActiveDocument != null)
			return false;
		return true;
	}

	public override void Execute(ITextEditorHost host)
	{
		var doc = ((IInteractiveTextHost)host).TextDocument;
		var selection = ((IInteractiveTextHost)host).Selection;
		if (doc == null || selection == null)
			return;

		Footnote? footnote;
		using (doc.BeginSelectionContext(selection))
		using (doc.BeginChange())
		{
			footnote = selection.InsertFootnote();
		}

		// Jump to the new footnote's document.
		if (footnote != null)
		{
			var sub = footnote.TextDocument;
			((IInteractiveTextHost)host).ActivateDocument(sub, sub.ContentStart);
		}
	}
}
