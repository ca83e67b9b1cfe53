/*
 * Holds the state of the PdfViewer control: per-page image, bitmap, container and overlay lists,
 * height and offset maps, a render lock, default annotation styles and tool settings. The
 * constructor obtains a PDF adapter from a factory, and several small handlers forward straight to
 * other members of the class. The nested types support those members: a delegate-backed command, a
 * mutable context menu entry, and two records that capture annotation state per page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls.Pdf.Core;
using global::Avalonia.Controls;
using global::Avalonia.Controls.Primitives;
using global::Avalonia.Controls.Shapes;
using global::Avalonia.Input;
using global::Avalonia.Interactivity;
using global::Avalonia.Layout;
using global::Avalonia.Media;
using global::Avalonia.Media.Imaging;
using global::Avalonia.Threading;
using Avalonia.Controls.Pdf.Controls;

namespace Avalonia.Controls;

/// <summary>
/// A self-contained PDF viewer control.
/// </summary>
public partial class PdfViewer : TemplatedControl
{
    private readonly List<FloatExtent> strokePoints = new List<FloatExtent>();
    /// <summary>
    /// A value of -1 marks that no page is current yet; the same sentinel is used for the other
    /// index fields below.
    /// </summary>
    private int currentPageIndex = -1;
    private int activeAnnotationIndex = -1;
    private int highlightThickness = 3;
    private int defaultPenWidth = 5;
    private double dashFraction = 0.5;
    /// <summary>
    /// As a set, it holds each operation kind at most once, and adding a duplicate kind leaves it
    /// unchanged.
    /// </summary>
    private readonly HashSet<OperationCode> ActiveAnnotationKinds = new HashSet<OperationCode>();
    private PdfAnnotationColor? defaultStrokeColor = new PdfAnnotationColor(0, 0, 0, 255);
    private float savedLineStrokeWidth = 2f;
    private PdfAnnotationColor? defaultFillColor = new PdfAnnotationColor(0, 0, 0, 255);
    private float defaultBorderWidth = 2f;
    private string defaultTextFontName = "Helvetica";
    private float defaultTextFontSize = 12f;
    private PdfAnnotationColor defaultTextColor = new PdfAnnotationColor(0, 0, 0, 255);
    private string defaultNoteFontName = "Helvetica";
    private float defaultNoteFontSize = 12f;
    private TextAnnotationAlignment defaultTextAlignment = TextAnnotationAlignment.Center;
    private PdfAnnotationColor defaultNoteColor = new PdfAnnotationColor(0, 0, 0, 255);
    private bool isSecondaryMode = true;
    private bool allowsEdit = true;
    private bool isToolbarVisible = true;
    private int currentAnnotationIndex = -1;
    private readonly List<PdfUserBookmark> userBookmarks = new List<PdfUserBookmark>();
    private readonly List<Control> bookmarkIndicators = new List<Control>();
    private bool isDetached = true;
    private bool isSearchWholeWord = true;
    private readonly List<Button> thumbnailButtons = new List<Button>();
    private int currentSearchIndex = -1;
    private readonly List<Image> pageImages = new List<Image>();
    private readonly List<Bitmap> renderedBitmaps = new List<Bitmap>();
    /// <summary>
    /// The int key holds at most one height, so storing an existing key replaces its previous
    /// value.
    /// </summary>
    private readonly Dictionary<int, double> pageHeights = new Dictionary<int, double>();
    private readonly List<Grid> pageContainers = new List<Grid>();
    /// <summary>
    /// An initial and maximum count of 1 lets only one caller hold the lock at a time, so render
    /// passes that wait on it run in turn instead of overlapping.
    /// </summary>
    private readonly SemaphoreSlim renderLock = new SemaphoreSlim(1, 1);
    private readonly List<PdfiumPage> renderedPdfiumPages = new List<PdfiumPage>();
    private readonly List<SelectionHighlightCanvas> pageImageSources = new List<SelectionHighlightCanvas>();
    private readonly List<SearchHighlightCanvas> pageLinks = new List<SearchHighlightCanvas>();
    private readonly List<AnnotationOverlay> outlineNodes = new List<AnnotationOverlay>();
    private readonly List<AnnotationCanvas> annotationItems = new List<AnnotationCanvas>();
    private double currentZoomFactor = 1d;
    private readonly PdfSearchState pageCache = new PdfSearchState();
    private readonly Dictionary<int, string> bookmarkTextCache = new Dictionary<int, string>();
    private readonly List<Bitmap> thumbnailBitmaps = new List<Bitmap>();
    private readonly List<Border> pageBorders = new List<Border>();
    private readonly List<Image> thumbnailImages = new List<Image>();
    private SidebarMode lastSidebarMode = Avalonia.Controls.SidebarMode.Thumbnails;
    private readonly Dictionary<int, double> pageOffsets = new Dictionary<int, double>();
    private readonly TextSelection selection = new TextSelection();
    private readonly List<Action> DetachHandlers = new List<Action>();
    private PdfZoomMode zoomMode = PdfZoomMode.FitPage;
    private double lastZoomLevel = 1d;
    private int anchorPageIndex = -1;

    /// <summary>
    /// Each viewer creates its own adapter here, before any template is applied.
    /// </summary>
    public PdfViewer()
    {
        pdfAdapter = PdfAdapterFactory.CreateAdapter();
    }

    private void OnViewerLoaded(object sender, EventArgs e)
    {
        FinishNudge();
    }

    private void OnCopySelection()
    {
        CopySelectionToClipboard();
    }

    private void RefreshViewer()
    {
        RefreshOverlaysAsync();
    }

    private void ApplyFormFieldAccelerator(PdfiumPage page)
    {
        // The hover update runs synchronously first. The reload task is then handed to
        // ObserveTaskFaults with a label instead of being awaited, so this method returns before
        // the reload finishes.
        UpdateHoverAnnotation(page);
        TaskExtensions.ObserveTaskFaults(ReloadFormStateAsync(), "HandleFormFieldAccelerator");
    }

    private void OnFormFieldRefresh(object sender, EventArgs e)
    {
        RefreshUndoState();
    }

    /// <summary>
    /// Wraps delegates as an ICommand. A null execute delegate throws at construction, while a null
    /// predicate makes the command always executable.
    /// </summary>
    private sealed class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // With no predicate, the null-conditional call yields null and the coalesce returns
            // true.
            return canExecute?.Invoke(parameter) ?? true;
        }

        public void Execute(object parameter)
        {
            // The predicate is checked again here, so a direct call to Execute still respects it.
            if (CanExecute(parameter))
            {
                execute(parameter);
            }
        }

        /// <summary>
        /// Bound controls re-query CanExecute only when this event is raised, so callers must
        /// invoke this method whenever the predicate's inputs change.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A plain mutable holder. Its bool fields default to false, so an entry stays disabled and
    /// hidden until IsEnabled and IsVisible are set.
    /// </summary>
    private sealed class ContextMenuItem
    {
        public string Name;
        public string Label;
        public Geometry Icon;
        public Control Content;
        public Action Command;
        public bool IsChecked;
        public bool IsEnabled;
        public bool IsVisible;
        public bool IsSeparator;
    }

    /// <summary>
    /// Record equality compares all four members by value, and Uri is null unless it is given.
    /// </summary>
    private sealed record AnnotationMemento(int PageIndex, string Name, AnnotationInfo Model, string Uri = null);

    /// <summary>
    /// Record equality on Before uses the list reference, so two groups holding different list
    /// instances with equal contents are not equal.
    /// </summary>
    private sealed record AnnotationGroup(int PageIndex, IReadOnlyList<AnnotationPart> Before)
    {
        /// <summary>
        /// Replaces the generated ToString so the printed name differs from the type name. For a
        /// group on page 2, the output reads "FormEditSession { PageIndex = 2, Before = ... }".
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append("FormEditSession");
            builder.Append(" { ");
            // PrintMembers returns true when it wrote at least one member, and only then is the
            // space before the closing brace added.
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }
    }
}
