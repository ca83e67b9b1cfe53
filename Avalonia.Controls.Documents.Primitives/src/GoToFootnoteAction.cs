using Avalonia.Controls;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Activates the document of the footnote whose reference stands at or immediately before the caret
/// in the main body.
/// </summary>
internal sealed partial class GoToFootnoteAction : EditorAction
{
	public override string Id => "Footnote.GoToNote";
	public override string DisplayName => "Go to Footnote";

	public override bool CanExecute(ITextEditorHost host)
	{
		// Only works from the main body; returns false while a footnote, header or footer document
		// is active.
		if (((IInteractiveTextHost)host).ActiveDocument != null)
			return false;
		if (((IInteractiveTextHost)host).Selection is not TextSelection selection)
			return false;
		return FindFootnote(selection) != null;
	}

	public override void Execute(ITextEditorHost host)
	{
		if (((IInteractiveTextHost)host).ActiveDocument != null)
			return;
		if (((IInteractiveTextHost)host).Selection is not TextSelection selection)
			return;
		var note = FindFootnote(selection);
		if (note == null)
			return;
		((IInteractiveTextHost)host).ActivateDocument(note.Document, note.Document.ContentStart);
	}

	/// <summary>
	/// Note that would be jumped to. Tries in order:
	/// <list type="number">
	/// <item>A note referenced at the caret position.</item>
	/// <item>A note referenced one position before the caret (so the jump also works when
	/// the caret has moved one character past the marker).</item>
	/// </list>
	/// </summary>
	internal static TextFootnote? FindFootnote(TextSelection selection)
	{
		var doc = selection.TextDocument;
		if (doc == null)
			return null;

		var caretInDoc = selection.CaretPosition;

		// First looks for a footnote reference at the caret's own node.
		if (FootnoteIdBeforeCaret(caretInDoc.Node) is int id)
			return doc.Footnotes.Find(id);

		// The caret might have moved past the marker. Look one position back.
		if (caretInDoc.Offset > 0 &&
			FootnoteIdBeforeCaret(doc.CreatePointer(caretInDoc.Offset - 1, LogicalDirection.Forward).Node) is int priorId)
		{
			// A found id that has no match in Footnotes returns whatever Find gives back for a
			// missing id.
			return doc.Footnotes.Find(priorId);
		}

		return null;
	}
}
