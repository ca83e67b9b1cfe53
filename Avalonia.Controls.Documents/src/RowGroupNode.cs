using System.Collections.Generic;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;

/// <summary>
/// StackLayoutNode that is used to render a collection of TableRow.
/// </summary>
internal class RowGroupNode : StackLayoutNode
{
    /// <summary>
    /// Kept separately from the base element so RowGroup stays typed without a cast.
    /// </summary>
    private readonly TableRowGroup _tableRowGroup;

    /// <summary>
    /// Underlying TableRowGroup for this node.
    /// </summary>
    public TableRowGroup RowGroup => _tableRowGroup;

    /// <summary>
    /// Initializes a new instance of the <see cref="RowGroupNode"/> class.
    /// </summary>
    public RowGroupNode(TableRowGroup tableRowGroup) : base(tableRowGroup)
    {
        // The constructor has no null check, so a null group only fails later, when RowGroup.Rows
        // is enumerated for child nodes.
        _tableRowGroup = tableRowGroup;
    }

    /// <inheritdoc />
    public override void Render(DrawingContext context)
    {
        // TableRowGroup does not render anything by itself.
    }

    /// <inheritdoc />
    protected override IEnumerable<RichTextElement> GetEnumerable() => RowGroup.Rows;
}
