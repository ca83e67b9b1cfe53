using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.Adorners;
using Avalonia.Controls.Documents.Primitives.Components;
using Avalonia.Controls.Documents.Primitives.Highlighting;
using Avalonia.Controls.Documents.Primitives.Toolbar;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Undo;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Metadata;
using Avalonia.Threading;

namespace Avalonia.Controls;

[TemplatePart(RichTextEditor.PartScrollViewer, typeof(ScrollViewer))]
[TemplatePart(RichTextEditor.PartTextView, typeof(InteractiveTextView))]
public partial class RichTextEditor : TemplatedControl, ITextEditorHost, IInteractiveTextHost, ITextViewHost, FlyoutEditorHost
{
    public const string PartScrollViewer = "PART_ScrollViewer";
    public const string PartTextView = "PART_TextView";

    private ScrollViewer? _scrollViewer;
    private ITextView? _view;
    private InteractiveTextView? _textView;
    private BlockAdornerLayer? _adornerLayer;
    private CaretElement? _caretElement;
    private TextSelection? _selection;
    private SelectionHighlightLayer? _selectionHighlightLayer;
    private ContextAdorner? _contextAdorner;
    private Block? _currentBlock;
    private bool _scrollSelectionPosted;
    private bool _pendingContentChanges;
    private long _selectionVersion;
    private bool _componentsAttached;

    private readonly TextEditorTyping _typing;
    private readonly TextEditorKeyboard _keyboard;
    private readonly TextViewMouse _mouse;
    private readonly TextViewContextMenu _contextMenu;
    private readonly TextEditorSelectionFlyout _selectionFlyout;

    private UndoManager? _undoManager;
    private bool _hasLogicalDocument;
    private TextDocument? _mainTextDocument;

    private readonly Dictionary<TextDocument, TextSelection> _selectionsByDocument = new();
    private readonly HighlightLayerCollection _highlightLayers = new();
    private readonly List<ITextViewComponent> _components = new();

    static RichTextEditor()
    {
        // Default coercion: replacing a null document with an empty one.
        DocumentProperty = AvaloniaProperty.Register<RichTextEditor, FlowDocument>(nameof(Document),
            defaultValue: null,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay,
            coerce: (o, v) => ((RichTextEditor)o).CoerceDocument(v));

        IsReadOnlyProperty = AvaloniaProperty.Register<RichTextEditor, bool>(nameof(IsReadOnly),
            defaultValue: false,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        AcceptsReturnProperty = AvaloniaProperty.Register<RichTextEditor, bool>(nameof(AcceptsReturn),
            defaultValue: true,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        AcceptsTabProperty = AvaloniaProperty.Register<RichTextEditor, bool>(nameof(AcceptsTab),
            defaultValue: true,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        SelectionBrushProperty = TextBox.SelectionBrushProperty.AddOwner<RichTextEditor>();
        CaretBrushProperty = TextBox.CaretBrushProperty.AddOwner<RichTextEditor>();

        UndoLimitProperty = AvaloniaProperty.Register<RichTextEditor, int>(nameof(UndoLimit),
            defaultValue: 100,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        ToolbarProperty = AvaloniaProperty.Register<RichTextEditor, EditorToolbar?>(nameof(Toolbar),
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        ShowToolbarProperty = AvaloniaProperty.Register<RichTextEditor, bool>(nameof(ShowToolbar),
            defaultValue: true,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        ShowBlockAdornersProperty = AvaloniaProperty.Register<RichTextEditor, bool>(nameof(ShowBlockAdorners),
            defaultValue: true,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        SelectionFlyoutProperty = AvaloniaProperty.Register<RichTextEditor, EditorSelectionFlyout?>(
            nameof(SelectionFlyout),
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);
        ShowSelectionFlyoutProperty = AvaloniaProperty.Register<RichTextEditor, bool>(nameof(ShowSelectionFlyout),
            defaultValue: true,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

        ShowPageBoundsProperty = AvaloniaProperty.Register<RichTextEditor, bool>(nameof(ShowPageBounds),
            defaultValue: false,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);
        PageBoundsBrushProperty = TextViewBase.PageBoundsBrushProperty.AddOwner<RichTextEditor>();
        ViewModeProperty = AvaloniaProperty.Register<RichTextEditor, DocumentViewMode>(nameof(ViewMode),
            defaultValue: DocumentViewMode.Continuous,
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);
        PageSizeProperty = PagedTextView.PageSizeProperty.AddOwner<RichTextEditor>();
        PageMarginsProperty = PagedTextView.PageMarginsProperty.AddOwner<RichTextEditor>();
        PageGapProperty = PagedTextView.PageGapProperty.AddOwner<RichTextEditor>();
        PageBandFocusBrushProperty = AvaloniaProperty.Register<RichTextEditor, IBrush?>(nameof(PageBandFocusBrush),
            defaultValue: SolidColorBrush.Parse("#FF086F9E"),
            defaultBindingMode: Avalonia.Data.BindingMode.OneWay);
        PageBandDistanceProperty = PagedTextView.PageBandDistanceProperty.AddOwner<RichTextEditor>();
        ShowPageBandsInContinuousLayoutProperty =
            TextViewBase.ShowPageBandsInContinuousLayoutProperty.AddOwner<RichTextEditor>();


        #region Licence

        // Licence check. It runs once in the static constructor, so a missing or invalid licence
        // makes the type unusable, and construction throws a type initialisation error.
        const string p = "Avalonia.Controls.RichTextEditor";
        var buildDate = DateTimeOffset.FromUnixTimeSeconds(1791417600);
        var licenses = LicenseKey.Load(null);
        if (licenses.Count == 0)
            throw new LicenseException(global::CynoNor.Licensing.Strings.NoLicenseFound);
        // When several licences include this product, the one issued most recently is chosen. A
        // licence with no issue date sorts last.
        var license = licenses
            .OrderByDescending(l => l.IssuedAt ?? DateTimeOffset.MinValue)
            .FirstOrDefault(l => l.Products.Any(product => product.Name == p));
        if (license == null)
            throw new LicenseException(global::CynoNor.Licensing.Strings.FormatProductNotLicensed(p));
        license.ValidateBuildDate(buildDate);
        license.ValidateProduct(p);
        license.Validate(true, false);

        #endregion

        // The editor itself is not focusable. Focus goes to the inner text view template part.
        FocusableProperty.OverrideDefaultValue<RichTextEditor>(false);
        SelectionBrushProperty.OverrideDefaultValue<RichTextEditor>(SolidColorBrush.Parse("#FF086F9E"));
    }

    /// <summary>
    /// Creates a rich text editor with its default keyboard, mouse, context menu, soft typing,
    /// and selection flyout components attached.
    /// </summary>
    public RichTextEditor()
    {
        _typing = new TextEditorTyping();
        _keyboard = new TextEditorKeyboard();
        _mouse = new TextViewMouse();
        _contextMenu = new TextViewContextMenu();
        _selectionFlyout = new TextEditorSelectionFlyout();

        // Components are only registered here. They start in AttachHost once the template is
        // applied.
        RegisterComponent(_typing);
        RegisterComponent(_keyboard);
        RegisterComponent(_mouse);
        RegisterComponent(_selectionFlyout);
        RegisterComponent(_contextMenu);

        // The pseudo-class is set here because OnPropertyChanged does not fire for the default
        // ViewMode.
        PseudoClasses.Set(":page-layout", ViewMode == DocumentViewMode.Paginated);
        // An explicit empty document means OnDocumentPropertyChanged runs at construction, which
        // hooks events and sets up the logical tree before any template is applied.
        SetCurrentValue(DocumentProperty, new FlowDocument());
    }

    #region Document and options

    /// <summary>
    /// Defines the document edited by this control. Coerce to resolve a default.
    /// </summary>
    public static readonly StyledProperty<FlowDocument> DocumentProperty;

    /// <summary>
    /// The document edited by this control.
    /// </summary>
    [Content]
    public FlowDocument Document
    {
        get => GetValue(DocumentProperty);
        set => SetValue(DocumentProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="IsReadOnly"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> IsReadOnlyProperty;

    /// <summary>
    /// Gets or sets if the editor document is read-only.
    /// </summary>
    public bool IsReadOnly
    {
        get => GetValue(IsReadOnlyProperty);
        set => SetValue(IsReadOnlyProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="AcceptsReturn"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> AcceptsReturnProperty;

    /// <summary>
    /// Gets or sets if the editor accepts return for new lines.
    /// </summary>
    public bool AcceptsReturn
    {
        get => GetValue(AcceptsReturnProperty);
        set => SetValue(AcceptsReturnProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="AcceptsTab"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> AcceptsTabProperty;

    /// <summary>
    /// Gets or sets if the editor accepts Tab.
    /// </summary>
    public bool AcceptsTab
    {
        get => GetValue(AcceptsTabProperty);
        set => SetValue(AcceptsTabProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="SelectionBrush"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> SelectionBrushProperty;

    /// <summary>
    /// Gets or sets the selection brush used when rendering selected text.
    /// </summary>
    public IBrush? SelectionBrush
    {
        get => GetValue(SelectionBrushProperty);
        set => SetValue(SelectionBrushProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="CaretBrush"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> CaretBrushProperty;

    /// <summary>
    /// Gets or sets the caret brush.
    /// </summary>
    public IBrush? CaretBrush
    {
        get => GetValue(CaretBrushProperty);
        set => SetValue(CaretBrushProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="UndoLimit"/> property.
    /// </summary>
    public static readonly StyledProperty<int> UndoLimitProperty;

    /// <summary>
    /// Gets or sets the maximum number of undo units retained.
    /// </summary>
    public int UndoLimit
    {
        get => GetValue(UndoLimitProperty);
        set => SetValue(UndoLimitProperty, value);
    }

    #endregion

    #region Toolbar and selection flyout

    /// <summary>
    /// Defines the <see cref="Toolbar"/> property.
    /// </summary>
    public static readonly StyledProperty<EditorToolbar?> ToolbarProperty;

    /// <summary>
    /// Gets or sets the toolbar displayed for this editor. When set, the toolbar is bound
    /// to this editor.
    /// </summary>
    public EditorToolbar? Toolbar
    {
        get => GetValue(ToolbarProperty);
        set => SetValue(ToolbarProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="ShowToolbar"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowToolbarProperty;

    /// <summary>
    /// Gets or sets if the editor shows its toolbar.
    /// </summary>
    public bool ShowToolbar
    {
        get => GetValue(ShowToolbarProperty);
        set => SetValue(ShowToolbarProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="ShowBlockAdorners"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowBlockAdornersProperty;

    /// <summary>
    /// Gets or sets if the block adorner layer is visible.
    /// </summary>
    public bool ShowBlockAdorners
    {
        get => GetValue(ShowBlockAdornersProperty);
        set => SetValue(ShowBlockAdornersProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="SelectionFlyout"/> property.
    /// </summary>
    public static readonly StyledProperty<EditorSelectionFlyout?> SelectionFlyoutProperty;

    /// <summary>
    /// Gets or sets the flyout shown when a non-empty selection exists.
    /// </summary>
    public EditorSelectionFlyout? SelectionFlyout
    {
        get => GetValue(SelectionFlyoutProperty);
        set => SetValue(SelectionFlyoutProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="ShowSelectionFlyout"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowSelectionFlyoutProperty;

    /// <summary>
    /// Gets or sets if the selection flyout appears for non-empty selections.
    /// </summary>
    public bool ShowSelectionFlyout
    {
        get => GetValue(ShowSelectionFlyoutProperty);
        set => SetValue(ShowSelectionFlyoutProperty, value);
    }

    #endregion

    #region Page layout and bands

    /// <summary>
    /// Defines the <see cref="ShowPageBounds"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowPageBoundsProperty;

    /// <summary>
    /// Gets or sets if page boundaries are rendered.
    /// </summary>
    public bool ShowPageBounds
    {
        get => GetValue(ShowPageBoundsProperty);
        set => SetValue(ShowPageBoundsProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="PageBoundsBrush"/> property, inherited from <see cref="TextViewBase"/>.
    /// </summary>
    public static readonly StyledProperty<IBrush?> PageBoundsBrushProperty;

    /// <summary>
    /// Gets or sets the brush used for page boundary visuals.
    /// </summary>
    public IBrush? PageBoundsBrush
    {
        get => GetValue(PageBoundsBrushProperty);
        set => SetValue(PageBoundsBrushProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="ViewMode"/> property.
    /// </summary>
    public static readonly StyledProperty<DocumentViewMode> ViewModeProperty;

    /// <summary>
    /// Gets or sets how the document is laid out.
    /// </summary>
    public DocumentViewMode ViewMode
    {
        get => GetValue(ViewModeProperty);
        set => SetValue(ViewModeProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="PageSize"/> property.
    /// </summary>
    public static readonly StyledProperty<Size?> PageSizeProperty;

    /// <summary>
    /// Gets or sets a page size override.
    /// </summary>
    public Size? PageSize
    {
        get => GetValue(PageSizeProperty);
        set => SetValue(PageSizeProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="PageMargins"/> property.
    /// </summary>
    public static readonly StyledProperty<Thickness?> PageMarginsProperty;

    /// <summary>
    /// Gets or sets a page margin override.
    /// </summary>
    public Thickness? PageMargins
    {
        get => GetValue(PageMarginsProperty);
        set => SetValue(PageMarginsProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="PageGap"/> property.
    /// </summary>
    public static readonly StyledProperty<double> PageGapProperty;

    /// <summary>
    /// Gets or sets the vertical gap between pages in paginated mode.
    /// </summary>
    public double PageGap
    {
        get => GetValue(PageGapProperty);
        set => SetValue(PageGapProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="PageBandFocusBrush"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> PageBandFocusBrushProperty;

    /// <summary>
    /// Gets or sets the brush used for focused page bands.
    /// </summary>
    public IBrush? PageBandFocusBrush
    {
        get => GetValue(PageBandFocusBrushProperty);
        set => SetValue(PageBandFocusBrushProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="PageBandDistance"/> property. Seeded from the document
    /// when it is not set.
    /// </summary>
    public static readonly StyledProperty<double> PageBandDistanceProperty;

    /// <summary>
    /// Gets or sets the distance between the page boundary and inner band lines.
    /// </summary>
    public double PageBandDistance
    {
        get => GetValue(PageBandDistanceProperty);
        set => SetValue(PageBandDistanceProperty, value);
    }

    /// <summary>
    /// Defines the <see cref="ShowPageBandsInContinuousLayout"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowPageBandsInContinuousLayoutProperty;

    /// <summary>
    /// Gets or sets if bands are rendered in continuous layout mode.
    /// </summary>
    public bool ShowPageBandsInContinuousLayout
    {
        get => GetValue(ShowPageBandsInContinuousLayoutProperty);
        set => SetValue(ShowPageBandsInContinuousLayoutProperty, value);
    }

    #endregion

    #region Editing state

    /// <summary>
    /// Gets the active document editing region.
    /// </summary>
    public TextSelection? Selection => _selection;

    /// <summary>
    /// Gets the flow document backing the <see cref="ActiveDocument"/>, or
    /// <see langword="null"/> when editing the main <see cref="Document"/>.
    /// </summary>
    public FlowDocument? ActiveDocument
    {
        get
        {
            var document = _selection?.TextDocument;
            return document == null || ReferenceEquals(document, _mainTextDocument)
                ? null
                : document.OwnerFlowDocument;
        }
    }

    /// <summary>
    /// Raised after the editing context - the main document or an editing band in it -
    /// changes. <see cref="ActiveDocument"/> resolved after the event is the new context.
    /// </summary>
    public event EventHandler? ActiveDocumentChanged;

    /// <summary>
    /// Enters or leaves an editing band: the main <see cref="Document"/> or a band document
    /// inside it.
    /// </summary>
    /// <param name="document">The band document to edit; <see langword="null"/> for the
    /// main document.</param>
    /// <param name="position">An optional caret position inside the band; otherwise the
    /// band's previous selection is kept.</param>
    /// <returns><see langword="true"/> if the band became the editing context;
    /// <see langword="false"/> if the document is not part of the main document.</returns>
    public bool ActivateDocument(FlowDocument? document, TextPointer? position = null)
        => ActivateByte(document?.TextDocument, position);

    #endregion

    #region Undo

    /// <summary>
    /// Gets the undo manager associated with the editor.
    /// </summary>
    public IUndoManager? UndoManager => _undoManager;

    /// <summary>
    /// Gets a value indicating whether an undo operation is available.
    /// </summary>
    public bool CanUndo => _undoManager?.CanUndo ?? false;

    /// <summary>
    /// Gets a value indicating whether a redo operation is available.
    /// </summary>
    public bool CanRedo => _undoManager?.CanRedo ?? false;

    #endregion

    #region Highlights and adorners

    /// <summary>
    /// Gets the highlight layers rendered by the editor, ordered bottom to top.
    /// </summary>
    public HighlightLayerCollection HighlightLayers => _highlightLayers;

    /// <summary>
    /// The block adorner layer, available after the template is applied.
    /// </summary>
    public BlockAdornerLayer? AdornerLayer => _adornerLayer;

    #endregion

    #region Events

    /// <summary>
    /// Raised when the editing caret or selection moves.
    /// </summary>
    public event EventHandler? SelectionChanged;

    /// <summary>
    /// Raised when the editor document content changes.
    /// </summary>
    public event EventHandler? ContentChanged;

    /// <summary>
    /// Raised when the <see cref="Document"/> property itself changes.
    /// </summary>
    public event EventHandler? DocumentChanged;

    /// <summary>
    /// Raised when the <see cref="IsReadOnly"/> property changes.
    /// </summary>
    public event EventHandler? IsReadOnlyChanged;

    event EventHandler? IInteractiveTextHost.ContentChanged
    {
        add => ContentChanged += value;
        remove => ContentChanged -= value;
    }

    #endregion

    /// <summary>
    /// On re-templating, components and the caret are first detached from the old parts. The caret
    /// and adorner layer belong to the text view's own template, so they are wired in
    /// OnTextViewTemplateApplied.
    /// </summary>
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        DetachHost();

        if (_textView != null)
            _textView.TemplateApplied -= OnTextViewTemplateApplied;
        if (_caretElement != null)
        {
            ((ITextViewComponent)_caretElement).OnDetach();
            _caretElement = null;
        }

        _scrollViewer = e.NameScope.Get<ScrollViewer>(PartScrollViewer);
        _textView = e.NameScope.Get<InteractiveTextView>(PartTextView);
        _view = _textView;
        _textView.TemplateApplied += OnTextViewTemplateApplied;

        AttachHost();

        // _view was just set from the required PART_TextView, so the document is attached now. The
        // caret is attached later, once the inner template has run.
        if (_view != null)
            AttachDocument();
    }

    /// <summary>
    /// Runs once per text view template. The handler removes itself, and OnApplyTemplate subscribes
    /// again on each new template.
    /// </summary>
    private void OnTextViewTemplateApplied(object? sender, TemplateAppliedEventArgs e)
    {
        if (_textView != null)
            _textView.TemplateApplied -= OnTextViewTemplateApplied;
        _adornerLayer = _textView?.AdornerLayer;
        _caretElement = _textView?.CaretElement;
        // The caret blinks only while the editor has focus, matching OnGotFocus and OnLostFocus.
        if (_caretElement != null)
            _caretElement.IsEnabled = IsFocused;

        if (_adornerLayer != null && _view != null && _textView != null)
        {
            _adornerLayer.TextView = _view;
            _adornerLayer.IsVisible = ShowBlockAdorners;
            _adornerLayer.HighlightLayers = _highlightLayers;

            // The previous selection layer is replaced rather than added to, so re-templating does
            // not stack highlight layers.
            if (_selectionHighlightLayer != null)
                _highlightLayers.Remove(_selectionHighlightLayer);
            _selectionHighlightLayer = new SelectionHighlightLayer();
            _highlightLayers.Add(_selectionHighlightLayer);

            // Adorners are drawn in the order they are added: page bands first, then selection,
            // context, and document.
            _adornerLayer.Adorners.Add(new PageBandAdorner());
            _adornerLayer.Adorners.Add(new SelectionAdorner(this));
            _contextAdorner = new ContextAdorner(this);
            _adornerLayer.Adorners.Add(_contextAdorner);
            _adornerLayer.Adorners.Add(new DocumentAdorner(this));

            ApplyResolvedSelectionBrush();
        }

        // A second AttachDocument is needed because the caret element is only known now. This pass
        // attaches the caret to the editor.
        if (_view != null && _textView != null && _caretElement != null)
            AttachDocument();
    }

    /// <summary>
    /// Switches the editing context to the requested document, or to the main document when it is
    /// null. Returns true even when the context was already active.
    /// </summary>
    private bool ActivateByte(TextDocument? requested, TextPointer? position)
    {
        var root = _mainTextDocument;
        if (root == null)
            return false;

        var target = requested ?? root;
        // Only the main document or a band or footnote document nested in it can become the
        // editing context. Anything else returns false and leaves the current selection alone.
        if (!ReferenceEquals(target, root) && !target.IsDescendantOf(root))
            return false;

        // Each document keeps its own TextSelection, so leaving a band and coming back restores
        // its earlier caret.
        var selection = SelectionFor(target);
        var changed = !ReferenceEquals(selection, _selection);
        _selection = selection;

        if (changed)
        {
            PseudoClasses.Set(":band-editing", target.IsBandDocument);
            PseudoClasses.Set(":footnote-editing", target.IsFootnoteDocument);
            ActiveDocumentChanged?.Invoke(this, EventArgs.Empty);
            _adornerLayer?.Refresh();
        }

        // The version is captured before Select. If Select raised its own change,
        // UpdateComponentsForSelectionChange has already bumped _selectionVersion and the update
        // below is skipped, so components refresh only once per activation.
        var selectionVersion = _selectionVersion;
        // A position from another document is ignored, and the band keeps its previous selection.
        if (position != null && ReferenceEquals(position.TextDocument, target))
            selection.Select(position, position);
        // Selecting may already have raised its own selection change; handle it only once.
        if (changed && _selectionVersion == selectionVersion && !_pendingContentChanges)
            UpdateComponentsForSelectionChange();

        return true;
    }

    private TextSelection SelectionFor(TextDocument document)
    {
        if (_selectionsByDocument.TryGetValue(document, out var selection))
            return selection;

        selection = new TextSelection(document);
        selection.Changed += OnSelectionChanged;
        _selectionsByDocument[document] = selection;
        return selection;
    }

    internal bool IsActiveDocumentOf(FlowDocument? flowDocument)
    {
        var activeDocument = _selection?.TextDocument;
        return activeDocument != null
               && !ReferenceEquals(activeDocument, _mainTextDocument)
               && flowDocument!.TextDocument == activeDocument;
    }

    /// <summary>
    /// Drops the cached selections of documents that are no longer inside the main document, for
    /// example after a band or footnote is removed. If the active one is dropped, editing falls
    /// back to the main document.
    /// </summary>
    private void PruneSelections()
    {
        var root = _mainTextDocument;
        // With one entry or fewer there is at most the root's own selection, and nothing can be
        // retired.
        if (root == null || _selectionsByDocument.Count <= 1)
            return;

        List<TextDocument>? retired = null;
        // Retired keys are collected first and removed afterwards, because a Dictionary cannot be
        // changed while its keys are being enumerated.
        foreach (var document in _selectionsByDocument.Keys)
            if (!ReferenceEquals(document, root) && !document.IsDescendantOf(root))
                (retired ??= new List<TextDocument>()).Add(document);

        if (retired == null)
            return;

        var activeRemoved = false;
        foreach (var document in retired)
        {
            var removed = _selectionsByDocument[document];
            // Unsubscribing lets the dropped selection stop driving OnSelectionChanged. It also
            // releases the editor's hold on it.
            removed.Changed -= OnSelectionChanged;
            _selectionsByDocument.Remove(document);
            activeRemoved |= ReferenceEquals(removed, _selection);
        }

        if (activeRemoved)
            ActivateByte(null, null);
    }

    /// <summary>
    /// Unhooks and forgets every cached selection. It is used when the main document is replaced,
    /// so no band selection survives into an unrelated document.
    /// </summary>
    private void ClearSelections()
    {
        foreach (var selection in _selectionsByDocument.Values)
            selection.Changed -= OnSelectionChanged;
        _selectionsByDocument.Clear();
        _selection = null;
    }

    private void OnDocumentBandsChanged(object? sender, EventArgs e)
    {
        PruneSelections();
    }

    /// <summary>
    /// The flag keeps components from receiving OnAttach twice when templates are applied again.
    /// </summary>
    private void AttachHost()
    {
        if (_componentsAttached)
            return;

        _componentsAttached = true;
        foreach (var component in _components)
            component.OnAttach(this);
    }

    private void DetachHost()
    {
        if (!_componentsAttached)
            return;

        _componentsAttached = false;
        foreach (var component in _components)
            component.OnDetach();
    }

    /// <summary>
    /// Registers a text view component and starts it if the editor is attached.
    /// </summary>
    public void RegisterComponent(ITextViewComponent component)
    {
        // A component added after attachment starts right away. Before attachment, it waits for
        // AttachHost.
        _components.Add(component);
        if (_componentsAttached)
            component.OnAttach(this);
    }

    /// <summary>
    /// Unregisters a text view component and stops it if the editor is attached.
    /// </summary>
    public void UnregisterComponent(ITextViewComponent component)
    {
        // IsAttached is checked so a component that never started is not detached.
        if (component.IsAttached)
            component.OnDetach();
        _components.Remove(component);
    }

    /// <summary>
    /// Returns the first registered component assignable to <typeparamref name="T"/>.
    /// </summary>
    public T? GetComponent<T>() where T : class, ITextViewComponent
    {
        foreach (var component in _components)
        {
            if (component is T typed)
                return typed;
        }

        return null;
    }

    /// <summary>
    /// Binds the editor to Document.TextDocument. It swaps the change and undo subscriptions,
    /// chooses which selection becomes active, and re-attaches the caret. It can run more than once
    /// for the same document, from OnApplyTemplate, the inner template and property changes.
    /// </summary>
    private void AttachDocument()
    {
        if (_view == null)
            return;

        // The caret is detached while the document and selection change, and re-attached at the
        // end against the new state.
        if (_caretElement != null)
            ((ITextViewComponent)_caretElement).OnDetach();

        var previousDocument = _mainTextDocument;
        if (_mainTextDocument != null)
            _mainTextDocument.Changed -= OnDocumentChanged;
        if (_undoManager != null)
        {
            _undoManager.StateChanged -= OnUndoStateChanged;
            _undoManager = null;
        }

        var document = Document.TextDocument;
        _mainTextDocument = document;
        document.Changed += OnDocumentChanged;

        // An undo manager already on the document is reused, so its history survives re-attaching.
        // Otherwise a new one is created with the current UndoLimit and stored on the document.
        if (document.UndoManager is UndoManager manager)
            _undoManager = manager;
        else
        {
            _undoManager = new UndoManager(UndoLimit);
            document.UndoManager = _undoManager;
        }

        _undoManager.StateChanged += OnUndoStateChanged;

        // selectionElsewhere means a band was being edited. documentChanged means a different main
        // document replaced the old one. On the first attach the previous document is null, so
        // documentChanged is false.
        var selectionElsewhere = _selection != null && !ReferenceEquals(_selection.TextDocument, document);
        var documentChanged = previousDocument != null && !ReferenceEquals(previousDocument, document);
        // The active band is kept only while the main document stays the same.
        var priorActive = selectionElsewhere && !documentChanged ? _selection!.TextDocument : null;
        // A band that has been removed from the document is no longer a valid context, so editing
        // falls back to the main document.
        if (priorActive != null && !priorActive.IsDescendantOf(document))
            priorActive = null;
        if (documentChanged)
            ClearSelections();
        _selection = SelectionFor(priorActive ?? document);
        PseudoClasses.Set(":band-editing", priorActive?.IsBandDocument ?? false);
        PseudoClasses.Set(":footnote-editing", priorActive?.IsFootnoteDocument ?? false);
        // The event fires only when a band context was lost. Staying on the same band, or staying
        // on the main document, raises nothing.
        if (selectionElsewhere && priorActive == null)
            ActiveDocumentChanged?.Invoke(this, EventArgs.Empty);

        UpdateCaretElement();
        if (_caretElement != null)
            ((ITextViewComponent)_caretElement).OnAttach(this);
    }

    /// <summary>
    /// Events from inactive cached selections are ignored. Every cached selection stays subscribed,
    /// so only the one currently in use may drive updates.
    /// </summary>
    private void OnSelectionChanged(object? sender, EventArgs e)
    {
        if (!ReferenceEquals(sender, _selection))
            return;

        // During a batched document update, layout and adorners may be stale. The refresh is
        // deferred until OnDocumentChanged, which runs it through _pendingContentChanges.
        if (_mainTextDocument?.IsUpdating ?? false)
        {
            // Handled once the document reports its change.
            _pendingContentChanges = true;
            return;
        }

        UpdateComponentsForSelectionChange();
    }

    /// <summary>
    /// _selectionVersion lets ActivateByte tell whether a refresh already happened. The pending
    /// flag is cleared here because this call is what the deferral waited for.
    /// </summary>
    private void UpdateComponentsForSelectionChange()
    {
        _selectionVersion++;
        _pendingContentChanges = false;
        UpdateCurrentBlock(_selection?.GetContainingBlock());
        UpdateCaretElement();
        UpdateAdornerContext();
        ScrollToSelection();
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    private void UpdateCurrentBlock(Block? block)
    {
        if (ReferenceEquals(_currentBlock, block))
            return;

        _currentBlock = block;
        if (_adornerLayer != null)
            _adornerLayer.ContextElement = block;
    }

    private void UpdateAdornerContext()
        => _contextAdorner?.Update(_selection == null
            ? null
            : TableTargets.Resolve(this));

    /// <summary>
    /// While the document is updating, ContentChanged is left to OnDocumentChanged. This avoids
    /// raising it once per undo unit inside a batch.
    /// </summary>
    private void OnUndoStateChanged(object? sender, EventArgs e)
    {
        if (_mainTextDocument?.IsUpdating ?? false)
            return;
        ContentChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnDocumentChanged(object? sender, DocumentChangedEventArgs e)
    {
        // Runs the selection refresh that OnSelectionChanged deferred during the update, before
        // the caret and adorners are refreshed.
        if (_pendingContentChanges)
            UpdateComponentsForSelectionChange();
        UpdateCaretElement();
        UpdateAdornerContext();

        if (e.HasChanges)
            ContentChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Despite the name, this updates the selection highlight. The highlight is cleared for an
    /// empty selection and for a table cell selection, which is drawn separately.
    /// </summary>
    private void UpdateCaretElement()
    {
        if (_selection == null || _selectionHighlightLayer == null)
            return;

        var hasCellSelection = _selection.CellSelection != null;
        _selectionHighlightLayer.UpdateSelection(hasCellSelection || _selection.IsEmpty ? null : _selection.Start,
            hasCellSelection || _selection.IsEmpty ? null : _selection.End);
    }

    /// <summary>
    /// Scrolls so the caret end of the selection is visible. Until the view has geometry, it asks
    /// the view to bring the position into view and finishes on the next layout pass.
    /// </summary>
    private void RequestVisibleSelectionEnd()
    {
        var activeView = _textView;
        if (_selection == null || _view == null || activeView == null)
            return;

        // Mid-update geometry is unreliable, so the scroll request is posted again for a later
        // render pass.
        if (_mainTextDocument?.IsUpdating ?? false)
        {
            ScrollToSelection();
            return;
        }

        var activeEnd = _selection.CaretPosition;
        var bounds = _view.GetRectangleFromTextPosition(activeEnd, activeEnd.LogicalDirection);
        // A null extent, when there is no ScrollViewer, compares as false, so hasExtent is false
        // and the deferred path is taken.
        var hasExtent = _scrollViewer?.Extent.Height > 0;

        if (bounds == default || !hasExtent)
        {
            // Geometry may not be available yet; finish bringing the caret into view after
            // the next layout pass.
            activeView.EnsurePositionVisible(activeEnd);
            // The handler removes itself on its first run, so it fires once per deferral. It reads
            // the caret again because the selection may have moved before layout completed.
            void After(object? s, EventArgs e)
            {
                activeView.LayoutUpdated -= After;
                if (_selection == null || _view == null)
                    return;
                var p = _selection.CaretPosition;
                var rect = _view.GetRectangleFromTextPosition(p, p.LogicalDirection);
                if (rect != default)
                    ScrollRectIntoView(rect);
            }

            activeView.LayoutUpdated += After;
            return;
        }

        ScrollRectIntoView(bounds);
    }

    /// <summary>
    /// Coalesces scroll requests. Many selection changes in one frame post a single callback at
    /// Render priority, after layout has had a chance to run.
    /// </summary>
    private void ScrollToSelection()
    {
        if (_scrollSelectionPosted)
            return;

        _scrollSelectionPosted = true;
        Dispatcher.UIThread.Post(() =>
        {
            // The flag is cleared before scrolling, so a request made during the scroll can post a
            // new pass.
            _scrollSelectionPosted = false;
            RequestVisibleSelectionEnd();
        }, DispatcherPriority.Render);
    }

    private void ApplyResolvedSelectionBrush()
    {
        if (_selectionHighlightLayer != null && SelectionBrush != null)
            _selectionHighlightLayer.SelectionBrush = SelectionBrush;
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == DocumentProperty)
            OnDocumentPropertyChanged(change.GetOldValue<FlowDocument?>(), change.GetNewValue<FlowDocument>());
        else if (change.Property == ViewModeProperty)
            PseudoClasses.Set(":page-layout", change.GetNewValue<DocumentViewMode>() == DocumentViewMode.Paginated);
        else if (change.Property == SelectionBrushProperty)
            ApplyResolvedSelectionBrush();
        else if (change.Property == UndoLimitProperty)
        {
            if (_undoManager != null)
                _undoManager.UndoLimit = change.GetNewValue<int>();
        }
        else if (change.Property == ToolbarProperty)
            OnToolbarChanged(change.GetOldValue<EditorToolbar?>(), change.GetNewValue<EditorToolbar?>());
        else if (change.Property == ShowBlockAdornersProperty)
        {
            if (_adornerLayer != null)
                _adornerLayer.IsVisible = change.GetNewValue<bool>();
        }
        else if (change.Property == ShowSelectionFlyoutProperty)
        {
            // Only closing is handled here. Turning the flyout back on has no immediate effect.
            if (!change.GetNewValue<bool>())
            {
                var flyout = SelectionFlyout;
                if (flyout is { IsOpen: true })
                    flyout.Hide();
            }
        }
        else if (change.Property == IsReadOnlyProperty)
        {
            IsReadOnlyChanged?.Invoke(this, EventArgs.Empty);
            _adornerLayer?.Refresh();
            // Clears any table cell selection when read-only changes, so cell-level state from the
            // old mode does not persist.
            _selection?.SetSelectedTableCells(null, true);
        }
    }

    private void OnToolbarChanged(EditorToolbar? oldToolbar, EditorToolbar? newToolbar)
    {
        // The old toolbar is unbound before the new one is bound, so a toolbar is never left
        // pointing at this editor after being replaced.
        if (oldToolbar != null)
            oldToolbar.Editor = null;
        if (newToolbar != null)
            newToolbar.Editor = this;
    }

    /// <summary>
    /// Coerces the document used by the editor.
    /// </summary>
    /// <param name="value">The value being assigned to <see cref="Document"/>.</param>
    /// <returns>The document to use. Defaults to an empty <see cref="FlowDocument"/>.</returns>
    protected virtual FlowDocument CoerceDocument(FlowDocument? value)
        => value ?? new FlowDocument();

    private void OnDocumentPropertyChanged(FlowDocument? oldDocument, FlowDocument newDocument)
    {
        if (oldDocument != null)
        {
            oldDocument.PageBandsChanged -= OnDocumentBandsChanged;
            oldDocument.FootnotesChanged -= OnDocumentBandsChanged;
            var oldTextDocument = oldDocument.TextDocument;
            if (oldTextDocument != null)
                oldTextDocument.Changed -= OnDocumentChanged;
            // Only a document this editor added to LogicalChildren is removed. A document that
            // already had a parent when assigned is left with that parent.
            if (_hasLogicalDocument)
            {
                if (oldTextDocument == null)
                    LogicalChildren.Remove(oldDocument);
                else
                {
                    // Removing the document from the logical tree can disturb the text document's
                    // state. It is saved first and restored in the finally block, so it comes back
                    // even if the removal throws.
                    var state = oldTextDocument.SaveState();
                    try
                    {
                        LogicalChildren.Remove(oldDocument);
                    }
                    finally
                    {
                        state.Restore();
                    }
                }
                _hasLogicalDocument = false;
            }
        }

        // A document already parented elsewhere is not adopted. _hasLogicalDocument records
        // whether the editor owns the logical-tree link, so only that link is later undone.
        if (newDocument.Parent == null)
        {
            LogicalChildren.Add(newDocument);
            _hasLogicalDocument = true;
        }

        newDocument.PageBandsChanged += OnDocumentBandsChanged;
        newDocument.FootnotesChanged += OnDocumentBandsChanged;
        // An explicitly set PageBandDistance is never overwritten. Otherwise each new document
        // seeds it with SetCurrentValue, which keeps bindings and styles intact.
        if (!IsSet(PageBandDistanceProperty))
            SetCurrentValue(PageBandDistanceProperty, newDocument.TextDocument.ResolvePageBandDistance());
        UpdateCurrentBlock(null);
        _contextAdorner?.Update(null);
        // AttachDocument runs before DocumentChanged is raised, so handlers already see the new
        // undo manager and selection.
        AttachDocument();
        DocumentChanged?.Invoke(this, EventArgs.Empty);
    }

    #region Focus

    /// <inheritdoc />
    protected override void OnGotFocus(FocusChangedEventArgs e)
    {
        base.OnGotFocus(e);

        if (_caretElement != null)
            _caretElement.IsEnabled = true;
    }

    /// <inheritdoc />
    protected override void OnLostFocus(FocusChangedEventArgs e)
    {
        base.OnLostFocus(e);

        if (_caretElement != null)
            _caretElement.IsEnabled = false;
    }

    #endregion

    #region ITextEditorHost members

    /// <summary>
    /// Falls back to the main document before a selection exists, such as before the template is
    /// applied.
    /// </summary>
    TextDocument? IInteractiveTextHost.TextDocument => _selection?.TextDocument ?? Document.TextDocument;

    TextSelection? IInteractiveTextHost.Selection => _selection;

    /// <summary>
    /// Null means the main document is being edited. Only a band or footnote document is reported
    /// here.
    /// </summary>
    TextDocument? IInteractiveTextHost.ActiveDocument
        => _selection?.TextDocument is { } document && !ReferenceEquals(document, _mainTextDocument)
            ? document
            : null;

    bool IInteractiveTextHost.ActivateDocument(TextDocument? document, TextPointer? position)
        => ActivateByte(document, position);

    InputElement? IInteractiveTextHost.UIScope => _textView;

    ITextView? ITextViewHost.TextView => _view;

    Size ITextViewHost.Extent => _scrollViewer?.Extent ?? default;

    Size ITextViewHost.Viewport => _scrollViewer?.Viewport ?? default;

    Vector ITextViewHost.Offset
    {
        get => _scrollViewer?.Offset ?? Vector.Zero;
        set
        {
            if (_scrollViewer == null)
                return;

            // The same clamping as in ScrollRectIntoView keeps offsets set through the host inside
            // the scrollable range.
            var viewport = _scrollViewer.Viewport;
            var extent = _scrollViewer.Extent;
            var offset = new Vector(
                Math.Clamp(value.X, 0, Math.Max(0, extent.Width - viewport.Width)),
                Math.Clamp(value.Y, 0, Math.Max(0, extent.Height - viewport.Height)));
            _scrollViewer.Offset = offset;
        }
    }

    bool ITextViewHost.BringRectIntoView(Rect rect) => ScrollRectIntoView(rect);

    /// <summary>
    /// Scrolls the least distance that brings rect into view. rect is in text view coordinates, so
    /// a Bottom past the view height means the caret lies below the visible area. Example: Bottom
    /// 620, height 600, offset Y 100 gives a new Y of 120.
    /// </summary>
    private bool ScrollRectIntoView(Rect rect)
    {
        if (_scrollViewer == null || _textView == null)
            return false;

        var visualHeight = _textView.Bounds.Height;
        var visualWidth = _textView.Bounds.Width;
        var offset = _scrollViewer.Offset;
        var newX = offset.X;
        var newY = offset.Y;

        if (rect.Bottom > visualHeight)
            newY = offset.Y + (rect.Bottom - visualHeight);
        else if (rect.Top < 0)
            newY = offset.Y + rect.Top;
        if (rect.Right > visualWidth)
            newX = offset.X + (rect.Right - visualWidth);
        else if (rect.Left < 0)
            newX = offset.X + rect.Left;

        // Moves under half a pixel are ignored, so the view does not jitter. A false result tells
        // the caller no scroll happened.
        if (Math.Abs(newX - offset.X) < 0.5 && Math.Abs(newY - offset.Y) < 0.5)
            return false;

        var viewport = _scrollViewer.Viewport;
        // The offset is clamped to [0, extent - viewport]. Max(0, …) covers content smaller than
        // the viewport, where the only valid offset is 0.
        _scrollViewer.Offset = new Vector(
            Math.Clamp(newX, 0, Math.Max(0, _scrollViewer.Extent.Width - viewport.Width)),
            Math.Clamp(newY, 0, Math.Max(0, _scrollViewer.Extent.Height - viewport.Height)));
        return true;
    }

    #endregion

    #region Commands

    /// <summary>
    /// Selects all content in the document.
    /// </summary>
    public void SelectAll() => _selection?.SelectAll();

    /// <summary>
    /// Clears any active selection.
    /// </summary>
    public void ClearSelection()
    {
        // Collapses to Start, so the caret lands at the beginning of the former range.
        if (_selection is { IsEmpty: false })
        {
            _selection.Select(_selection.Start, _selection.Start);
        }
    }

    /// <summary>
    /// Sets the active selection to the supplied range.
    /// </summary>
    /// <param name="start">The start of the selection.</param>
    /// <param name="end">The end of the selection.</param>
    public void Select(TextPointer start, TextPointer end) => _selection?.Select(start, end);

    #endregion

    #region Document IO async helpers

    public void Load(Stream stream, IDocumentSerializer serializer)
    {
        // A failed load throws before SetCurrentValue, so the current document stays in place.
        var doc = FlowDocument.Load(stream, serializer);
        SetCurrentValue(DocumentProperty, doc);
    }

    public async Task LoadAsync(Stream stream, IDocumentSerializer serializer,
        CancellationToken cancellationToken = default)
    {
        var doc = await FlowDocument.LoadAsync(stream, serializer, cancellationToken);
        SetCurrentValue(DocumentProperty, doc);
    }

    public void Save(Stream stream, IDocumentSerializer serializer)
    {
        Document.Save(stream, serializer);
    }

    public Task SaveAsync(Stream stream, IDocumentSerializer serializer,
        CancellationToken cancellationToken = default)
    {
        return Document.SaveAsync(stream, serializer, cancellationToken);
    }

    #endregion

    #region Undo commands

    /// <summary>
    /// Undoes the most recent recorded user edit.
    /// </summary>
    public void Undo()
    {
        var unit = _undoManager?.Undo();
        ApplyUndoState(unit, undo: true);
    }

    /// <summary>
    /// Redoes the most recently undone recorded user edit.
    /// </summary>
    public void Redo()
    {
        var unit = _undoManager?.Redo();
        ApplyUndoState(unit, undo: false);
    }

    public void ClearUndoHistory() => _undoManager?.Clear();

    private static void CollapseSelection(TextSelection selection, TextDocument document)
    {
        var position = document.ContentStart.CreatePointer(0, LogicalDirection.Forward);
        selection.Select(position, position);
    }

    #endregion
}
