/*
 * Keeps a templated toggle button in step with an IToggleAction. UpdateState reads the action's
 * checked state for the editor host into IsChecked and copies it onto the button, and a click runs
 * the action through EditorActionRunner. Reapplying the template rewires the Click handler and
 * resyncs the state. Two flags guard reentry: one for nested state syncs, and one so a second
 * click while the action is awaited does nothing.
 */
using System;
using System.Threading.Tasks;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;

namespace Avalonia.Controls.Documents.Primitives.Toolbar;

/// <summary>
/// A toggle button that reflects the checked state of its <see cref="IToggleAction"/>.
/// </summary>
[TemplatePart(PartToggleButton, typeof(ToggleButton))]
public class ToggleTool : ActionTool
{
    public const string PartToggleButton = "PART_ToggleButton";

    public static readonly StyledProperty<bool> IsCheckedProperty =
        AvaloniaProperty.Register<ToggleTool, bool>(nameof(IsChecked));

    private ToggleButton? _toggleButton;
    private bool _isSyncingState;
    private bool _isExecutingAction;

    public bool IsChecked
    {
        get => GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);

        // Unhooks the old part so a reapplied template does not leave a handler on a discarded
        // button.
        if (_toggleButton is not null)
        {
            _toggleButton.Click -= OnClick;
        }

        _toggleButton = e.NameScope.Find<ToggleButton>(PartToggleButton);

        if (_toggleButton is not null)
        {
            _toggleButton.Click += OnClick;
        }

        UpdateState();
    }

    protected override void UpdateState()
    {
        base.UpdateState();

        // Nested calls made while syncing still run the base update but skip the sync.
        if (_isSyncingState)
        {
            return;
        }

        _isSyncingState = true;
        try
        {
            if (Action is IToggleAction toggle && EditorHost is not null)
            {
                // SetCurrentValue updates the value without replacing a binding set on IsChecked;
                // false is used when there is no toggle action or no host.
                SetCurrentValue(IsCheckedProperty, toggle.IsChecked(EditorHost));
            }
            else
            {
                SetCurrentValue(IsCheckedProperty, false);
            }

            if (_toggleButton is not null)
            {
                _toggleButton.IsChecked = IsChecked;
            }
        }
        finally
        {
            _isSyncingState = false;
        }
    }

    private void OnClick(object? sender, RoutedEventArgs e)
    {
        EditorActionRunner.RunAction(ExecuteActionAsync, Action, this);
    }

    private async Task ExecuteActionAsync()
    {
        if (Action is null || EditorHost is null || _isExecutingAction)
        {
            return;
        }

        EnsureEditorFocus();

        _isExecutingAction = true;
        try
        {
            await Action.ExecuteAsync(EditorHost);
        }
        finally
        {
            // Runs even if the action throws. The ToggleButton has already flipped its own state
            // on click, so UpdateState restores the state the action reports.
            _isExecutingAction = false;
            UpdateState();
        }
    }
}
