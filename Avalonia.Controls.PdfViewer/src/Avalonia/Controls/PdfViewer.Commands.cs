/*
 * Adds the viewer's annotation copy and paste helpers and its toolbar commands. TryCopyAnnotation
 * finds an annotation on the current page and keeps it in copiedAnnotation. AddAnnotation rebuilds
 * a stored annotation on a page at an offset: CreateAnnotation makes the page object from its
 * kind, then the stored properties are written onto the new index. Each command is built on first
 * access and cached in a backing field, so bindings always get the same instance. Page-based
 * commands take an int or numeric-string parameter through TryParsePage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// Returns false without throwing when the viewer is not the active owner, when no page is
    /// loaded, when nothing is found, or when the lookup throws. In the last case the failure is
    /// logged.
    /// </summary>
    internal bool TryCopyAnnotation()
    {
        var state = new AnnotationCopyState();
        if (!IsActiveOwner)
        {
            return false;
        }

        state.pdfiumPage = currentPage?.Page;
        if (state.pdfiumPage == null)
        {
            return false;
        }

        try
        {
            state.index = CurrentPageIndex;
            state.found = null;
            // The lookup runs through PdfiumAdapter.RunGated and reports back only through
            // state.found, so the null check below decides success.
            PdfiumAdapter.RunGated<AnnotationInfo>(state.ResolveAnnotation);
            if (state.found == null)
            {
                return false;
            }
            // The previous copy is only replaced once a new annotation was found; a failed attempt
            // leaves it as it was.
            copiedAnnotation = state.found;
            this.DisposeHandlers();
            return true;
        }
        catch (Exception ex)
        {
            PdfViewerLog.LogOperationFailure(this, "Copying annotation", ex);
            return false;
        }
    }

    /// <summary>
    /// The index from CreateAnnotation is passed on to WriteAnnotationProperties unchanged and
    /// returned to the caller.
    /// </summary>
    private int AddAnnotation(PdfiumPage page, int pageIndex, AnnotationInfo annotation, float offsetX, float offsetY)
    {
        int index = this.CreateAnnotation(page, pageIndex, annotation, offsetX, offsetY);
        PdfAnnotationHelper.WriteAnnotationProperties(page.PageHandle, index, annotation);
        return index;
    }

    /// <summary>
    /// Returns the new annotation's index on the page, or -1 for kinds it cannot build. Every
    /// geometry is shifted by offsetX and offsetY.
    /// </summary>
    private int CreateAnnotation(PdfiumPage page, int pageIndex, AnnotationInfo annotation, float offsetX, float offsetY)
    {
        PdfAnnotationColor? strokeColor = annotation.Color;
        PdfAnnotationColor? fillColor = annotation.InteriorColor;
        // With no border width, 2 is used for the stroke, the inset and the outline.
        float strokeWidth = annotation.BorderWidth.GetValueOrDefault(2f);

        IReadOnlyList<IReadOnlyList<FloatExtent>>? strokes = annotation.AnnotationType == OperationCode.Code15 ? annotation.InkStrokes : null;
        // A Code15 annotation whose first stroke has exactly 2 or 3 points is rebuilt as a line,
        // not as ink. Any further strokes are dropped.
        bool isLine = strokes != null && strokes.Count >= 1 && strokes[0].Count is 2 or 3;
        if (isLine)
        {
            IReadOnlyList<FloatExtent> points = strokes![0];
            FloatExtent start = OffsetPoint(points[0], offsetX, offsetY);
            // A stored LineEnd overrides the last point. For points (10,20),(30,40),(50,60) and
            // offset (5,5), the start is (15,25), the control is (35,45) and the end is (55,65).
            FloatExtent end = OffsetPoint(annotation.LineEnd ?? points[points.Count - 1], offsetX, offsetY);
            FloatExtent? control = points.Count == 3 ? OffsetPoint(points[1], offsetX, offsetY) : null;
            return page.AddLineAnnotation(start, end, strokeColor, strokeWidth, annotation.HasArrowHead, control, 0d);
        }

        // Any annotation with a stamp label that was not taken as a line becomes a stamp, whatever
        // its type. Missing contents fall back to the label, and a missing colour to
        // DefaultStampColorFor.
        string? stampName = annotation.StampLabel;
        if (stampName != null)
        {
            return PdfAnnotationHelper.CreateStampAnnotation(
                page,
                OffsetRect(annotation.Bounds, offsetX, offsetY),
                0d,
                0d,
                annotation.Contents ?? stampName,
                stampName,
                strokeColor ?? DefaultStampColorFor(stampName),
                annotation.Rotation,
                annotation.StampStyle,
                annotation.StampDetail);
        }

        // The shape kinds draw into bounds passed through InsetRect with the stroke width. Free
        // text and ink below use the rectangle that is only offset.
        FloatRect box = InsetRect(OffsetRect(annotation.Bounds, offsetX, offsetY), strokeWidth);
        switch (annotation.AnnotationType)
        {
            case OperationCode.Code5:
                return page.AddRectangleAnnotation(box, strokeColor, fillColor, strokeWidth, annotation.CornerRadius, annotation.Rotation);
            case OperationCode.Code6:
                return page.AddEllipseAnnotation(box, strokeColor, fillColor, strokeWidth, annotation.Rotation);
            case OperationCode.Code7:
            {
                // With no stored side count, a star gets 5 and a polygon 3. The later argument
                // passes the stored count, or 5, whatever the shape.
                int sides = annotation.IsStar ? annotation.Sides.GetValueOrDefault(5) : annotation.Sides.GetValueOrDefault(3);
                return page.AddPathAnnotation(box, strokeColor, fillColor, strokeWidth, sides, annotation.CornerRadius, annotation.IsStar, annotation.Sides.GetValueOrDefault(5), annotation.InnerRatio, annotation.Rotation);
            }
            case OperationCode.Code3:
            {
                FloatRect textRect = OffsetRect(annotation.Bounds, offsetX, offsetY);
                int index = PdfAnnotationHelper.CreateFreeTextAnnotation(page.PageHandle, pageIndex, textRect, annotation.Contents, annotation.FontName, annotation.FontSize, annotation.FontStyle, annotation.TextColor, strokeColor, fillColor, strokeWidth, annotation.TextAlignment, annotation.Rotation);
                // Wrapped text is only added when the free text annotation was created.
                if (index >= 0)
                {
                    AddWrappedTextAnnotation(page, index, textRect, annotation.Contents, annotation.FontName, annotation.FontSize, annotation.FontStyle, annotation.TextAlignment, annotation.TextColor, strokeColor, fillColor, strokeWidth);
                }

                return index;
            }
            case OperationCode.Code15:
            {
                if (annotation.InkStrokes == null)
                {
                    return -1;
                }

                IReadOnlyList<IReadOnlyList<FloatExtent>> offsetStrokes = OffsetPages(annotation.InkStrokes, offsetX, offsetY);
                FloatRect bounds = OffsetRect(annotation.Bounds, offsetX, offsetY);
                // Ink with no colour is drawn opaque black.
                return page.AddInkAnnotation(offsetStrokes, strokeColor ?? new PdfAnnotationColor(0, 0, 0, 255), strokeWidth, false, annotation.Rotation, bounds);
            }
            default:
                return -1;
        }
    }

    /// <summary>
    /// FloatExtent carries the point's x in Width and its y in Height.
    /// </summary>
    private static FloatExtent OffsetPoint(FloatExtent point, float offsetX, float offsetY)
    {
        return new FloatExtent
        {
            Width = point.Width + offsetX,
            Height = point.Height + offsetY
        };
    }

    /// <summary>
    /// All four edges move together, so width and height stay unchanged.
    /// </summary>
    private static FloatRect OffsetRect(FloatRect rect, float offsetX, float offsetY)
    {
        return new FloatRect
        {
            Left = rect.Left + offsetX,
            Right = rect.Right + offsetX,
            Bottom = rect.Bottom + offsetY,
            Top = rect.Top + offsetY
        };
    }

    /// <summary>
    /// Builds new lists for every stroke, so the stored annotation's strokes are not changed.
    /// </summary>
    private static IReadOnlyList<IReadOnlyList<FloatExtent>> OffsetPages(IReadOnlyList<IReadOnlyList<FloatExtent>> strokes, float offsetX, float offsetY)
    {
        return strokes
            .Select(stroke => (IReadOnlyList<FloatExtent>)stroke.Select(p => OffsetPoint(p, offsetX, offsetY)).ToList())
            .ToList();
    }

    /// <summary>
    /// Every command here is enabled only while HasDocument is true, unless a different condition
    /// is given.
    /// </summary>
    public ICommand ZoomInCommand => printAction ?? (printAction = new RelayCommand(_ => ZoomIn(), _ => HasDocument));

    public ICommand ZoomOutCommand => pageNavigator ?? (pageNavigator = new RelayCommand(_ => ZoomOut(), _ => HasDocument));

    public ICommand ResetZoomCommand => openAction ?? (openAction = new RelayCommand(_ => ResetZoom(), _ => HasDocument));

    /// <summary>Command: fit the document width in the viewport (toolbar View menu).</summary>
    public ICommand FitWidthCommand => fitWidthCommand ?? (fitWidthCommand = new RelayCommand(_ => FitWidth(), _ => HasDocument));

    /// <summary>Command: fit the whole page in the viewport (toolbar View menu).</summary>
    public ICommand FitPageCommand => fitPageCommand ?? (fitPageCommand = new RelayCommand(_ => FitPage(), _ => HasDocument));

    /// <summary>Command: navigate to the next page (disabled on the last page).</summary>
    public ICommand NextPageCommand => nextPageCommand ?? (nextPageCommand = new RelayCommand(_ => NextPage(), _ => HasDocument && CurrentPage < PageCount));

    /// <summary>Command: navigate to the previous page (disabled on the first page).</summary>
    public ICommand PreviousPageCommand => previousPageCommand ?? (previousPageCommand = new RelayCommand(_ => PreviousPage(), _ => HasDocument && CurrentPage > 1));

    /// <summary>
    /// A parameter that is not a page number is ignored and nothing happens.
    /// </summary>
    public ICommand GoToPageCommand => annotationHandler ?? (annotationHandler = new RelayCommand(p =>
    {
        if (TryParsePage(p, out var page))
        {
            GoToPage(page);
        }
    }, _ => HasDocument));

    /// <summary>Command: select all text (toolbar Edit menu).</summary>
    public ICommand SelectAllCommand => inkHandler ?? (inkHandler = new RelayCommand(_ => SelectAll(), _ => HasDocument && IsTextCopyAllowed));

    /// <summary>Command: copy selected text to the clipboard (toolbar Edit menu).</summary>
    public ICommand CopyCommand => copyCommand ?? (copyCommand = new RelayCommand(p =>
    {
        // Copying runs as a task that is not awaited. ObserveTaskFaults is handed the task so its
        // faults are observed.
        global::TaskExtensions.ObserveTaskFaults(CopySelectionToClipboard(), "CopyCommand");
    }, _ => IsTextCopyAllowed && passwordAttempt != null));

    /// <summary>Command: dismisses the error banner.</summary>
    public ICommand DismissErrorCommand => dismissErrorCommand ?? (dismissErrorCommand = new RelayCommand(_ => ClearError(), _ => !string.IsNullOrEmpty(ErrorMessage)));

    /// <summary>
    /// Open stays enabled even with no document loaded.
    /// </summary>
    public ICommand OpenCommand => openCommand ?? (openCommand = new RelayCommand(_ => Open(), _ => true));

    public ICommand SaveAsCommand => nextPageAction ?? (nextPageAction = new RelayCommand(_ => SaveAs(), _ => HasDocument));

    public ICommand SaveCommand => previousPageAction ?? (previousPageAction = new RelayCommand(_ => Save(), _ => CanSaveDocument));

    public ICommand PrintCommand => colorHandler ?? (colorHandler = new RelayCommand(_ => Print(), _ => CanPrint));

    /// <summary>Command: share the document (toolbar).</summary>
    public ICommand ShareCommand => closeSearchAction ?? (closeSearchAction = new RelayCommand(_ => Share(), _ => CanShare));

    /// <summary>
    /// Command: toggles the bookmark of the page given as the command
    /// parameter, or of the current page when no page is given.
    /// </summary>
    public ICommand ToggleBookmarkCommand => bookmarkAction ?? (bookmarkAction = new RelayCommand(p =>
    {
        // A page number in the parameter toggles that page. Anything else toggles the current
        // page.
        if (TryParsePage(p, out var page))
        {
            ToggleBookmark(page);
            return;
        }

        ToggleBookmarkCurrentPage();
    }, _ => HasDocument));

    /// <summary>Command: add the specified page (or CurrentPage when no parameter) to the bookmark list.</summary>
    public ICommand AddBookmarkCommand => addBookmarkCommand ?? (addBookmarkCommand = new RelayCommand(p =>
    {
        // A parameter that is not a page number falls back to CurrentPage.
        AddBookmark(TryParsePage(p, out var page) ? page : CurrentPage);
    }, _ => HasDocument));

    /// <summary>Command: remove the specified page (or CurrentPage when no parameter) from the bookmark list.</summary>
    public ICommand RemoveBookmarkCommand => customZoomHandler ?? (customZoomHandler = new RelayCommand(p =>
    {
        RemoveBookmark(TryParsePage(p, out var page) ? page : CurrentPage);
    }, _ => HasDocument));

    /// <summary>True if the parameter resolved to a page number.</summary>
    private static bool TryParsePage(object? parameter, out int page)
    {
        // Only an int, or a string that int.TryParse accepts, counts as a page. For example, 7 and
        // "7" give 7, while 7.0 or null give 0 and false. The range is not checked here.
        switch (parameter)
        {
            case int value:
                page = value;
                return true;
            case string text when int.TryParse(text, out var parsed):
                page = parsed;
                return true;
            default:
                page = 0;
                return false;
        }
    }

    /// <summary>
    /// Sets ActiveTool from ParseTool and needs CanEditAnnotations as well as a document.
    /// </summary>
    public ICommand SetToolCommand => menuHandler ?? (menuHandler = new RelayCommand(p =>
    {
        ActiveTool = ParseTool(p);
    }, _ => HasDocument && CanEditAnnotations));
}
