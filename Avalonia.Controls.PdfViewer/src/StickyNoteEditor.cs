/*
 * Shows a floating editor for one sticky note at a time, placed in the note's overlay layer above
 * or below the note and aligned to its left, centre or right depending on where the note sits on
 * its canvas. Show binds the note, loads its text and colour, resets the size and adds the popup
 * at scale 0.1. It then posts a re-anchor at Loaded priority and a scale-up animation at
 * Background priority. Text goes to the note and to the edited callback on focus loss and on
 * close, and only when it changed; a swatch click sends a colour at once. A tunnelling
 * pointer-press handler on the top level closes the editor when a press lands outside both the
 * popup and the note.
 */
using System;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Transformation;
using Avalonia.Threading;
using Avalonia.VisualTree;

/// <summary>
/// Holds a single reusable popup tree built once in the constructor; Show and Close attach it to
/// and detach it from whichever overlay layer the current note belongs to.
/// </summary>
internal sealed class StickyNoteEditor {
    /// <summary>
    /// Raised when the right mouse button is released over the text box, with that text box as the
    /// argument.
    /// </summary>
    public event Action<TextBox> EditorRightClick;
    /// <summary>
    /// The popup content is square: 250 by 250 when collapsed and 400 by 400 when expanded.
    /// </summary>
    private const double CollapsedSize = 250d;
    private const double ExpandedSize = 400d;
    private const double SwatchRowHeight = 36d;
    private const double ToggleButtonSize = 24d;
    /// <summary>
    /// Distance kept between the note's edge and the popup, used both for placement and for the
    /// fits-above test.
    /// </summary>
    private const double PopupGap = 6d;
    private readonly Border _popup;
    private readonly Grid _content;
    private readonly TextBox _textBox;
    private readonly StackPanel _swatchPanel;
    private readonly Button _toggleButtonRight;
    private readonly Button _toggleButtonLeft;
    private readonly Avalonia.Controls.Shapes.Path _toggleIconRight;
    private readonly Avalonia.Controls.Shapes.Path _toggleIconLeft;
    private OverlayLayer _overlay;
    private TopLevel _topLevel;
    private StickyNote _note;
    private PdfAnnotationColor _color;
    /// <summary>
    /// Set while Show writes the note's text into the box, so CommitText ignores that load.
    /// </summary>
    private bool _suppressCommit;
    /// <summary>
    /// Flipped by the toggle buttons and forced back to false by ResetSize on every Show and Close.
    /// </summary>
    private bool _isExpanded;
    private bool _isOpen;
    private readonly NoteEditedHandler _onEdited;
    internal PdfViewerStrings Strings {
        get {
            return _strings;
        }
        set {
            // A null value falls back to the default strings, then the placeholder and both toggle
            // tooltips are refreshed.
            _strings = value ?? PdfViewerStrings.Default;
            if (_textBox != null) {
                _textBox.PlaceholderText = _strings.NotePlaceholder;
            }
            if (_toggleButtonRight != null && _toggleButtonLeft != null) {
                ToolTip.SetTip(_toggleButtonRight, _strings.ToggleNoteSize);
                ToolTip.SetTip(_toggleButtonLeft, _strings.ToggleNoteSize);
            }
        }
    }
    /// <summary>
    /// The last text sent to the note; CommitText compares against it so unchanged text raises no
    /// edit.
    /// </summary>
    private string _committedText = string.Empty;
    private PopupAnchor _anchor = PopupAnchor.Center;
    private PdfViewerStrings _strings = PdfViewerStrings.Default;
    /// <summary>
    /// onEdited is invoked with text and a null colour for text edits, and with a null text and a
    /// colour for swatch picks.
    /// </summary>
    public StickyNoteEditor(NoteEditedHandler onEdited) {
        _onEdited = onEdited;
        _textBox = new TextBox(){AcceptsReturn = true, TextWrapping = TextWrapping.Wrap, FontSize = 13d, PlaceholderText = PdfViewerStrings.Default.NotePlaceholder, BorderThickness = new Thickness(0d), Background = Brushes.Transparent, Padding = new Thickness(8d), VerticalContentAlignment = VerticalAlignment.Top, Foreground = TextBrush, CaretBrush = TextBrush};
        _textBox.Resources["TextControlPlaceholderForeground"] = PlaceholderBrush;
        _textBox.Classes.Add("pdf-sticky-note-text");
        ScrollViewer.SetVerticalScrollBarVisibility(_textBox, ScrollBarVisibility.Auto);
        // Leaving the text box is one of the two points where typed text is pushed to the note;
        // Close is the other.
        _textBox.LostFocus += (_, _) => CommitText();
        // Registered in the tunnel phase with handledEventsToo set, so the editor sees
        // right-button releases even if the text box has already handled them; marking the event
        // handled stops it from routing further.
        _textBox.AddHandler(InputElement.PointerReleasedEvent, new EventHandler<PointerReleasedEventArgs>((object sender, PointerReleasedEventArgs e) => {
            if (e.InitialPressMouseButton == MouseButton.Right) {
                if (sender is TextBox textBox) {
                    EditorRightClick?.Invoke(textBox);
                    e.Handled = true;
                }
            }
        }), RoutingStrategies.Tunnel, true);
        StackPanel swatchPanel = new StackPanel(){Orientation = Orientation.Horizontal, Spacing = 6d};
        swatchPanel.HorizontalAlignment = HorizontalAlignment.Center;
        swatchPanel.VerticalAlignment = VerticalAlignment.Center;
        swatchPanel.Margin = new Thickness(8d, 0d, 8d, 0d);
        swatchPanel.Height = SwatchRowHeight;
        _swatchPanel = swatchPanel;
        Grid layout;
        // One swatch button per entry of AnnotationCanvas.NoteColors, kept in that order.
        foreach ((string name, PdfAnnotationColor color) in AnnotationCanvas.NoteColors) {
            _swatchPanel.Children.Add(CreateSwatch(name, color));
        }
        _toggleIconRight = CreateToggleIcon(true);
        _toggleIconLeft = CreateToggleIcon(false);
        // Two toggle buttons, bottom-right and bottom-left; UpdateToggleVisibility shows exactly
        // one, the left one only when the popup is anchored at the end.
        _toggleButtonRight = CreateToggleButton(_toggleIconRight, HorizontalAlignment.Right);
        _toggleButtonLeft = CreateToggleButton(_toggleIconLeft, HorizontalAlignment.Left);
        // Row 0 gives the text box all remaining height; row 1 sizes to the 36-high swatch row.
        layout = new Grid();
        layout.RowDefinitions.Add(new RowDefinition(GridLength.Star));
        layout.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        Grid.SetRow(_textBox, 0);
        Grid.SetRow(_swatchPanel, 1);
        layout.Children.Add(_textBox);
        layout.Children.Add(_swatchPanel);
        // The layout and both toggle buttons share one cell of a fixed-size grid; the buttons are
        // added later, so they sit on top of the text area.
        Grid content = new Grid();
        content.Width = CollapsedSize;
        content.Height = CollapsedSize;
        _content = content;
        _content.Children.Add(layout);
        _content.Children.Add(_toggleButtonRight);
        _content.Children.Add(_toggleButtonLeft);
        // This yellow background is replaced by ApplyColor as soon as a note is shown.
        Border popup = new Border(){CornerRadius = new CornerRadius(6d), Background = Brushes.LightYellow, BoxShadow = BoxShadows.Parse("0 4 12 -2 #29000000")};
        popup.Child = _content;
        popup.ZIndex = 1000;
        _popup = popup;
    }
    public bool IsOpen {
        get {
            return _isOpen;
        }
    }
    /// <summary>
    /// True from a close caused by an outside press until a Background-priority post clears it, so
    /// other handlers of that same press can tell the editor just closed.
    /// </summary>
    public bool IsDismissing { get; private set; }
    /// <summary>
    /// True only while open and bound to the note with both this annotation index and page index.
    /// </summary>
    public bool Matches(int annotationIndex, int pageIndex) {
        if (_isOpen) {
            StickyNote note = _note;
            if (note != null && note.AnnotationIndex == annotationIndex) {
                return note.PageIndex == pageIndex;
            }
        }
        return false;
    }
    /// <summary>
    /// Calling Show again for the open note toggles it closed; showing another note first closes
    /// the current one, which commits its pending text.
    /// </summary>
    public void Show(StickyNote note) {
        if (_isOpen && _note == note) {
            Close();
            return;
        }
        if (_isOpen) {
            Close();
        }
        // With no overlay layer the method returns before touching any state, leaving the editor
        // closed.
        _overlay = OverlayLayer.GetOverlayLayer(note);
        if (_overlay == null) {
            return;
        }
        _topLevel = TopLevel.GetTopLevel(note);
        _note = note;
        _color = note.Color;
        _committedText = note.Text;
        _suppressCommit = true;
        _textBox.Text = _committedText;
        _suppressCommit = false;
        ApplyColor(_color);
        UpdateSwatchSelection();
        // The size is reset before any placement, because UpdatePosition reads _content.Width and
        // _content.Height.
        ResetSize();
        (PopupAnchor anchor, double originX) = ComputeAnchor(note);
        _anchor = anchor;
        _popup.RenderTransformOrigin = new RelativePoint(originX, 0d, RelativeUnit.Relative);
        UpdateToggleVisibility();
        // Transitions are cleared first so the jump to scale 0.1 happens instantly instead of
        // animating.
        _popup.Transitions = null;
        _popup.RenderTransform = TransformOperations.Parse("scale(0.1)");
        _overlay.Children.Add(_popup);
        UpdatePosition();
        _isOpen = true;
        // The tunnel phase lets the editor see presses before the pressed control handles them.
        _topLevel?.AddHandler(InputElement.PointerPressedEvent, new EventHandler<PointerPressedEventArgs>(OnTopLevelPointerPressed), RoutingStrategies.Tunnel, false);
        _textBox.Focus(NavigationMethod.Unspecified, KeyModifiers.None);
        // Re-anchors once layout has run; before that the canvas width can be 0, in which case
        // ComputeAnchor falls back to Center.
        Dispatcher.UIThread.Post(() => {
            if (_isOpen && _note != null) {
                _anchor = ComputeAnchor(_note).Item1;
                UpdateToggleVisibility();
                UpdatePosition();
            }
        }, DispatcherPriority.Loaded);
        // Background priority is lower than Loaded, so the scale-up starts after the re-anchor has
        // placed the popup.
        Dispatcher.UIThread.Post(StartOpenAnimation, DispatcherPriority.Background);
    }
    /// <summary>
    /// Follows the note if it has moved to another overlay, moving the popup and re-hooking the
    /// press handler on the new top level, then recomputes the anchor and the position.
    /// </summary>
    public void Reposition(StickyNote note) {
        if (!_isOpen) {
            return;
        }
        OverlayLayer overlay = OverlayLayer.GetOverlayLayer(note);
        if (overlay == null) {
            return;
        }
        if (overlay != _overlay) {
            _overlay?.Children.Remove(_popup);
            _overlay = overlay;
            if (!_overlay.Children.Contains(_popup)) {
                _overlay.Children.Add(_popup);
            }
            TopLevel topLevel = TopLevel.GetTopLevel(note);
            if (topLevel != _topLevel) {
                // A new delegate for the same instance method on the same target compares equal,
                // so this removes the handler added earlier.
                _topLevel?.RemoveHandler(InputElement.PointerPressedEvent, new EventHandler<PointerPressedEventArgs>(OnTopLevelPointerPressed));
                _topLevel = topLevel;
                _topLevel?.AddHandler(InputElement.PointerPressedEvent, new EventHandler<PointerPressedEventArgs>(OnTopLevelPointerPressed), RoutingStrategies.Tunnel, false);
            }
        }
        _note = note;
        (PopupAnchor anchor, double originX) = ComputeAnchor(note);
        if (anchor != _anchor) {
            _anchor = anchor;
            _popup.RenderTransformOrigin = new RelativePoint(originX, 0d, RelativeUnit.Relative);
            UpdateToggleVisibility();
        }
        UpdatePosition();
    }
    /// <summary>
    /// Ignored unless the editor is open for this exact note instance.
    /// </summary>
    public void RefreshAnchor(StickyNote note) {
        if (!_isOpen || _note != note) {
            return;
        }
        (PopupAnchor anchor, double originX) = ComputeAnchor(note);
        if (anchor != _anchor) {
            _anchor = anchor;
            _popup.RenderTransformOrigin = new RelativePoint(originX, 0d, RelativeUnit.Relative);
            UpdateToggleVisibility();
        }
        UpdatePosition();
    }
    /// <summary>
    /// Places the popup in overlay coordinates. For example, with the note at X 500 and 24 wide and
    /// the popup 250 wide, End gives a left of 500 + 24 - 250 = 274 and Center gives 500 + 12 - 125
    /// = 387.
    /// </summary>
    private void UpdatePosition() {
        if (_overlay == null || _note == null) {
            return;
        }
        // Returns without moving anything when the note has no transform to the overlay.
        Matrix? transform = _note.TransformToVisual(_overlay);
        if (!transform.HasValue) {
            return;
        }
        Point origin = transform.Value.Transform(new Point(0d, 0d));
        double noteWidth = _note.Bounds.Width;
        double noteHeight = _note.Bounds.Height;
        double popupWidth = _content.Width;
        double left;
        switch (_anchor) {
        case PopupAnchor.Start:
            left = origin.X;
            break;
        case PopupAnchor.End:
            left = origin.X + noteWidth - popupWidth;
            break;
        default:
            left = origin.X + noteWidth / 2d - popupWidth / 2d;
            break;
        }
        double popupHeight = _content.Height;
        bool above = ShouldPlaceAbove(_note, popupHeight);
        // Above puts the popup's bottom edge PopupGap above the note; below puts its top edge
        // PopupGap under the note's bottom.
        double top = above ? origin.Y - popupHeight - PopupGap : origin.Y + noteHeight + PopupGap;
        double originX;
        switch (_anchor) {
        case PopupAnchor.Start:
            originX = 0d;
            break;
        case PopupAnchor.End:
            originX = 1d;
            break;
        default:
            originX = 0.5;
            break;
        }
        // The vertical origin is the edge nearest the note (the bottom when placed above), so the
        // open animation grows out of the note.
        _popup.RenderTransformOrigin = new RelativePoint(originX, above ? 1d : 0d, RelativeUnit.Relative);
        Canvas.SetLeft(_popup, left);
        Canvas.SetTop(_popup, top);
    }
    /// <summary>
    /// Works in the parent canvas's coordinates, not the overlay's, and chooses above only when
    /// below would overflow and above fits. For example, a canvas 800 high, a note top of 600 and
    /// height 24, and a popup of 250 give 880 &gt; 800 and 344 &gt;= 0, so above.
    /// </summary>
    private static bool ShouldPlaceAbove(StickyNote note, double popupHeight) {
        if (!(note.Parent is Canvas canvas)) {
            return false;
        }
        double canvasHeight = canvas.Bounds.Height;
        // Any other case, including a non-Canvas parent, stays below even if the popup overflows;
        // a NaN note top also makes both comparisons false.
        if (canvasHeight <= 0d || double.IsNaN(popupHeight) || popupHeight <= 0d) {
            return false;
        }
        double noteTop = Canvas.GetTop(note);
        bool overflowsBelow = noteTop + note.Height + PopupGap + popupHeight > canvasHeight;
        bool fitsAbove = noteTop - PopupGap - popupHeight >= 0d;
        return overflowsBelow && fitsAbove;
    }
    /// <summary>
    /// Splits the canvas width into thirds by the note's centre. For example, a left of 100, a
    /// width of 24 and a canvas of 900 give 112 / 900 ≈ 0.12, so Start with origin 0.
    /// </summary>
    private static (PopupAnchor, double) ComputeAnchor(StickyNote note) {
        if (!(note.Parent is Canvas canvas)) {
            return (PopupAnchor.Center, 0.5);
        }
        double canvasWidth = canvas.Bounds.Width;
        if (canvasWidth <= 0d) {
            return (PopupAnchor.Center, 0.5);
        }
        double relativeCenter = (Canvas.GetLeft(note) + note.Width / 2d) / canvasWidth;
        if (relativeCenter < 1d / 3d) {
            return (PopupAnchor.Start, 0d);
        }
        if (relativeCenter > 2d / 3d) {
            return (PopupAnchor.End, 1d);
        }
        return (PopupAnchor.Center, 0.5);
    }
    /// <summary>
    /// Exactly one toggle button is visible: the left one for End, the right one for Start and
    /// Center.
    /// </summary>
    private void UpdateToggleVisibility() {
        bool atEnd = _anchor == PopupAnchor.End;
        _toggleButtonRight.IsVisible = !atEnd;
        _toggleButtonLeft.IsVisible = atEnd;
    }
    public void Hide() {
        Close();
    }
    /// <summary>
    /// Commits while _note is still set, then unhooks, detaches and resets scale and size so the
    /// next Show starts from a clean popup.
    /// </summary>
    private void Close() {
        if (!_isOpen) {
            return;
        }
        CommitText();
        _topLevel?.RemoveHandler(InputElement.PointerPressedEvent, new EventHandler<PointerPressedEventArgs>(OnTopLevelPointerPressed));
        _overlay?.Children.Remove(_popup);
        ResetSize();
        _popup.Transitions = null;
        _popup.RenderTransform = TransformOperations.Identity;
        _isOpen = false;
        _note = null;
        _overlay = null;
        _topLevel = null;
    }
    /// <summary>
    /// Presses inside the popup or on the note itself are ignored; the note's own handling then
    /// decides, for example through Show's toggle.
    /// </summary>
    private void OnTopLevelPointerPressed(object sender, PointerPressedEventArgs e) {
        if (!_isOpen) {
            return;
        }
        if (!(e.Source is Visual source)) {
            return;
        }
        if (IsDescendantOf(source, _popup)) {
            return;
        }
        if (_note != null && IsDescendantOf(source, _note)) {
            return;
        }
        IsDismissing = true;
        Close();
        Dispatcher.UIThread.Post(() => {
            IsDismissing = false;
        }, DispatcherPriority.Background);
    }
    /// <summary>
    /// Walks up the visual parents from visual, counting visual itself as a match.
    /// </summary>
    private static bool IsDescendantOf(Visual visual, Visual ancestor) {
        for (; visual != null; visual = visual.GetVisualParent()) {
            if (visual == ancestor) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Does nothing if the editor closed before this post ran. Installing the transition before
    /// changing RenderTransform makes the change from 0.1 to 1.0 animate over 160 ms with a cubic
    /// ease-out.
    /// </summary>
    private void StartOpenAnimation() {
        if (!_isOpen) {
            return;
        }
        Transitions transitions = new Transitions();
        TransformOperationsTransition transition = new TransformOperationsTransition();
        transition.Property = Visual.RenderTransformProperty;
        transition.Duration = TimeSpan.FromMilliseconds(160);
        transition.Easing = new CubicEaseOut();
        transitions.Add(transition);
        _popup.Transitions = transitions;
        _popup.RenderTransform = TransformOperations.Parse("scale(1.0)");
    }
    /// <summary>
    /// Called from the constructor while _color still holds its default value; ApplyColor replaces
    /// the stroke on Show.
    /// </summary>
    private Avalonia.Controls.Shapes.Path CreateToggleIcon(bool right) {
        Avalonia.Controls.Shapes.Path icon = new Avalonia.Controls.Shapes.Path();
        icon.Width = 12d;
        icon.Height = 12d;
        icon.Stretch = Stretch.None;
        icon.Stroke = CreateStrokeBrush(_color);
        icon.StrokeThickness = 1.3;
        icon.StrokeLineCap = PenLineCap.Round;
        icon.StrokeJoin = PenLineJoin.Round;
        icon.Data = Geometry.Parse(GetToggleGeometry(false, right));
        icon.HorizontalAlignment = right ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        icon.VerticalAlignment = VerticalAlignment.Bottom;
        // The 8-unit margin on the outer side and the bottom pulls the icon in from the popup
        // corner.
        icon.Margin = new Thickness(right ? 0d : 8d, 0d, right ? 8d : 0d, 8d);
        icon.IsHitTestVisible = false;
        return icon;
    }
    private Button CreateToggleButton(Avalonia.Controls.Shapes.Path icon, HorizontalAlignment alignment) {
        Button button = new Button();
        button.Width = ToggleButtonSize;
        button.Height = ToggleButtonSize;
        button.Padding = new Thickness(0d);
        button.Background = Brushes.Transparent;
        button.BorderThickness = new Thickness(0d);
        button.HorizontalAlignment = alignment;
        button.VerticalAlignment = VerticalAlignment.Bottom;
        button.Cursor = new Cursor(StandardCursorType.Hand);
        button.Content = icon;
        button.Classes.Add("pdf-sticky-note-toggle");
        ToolTip.SetTip(button, Strings.ToggleNoteSize);
        button.Click += OnToggleClick;
        return button;
    }
    /// <summary>
    /// Returns 12 by 12 path data for the corner icon; each shape is two arrows whose heads lie at
    /// the corners when collapsed and near the centre when expanded, and are mirrored for the left
    /// button.
    /// </summary>
    private static string GetToggleGeometry(bool expanded, bool right) {
        if (!expanded) {
            if (!right) {
                return "M7,5 L11,1 M11,1 L8,1 M11,1 L11,4 M5,7 L1,11 M1,11 L4,11 M1,11 L1,8";
            }
            return "M5,5 L1,1 M1,1 L4,1 M1,1 L1,4 M7,7 L11,11 M11,11 L8,11 M11,11 L11,8";
        }
        if (!right) {
            return "M11,1 L7,5 M7,5 L10,5 M7,5 L7,2 M1,11 L5,7 M5,7 L2,7 M5,7 L5,10";
        }
        return "M1,1 L5,5 M5,5 L2,5 M5,5 L5,2 M11,11 L7,7 M7,7 L10,7 M7,7 L7,10";
    }
    /// <summary>
    /// Flips between the two square sizes and repositions, since both the left edge for End or
    /// Center and the top edge when placed above depend on the size.
    /// </summary>
    private void OnToggleClick(object sender, RoutedEventArgs e) {
        _isExpanded = !_isExpanded;
        double size = _isExpanded ? ExpandedSize : CollapsedSize;
        _content.Width = size;
        _content.Height = size;
        UpdateToggleIcons();
        UpdatePosition();
    }
    private void UpdateToggleIcons() {
        _toggleIconRight.Data = Geometry.Parse(GetToggleGeometry(_isExpanded, true));
        _toggleIconLeft.Data = Geometry.Parse(GetToggleGeometry(_isExpanded, false));
    }
    /// <summary>
    /// The Tag carries the name, colour and inner border, so the click and hover handlers need no
    /// lookup.
    /// </summary>
    private Button CreateSwatch(string name, PdfAnnotationColor color) {
        Border swatch = new Border();
        swatch.Width = 24d;
        swatch.Height = 24d;
        swatch.CornerRadius = new CornerRadius(4d);
        swatch.BorderThickness = new Thickness(2d);
        swatch.BorderBrush = Brushes.Transparent;
        swatch.Background = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B), 1d);
        Button btn = new Button(){Content = swatch, Padding = new Thickness(0d), Background = Brushes.Transparent, BorderThickness = new Thickness(0d)};
        btn.Cursor = new Cursor(StandardCursorType.Hand);
        btn.Classes.Add("pdf-sticky-note-swatch");
        ToolTip.SetTip(btn, name);
        btn.Tag = new ValueTuple<string, PdfAnnotationColor, Border>(name, color, swatch);
        btn.Click += OnSwatchClick;
        btn.PointerEntered += (_, _) => UpdateSwatchBorder(btn, true);
        btn.PointerExited += (_, _) => UpdateSwatchBorder(btn, false);
        return btn;
    }
    /// <summary>
    /// The colour is applied to the popup, the swatch borders and the note, then reported with a
    /// null text so the handler treats it as colour-only.
    /// </summary>
    private void OnSwatchClick(object sender, RoutedEventArgs e) {
        if (_note == null || !(sender is Button button) || !(button.Tag is ValueTuple<string, PdfAnnotationColor, Border> tag)) {
            return;
        }
        PdfAnnotationColor color = tag.Item2;
        _color = color;
        ApplyColor(color);
        UpdateSwatchSelection();
        _note.SetColor(color);
        _onEdited.Invoke(_note.AnnotationIndex, _note.PageIndex, null, color);
    }
    private void ApplyColor(PdfAnnotationColor color) {
        _popup.Background = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B), 1d);
        IBrush stroke = CreateStrokeBrush(color);
        _toggleIconRight.Stroke = stroke;
        _toggleIconLeft.Stroke = stroke;
    }
    private static IBrush CreateStrokeBrush(PdfAnnotationColor color) {
        // An opaque stroke at 85 percent of each channel, truncated by the byte cast; a red of 255
        // becomes 216.
        return new SolidColorBrush(Color.FromArgb(255, (byte)(color.R * 0.85), (byte)(color.G * 0.85), (byte)(color.B * 0.85)), 1d);
    }
    /// <summary>
    /// Uses each button's current hover state, so a swatch under the pointer keeps its hover
    /// border.
    /// </summary>
    private void UpdateSwatchSelection() {
        foreach (Control child in _swatchPanel.Children) {
            if (child is Button button) {
                UpdateSwatchBorder(button, button.IsPointerOver);
            }
        }
    }
    /// <summary>
    /// Selected swatches get a dark border whether hovered or not; unselected ones get a lighter
    /// border on hover and none otherwise.
    /// </summary>
    private void UpdateSwatchBorder(Button button, bool hovered) {
        if (!(button.Tag is ValueTuple<string, PdfAnnotationColor, Border> tag)) {
            return;
        }
        PdfAnnotationColor color = tag.Item2;
        Border swatch = tag.Item3;
        bool selected = ColorsEqual(color, _color);
        IBrush brush;
        if (!selected) {
            if (!hovered) {
                brush = Brushes.Transparent;
            } else {
                brush = new SolidColorBrush(Color.FromArgb(110, 0, 0, 0), 1d);
            }
        } else {
            brush = new SolidColorBrush(Color.FromArgb(220, 0, 0, 0), 1d);
        }
        swatch.BorderBrush = brush;
    }
    /// <summary>
    /// Compares all four channels, so colours that differ only in alpha are different.
    /// </summary>
    private static bool ColorsEqual(PdfAnnotationColor a, PdfAnnotationColor b) {
        return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;
    }
    /// <summary>
    /// Also resets the icon shapes to the collapsed form, keeping them in step with _isExpanded.
    /// </summary>
    private void ResetSize() {
        _isExpanded = false;
        _content.Width = CollapsedSize;
        _content.Height = CollapsedSize;
        UpdateToggleIcons();
    }
    /// <summary>
    /// A null Text counts as empty, and text equal to the last committed value is skipped, so
    /// repeated focus loss raises no duplicate edits.
    /// </summary>
    private void CommitText() {
        if (_suppressCommit || _note == null) {
            return;
        }
        string text = _textBox.Text ?? string.Empty;
        if (text == _committedText) {
            return;
        }
        _note.SetText(text);
        _onEdited.Invoke(_note.AnnotationIndex, _note.PageIndex, text, null);
        _committedText = text;
    }
    private static readonly IBrush TextBrush = new SolidColorBrush(Color.FromArgb(228, 0, 0, 0), 1d);
    private static readonly IBrush PlaceholderBrush = new SolidColorBrush(Color.FromArgb(158, 0, 0, 0), 1d);
    /// <summary>
    /// For each call, exactly one of text and color is non-null: text from CommitText, colour from
    /// a swatch click.
    /// </summary>
    public delegate void NoteEditedHandler(int annotationIndex, int pageIndex, string text, PdfAnnotationColor? color);
    private enum PopupAnchor : int {
        Start = 0,
        Center = 1,
        End = 2,
    }
}
