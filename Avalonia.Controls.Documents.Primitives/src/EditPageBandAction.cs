/*
 * Moves editing into the header or footer band for the caret's section. When GetPageBand finds no
 * band for the role, a new band with the first-page-different rule is made and added to the
 * document's page bands. Activation follows in both cases.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Activates the header or footer document for the caret's section, creating the band when absent.
/// </summary>
internal sealed class EditPageBandAction : EditorAction
{
	private readonly PageBandRole _role;

	public EditPageBandAction(PageBandRole role) => _role = role;

	public override string Id => _role == PageBandRole.Header ? "PageBand.GoToHeader" : "PageBand.GoToFooter";

	public override string DisplayName => _role == PageBandRole.Header ? "Edit Header" : "Edit Footer";

	public override bool CanExecute(ITextEditorHost host)
	{
		return !host.IsReadOnly &&
			   ((IInteractiveTextHost)host).Selection != null &&
			   PageBandHelpers.AsRichTextEditor(host) != null;
	}

	public override void Execute(ITextEditorHost host)
	{
		var editor = PageBandHelpers.AsRichTextEditor(host);
		if (editor == null || ((IInteractiveTextHost)host).Selection == null)
			return;

		var band = PageBandHelpers.GetPageBand(host, _role);
		if (band == null)
		{
			// The addition happens inside an undo unit named after the role, so inserting the band
			// can be undone as one step; activating it stays outside that unit.
			band = PageBandHelpers.CreatePageBand(_role, PageBandRule.FirstPageDifferent);
			using (PageBandHelpers.BeginPageBandUndoUnit(host, _role == PageBandRole.Header ? "Insert Header" : "Insert Footer"))
			{
				editor.Document.PageBands.Add(band);
			}
		}

		PageBandHelpers.ActivatePageBand(host, band);
	}
}
