/*
 * Drives a toolbar list toggle that shows either a plain toggle button or a split control, which
 * pairs a toggle with a flyout of marker-style buttons. Which one appears depends on whether the
 * editor selection already holds a list of this tool's own kind. OnApplyTemplate looks up the
 * template parts, hooks the split toggle and each marker button, then refreshes the display.
 * UpdateState reads the selected lists from EditorHost, sets IsSplitMode and marks the active
 * marker button with a style class. Split-toggle clicks run the tool's Action through
 * EditorActionRunner, while marker clicks write a style through the numbered or bullet property
 * action chosen by IsOrdered.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Templates;
using Avalonia.Interactivity;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

/// <summary>
/// A toolbar toggle that applies bullet lists or numbered lists and exposes marker variants through its split-mode flyout.
/// </summary>
[TemplatePart(PartToggleButton, typeof(ToggleButton))]
[TemplatePart(PartSplitContainer, typeof(Control))]
[TemplatePart(PartSplitToggleButton, typeof(ToggleButton))]
[TemplatePart(PartSplitFlyoutButton, typeof(Button))]
[TemplatePart(PartBulletOptions, typeof(Control))]
[TemplatePart(PartNumberedOptions, typeof(Control))]
[TemplatePart(PartBulletDisc, typeof(Button))]
[TemplatePart(PartBulletCircle, typeof(Button))]
[TemplatePart(PartBulletSquare, typeof(Button))]
[TemplatePart(PartBulletBox, typeof(Button))]
[TemplatePart(PartNumberedDecimal, typeof(Button))]
[TemplatePart(PartNumberedLowerLatin, typeof(Button))]
[TemplatePart(PartNumberedUpperLatin, typeof(Button))]
[TemplatePart(PartNumberedLowerRoman, typeof(Button))]
[TemplatePart(PartNumberedUpperRoman, typeof(Button))]
public class ListToggleTool : ToggleTool
{
    /// <summary>Defines the <see cref="IsOrdered"/> property.</summary>
    public static readonly StyledProperty<bool> IsOrderedProperty =
        AvaloniaProperty.Register<ListToggleTool, bool>(nameof(IsOrdered));

    /// <summary>Defines the <see cref="IsSplitMode"/> property.</summary>
    public static readonly DirectProperty<ListToggleTool, bool> IsSplitModeProperty =
        AvaloniaProperty.RegisterDirect<ListToggleTool, bool>(nameof(IsSplitMode), o => o.IsSplitMode);

    /// <summary>Defines the <see cref="IconTemplate"/> property.</summary>
    public static readonly StyledProperty<IDataTemplate?> IconTemplateProperty =
        AvaloniaProperty.Register<ListToggleTool, IDataTemplate?>(nameof(IconTemplate));

    /// <summary>Marks the visually active option for the current list kind and style.</summary>
    private const string ListMarkerActiveClassName = "ListMarkerActive";

    /// <summary>Section name for the split-mode container.</summary>
    public const string PartSplitContainer = "PART_SplitContainer";

    /// <summary>Section name for the source toggle inside split list mode.</summary>
    public const string PartSplitToggleButton = "PART_SplitToggleButton";

    /// <summary>Section name for the split-mode source and flyout button.</summary>
    public const string PartSplitFlyoutButton = "PART_SplitFlyoutButton";

    /// <summary>Section name for the unordered-list flyout options.</summary>
    public const string PartBulletOptions = "PART_BulletOptions";

    /// <summary>Section name for the ordered-list flyout options.</summary>
    public const string PartNumberedOptions = "PART_NumberedOptions";

    /// <summary>Section name for the disc bullet option.</summary>
    public const string PartBulletDisc = "PART_BulletDisc";

    /// <summary>Section name for the circle bullet option.</summary>
    public const string PartBulletCircle = "PART_BulletCircle";

    /// <summary>Section name for the square bullet option.</summary>
    public const string PartBulletSquare = "PART_BulletSquare";

    /// <summary>Section name for the box bullet option.</summary>
    public const string PartBulletBox = "PART_BulletBox";

    /// <summary>Section name for the decimal numbering option.</summary>
    public const string PartNumberedDecimal = "PART_NumberedDecimal";

    /// <summary>Section name for the lower Latin numbering option.</summary>
    public const string PartNumberedLowerLatin = "PART_NumberedLowerLatin";

    /// <summary>Section name for the upper Latin numbering option.</summary>
    public const string PartNumberedUpperLatin = "PART_NumberedUpperLatin";

    /// <summary>Section name for the lower roman numbering option.</summary>
    public const string PartNumberedLowerRoman = "PART_NumberedLowerRoman";

    /// <summary>Section name for the upper roman numbering option.</summary>
    public const string PartNumberedUpperRoman = "PART_NumberedUpperRoman";

    /// <summary>
    /// Pairs each marker part name with the style it applies. OnApplyTemplate walks this table in
    /// order, so a template may omit any part and that option is simply not wired. No entry uses
    /// TextMarkerStyle.None, which UpdateMarkerButtonClasses relies on to clear every highlight.
    /// </summary>
    private static readonly (string PartName, TextMarkerStyle MarkerStyle)[] s_markerButtonDefinitions =
    [
        (PartBulletDisc, TextMarkerStyle.Disc),
        (PartBulletCircle, TextMarkerStyle.Circle),
        (PartBulletSquare, TextMarkerStyle.Square),
        (PartBulletBox, TextMarkerStyle.Box),
        (PartNumberedDecimal, TextMarkerStyle.Decimal),
        (PartNumberedLowerLatin, TextMarkerStyle.LowerLatin),
        (PartNumberedUpperLatin, TextMarkerStyle.UpperLatin),
        (PartNumberedLowerRoman, TextMarkerStyle.LowerRoman),
        (PartNumberedUpperRoman, TextMarkerStyle.UpperRoman)
    ];

    private ToggleButton? _toggleButton;
    private ToggleButton? _splitButton;
    private Control? _splitContainer;
    private Button? _splitFlyoutButton;
    private Control? _bulletOptions;
    private Control? _numberedOptions;
    /// <summary>
    /// Holds only the marker parts found in the current template. DetachMarkerButtons unhooks and
    /// empties it before each new lookup, so handlers are not left on buttons from an earlier
    /// template.
    /// </summary>
    private readonly List<(Button Button, TextMarkerStyle MarkerStyle)> _markerButtons = new();
    /// <summary>
    /// Backing field for IsSplitMode; it changes only through SetSplitMode, which also updates part
    /// visibility.
    /// </summary>
    private bool _isSplitMode;
    /// <summary>
    /// Prevents ExecuteSplitActionAsync from starting a second run while an awaited action is still
    /// in progress; it is reset in a finally block.
    /// </summary>
    private bool _isExecutingAction;

    /// <summary>
    /// Gets or sets whether this toggle applies ordered lists.
    /// When false, the toggle applies unordered lists.
    /// </summary>
    public bool IsOrdered
    {
        get => GetValue(IsOrderedProperty);
        set => SetValue(IsOrderedProperty, value);
    }

    /// <summary>
    /// Gets whether bullet or number options are exposed through the split source and flyout control.
    /// </summary>
    public bool IsSplitMode
    {
        get => _isSplitMode;
        private set => SetAndRaise(IsSplitModeProperty, ref _isSplitMode, value);
    }

    /// <summary>
    /// Gets or sets the template used to display the tool's icon.
    /// </summary>
    public IDataTemplate? IconTemplate
    {
        get => GetValue(IconTemplateProperty);
        set => SetValue(IconTemplateProperty, value);
    }

    /// <inheritdoc />
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        // Handlers on the previous template's marker buttons and split toggle are removed before
        // the fields below are overwritten by the new lookups.
        DetachMarkerButtons();

        if (_splitButton is not null)
        {
            _splitButton.Click -= OnSplitToggleButtonClick;
        }

        // Any of these parts may be absent from the template, and every later use null-checks
        // them.
        _toggleButton = e.NameScope.Find<ToggleButton>(PartToggleButton);
        _splitContainer = e.NameScope.Find<Control>(PartSplitContainer);
        _splitButton = e.NameScope.Find<ToggleButton>(PartSplitToggleButton);
        _splitFlyoutButton = e.NameScope.Find<Button>(PartSplitFlyoutButton);
        _bulletOptions = e.NameScope.Find<Control>(PartBulletOptions);
        _numberedOptions = e.NameScope.Find<Control>(PartNumberedOptions);

        if (_splitButton is not null)
        {
            _splitButton.Click += OnSplitToggleButtonClick;
        }

        for (int i = 0; i < s_markerButtonDefinitions.Length; i++)
        {
            Button? button = e.NameScope.Find<Button>(s_markerButtonDefinitions[i].PartName);
            if (button is not null)
            {
                _markerButtons.Add((button, s_markerButtonDefinitions[i].MarkerStyle));
                button.Click += OnMarkerButtonClick;
            }
        }

        // Brings the newly found parts in line with the current IsOrdered value, tooltip text and
        // editor selection.
        UpdateMarkerPanelVisibility();
        UpdateSplitPresentation();
        UpdateToolTip();
        UpdateState();
    }

    /// <inheritdoc />
    protected override void UpdateToolTip()
    {
        base.UpdateToolTip();

        // Both toggles share the tool's tooltip text and show the action's gesture, while the
        // flyout button gets a fixed "Marker Style" text with no gesture.
        SetButtonToolTip(_toggleButton, showGesture: true);
        SetButtonToolTip(_splitButton, showGesture: true);
        SetButtonToolTip(_splitFlyoutButton, showGesture: false, "Marker Style");
    }

    /// <inheritdoc />
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        // Switching kind changes which flyout panel is visible and which selected lists count
        // toward split mode.
        if (change.Property == IsOrderedProperty)
        {
            UpdateMarkerPanelVisibility();
            UpdateState();
        }
    }

    /// <inheritdoc />
    protected override void UpdateState()
    {
        base.UpdateState();
        if (_splitButton is not null)
        {
            // Mirrors the base checked state onto the split toggle so both toggles agree.
            _splitButton.IsChecked = IsChecked;
        }

        // With no editor there is no selection to inspect, so the control falls back to the plain
        // toggle with no highlighted marker.
        if (EditorHost is null)
        {
            SetSplitMode(false);
            UpdateMarkerButtonClasses(TextMarkerStyle.None);
            return;
        }

        // Sorts each selected list by its marker style: one that IsExtendedMarkerStyle accepts
        // counts as ordered, and any other counts as unordered. A mixed selection sets both flags,
        // and an empty selection sets neither.
        List[] selectedLists = TextMarkerStyleRules.GetSelectedLists(EditorHost);
        bool hasOrderedList = false;
        bool hasUnorderedList = false;
        for (int i = 0; i < selectedLists.Length; i++)
        {
            if (TextMarkerStyleRules.IsExtendedMarkerStyle(selectedLists[i].MarkerStyle))
            {
                hasOrderedList = true;
            }
            else
            {
                hasUnorderedList = true;
            }
        }

        // Split mode turns on only for lists of this tool's own kind. For example, an ordered tool
        // over a selection holding only bullet lists stays a plain toggle, while a bullet tool
        // over the same selection switches to split mode.
        bool isSplitMode = IsOrdered ? hasOrderedList : hasUnorderedList;
        SetSplitMode(isSplitMode);
        if (isSplitMode)
        {
            // The current marker style is read and highlighted only in split mode.
            UpdateMarkerButtonClasses(GetMarkerStyle(EditorHost));
            return;
        }

        UpdateMarkerButtonClasses(TextMarkerStyle.None);
    }

    private void SetSplitMode(bool isSplitMode)
    {
        // The early return means UpdateSplitPresentation runs only on a real change.
        if (IsSplitMode == isSplitMode)
        {
            return;
        }

        IsSplitMode = isSplitMode;
        UpdateSplitPresentation();
    }

    /// <summary>
    /// Shows exactly one of the plain toggle and the split container; a missing part is skipped.
    /// </summary>
    private void UpdateSplitPresentation()
    {
        if (_toggleButton is not null)
        {
            _toggleButton.IsVisible = !IsSplitMode;
        }

        if (_splitContainer is not null)
        {
            _splitContainer.IsVisible = IsSplitMode;
        }
    }

    private void SetButtonToolTip(Control? button, bool showGesture, string? toolTipText = null)
    {
        if (button is null)
        {
            return;
        }

        // The text comes from the explicit argument first, then the tool's ToolTipText, then the
        // action's display name. If all three are null the tooltip is cleared rather than left
        // stale.
        string? buttonToolTipText = toolTipText ?? ToolTipText ?? Action?.DisplayName;
        if (buttonToolTipText is null)
        {
            ToolTip.SetTip(button, null);
            return;
        }

        // The gesture is passed only when showGesture is set, and it stays null if there is no
        // action.
        ToolTip.SetTip(button, EditorToolTip.CreateHosted(button,
            buttonToolTipText,
            showGesture ? Action?.Gesture : null));
    }

    /// <summary>
    /// Only the flyout panel that matches the tool's list kind is visible.
    /// </summary>
    private void UpdateMarkerPanelVisibility()
    {
        if (_bulletOptions is not null)
        {
            _bulletOptions.IsVisible = !IsOrdered;
        }

        if (_numberedOptions is not null)
        {
            _numberedOptions.IsVisible = IsOrdered;
        }
    }

    /// <summary>
    /// Reads the current style through the same property action that SetMarkerStyle writes through,
    /// chosen by IsOrdered.
    /// </summary>
    private TextMarkerStyle GetMarkerStyle(ITextEditorHost host) =>
        (IsOrdered
            ? EditorActions.NumberedMarkerStyle
            : EditorActions.BulletMarkerStyle).GetValue(host);

    private void OnSplitToggleButtonClick(object? sender, RoutedEventArgs e)
    {
        // Passes the async execution to EditorActionRunner together with the action and this tool.
        EditorActionRunner.RunAction(ExecuteSplitActionAsync, Action, this);
    }

    private async Task ExecuteSplitActionAsync()
    {
        // Does nothing when no action or editor is attached, or while a previous run is still
        // awaiting.
        if (Action is null || EditorHost is null || _isExecutingAction)
        {
            return;
        }

        // Focus is returned to the editor before the action runs.
        EnsureEditorFocus();
        _isExecutingAction = true;
        try
        {
            await Action.ExecuteAsync(EditorHost);
        }
        finally
        {
            // Runs even if the action throws, so the guard is released and the toggles reflect the
            // resulting selection.
            _isExecutingAction = false;
            UpdateState();
        }
    }

    private void OnMarkerButtonClick(object? sender, RoutedEventArgs e)
    {
        if (sender is not Button button || EditorHost is null)
        {
            return;
        }

        // Finds the clicked button by reference. A style of the other kind, such as a bullet style
        // while IsOrdered is true, returns without change, so only options matching the tool's
        // kind can alter the list.
        for (int i = 0; i < _markerButtons.Count; i++)
        {
            if (ReferenceEquals(_markerButtons[i].Button, button))
            {
                TextMarkerStyle markerStyle = _markerButtons[i].MarkerStyle;
                if (IsOrdered != TextMarkerStyleRules.IsExtendedMarkerStyle(markerStyle))
                {
                    return;
                }

                SetMarkerStyle(markerStyle);
                return;
            }
        }
    }

    private void SetMarkerStyle(TextMarkerStyle markerStyle)
    {
        if (EditorHost is null)
        {
            return;
        }

        // The property action is picked by IsOrdered. If it cannot run for the current editor,
        // nothing changes and the flyout stays open.
        IPropertyAction<TextMarkerStyle> markerAction = IsOrdered
            ? EditorActions.NumberedMarkerStyle
            : EditorActions.BulletMarkerStyle;
        if (!markerAction.CanExecute(EditorHost))
        {
            return;
        }

        markerAction.SetValue(EditorHost, markerStyle);
        // After a successful change the flyout closes, but only when the flyout button carries a
        // Flyout instance.
        if (_splitFlyoutButton?.Flyout is Flyout splitFlyout)
        {
            splitFlyout.Hide();
        }

        // Refreshes the state so the new style is highlighted at once.
        UpdateState();
    }

    private void UpdateMarkerButtonClasses(TextMarkerStyle markerStyle)
    {
        for (int i = 0; i < _markerButtons.Count; i++)
        {
            // A button is active only in split mode, only if its style belongs to the tool's kind
            // and only if it equals markerStyle. Passing None therefore clears every button.
            bool matchesListType = IsOrdered == TextMarkerStyleRules.IsExtendedMarkerStyle(_markerButtons[i].MarkerStyle);
            bool isActive = IsSplitMode && matchesListType && _markerButtons[i].MarkerStyle == markerStyle;
            // The class is added or removed only when its presence differs, so repeated refreshes
            // make no redundant class changes.
            if (isActive && !_markerButtons[i].Button.Classes.Contains(ListMarkerActiveClassName))
            {
                _markerButtons[i].Button.Classes.Add(ListMarkerActiveClassName);
            }
            else if (!isActive && _markerButtons[i].Button.Classes.Contains(ListMarkerActiveClassName))
            {
                _markerButtons[i].Button.Classes.Remove(ListMarkerActiveClassName);
            }
        }
    }

    private void DetachMarkerButtons()
    {
        for (int i = 0; i < _markerButtons.Count; i++)
        {
            // Removes the click handler from every tracked button and empties the list; this runs
            // before the parts are looked up again.
            _markerButtons[i].Button.Click -= OnMarkerButtonClick;
        }

        _markerButtons.Clear();
    }
}
