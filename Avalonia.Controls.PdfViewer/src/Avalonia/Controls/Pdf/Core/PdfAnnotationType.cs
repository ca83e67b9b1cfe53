/*
 * Lists the kinds of PDF annotation, numbered from zero in declaration order, from Unknown through
 * Redact.
 */
#pragma warning disable CS1591

using System;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Pdf.Core;

/// <summary>
/// Type of PDF annotation.
/// </summary>
public enum PdfAnnotationType
{
    /// <summary>
    /// Unknown is first, so it has value 0 and is the default for an unset field.
    /// </summary>
    Unknown,
    Text,
    Link,
    FreeText,
    Line,
    Square,
    Circle,
    Polygon,
    PolyLine,
    Highlight,
    Underline,
    Squiggly,
    StrikeOut,
    Stamp,
    Caret,
    Ink,
    Popup,
    FileAttachment,
    Sound,
    Movie,
    Widget,
    Screen,
    PrinterMark,
    TrapNet,
    Watermark,
    ThreeD,
    RichMedia,
    XfaWidget,
    Redact
}
