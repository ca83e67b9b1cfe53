/*
 * Inserts a page-number field, or a page-count field for the Pages kind, at the selection.
 * Insertion is allowed only while a header or footer document is active and the host is editable.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Inserts a page number or page count field at the caret while a header or footer document is active.
/// </summary>
internal sealed class InsertPageNumberAction : EditorAction
{
	private readonly PageNumberFieldKind _kind;

	public InsertPageNumberAction(PageNumberFieldKind kind) => _kind = kind;

	/// <summary>
	/// Any kind other than Pages maps to the page-number Id and display name.
	/// </summary>
	public override string Id => _kind == PageNumberFieldKind.Pages ? "PageBand.InsertPageCount" : "PageBand.InsertPageNumber";

	public override string DisplayName => _kind == PageNumberFieldKind.Pages ? "Insert Page Count" : "Insert Page Number";

	public override bool CanExecute(ITextEditorHost host)
	{
		return !host.IsReadOnly &&
			   ((IInteractiveTextHost)host).Selection != null &&
			   ((IInteractiveTextHost)host).ActiveDocument is { IsPageBandDocument: true };
	}

	public override void Execute(ITextEditorHost host)
	{
		var doc = ((IInteractiveTextHost)host).TextDocument;
		var selection = ((IInteractiveTextHost)host).Selection;

		// Execute repeats the page-band check because it can run without CanExecute, and it also
		// returns when there is no document or selection.
		if (doc == null || selection == null ||
			((IInteractiveTextHost)host).ActiveDocument is not { IsPageBandDocument: true })
		{
			return;
		}

		using (doc.BeginSelectionContext(selection))
		using (doc.BeginChange())
		{
			selection.InsertPageNumberField(_kind);
		}
	}
}
