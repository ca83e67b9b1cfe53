using Avalonia.Headless.XUnit;
using System;
using System.Linq;
using Avalonia.LogicalTree;

namespace Avalonia.Controls.Documents.Tests;

/// <summary>
/// The element model before a document's text model exists: collections hold the elements,
/// parent and logical children follow them, and the nesting rules apply.
/// </summary>
public class ElementModelTests
{
    [AvaloniaFact]
    public void InlinesAddedToAParagraphBecomeItsChildren()
    {
        var paragraph = new Paragraph();
        var run = new RichRun("Hello");
        var bold = InlineFactory.Bold("world");

        paragraph.Inlines.Add(run);
        paragraph.Inlines.Add(bold);

        Assert.Equal(new RichInline[] { run, bold }, paragraph.Inlines.ToArray());
        Assert.Same(paragraph, run.Parent);
        Assert.Same(paragraph, ((ILogical)bold).LogicalParent);
        Assert.Equal(10, paragraph.GetTextLength());
    }

    [AvaloniaFact]
    public void AnInlineMovedToAnotherParagraphLeavesTheFirst()
    {
        var first = new Paragraph();
        var second = new Paragraph();
        var run = new RichRun("moved");
        first.Inlines.Add(run);

        second.Inlines.Add(run);

        Assert.Empty(first.Inlines);
        Assert.Single(second.Inlines);
        Assert.Same(second, run.Parent);

        Assert.True(second.Inlines.Remove(run));
        Assert.Null(run.Parent);
    }

    [AvaloniaFact]
    public void SettingAnInlinePastTheLastIndexThrows()
    {
        var paragraph = new Paragraph();
        paragraph.Inlines.Add(new RichRun("one"));

        Assert.Throws<ArgumentOutOfRangeException>(() => paragraph.Inlines[1] = new RichRun("two"));
        Assert.Single(paragraph.Inlines);
    }

    [AvaloniaFact]
    public void HyperlinksCannotBeNested()
    {
        var outer = InlineFactory.Hyperlink("outer", new Uri("https://example.invalid/a"));
        var span = new RichSpan();
        outer.Inlines.Add(span);

        Assert.Throws<InvalidOperationException>(() => span.Inlines.Add(new RichHyperlink()));
    }

    [AvaloniaFact]
    public void ADocumentKeepsItsBlocksAndBandsUntilItsTextModelExists()
    {
        var document = new FlowDocument();
        var bandsChanged = 0;
        document.PageBandsChanged += (_, _) => bandsChanged++;

        document.Blocks.Add(new Paragraph(new RichRun("body")));
        var header = new PageBand { Role = PageBandRole.Header };
        document.PageBands.Add(header);

        Assert.Single(document.Blocks);
        Assert.Same(header, document.PageBands.Find(PageBandRole.Header, PageBandRule.Default));
        Assert.Same(document, header.Parent);
        Assert.Equal(1, bandsChanged);
        Assert.Throws<InvalidOperationException>(() => new FlowDocument().PageBands.Add(header));
    }

    [AvaloniaFact]
    public void ABuilderPutsCellsIntoTheTableStartedLast()
    {
        var document = FlowDocumentBuilder.Create()
            .StartTable().AddTableCell("first")
            .StartTable().AddTableCell("second")
            .GetDocument();

        var tables = document.Blocks.OfType<Table>().ToArray();
        Assert.Equal(2, tables.Length);
        Assert.Single(tables[0].RowGroups[0].Rows[0].Cells);
        Assert.Single(tables[1].RowGroups[0].Rows[0].Cells);
    }
}
