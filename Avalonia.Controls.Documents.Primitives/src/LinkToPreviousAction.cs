/*
 * Toggles whether the caret's section reuses the previous section's header or footer. The roles in
 * scope are the active band's role, or both roles when no band is active. The action is checked
 * when the section owns no band for any of those roles. Unlinking gives the section its own band
 * per role, and linking drops its own bands. All changes share one undo unit.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>
/// Toggles whether the caret's header or footer (whichever band the caret is in) is linked to the
/// previous section. Checked when the section has no band of its own for the roles in scope.
/// </summary>
internal sealed class LinkToPreviousAction : EditorAction, IToggleAction
{
	private static readonly PageBandRole[] AllRoles = { PageBandRole.Header, PageBandRole.Footer };

	public override string Id => "PageBand.LinkToPrevious";

	public override string DisplayName => "Link to Previous";

	public override bool CanExecute(ITextEditorHost host)
	{
		return !host.IsReadOnly && PageBandHelpers.GetSection(host) != null;
	}

	public bool IsChecked(ITextEditorHost host)
	{
		var section = PageBandHelpers.GetSection(host);
		if (section == null)
			return false;

		foreach (var role in GetRoles(host))
		{
			if (PageBandHelpers.GetSectionBand(section, role) != null)
				return false;
		}

		return true;
	}

	public override object? GetState(ITextEditorHost host)
	{
		return IsChecked(host);
	}

	public override void Execute(ITextEditorHost host)
	{
		if (PageBandHelpers.AsRichTextEditor(host) is not { } editor || PageBandHelpers.GetSection(host) is not { } section)
			return;

		var document = editor.Document;
		var caretBand = PageBandHelpers.GetActivePageBand(host);
		// Captured before the loop because setting section bands inside the loop changes what
		// IsChecked would return; it also names the undo unit.
		var wasChecked = IsChecked(host);

		using (PageBandHelpers.BeginPageBandUndoUnit(host, wasChecked ? "Unlink from Previous" : "Link to Previous"))
		{
			foreach (var role in GetRoles(host))
			{
				if (wasChecked)
				{
					var anchor = PageBandHelpers.GetSectionBand(section, role) ?? document.PageBands.Find(role, PageBandRule.FirstPageDifferent);
					// A band found as anchor is copied; with no anchor, a new band with the
					// Default rule is made instead.
					var band = anchor != null ? PageBandHelpers.CopyAsPageBand(anchor, role) : PageBandHelpers.CreatePageBand(role, PageBandRule.Default);
					document.PageBands.Add(band);
					PageBandHelpers.SetSectionBand(section, role, band);

					// When the caret was editing the anchor, editing moves to the new copy so it
					// continues in the section's own band.
					if (anchor != null && ReferenceEquals(caretBand, anchor))
						PageBandHelpers.ActivatePageBand(host, band);
				}
				else
				{
					var own = PageBandHelpers.GetSectionBand(section, role);
					if (own == null)
						continue;

					PageBandHelpers.SetSectionBand(section, role, null);

					// Only bands with the Default rule that ContainsPageBand no longer finds in
					// the document are removed. If the caret is in such a band, the main body is
					// activated first so the active document is not a removed band.
					if (own.Rule == PageBandRule.Default && !PageBandHelpers.ContainsPageBand(document, own))
					{
						if (ReferenceEquals(caretBand, own))
							((IInteractiveTextHost)host).ActivateDocument(null, null);

						document.PageBands.Remove(own);
					}
				}
			}
		}
	}

	private static PageBandRole[] GetRoles(ITextEditorHost host)
	{
		// For example, with the caret in a footer only Footer is in scope; with the caret in the
		// main body both roles are.
		var band = PageBandHelpers.GetActivePageBand(host);
		return band != null ? new[] { band.Role } : AllRoles;
	}
}
