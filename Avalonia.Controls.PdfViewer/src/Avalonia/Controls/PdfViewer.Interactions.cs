/*
 * Handles the viewer's annotation interactions: arrow-key nudging of the selected frame or
 * outline, leaving annotation mode when the user clicks elsewhere, selecting an annotation by
 * index, keeping the tool toggle buttons in step with annotation kinds, and drawing freehand ink
 * strokes. Key nudges move the selection at once but are committed only after a quiet interval on
 * a shared DispatcherTimer, with isScrollPending and isBusy blocking overlapping commits. Ink
 * strokes run from BeginStroke through ContinueStroke to EndStroke, sharing drawingPage,
 * strokePoints and isAnnotationDrawing, and turn into an ink annotation added asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;
using IPdfDocument = global::Avalonia.Controls.Pdf.Core.IPdfDocument;
using PdfAnnotationColor = global::Avalonia.Controls.Pdf.Core.PdfAnnotationColor;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    /// <summary>
    /// True while a nudge is waiting for its commit or a commit is in progress.
    /// </summary>
    internal bool IsNavigating => isScrollPending || isBusy;

    /// <summary>
    /// Does nothing during an adorner drag, a pending commit or annotation editing. Every key other
    /// than Left, Right or Up moves down; for example Key.Up with speed 5 gives the vector (0, -5).
    /// </summary>
    private void MoveSelectionByKey(Key key, double speed)
    {
        if (isDraggingAdorner || isBusy || IsAnnotating) return;

        var canvas = currentPage;
        var page = canvas?.Page;
        if (page == null || page.IsDisposed) return;

        Vector increment = key switch
        {
            Key.Left => new Vector(-speed, 0),
            Key.Right => new Vector(speed, 0),
            Key.Up => new Vector(0, -speed),
            _ => new Vector(0, speed)
        };

        UpdateFrameBounds();
        overlayX = canvas.Scale;
        // The frame takes precedence over the outline; with neither selected, no commit is
        // scheduled.
        if (activeFrame is { } frame) frame.MoveBy(increment);
        else if (activeOutline is { } outline) outline.PreviewMove(increment);
        else return;

        // The timer is created once, so its Tick handler is attached only once. Stop followed by
        // Start restarts the interval, so a run of key presses commits only once, after
        // ScrollStepInterval passes with no further press.
        isScrollPending = true;

        if (renderTimer == null)
        {
            renderTimer = new DispatcherTimer { Interval = ScrollStepInterval };
            renderTimer.Tick += (_, _) => FinishNudge();
        }
        renderTimer.Stop();
        renderTimer.Start();
    }

    /// <summary>
    /// Stopping the timer makes each scheduled commit fire a single time. isBusy is set before
    /// committing and cleared here only when nothing was committed; after a successful commit it
    /// stays set, so MoveSelectionByKey refuses new nudges until it is cleared.
    /// </summary>
    private void FinishNudge()
    {
        renderTimer?.Stop();
        if (!isScrollPending) return;

        isScrollPending = false;
        isBusy = true;

        // CommitMove on a frame wins over CommitChanges on an outline; with neither, the result is
        // false.
        var committed = activeFrame is { } frame
            ? frame.CommitMove()
            : activeOutline is { } outline && outline.CommitChanges();
        if (!committed)
            isBusy = false;
    }

    /// <summary>
    /// Only presses outside the viewer count: presses on the viewer itself or on a visual or
    /// logical descendant keep the selection.
    /// </summary>
    private void OnPointerPressedOutside(object sender, PointerPressedEventArgs e)
    {
        if (!HasSelectedAnnotation)
            return;

        if (e.Source is not Visual pressed)
            return;

        if (Equals(pressed, this) || this.IsVisualAncestorOf(pressed) || this.IsLogicalAncestorOf(pressed))
            return;

        ExitAnnotationMode();
    }

    /// <summary>
    /// Ignored while an adorner is dragged. The pending edit commit is started without being
    /// awaited, so the state is reset before it finishes.
    /// </summary>
    private void ExitAnnotationMode()
    {
        if (isDraggingAdorner)
            return;

        if (IsAnnotating)
            CommitEditAsync();

        ResetAnnotationState();
    }

    internal int PageIndex => CurrentPageIndex;

    internal int SelectedAnnotationPageIndex => activeAnnotationIndex;

    internal IPdfDocument Document => loadedDocument;

    /// <summary>
    /// Annotations are loaded through PdfiumAdapter.RunGated and matched by AnnotationIndex. The
    /// result is HasSelectedAnnotation after showing, so it can be false even when the annotation
    /// exists.
    /// </summary>
    internal bool TrySelectAnnotation(int pageIndex, int annotationIndex)
    {
        var canvas = FindPageByIndex(pageIndex);
        var page = canvas?.Page;
        if (page == null || page.IsDisposed)
            return false;

        var annotation = PdfiumAdapter.RunGated(() => page.LoadAnnotations().FirstOrDefault(x => x.AnnotationIndex == annotationIndex));
        if (annotation == null)
            return false;

        ShowEditingAnnotation(canvas, annotation);
        return HasSelectedAnnotation;
    }

    /// <summary>
    /// The setter returns early when the value is unchanged, so pseudo-classes update only on a
    /// real change; IsAnnotating below works the same way.
    /// </summary>
    private int CurrentPageIndex
    {
        get { return currentPageIndex; }
        set
        {
            if (currentPageIndex == value) return;
            currentPageIndex = value;
            UpdatePseudoClasses();
        }
    }

    private bool IsAnnotating
    {
        get { return isAnnotating; }
        set
        {
            if (isAnnotating == value) return;
            isAnnotating = value;
            UpdatePseudoClasses();
        }
    }

    /// <summary>
    /// Checking the draw toggle first clears every other toggle, the shape and text selection and
    /// the annotation state, then enters Draw mode; unchecking returns to None. The panel is
    /// rebuilt in both cases.
    /// </summary>
    private void OnDrawToggleChanged(object sender, RoutedEventArgs e)
    {
        if (sender is not ToggleButton button)
            return;

        if (button.IsChecked == true)
        {
            ClearAnnotationToggles();
            ClearShapeSelectionAndNotify();
            ResetTextToggle();
            ClearColorPickerToggle();
            UncheckTextSelect();
            ClearNoteToggle();
            ClearSelection();
            ResetAnnotationState();
            AnnotationMode = AnnotationMode.Draw;
        }
        else
        {
            AnnotationMode = AnnotationMode.None;
        }

        RebuildAnnotationPanel();
    }

    /// <summary>
    /// Matches the sender by reference against each known button; a null or unknown source gives
    /// Code0 and the default color.
    /// </summary>
    private (OperationCode Kind, PdfAnnotationColor Color) GetColorForToggle(ToggleButton? source)
    {
        if (ReferenceEquals(source, drawButton))
            return (OperationCode.Code9, HighlightColor);

        if (ReferenceEquals(source, highlightButton))
            return (OperationCode.Code10, UnderlineColor);

        if (ReferenceEquals(source, strikeoutButton))
            return (OperationCode.Code12, StrikeoutColor);

        if (ReferenceEquals(source, squigglyButton))
            return (OperationCode.Code11, SquigglyColor);

        if (ReferenceEquals(source, noteButton))
            return (OperationCode.Code28, new PdfAnnotationColor(0, 0, 0, 255));

        return (OperationCode.Code0, default);
    }

    /// <summary>
    /// Any kind not listed falls back to opaque black, the same as Code28.
    /// </summary>
    private PdfAnnotationColor GetColorForKind(OperationCode subtype)
    {
        return subtype switch
        {
            OperationCode.Code9 => HighlightColor,
            OperationCode.Code10 => UnderlineColor,
            OperationCode.Code12 => StrikeoutColor,
            OperationCode.Code11 => SquigglyColor,
            OperationCode.Code28 => new PdfAnnotationColor(0, 0, 0, 255),
            _ => new PdfAnnotationColor(0, 0, 0, 255)
        };
    }

    /// <summary>
    /// Each quad's bounding box is probed at its left and right edges on its vertical midline with
    /// a tolerance of 10; for example, X 100 to 200 and Y 50 to 60 probe (100, 55) and (200, 55).
    /// Misses (negative indexes) are skipped, and if no start or no end was found the result is
    /// (-1, -1).
    /// </summary>
    private static (int Start, int End) GetQuadPageRange(PdfiumPage page, IReadOnlyList<FloatQuad> quads)
    {
        var start = int.MaxValue;
        var end = int.MinValue;

        foreach (var quad in quads)
        {
            var minX = Math.Min(Math.Min(quad.X1, quad.X2), Math.Min(quad.X3, quad.X4));
            var maxX = Math.Max(Math.Max(quad.X1, quad.X2), Math.Max(quad.X3, quad.X4));
            var minY = Math.Min(Math.Min(quad.Y1, quad.Y2), Math.Min(quad.Y3, quad.Y4));
            var maxY = Math.Max(Math.Max(quad.Y1, quad.Y2), Math.Max(quad.Y3, quad.Y4));
            var midY = (minY + maxY) / 2d;

            var first = page.GetCharIndexAt(minX, midY, 10d);
            var last = page.GetCharIndexAt(maxX, midY, 10d);
            if (first >= 0)
                start = Math.Min(start, first);
            if (last >= 0)
                end = Math.Max(end, last);
        }

        if (start == int.MaxValue || end == int.MinValue)
            return (-1, -1);

        return (start, end);
    }

    /// <summary>
    /// isSyncingToggles stays raised while the button is set, and finally clears it even if setting
    /// throws. Kinds not listed change nothing.
    /// </summary>
    private void SetToggleChecked(OperationCode subtype, bool isChecked)
    {
        isSyncingToggles = true;
        try
        {
            switch (subtype)
            {
                case OperationCode.Code9:
                    drawButton?.IsChecked = isChecked;
                    break;
                case OperationCode.Code10:
                    highlightButton?.IsChecked = isChecked;
                    break;
                case OperationCode.Code12:
                    strikeoutButton?.IsChecked = isChecked;
                    break;
                case OperationCode.Code11:
                    squigglyButton?.IsChecked = isChecked;
                    break;
                case OperationCode.Code28:
                    noteButton?.IsChecked = isChecked;
                    break;
            }
        }
        finally
        {
            isSyncingToggles = false;
        }
    }

    /// <summary>
    /// Each present button is checked exactly when its kind is in ActiveAnnotationKinds, under the
    /// same isSyncingToggles guard.
    /// </summary>
    private void SyncToggleStates()
    {
        isSyncingToggles = true;
        try
        {
            if (drawButton != null)
                drawButton.IsChecked = ActiveAnnotationKinds.Contains(OperationCode.Code9);

            if (highlightButton != null)
                highlightButton.IsChecked = ActiveAnnotationKinds.Contains(OperationCode.Code10);

            if (strikeoutButton != null)
                strikeoutButton.IsChecked = ActiveAnnotationKinds.Contains(OperationCode.Code12);

            if (squigglyButton != null)
                squigglyButton.IsChecked = ActiveAnnotationKinds.Contains(OperationCode.Code11);

            if (noteButton != null)
                noteButton.IsChecked = ActiveAnnotationKinds.Contains(OperationCode.Code28);
        }
        finally
        {
            isSyncingToggles = false;
        }
    }

    private void OnAnnotationModeChanged()
    {
        UpdatePseudoClasses();

        var mode = AnnotationMode;
        // A non-None mode is refused when annotations cannot be edited: it is reset to None, and
        // the early return skips clearing the selection and switching the tool.
        if (mode != AnnotationMode.None && !CanEditAnnotations)
        {
            SetCurrentValue(AnnotationModeProperty, AnnotationMode.None);
            return;
        }

        if (mode != AnnotationMode.None)
            ClearSelection();

        UpdateActiveTool();
    }

    /// <summary>
    /// Points are stored in page coordinates through DeviceToPagePoint at the view's scale, with x
    /// in Width and y in Height, while the overlay receives device coordinates. Capturing the
    /// pointer routes later moves and the release to the viewer even outside the page.
    /// </summary>
    private void BeginStroke(PointerPressedEventArgs e, SelectionHighlightCanvas view)
    {
        drawingPage = view;
        strokePoints.Clear();

        var position = e.GetPosition(view);
        var (pdfX, pdfY) = view.Page.DeviceToPagePoint(position.X, position.Y, view.Scale);
        strokePoints.Add(new FloatExtent { Width = (float)pdfX, Height = (float)pdfY });

        AttachInkOverlay(view);
        drawingTool?.AddPoint(position);

        isAnnotationDrawing = true;
        e.Pointer.Capture(this);
        e.Handled = true;
    }

    /// <summary>
    /// Moves are ignored unless a stroke is active; if the page is disposed mid-stroke the point is
    /// dropped instead of throwing.
    /// </summary>
    private void ContinueStroke(PointerEventArgs e)
    {
        if (!isAnnotationDrawing || drawingPage?.Page == null || drawingTool == null)
            return;

        try
        {
            var position = e.GetPosition(drawingPage);
            var (pdfX, pdfY) = drawingPage.Page.DeviceToPagePoint(position.X, position.Y, drawingPage.Scale);
            strokePoints.Add(new FloatExtent { Width = (float)pdfX, Height = (float)pdfY });
            drawingTool.AddPoint(position);
            e.Handled = true;
        }
        catch (ObjectDisposedException)
        {
        }
    }

    private void EndStroke(PointerReleasedEventArgs e)
    {
        if (!isAnnotationDrawing)
            return;

        isAnnotationDrawing = false;
        e.Pointer.Capture(null);

        // A stroke needs at least two points. The list is copied because strokePoints is cleared
        // right after, while the asynchronous add still uses the points; faults are observed under
        // the given label. A shorter stroke only removes the overlay.
        if (strokePoints.Count >= 2 && drawingPage?.Page != null)
        {
            var pageIndex = drawingPage.Page.Index;
            var pdfPoints = new List<FloatExtent>(strokePoints);
            TaskExtensions.ObserveTaskFaults(AddInkAnnotationAsync(pageIndex, pdfPoints), "OnDrawPointerReleased");
        }
        else
        {
            DetachInkOverlay();
        }

        strokePoints.Clear();
        drawingPage = null;
        e.Handled = true;
    }
}
