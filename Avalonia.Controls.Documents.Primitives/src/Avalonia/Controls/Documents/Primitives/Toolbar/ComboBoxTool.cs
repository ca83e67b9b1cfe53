/*
 * Keeps a ComboBox part in step with a value that the editor exposes through the tool's action,
 * and writes the user's choice back. Items come from ItemsSource when it is set, otherwise from
 * the action's available values, and are reloaded when either source changes. UpdateState shows
 * the current value as the selection, or as placeholder text when the value is not among the
 * items, and shows "Mixed" for blocks that disagree. The _isUpdating flag keeps these programmatic
 * selection changes from being written back.
 */
using System.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

/// <summary>
/// A toolbar tool that renders a ComboBox bound to a property via an <see cref="IPropertyAction"/>.
/// </summary>
[TemplatePart(PartComboBox, typeof(ComboBox))]
public class ComboBoxTool : ActionTool
{
    public const string PartComboBox = "PART_ComboBox";

    public static readonly StyledProperty<object?> SelectedItemProperty =
        AvaloniaProperty.Register<ComboBoxTool, object?>(nameof(SelectedItem));

    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<ComboBoxTool, IEnumerable?>(nameof(ItemsSource));

    public static readonly StyledProperty<IDataTemplate?> ItemTemplateProperty =
        AvaloniaProperty.Register<ComboBoxTool, IDataTemplate?>(nameof(ItemTemplate));

    public object? SelectedItem
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public IDataTemplate? ItemTemplate
    {
        get => GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    private ComboBox? _comboBox;
    /// <summary>
    /// True while UpdateState runs; it suppresses both re-entry and the write-back in the
    /// SelectionChanged handler.
    /// </summary>
    private bool _isUpdating;

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // Unhooks the previous ComboBox so that a re-applied template does not write each choice
        // twice.
        if (_comboBox != null)
            _comboBox.SelectionChanged -= OnComboBoxSelectionChanged;

        _comboBox = e.NameScope.Find<ComboBox>(PartComboBox);

        if (_comboBox != null)
        {
            _comboBox.SelectionChanged += OnComboBoxSelectionChanged;

            // A null ItemTemplate leaves whatever template the ComboBox already has.
            if (ItemTemplate != null)
                _comboBox.ItemTemplate = ItemTemplate;
        }

        InitializeItemsSource();
        UpdateState();
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == ActionProperty)
        {
            // A new action can bring a different list of available values; if there is no ComboBox
            // yet, the call returns at once.
            InitializeItemsSource();
        }
        else if (change.Property == ItemsSourceProperty && _comboBox != null)
        {
            InitializeItemsSource();
        }
        else if (change.Property == ItemTemplateProperty && _comboBox != null)
        {
            _comboBox.ItemTemplate = ItemTemplate;
        }
    }

    protected override void UpdateState()
    {
        base.UpdateState();

        if (_isUpdating)
            return;

        _isUpdating = true;

        try
        {
            object? currentValue = null;
            bool hasMixedValue = false;

            if (EditorHost is { })
            {
                // Prefer block-aware read so multi-block selections show "Mixed" when they disagree.
                if (Action is IBlockPropertyAction blockAction)
                {
                    hasMixedValue = !blockAction.HasConsistentValue(EditorHost);
                    if (!hasMixedValue)
                        currentValue = blockAction.GetValueAsObject(EditorHost);
                }
                else if (Action is IPropertyAction propertyAction)
                {
                    currentValue = propertyAction.GetValueAsObject(EditorHost);
                }
            }

            // Mixed and missing values both leave SelectedItem null.
            SetCurrentValue(SelectedItemProperty, currentValue);

            if (_comboBox != null)
            {
                if (hasMixedValue)
                {
                    // Setting SelectedItem raises SelectionChanged; _isUpdating makes the handler
                    // ignore it, so reading a value never writes it back.
                    _comboBox.SelectedItem = null;
                    _comboBox.PlaceholderText = "Mixed";
                }
                else
                {
                    _comboBox.SelectedItem = currentValue;

                    // ComboBox won't show an item not in its ItemsSource, so display the
                    // value as placeholder text (e.g. fonts installed on this system).
                    if (_comboBox.SelectedItem == null && currentValue != null)
                    {
                        // For example, a FontFamily that is not in the list shows its Name, and
                        // any other value shows its ToString().
                        _comboBox.PlaceholderText =
                            (currentValue as FontFamily)?.Name ?? currentValue.ToString();
                    }
                    else
                    {
                        _comboBox.PlaceholderText = null;
                    }
                }
            }
        }
        finally
        {
            _isUpdating = false;
        }
    }

    private void InitializeItemsSource()
    {
        if (_comboBox == null)
            return;

        // An explicit ItemsSource takes precedence; when neither source is available, the ComboBox
        // keeps its previous items.
        if (ItemsSource != null)
        {
            _comboBox.ItemsSource = ItemsSource;
        }
        else if (Action is IPropertyAction propertyAction)
        {
            _comboBox.ItemsSource = propertyAction.GetAvailableValuesAsObjects();
        }
    }

    private void OnComboBoxSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (_isUpdating || EditorHost == null)
            return;

        var selectedItem = _comboBox?.SelectedItem;
        // A cleared selection is never written, so selecting nothing cannot clear the editor's
        // value.
        if (selectedItem == null)
            return;

        if (Action is IPropertyAction propertyAction)
        {
            propertyAction.SetValueAsObject(EditorHost, selectedItem);
        }

        // SelectedItem is set even when the action is not an IPropertyAction and nothing was
        // written.
        SetCurrentValue(SelectedItemProperty, selectedItem);

        // Returns keyboard focus to the editor's UI scope after a pick, if one exists.
        EditorHost.UIScope?.Focus();
    }
}
