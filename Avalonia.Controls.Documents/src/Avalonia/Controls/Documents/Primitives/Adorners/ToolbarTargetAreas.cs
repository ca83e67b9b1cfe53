/*
 * Bit flags naming the areas a toolbar may act on; several names share the same bits.
 */
using System;

namespace Avalonia.Controls.Documents.Primitives.Adorners
{
    [Flags]
    public enum ToolbarTargetAreas
    {
        None = 0,
        Text = 1,
        Block = 2,
        Table = 4,
        List = 8,
        TableCells = 16,
        Image = 32,
        PageBand = 64,
        Footnote = 128,
        /// <summary>
        /// CaretAreas and All hold the same five bits and leave out TableCells, PageBand and
        /// Footnote, so All is not every flag.
        /// </summary>
        CaretAreas = Text | Block | Table | List | Image,
        All = Text | Block | Table | List | Image,

        // The areas under the names the editor's toolbar and tools use.
        CharacterFormatting = Text,
        ParagraphFormatting = Block,
        Structure = Table | List,
        Clipboard = All,
        SelectionSelectedText = Text,
        EditorText = Text,
        EditorAny = All,
    }
}
