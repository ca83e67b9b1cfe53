using System;

namespace Avalonia.Controls.Documents.TextModel
{
    /// <summary>
    /// Bit flags, so a node kind can combine several roles, such as a block that is also a
    /// container.
    /// </summary>
    [Flags]
    public enum NodeKindFlags
    {
        None = 0,
        Block = 1,
        Inline = 2,
        InlineContainer = 4,
        BlockContainer = 8,
        TableStructure = 16,
        /// <summary>
        /// Marks nodes that should be removed once they have no children left.
        /// </summary>
        RemoveWhenChildless = 32,
        Leaf = 64,
        Root = 128,

        // Other names the Markdown kinds are registered with.
        HasInlineChildren = InlineContainer,
        HasElementChildren = BlockContainer,

        /// <summary>The node's children belong to it and go with it when it moves.</summary>
        OwnsChildren = 256,
    }
}
