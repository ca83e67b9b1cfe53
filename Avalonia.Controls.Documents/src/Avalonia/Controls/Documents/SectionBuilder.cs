/*
 * Fills the Section that FlowDocumentBuilder.AddSection hands to it. Paragraphs are appended to
 * the section's blocks, and AddText and AddBold write into the most recently added paragraph.
 */
using Avalonia.Controls.Documents;

namespace Avalonia.Controls.Documents;

public sealed class SectionBuilder
{
    private readonly Section _section;
    private Paragraph? _currentParagraph;

    internal SectionBuilder(Section section)
    {
        _section = section;
    }

    public SectionBuilder AddParagraph(string text)
    {
        var paragraph = new Paragraph();
        paragraph.Inlines.Add(new RichRun { Text = text });
        _section.Blocks.Add(paragraph);
        _currentParagraph = paragraph;
        return this;
    }

    public SectionBuilder AddParagraph()
    {
        var paragraph = new Paragraph();
        _section.Blocks.Add(paragraph);
        _currentParagraph = paragraph;
        return this;
    }

    public SectionBuilder AddText(string text)
    {
        EnsureCurrentParagraph();
        _currentParagraph!.Inlines.Add(new RichRun { Text = text });
        return this;
    }

    public SectionBuilder AddBold(string text)
    {
        EnsureCurrentParagraph();
        var bold = new RichBold();
        bold.Inlines.Add(new RichRun { Text = text });
        _currentParagraph!.Inlines.Add(bold);
        return this;
    }

    /// <summary>
    /// With no paragraph yet, one is created at the end of the section; after that, every text call
    /// reuses the latest paragraph.
    /// </summary>
    private void EnsureCurrentParagraph()
    {
        if (_currentParagraph == null)
        {
            _currentParagraph = new Paragraph();
            _section.Blocks.Add(_currentParagraph);
        }
    }
}
