/*
 * Removes the header or footer band chosen by the role given at construction. The target is the
 * active band when its role matches, and otherwise the band found for the caret. If that band is
 * being edited, the editor returns to the body before the band is removed, all within one undo
 * unit.
 */
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;

internal sealed class RemovePageBandAction : EditorAction
{
	private readonly PageBandRole role;

	public override string Id => (role != PageBandRole.Header) ? "PageBand.RemoveFooter" : "PageBand.RemoveHeader";

	public override string DisplayName => (role != PageBandRole.Header) ? "Remove Footer" : "Remove Header";

	public RemovePageBandAction(PageBandRole role)
	{
		this.role = role;
	}

	public override bool CanExecute(ITextEditorHost host)
	{
		if (!host.IsReadOnly)
		{
			return GetTargetBand(host) != null;
		}
		return false;
	}

	public override void Execute(ITextEditorHost host)
	{
		RichTextEditor richTextEditor = PageBandHelpers.AsRichTextEditor(host);
		if (richTextEditor == null)
		{
			return;
		}
		PageBand pageBand = GetTargetBand(host);
		if (pageBand == null)
		{
			return;
		}
		using (PageBandHelpers.BeginPageBandUndoUnit(host, DisplayName))
		{
			// Deactivating first keeps the editor from staying inside a band that is no longer in
			// the document.
			if (PageBandHelpers.GetActivePageBand(host) == pageBand)
			{
				((IInteractiveTextHost)host).ActivateDocument(null, null);
			}
			((IInteractiveTextHost)richTextEditor).Document.PageBands.Remove(pageBand);
		}
	}

	/// <summary>
	/// A band of the other role being edited is skipped, and the lookup then uses the caret.
	/// </summary>
	private PageBand? GetTargetBand(ITextEditorHost host)
	{
		PageBand pageBand = PageBandHelpers.GetActivePageBand(host);
		if (pageBand != null && pageBand.Role == role)
		{
			return pageBand;
		}
		return PageBandHelpers.GetPageBand(host, role);
	}
}
