using System;
using Avalonia.Controls.Documents.Primitives.Actions;

namespace Avalonia.Controls.Documents.Primitives.Toolbar
{
    /// <summary>
    /// A toolbar tool that runs an <see cref="IEditorAction"/> on its editor: it is enabled while
    /// the action can run, and refreshes its state whenever the editor's selection, content or
    /// read-only state changes.
    /// </summary>
    public abstract class ActionTool : EditorTool
    {
        public static readonly StyledProperty<IEditorAction?> ActionProperty =
            AvaloniaProperty.Register<ActionTool, IEditorAction?>(nameof(Action));

        public static readonly StyledProperty<string?> ToolTipTextProperty =
            AvaloniaProperty.Register<ActionTool, string?>(nameof(ToolTipText));

        public IEditorAction? Action
        {
            get => GetValue(ActionProperty);
            set => SetValue(ActionProperty, value);
        }

        /// <summary>
        /// The tool tip's text; the action's display name when none is set.
        /// </summary>
        public string? ToolTipText
        {
            get => GetValue(ToolTipTextProperty);
            set => SetValue(ToolTipTextProperty, value);
        }

        protected override void OnEditorHostAttached()
        {
            base.OnEditorHostAttached();
            if (EditorHost is { } host)
            {
                host.SelectionChanged += OnHostStateChanged;
                host.ContentChanged += OnHostStateChanged;
                host.IsReadOnlyChanged += OnHostStateChanged;
            }

            UpdateState();
        }

        protected override void OnEditorHostDetached()
        {
            if (EditorHost is { } host)
            {
                host.SelectionChanged -= OnHostStateChanged;
                host.ContentChanged -= OnHostStateChanged;
                host.IsReadOnlyChanged -= OnHostStateChanged;
            }

            base.OnEditorHostDetached();
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);
            if (change.Property == ActionProperty || change.Property == ToolTipTextProperty)
            {
                UpdateToolTip();
                UpdateState();
            }
        }

        /// <summary>
        /// Shows the action's name and gesture, or the set text, as the tool's tip.
        /// </summary>
        protected virtual void UpdateToolTip()
        {
            if (Action is not null || ToolTipText is not null)
                ToolTip.SetTip(this, EditorToolTip.CreateHosted(this, ToolTipText ?? Action?.DisplayName, Action?.Gesture));
        }

        /// <summary>
        /// Enables the tool while its action can run on the editor.
        /// </summary>
        protected virtual void UpdateState()
        {
            SetCurrentValue(IsEnabledProperty, Action is { } action && EditorHost is { } host && action.CanExecute(host));
        }

        private void OnHostStateChanged(object? sender, EventArgs e) => UpdateState();
    }
}
