using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;

/// <summary>
/// A quote or HTML block: laid out as the section it is.
/// </summary>
internal class AlertSectionBase : SectionNode
{
    public AlertSectionBase(Section section) : base(section)
    {
    }
}

/// <summary>
/// A GitHub alert block, laid out as a quote.
/// </summary>
internal sealed class AlertBlockNode : AlertSectionBase
{
    public AlertBlockNode(MarkdownAlertBlock block) : base(block)
    {
    }
}

/// <summary>
/// A code block, laid out as the paragraph it is.
/// </summary>
internal sealed class CodeBlockNode : ParagraphNode
{
    public CodeBlockNode(MarkdownCodeBlock block) : base(block)
    {
    }
}

/// <summary>
/// A task list item, laid out as the list item it is.
/// </summary>
internal sealed class TaskListItemNode : ListItemDocumentNode
{
    public TaskListItemNode(MarkdownTaskListItem item) : base(item)
    {
    }
}

/// <summary>
/// A thematic break: the rule its container holds.
/// </summary>
internal sealed class ThematicBreakNode : BlockUIContainerNode
{
    public ThematicBreakNode(BlockUIContainer container) : base(container)
    {
    }
}
