/*
 * Bit flags for font styling; Bold, Italic and Underline combine with bitwise OR.
 */
using System;

namespace Avalonia.Controls;

[Flags]
public enum FontAttributes
{
    None = 0,
    Bold = 1 << 0,
    Italic = 1 << 1,
    Underline = 1 << 2,
}
