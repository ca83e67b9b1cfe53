/*
 * Byte-sized decoration flags that combine; Strike is another name for Strikethrough.
 */
using System;

namespace Avalonia.Controls.Documents.TextModel.Formatting
{
    [Flags]
    public enum TextDecorationFlags : byte
    {
        None = 0,
        Underline = 1,
        Strikethrough = 2,
        Strike = Strikethrough,
        Overline = 4,
    }
}
