using System.Collections.Generic;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;

// Lays its children out vertically like StackLayoutNode and synthesizes an empty first
// line when there are no children.
internal class SectionNode : StackLayoutNode
{
    private readonly Avalonia.Controls.Documents.Section _source;

    public SectionNode(Avalonia.Controls.Documents.Section source)
        : base(source)
    {
        _source = source;
    }

    public Avalonia.Controls.Documents.Section Section => _source;

    /// <summary>
    /// The section's blocks become the child nodes that the base class stacks top to bottom.
    /// </summary>
    protected override IEnumerable<RichTextElement> GetEnumerable() => _source.Blocks;

    /// <summary>
    /// Gives an empty section a line, so it keeps a height and the caret has a place to sit.
    /// </summary>
    protected override bool EmitsSyntheticLineWhenChildless => true;
}
