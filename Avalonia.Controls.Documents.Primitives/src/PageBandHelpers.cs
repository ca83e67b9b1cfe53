/*
 * Helpers for page bands (headers and footers) used by the page band actions. They find the band
 * being edited or the one nearest the caret, create or copy bands, and read or write a section's
 * header or footer slot. They also search sections for a band and switch the editor into a band.
 * Most of them need the host to be a RichTextEditor and return null or do nothing otherwise.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.TextModel;

internal static class PageBandHelpers
{
	public static RichTextEditor AsRichTextEditor(ITextEditorHost host)
	{
		return host as RichTextEditor;
	}

	/// <summary>
	/// Non-null only while a band's document is the active one, meaning a header or footer is being
	/// edited.
	/// </summary>
	public static PageBand? GetActivePageBand(ITextEditorHost host)
	{
		return ((IInteractiveTextHost)host).ActiveDocument?.OwnerFlowDocument as PageBand;
	}

	/// <summary>
	/// Prefers the band the paged view finds at the caret. Otherwise it falls back to the
	/// document-level band of that role with the Always rule.
	/// </summary>
	public static PageBand? GetPageBand(ITextEditorHost host, PageBandRole role)
	{
		RichTextEditor richTextEditor = AsRichTextEditor(host);
		TextSelection selection;
		if (richTextEditor == null || (selection = ((IInteractiveTextHost)host).Selection) == null)
		{
			return null;
		}
		if (((ITextViewHost)richTextEditor).TextView is PagedTextView pagedTextView)
		{
			PageBand pageBand = pagedTextView.FindPageBandAt(selection.CaretPosition, role);
			if (pageBand != null)
			{
				return pageBand;
			}
		}
		return ((IInteractiveTextHost)richTextEditor).Document.PageBands.Find(role, PageBandRule.Always);
	}

	/// <summary>
	/// The new band holds one empty paragraph, so it has content from the start.
	/// </summary>
	public static PageBand CreatePageBand(PageBandRole role, PageBandRule rule)
	{
		return new PageBand
		{
			Role = role,
			Rule = rule,
			Blocks = { new Paragraph() }
		};
	}

	/// <summary>
	/// Copies through a snapshot, so the new band's content is separate from the source's. The role
	/// is replaced and the rule reset to its default.
	/// </summary>
	public static PageBand CopyAsPageBand(PageBand source, PageBandRole role)
	{
		return new PageBand(TextDocument.FromSnapshot(((FlowDocument)source).CreateSnapshot())!)
		{
			Role = role,
			Rule = default(PageBandRule)
		};
	}

	/// <summary>
	/// Any role other than Header maps to the footer slot.
	/// </summary>
	public static PageBand? GetSectionBand(Section section, PageBandRole role)
	{
		if (role != PageBandRole.Header)
		{
			return section.Footer;
		}
		return section.Header;
	}

	/// <summary>
	/// A null band empties the slot.
	/// </summary>
	public static void SetSectionBand(Section section, PageBandRole role, PageBand? band)
	{
		if (role == PageBandRole.Header)
		{
			section.Header = band;
		}
		else
		{
			section.Footer = band;
		}
	}

	/// <summary>
	/// Searches only Section blocks, checking their four band slots and then nested sections.
	/// </summary>
	public static bool ContainsPageBand(FlowDocument document, PageBand band)
	{
		foreach (Block block in document.Blocks)
		{
			if (block is Section section && SectionContainsPageBand(section, band))
			{
				return true;
			}
		}
		return false;
	}

	private static bool SectionContainsPageBand(Section section, PageBand band)
	{
		if (section.Header == band || section.Footer == band || section.FirstPageHeader == band || section.FirstPageFooter == band)
		{
			return true;
		}
		foreach (Block block in section.Blocks)
		{
			if (block is Section section2 && SectionContainsPageBand(section2, band))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// When the editor is not paged and continuous layout hides bands, it switches to paged view
	/// first so the band can be seen. The caret goes to the band's start.
	/// </summary>
	public static void ActivatePageBand(ITextEditorHost host, PageBand band)
	{
		RichTextEditor editor = AsRichTextEditor(host);
		if (editor != null)
		{
			if (editor.ViewMode != DocumentViewMode.Paged && !editor.ShowPageBandsInContinuousLayout)
			{
				editor.ViewMode = DocumentViewMode.Paged;
			}
			editor.ActivateDocument(band, band.TextDocument.ContentStart);
		}
	}

	public static IDisposable? BeginPageBandUndoUnit(ITextEditorHost host, string displayName)
	{
		// Null when the host is not a RichTextEditor or has no undo manager. A using on null is
		// allowed, so callers then run without an undo unit.
		return AsRichTextEditor(host)?.UndoManager?.BeginUndoUnit(displayName);
	}

	/// <summary>
	/// The section the editor works in: the one whose header or footer is being edited, or else
	/// the innermost section around the caret of the main document.
	/// </summary>
	public static Section? GetSection(ITextEditorHost host)
	{
		if (AsRichTextEditor(host) is not { } editor)
		{
			return null;
		}
		if (GetActivePageBand(host) is { } band)
		{
			foreach (Block block in editor.Document.Blocks)
			{
				if (FindSectionOfBand(block, band) is { } owner)
				{
					return owner;
				}
			}
			return null;
		}
		// Walks up the parents from the caret's block, so the innermost section is found first.
		for (Avalonia.StyledElement? element = ((IInteractiveTextHost)host).Selection?.GetContainingBlock(); element != null; element = element.Parent)
		{
			if (element is Section section)
			{
				return section;
			}
		}
		return null;
	}

	/// <summary>
	/// Depth-first. The section holding the band in any of its four slots is returned before its
	/// children are searched.
	/// </summary>
	private static Section? FindSectionOfBand(Block block, PageBand band)
	{
		if (block is not Section section)
		{
			return null;
		}
		if (section.Header == band || section.Footer == band || section.FirstPageHeader == band || section.FirstPageFooter == band)
		{
			return section;
		}
		foreach (Block child in section.Blocks)
		{
			if (FindSectionOfBand(child, band) is { } inner)
			{
				return inner;
			}
		}
		return null;
	}
}
