/*
 * Toggles first-page headers and footers, on or off together. IsChecked decides the current state
 * from two places: first-page bands in the document's page-band collection, and the first-page
 * header and footer of the active section. Execute reverses that state inside one named undo unit.
 * Turning it on adds a header band and a footer band. Turning it off removes the document bands
 * and clears the section's own first-page header and footer. Before anything is removed, the
 * editing focus is moved back to the document body if it is in a band that is about to go.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>Toggles a separate first-page header and footer. Turning it on adds first-page bands;
/// turning it off removes them so the regular header and footer show on the first page.</summary>
internal sealed class DifferentFirstPageAction : EditorAction, IToggleAction
{
    public override string Id => "PageBand.DifferentFirstPage";
    public override string DisplayName => "Different First Page";
    /// <summary>
    /// Needs an editable host that PageBandHelpers can treat as a rich text editor.
    /// </summary>
    public override bool CanExecute(ITextEditorHost host) => !host.IsReadOnly && PageBandHelpers.AsRichTextEditor(host) is not null;

    /// <summary>
    /// True if any one of the four sources exists. For example, a section with only a
    /// FirstPageFooter counts as on.
    /// </summary>
    public bool IsChecked(ITextEditorHost host)
    {
        if (PageBandHelpers.AsRichTextEditor(host) is not { } editor)
            return false;
        var bands = editor.Document.PageBands;
        return bands.Find(PageBandRole.Header, PageBandRule.FirstPage) is not null
               || bands.Find(PageBandRole.Footer, PageBandRule.FirstPage) is not null
               || (PageBandHelpers.GetSection(host) is { } section
                   && (section.FirstPageHeader is not null || section.FirstPageFooter is not null));
    }

    public override object? GetState(ITextEditorHost host) => IsChecked(host);

    public override void Execute(ITextEditorHost host)
    {
        if (PageBandHelpers.AsRichTextEditor(host) is not { } editor)
            return;
        var bands = editor.Document.PageBands;

        // The current state is read before the undo unit opens. Turning on runs only when all four
        // sources are absent, so both new bands are added without creating duplicates.
        var turningOn = !IsChecked(host);
        // The using declaration closes the unit when Execute returns, so every add or remove below
        // is undone as one step.
        using var undoUnit = PageBandHelpers.BeginPageBandUndoUnit(host, turningOn ? "Different First Page" : "Same First Page");
        if (turningOn)
        {
            bands.Add(PageBandHelpers.CreatePageBand(PageBandRole.Header, PageBandRule.FirstPage));
            bands.Add(PageBandHelpers.CreatePageBand(PageBandRole.Footer, PageBandRule.FirstPage));
        }
        else
        {
            foreach (var role in new[] { PageBandRole.Header, PageBandRole.Footer })
            {
                var first = bands.Find(role, PageBandRule.FirstPage);
                // If only the header band exists, the footer pass is skipped here.
                if (first is null)
                    continue;
                // Don't leave the user editing a band that's about to vanish.
                if (ReferenceEquals(PageBandHelpers.GetActivePageBand(host), first))
                    host.ActivateDocument(null, null);
                bands.Remove(first);
            }
            // The active section's own first-page header and footer count as on, so clear them too.
            if (PageBandHelpers.GetSection(host) is { } section)
            {
                // The active band is read again here, because deactivating in the loop above may
                // already have changed it.
                var active = PageBandHelpers.GetActivePageBand(host);
                if (active is not null
                    && (ReferenceEquals(active, section.FirstPageHeader) || ReferenceEquals(active, section.FirstPageFooter)))
                    host.ActivateDocument(null, null);
                section.FirstPageHeader = null;
                section.FirstPageFooter = null;
            }
        }
    }
}
