using Avalonia.Controls.Documents.TextModel;

internal sealed partial class GoToFootnoteAction
{
	/// <summary>The note id of a footnote reference node; null for any other node or an unnumbered reference.</summary>
	private static int? FootnoteIdBeforeCaret(TextNode? node) =>
		node?.Kind == TextDocumentNodeKind.FootnoteReference && TextDocument.NoteIdOf(node) is var id && id != 0 ? id : null;
}
