using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Returns from a footnote document to the footnote's reference in the main body.
/// </summary>
internal sealed class GoToFootnoteReferenceAction : EditorAction
{
	public override string Id => "Footnote.GoToReference";
	public override string DisplayName => "Go to Footnote Reference";

	public override bool CanExecute(ITextEditorHost host)
	{
		// Available only while a footnote sub-document is active, so it never runs from the main
		// body or from a header or footer.
		return ((IInteractiveTextHost)host).ActiveDocument is TextDocument sub
			&& sub.IsFootnoteDocument;
	}

	public override void Execute(ITextEditorHost host)
	{
		if (((IInteractiveTextHost)host).ActiveDocument is not { IsFootnoteDocument: true } sub || sub.ParentDocument is not { } main)
			return;

		TextFootnote? note = null;
		foreach (var footnote in main.Footnotes)
		{
			if (ReferenceEquals(footnote.Document, sub))
				note = footnote;
		}

		if (note == null)
			return;

		// The caret goes just after the note's first reference in the body.
		foreach (var node in main.EnumerateNodes())
		{
			if (node.Kind == TextDocumentNodeKind.FootnoteReference && TextDocument.NoteIdOf(node) == note.NoteId)
			{
				((IInteractiveTextHost)host).ActivateDocument(null, main.CreatePointer(node.AbsoluteEndOffset, LogicalDirection.Backward));
				return;
			}
		}
	}
}
