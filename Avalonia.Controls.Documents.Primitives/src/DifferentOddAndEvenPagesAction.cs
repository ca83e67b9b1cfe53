/*
 * Toggles even-page headers and footers, on or off together. IsChecked looks only at even-page
 * bands in the document's page-band collection, with no section check. Execute reverses the state
 * inside one named undo unit. Turning it on adds an even header band and an even footer band.
 * Turning it off removes whichever even bands exist, and first returns editing to the body if the
 * band about to be removed is the active one.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;

/// <summary>Toggles separate headers and footers for even pages. Turning it on adds even-page
/// bands; turning it off removes them so one shared header and footer remain.</summary>
internal sealed class DifferentOddAndEvenPagesAction : EditorAction, IToggleAction
{
    public override string Id => "PageBand.DifferentOddAndEvenPages";
    public override string DisplayName => "Different Odd and Even Pages";
    /// <summary>
    /// Needs an editable host that PageBandHelpers can treat as a rich text editor.
    /// </summary>
    public override bool CanExecute(ITextEditorHost host) => !host.IsReadOnly && PageBandHelpers.AsRichTextEditor(host) is not null;

    public bool IsChecked(ITextEditorHost host)
    {
        if (PageBandHelpers.AsRichTextEditor(host) is not { } editor)
            return false;
        var bands = editor.Document.PageBands;
        return bands.Find(PageBandRole.Header, PageBandRule.Even) is not null
               || bands.Find(PageBandRole.Footer, PageBandRule.Even) is not null;
    }

    public override object? GetState(ITextEditorHost host) => IsChecked(host);

    public override void Execute(ITextEditorHost host)
    {
        if (PageBandHelpers.AsRichTextEditor(host) is not { } editor)
            return;
        var bands = editor.Document.PageBands;

        // The state is read once, before the undo unit opens. Turning on happens only when neither
        // even band exists, so both can be added without duplicates.
        var turningOn = !IsChecked(host);
        // The undo unit covers every add or remove below and is disposed when Execute returns.
        using var undoUnit = PageBandHelpers.BeginPageBandUndoUnit(host, turningOn ? "Different Odd and Even Pages" : "Same Odd and Even Pages");
        if (turningOn)
        {
            bands.Add(PageBandHelpers.CreatePageBand(PageBandRole.Header, PageBandRule.Even));
            bands.Add(PageBandHelpers.CreatePageBand(PageBandRole.Footer, PageBandRule.Even));
        }
        else
        {
            foreach (var role in new[] { PageBandRole.Header, PageBandRole.Footer })
            {
                var even = bands.Find(role, PageBandRule.Even);
                if (even is null)
                    continue;
                // Focus is moved back to the body before the band is removed, so editing is never
                // left inside a band that no longer exists.
                if (ReferenceEquals(PageBandHelpers.GetActivePageBand(host), even))
                    host.ActivateDocument(null, null);
                bands.Remove(even);
            }
        }
    }
}
