using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;

namespace Avalonia.Controls;

/// <summary>
/// The viewer's document lifecycle (open, reload, close), its active tool, its pop-up menus and
/// the helpers that its other parts call.
/// </summary>
public partial class PdfViewer
{
    private TextBox? customZoomInput;

    #region Document lifecycle

    /// <summary>Gets or sets the active interaction tool.</summary>
    public PdfViewerTool ActiveTool
    {
        get => GetValue(ActiveToolProperty);
        set => SetValue(ActiveToolProperty, value);
    }

    /// <summary>Opens the PDF file at <paramref name="path"/>, which becomes <see cref="Source"/>.</summary>
    public Task LoadDocumentAsync(string path, string? password = null)
    {
        ArgumentException.ThrowIfNullOrEmpty(path);
        if (password != null)
            Password = password;
        SetSourceSilently(path);
        return StartLoadFromPath(path);
    }

    /// <summary>Opens a PDF read from <paramref name="stream"/>; the document then has no <see cref="Source"/>.</summary>
    public async Task LoadDocumentAsync(Stream stream, string? password = null)
    {
        ArgumentNullException.ThrowIfNull(stream);
        using var copy = new MemoryStream();
        await stream.CopyToAsync(copy);
        await LoadDocumentAsync((ReadOnlyMemory<byte>)copy.ToArray(), password);
    }

    /// <summary>Opens a PDF held in memory; the document then has no <see cref="Source"/>.</summary>
    public Task LoadDocumentAsync(ReadOnlyMemory<byte> data, string? password = null)
    {
        if (password != null)
            Password = password;
        SetSourceSilently(null);
        return LoadDocumentWithDataAsync(data);
    }

    /// <summary>Closes the open document, if any, and clears the view.</summary>
    public void CloseDocument()
    {
        loadCancellation?.Cancel();
        SetSourceSilently(null);
        TaskExtensions.ObserveTaskFaults(ClearDocumentAsync(), nameof(CloseDocument));
    }

    private void SetSourceSilently(string? path)
    {
        isSettingSource = true;
        try { SetCurrentValue(SourceProperty, path); }
        finally { isSettingSource = false; }
    }

    private void OnSourceChanged()
    {
        if (isSettingSource)
            return;
        var path = Source;
        if (string.IsNullOrEmpty(path))
        {
            if (loadedDocument != null)
                CloseDocument();
            return;
        }
        TaskExtensions.ObserveTaskFaults(StartLoadFromPath(path), nameof(OnSourceChanged));
    }

    private Task StartLoadFromPath(string path)
    {
        if (pdfAdapter is not { } adapter)
        {
            SetErrorMessage("PDF adapter not initialized.");
            return Task.CompletedTask;
        }
        lastLoadedSource = path;
        var password = Password;
        return OpenDocumentAsync(ct => adapter.LoadDocumentAsync(path, password, ct), null);
    }

    /// <summary>Lays the open document out again for the current view mode and renders it.</summary>
    private async Task ReloadAsync()
    {
        if (loadedDocument == null)
            return;
        await ResetViewAsync();
        if (ViewMode == PdfViewMode.Continuous)
            RebuildPages(ZoomLevel);
        await ApplyInitialViewAsync();
    }

    /// <summary>
    /// Stops the renders still running and empties the page views, keeping the page layout so a
    /// document with the same pages can be rendered into it again.
    /// </summary>
    private async Task ResetViewAsync()
    {
        await WaitForPendingTasksAsync();
        ExitFormFocusIfActive();
        ClearSelection();
        foreach (var pageImage in pageImages)
            pageImage.Source = null;
        ClearPages();
        ClearRenderedBitmaps();
    }

    /// <summary>Releases the document and everything shown of it. Runs under the native gate.</summary>
    private void ClearDocumentState()
    {
        UnsubscribeDocumentEvent();
        pageImages.Clear();
        pageContainers.Clear();
        pageHeights.Clear();
        ClearBookmarkIndicators();
        ClearThumbnails();
        thumbnailContainer?.Children.Clear();
        if (pagesContainer != null)
            pagesContainer.ItemsSource = null;
        loadedDocument?.Dispose();
        loadedDocument = null;
        documentPassword = null;
        HasDocument = false;
        PageCount = 0;
        IsDirty = false;
    }

    #endregion

    #region Active tool

    private static PdfViewerTool ParseTool(object? parameter) => parameter switch
    {
        PdfViewerTool tool => tool,
        string text when Enum.TryParse<PdfViewerTool>(text, true, out var parsed) => parsed,
        _ => PdfViewerTool.None,
    };

    /// <summary>Works <see cref="ActiveTool"/> out from the toggles and the armed tools.</summary>
    private void UpdateActiveTool()
    {
        if (IsApplyingTool)
            return;
        var tool = AnnotationMode == AnnotationMode.Draw ? PdfViewerTool.Draw
            : IsHighlightActive ? PdfViewerTool.Highlight
            : IsUnderlineActive ? PdfViewerTool.Underline
            : IsSquigglyActive ? PdfViewerTool.Squiggly
            : IsStrikeoutActive ? PdfViewerTool.Strikethrough
            : IsNoteToolActive ? PdfViewerTool.Redact
            : IsDrawToolActive ? PdfViewerTool.Note
            : IsTextShapeSelected ? PdfViewerTool.TextAnnotation
            : IsShapeSelected ? PdfViewerTool.Shape
            : selectedStampLabel != null ? PdfViewerTool.Stamp
            : PdfViewerTool.None;
        IsUpdatingActiveTool = true;
        try { SetCurrentValue(ActiveToolProperty, tool); }
        finally { IsUpdatingActiveTool = false; }
    }

    /// <summary>Arms the toggle of a tool set through <see cref="ActiveTool"/>.</summary>
    private void ApplyActiveTool()
    {
        if (IsUpdatingActiveTool)
            return;
        var tool = ActiveTool;
        IsApplyingTool = true;
        try
        {
            ResetAllAnnotationTools();
            switch (tool)
            {
                case PdfViewerTool.Highlight: drawButton?.IsChecked = true; break;
                case PdfViewerTool.Underline: highlightButton?.IsChecked = true; break;
                case PdfViewerTool.Strikethrough: strikeoutButton?.IsChecked = true; break;
                case PdfViewerTool.Squiggly: squigglyButton?.IsChecked = true; break;
                case PdfViewerTool.Redact: noteButton?.IsChecked = true; break;
                case PdfViewerTool.Draw: DrawToggle?.IsChecked = true; break;
                case PdfViewerTool.Note: NoteToggle?.IsChecked = true; break;
                case PdfViewerTool.TextAnnotation: SelectedShapeType = ShapeType.Text; break;
                case PdfViewerTool.Shape: SelectedShapeType = ShapeType.Rectangle; break;
                case PdfViewerTool.Stamp when StampLabels.Count > 0: SelectStampLabel(StampLabels[0]); break;
            }
        }
        finally { IsApplyingTool = false; }
        UpdateActiveTool();
    }

    /// <summary>Writes the selected annotation again with the current stroke, fill and width.</summary>
    private void RefreshLayoutAsync()
    {
        if (activeFrame != null)
            OnOverlayChangedAsync(activeFrame, new ShapeResizedEventArgs(activeFrame.ShapeBounds, activeFrame.Rotation));
        else
            RenderAnnotation();
    }

    #endregion

    #region Annotations

    /// <summary>The undo snapshot of an annotation: its name, model and link target.</summary>
    private static AnnotationMemento? BuildAnnotationEntry(PdfiumPage page, int pageIndex, int annotIndex)
    {
        var info = FindPageById(page, annotIndex);
        if (info == null)
            return null;
        var uri = info.AnnotationType == OperationCode.Code2 ? page.GetAnnotationUri(annotIndex) : null;
        return new AnnotationMemento(pageIndex, GetOrCreateAnnotationId(page, annotIndex), info, uri);
    }

    /// <summary>The annotation's name (NM), after giving it a new unique one when it has none.</summary>
    private static string GetOrCreateAnnotationId(PdfiumPage page, int annotIndex)
    {
        var name = PdfAnnotationHelper.GetAnnotationName(page.PageHandle, annotIndex);
        if (string.IsNullOrEmpty(name))
        {
            name = Guid.NewGuid().ToString("N");
            PdfAnnotationHelper.SetAnnotationName(page.PageHandle, annotIndex, name);
        }
        return name;
    }

    /// <summary>Redraws the page of the focused form field and moves the focus border.</summary>
    private async Task ReloadFormStateAsync()
    {
        await RenderFocusedPageAsync();
        UpdateSelectionBorder();
    }

    #endregion

    #region Rendering

    private async Task RenderWindowAsync()
    {
        renderCancellation?.Cancel();
        renderCancellation = new CancellationTokenSource();
        try { await RenderVisiblePagesAsync(renderCancellation.Token); }
        catch (OperationCanceledException) { }
    }

    private async Task RenderThumbnailsAsync(CancellationToken ct)
    {
        if (isDetached || loadedDocument == null || !isSidebarLoaded)
            return;
        var dpiScale = Math.Min(1.5, TopLevel.GetTopLevel(this)?.RenderScaling ?? 1.0);
        try { await StartPageRenderAsync(dpiScale, SidebarWidth - 32d, ct, false); }
        catch (OperationCanceledException) { }
    }

    /// <summary>Slides the outgoing page content out and the incoming content in, by the direction's sign.</summary>
    private Task TransitionPages(Control outgoing, Control incoming, int direction)
    {
        var width = Math.Max(outgoing.Bounds.Width, scrollViewer?.Viewport.Width ?? 0d);
        var offset = Math.Sign(direction) * width;
        return Task.WhenAll(Slide(outgoing, 0d, -offset), Slide(incoming, offset, 0d));

        static Task Slide(Control control, double from, double to) => new Animation.Animation
        {
            Duration = TimeSpan.FromMilliseconds(250),
            Easing = new CubicEaseOut(),
            FillMode = FillMode.Forward,
            Children =
            {
                new KeyFrame { Cue = new Cue(0d), Setters = { new Setter(TranslateTransform.XProperty, from) } },
                new KeyFrame { Cue = new Cue(1d), Setters = { new Setter(TranslateTransform.XProperty, to) } },
            },
        }.RunAsync(control);
    }

    private void HighlightSearchResults(IReadOnlyList<PdfSearchResult> results)
    {
        UpdateSearchUi();
        if (pageCache.Current is { } current)
            ScrollToResult(current);
    }

    /// <summary>Refreshes the state that follows the selection once a long-press selection ends.</summary>
    private void RefreshPagesAsync()
    {
        UpdatePseudoClasses();
        DisposeHandlers();
    }

    private void ZoomAt(double factor, Point origin)
    {
        zoomMode = PdfZoomMode.Manual;
        ZoomLevel *= factor;
    }

    /// <summary>The render window of a continuous pass, carried across its UI-thread steps.</summary>
    private sealed class LayoutInfo
    {
        public PdfViewer viewer = null!;
        public int firstPage;
        public int lastPage;
        public double scale;

        internal (int, int, int, int, int, double, double) ComputeRenderWindow() => viewer.ComputeRenderWindow();

        internal List<PdfiumPage> GetPagesInRange() => viewer.GetPagesInRange(firstPage, lastPage);
    }

    private sealed class LayoutOptions
    {
        public LayoutInfo rangeContext = null!;
        public int pageIndex;

        internal bool IsPageReady() => rangeContext.viewer.IsPageReady(pageIndex, rangeContext.scale);
    }

    private sealed class ZoomApplier
    {
        public PdfViewer viewer = null!;
        public double scale;

        internal void ApplyScale() => viewer.ApplyScale(scale);
    }

    #endregion

    #region Menus and flyouts

    /// <summary>
    /// Shows menu items in a pop-up at the pointer: as a row of icon buttons, or as a list of
    /// named entries.
    /// </summary>
    private void ShowContextMenu(IList<ContextMenuItem> items, bool asToolbar)
    {
        CloseContextPopup();
        var card = new Border
        {
            Child = asToolbar ? BuildToolbarItems(items) : BuildFormatMenu(items),
            Background = GetBrushResourceOrDefault("PdfPopupBackground", Brushes.White),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(4),
            BoxShadow = GetPopupShadows(),
        };
        var popup = new Popup
        {
            Child = card,
            PlacementTarget = this,
            Placement = PlacementMode.Pointer,
            IsLightDismissEnabled = true,
        };
        popup.Closed += new PopupRemovalHandler { Viewer = this, popup = popup }.OnPopupClosed;
        LogicalChildren.Add(popup);
        flyoutSerial++;
        contextPopup = popup;
        flyoutCard = card;
        popup.IsOpen = true;
    }

    private void ShowFlyoutAt(PopupFlyoutBase flyout, Control target)
    {
        OpenFlyout = flyout;
        flyout.ShowAt(target);
    }

    /// <summary>Closes the flyout opened from the toolbar overflow, and the overflow menu itself.</summary>
    private void HideDropDownFlyout()
    {
        var flyout = OpenFlyout;
        OpenFlyout = null;
        flyout?.Hide();
        MoreOptionsDropDown?.Flyout?.Hide();
    }

    private static bool HasActiveClass(Control control) => control.Classes.Contains("shape-active");

    /// <summary>The icon of a toolbar button and its brush, for the overflow menu's copy of it.</summary>
    private static (Geometry? Icon, IBrush? Foreground) GetIconAndBrush(Control original) =>
        (original as ContentControl)?.Content is PathIcon icon ? (icon.Data, icon.Foreground) : (null, null);

    /// <summary>An overflow menu row: icon, label and, for a drop-down, a chevron.</summary>
    private static Control CreateMenuItem(Geometry? icon, IBrush? foreground, string label, bool isDropDown)
    {
        var row = new DockPanel { LastChildFill = true };
        if (isDropDown)
        {
            var chevron = new PathIcon { Data = Geometry.Parse("M4 6 L8 10 L12 6"), Width = 10, Height = 10, Margin = new Thickness(6, 0, 0, 0) };
            DockPanel.SetDock(chevron, Dock.Right);
            row.Children.Add(chevron);
        }
        if (icon != null)
        {
            var image = new PathIcon { Data = icon, Width = 16, Height = 16, Margin = new Thickness(0, 0, 8, 0) };
            if (foreground != null)
                image.Foreground = foreground;
            DockPanel.SetDock(image, Dock.Left);
            row.Children.Add(image);
        }
        row.Children.Add(new TextBlock { Text = label, VerticalAlignment = VerticalAlignment.Center });
        return row;
    }

    #endregion
}
