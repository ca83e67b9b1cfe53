/*
 * Exposes the viewer's public state as CLR properties over Avalonia properties. Options that
 * callers can set read and write styled properties through GetValue and SetValue, so bindings,
 * styles and change handlers see each change. Read-only state such as page count, loading, error,
 * search results and selection is kept in private fields and published with SetAndRaise; their
 * private setters mean only the control itself changes them. Several of those setters also refresh
 * pseudo-classes or command state, so the template can restyle when a document loads, loading
 * toggles, or an error appears or clears.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Controls.Pdf.Collections;
using Avalonia.Controls.Pdf.Actions;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Rendering;
using Avalonia.Controls.Pdf.Services;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Automation.Peers;
using Avalonia.Platform.Storage;
using AvaloniaFilePickerFileType = Avalonia.Platform.Storage.FilePickerFileType;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    // Properties

    public string? Source
    {
        get => GetValue(SourceProperty);
        // The setter does nothing beyond SetValue, so no document loading is started from this
        // line.
        set => SetValue(SourceProperty, value);
    }

    public string? Password
    {
        get => GetValue(PasswordProperty);
        set => SetValue(PasswordProperty, value);
    }

    public int PageCount
    {
        // Returns the private field that the setter below writes through SetAndRaise, so callers
        // outside the class can only read the count.
        get => lastVisiblePage;
        private set
        {
            // SetAndRaise stores the value and raises a change only when it differs, but the two
            // statements after it run on every assignment, including an unchanged one.
            SetAndRaise(PageCountProperty, ref lastVisiblePage, value);
            // Document presence is derived from loadedDocument being non-null, not from the count, so a
            // loaded document with zero pages still reports HasDocument as true.
            HasDocument = loadedDocument != null;
            // Runs unconditionally, so pseudo-classes are refreshed even when neither the count
            // nor HasDocument changed.
            UpdatePseudoClasses();
        }
    }

    public bool HasDocument
    {
        get => isPasswordRequired;
        private set
        {
            // Pseudo-classes are refreshed only on a real change; a repeated assignment from the
            // PageCount setter costs just the comparison here.
            if (SetAndRaise(HasDocumentProperty, ref isPasswordRequired, value))
            {
                UpdatePseudoClasses();
            }
        }
    }

    public int CurrentPage
    {
        get => GetValue(CurrentPageProperty);
        set => SetValue(CurrentPageProperty, value);
    }

    public double ZoomLevel
    {
        get => GetValue(ZoomLevelProperty);
        // The wrapper applies no range, so the value reaches SetValue exactly as given.
        set => SetValue(ZoomLevelProperty, value);
    }

    public bool IsLoading
    {
        get => isPageLayoutDirty;
        private set
        {
            // Only a real transition into or out of loading refreshes pseudo-classes; setting the
            // same value twice does nothing.
            if (SetAndRaise(IsLoadingProperty, ref isPageLayoutDirty, value))
            {
                UpdatePseudoClasses();
            }
        }
    }

    public SidebarMode SidebarMode
    {
        get => GetValue(SidebarModeProperty);
        set => SetValue(SidebarModeProperty, value);
    }

    public bool IsSidebarOpen
    {
        get => isSearchWholeWord;
        // Unlike HasDocument and IsLoading, a change here raises the notification but does not
        // refresh pseudo-classes.
        private set => SetAndRaise(IsSidebarOpenProperty, ref isSearchWholeWord, value);
    }

    public double SidebarWidth
    {
        get => GetValue(SidebarWidthProperty);
        set => SetValue(SidebarWidthProperty, value);
    }

    public bool IsToolbarVisible
    {
        get => GetValue(IsToolbarVisibleProperty);
        set => SetValue(IsToolbarVisibleProperty, value);
    }

    public bool IsMoreOptionsVisible
    {
        get => GetValue(IsMoreOptionsVisibleProperty);
        set => SetValue(IsMoreOptionsVisibleProperty, value);
    }

    public bool IsPrintVisible
    {
        get => GetValue(IsPrintVisibleProperty);
        set => SetValue(IsPrintVisibleProperty, value);
    }

    public bool IsShareVisible
    {
        get => GetValue(IsShareVisibleProperty);
        set => SetValue(IsShareVisibleProperty, value);
    }

    public bool IsOpenVisible
    {
        get => GetValue(IsOpenVisibleProperty);
        set => SetValue(IsOpenVisibleProperty, value);
    }

    public bool IsSaveVisible
    {
        get => GetValue(IsSaveVisibleProperty);
        set => SetValue(IsSaveVisibleProperty, value);
    }

    public bool IsSaveAsVisible
    {
        get => GetValue(IsSaveAsVisibleProperty);
        set => SetValue(IsSaveAsVisibleProperty, value);
    }

    public bool IsSidebarVisible
    {
        get => GetValue(IsSidebarVisibleProperty);
        set => SetValue(IsSidebarVisibleProperty, value);
    }

    public bool IsMobileLayout
    {
        get => GetValue(IsMobileLayoutProperty);
        set => SetValue(IsMobileLayoutProperty, value);
    }

    public PdfToolbarLayoutMode ToolbarLayoutMode
    {
        get => GetValue(ToolbarLayoutModeProperty);
        set => SetValue(ToolbarLayoutModeProperty, value);
    }

    public bool HasOutline
    {
        get => isSearchDirty;
        // No side effect beyond the change notification; HasBookmarks below behaves the same way.
        private set => SetAndRaise(HasOutlineProperty, ref isSearchDirty, value);
    }

    public bool HasBookmarks
    {
        get => isLayoutPending;
        private set => SetAndRaise(HasBookmarksProperty, ref isLayoutPending, value);
    }

    public string? ErrorMessage
    {
        get => lastLoadedSource;
        private set
        {
            // On a real change the dismiss command re-queries CanExecute, skipped by the
            // null-conditional when that command is not set, and pseudo-classes are updated.
            if (SetAndRaise(ErrorMessageProperty, ref lastLoadedSource, value))
            {
                dismissErrorCommand?.RaiseCanExecuteChanged();
                UpdatePseudoClasses();
            }
        }
    }

    private void ResetViewState()
    {
        // Disposes handlers first, then recomputes which commands are shown; page count, error and
        // search results are left as they are.
        DisposeHandlers();
        UpdateCommandVisibility();
    }

    /// <summary>
    /// Clears any displayed error.
    /// </summary>
    public void ClearError()
    {
        // Goes through the ErrorMessage setter, so the dismiss command and pseudo-classes update
        // when an error was shown; with no error set, nothing is raised.
        ErrorMessage = null;
    }

    public string? SearchQuery
    {
        get => GetValue(SearchQueryProperty);
        set => SetValue(SearchQueryProperty, value);
    }

    public IReadOnlyList<PdfSearchResult> SearchResults
    {
        get => searchResultCache;
        // SetAndRaise compares with default equality, so assigning the same list instance again
        // raises no notification; a new list must be assigned to notify.
        private set => SetAndRaise(SearchResultsProperty, ref searchResultCache, value);
    }

    public PdfViewMode ViewMode
    {
        get => GetValue(ViewModeProperty);
        set => SetValue(ViewModeProperty, value);
    }

    public int PageRenderBuffer
    {
        get => GetValue(PageRenderBufferProperty);
        // No range is enforced here; zero or negative counts pass to SetValue unchanged. The same
        // holds for PageRetentionBuffer below.
        set => SetValue(PageRenderBufferProperty, value);
    }

    public int PageRetentionBuffer
    {
        get => GetValue(PageRetentionBufferProperty);
        set => SetValue(PageRetentionBufferProperty, value);
    }

    public string SelectedText
    {
        get => passwordAttempt;
        // Non-nullable string published through SetAndRaise like the other read-only state; only
        // the control sets it.
        private set => SetAndRaise(SelectedTextProperty, ref passwordAttempt, value);
    }

    public bool AutoSave
    {
        get => GetValue(AutoSaveProperty);
        set => SetValue(AutoSaveProperty, value);
    }

    public AnnotationMode AnnotationMode
    {
        get => GetValue(AnnotationModeProperty);
        set => SetValue(AnnotationModeProperty, value);
    }

    public ShapeType SelectedShapeType
    {
        get => GetValue(SelectedShapeTypeProperty);
        set => SetValue(SelectedShapeTypeProperty, value);
    }

    public PdfAnnotationColor HighlightColor
    {
        get => GetValue(HighlightColorProperty);
        set => SetValue(HighlightColorProperty, value);
    }

    public PdfAnnotationColor UnderlineColor
    {
        get => GetValue(UnderlineColorProperty);
        set => SetValue(UnderlineColorProperty, value);
    }

    public PdfAnnotationColor StrikeoutColor
    {
        get => GetValue(StrikeoutColorProperty);
        set => SetValue(StrikeoutColorProperty, value);
    }

    public PdfAnnotationColor SquigglyColor
    {
        get => GetValue(SquigglyColorProperty);
        set => SetValue(SquigglyColorProperty, value);
    }

    public PdfAnnotationColor? ShapeFillColor
    {
        // Nullable, unlike the markup colors above, so null is a value callers can assign and
        // SetValue stores.
        get => GetValue(ShapeFillColorProperty);
        set => SetValue(ShapeFillColorProperty, value);
    }

    public PdfAnnotationColor? ShapeStrokeColor
    {
        get => GetValue(ShapeStrokeColorProperty);
        set => SetValue(ShapeStrokeColorProperty, value);
    }

    public float ShapeStrokeWidth
    {
        get => GetValue(ShapeStrokeWidthProperty);
        set => SetValue(ShapeStrokeWidthProperty, value);
    }

    public PdfAnnotationColor NoteColor
    {
        get => GetValue(NoteColorProperty);
        set => SetValue(NoteColorProperty, value);
    }

    public PdfAnnotationColor DrawStrokeColor
    {
        get => GetValue(DrawStrokeColorProperty);
        set => SetValue(DrawStrokeColorProperty, value);
    }

    public float DrawStrokeWidth
    {
        // No lower bound is applied here, so a zero or negative width reaches the property as
        // given, as with ShapeStrokeWidth.
        get => GetValue(DrawStrokeWidthProperty);
        set => SetValue(DrawStrokeWidthProperty, value);
    }

    public PdfAnnotationColor? TextAnnotationFillColor
    {
        get => GetValue(TextAnnotationFillColorProperty);
        set => SetValue(TextAnnotationFillColorProperty, value);
    }

    public PdfAnnotationColor? TextAnnotationStrokeColor
    {
        get => GetValue(TextAnnotationStrokeColorProperty);
        set => SetValue(TextAnnotationStrokeColorProperty, value);
    }

    public float TextAnnotationStrokeWidth
    {
        // Like the other stroke widths, this passes straight to the styled property with no
        // validation in the wrapper.
        get => GetValue(TextAnnotationStrokeWidthProperty);
        set => SetValue(TextAnnotationStrokeWidthProperty, value);
    }
}
