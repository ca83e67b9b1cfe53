using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.Primitives.Adorners;
using Avalonia.Controls.Primitives;
using Avalonia.LogicalTree;

namespace Avalonia.Controls.Documents.Primitives.Toolbar
{
    /// <summary>
    /// Templated control which represents a docked toolbar tool.
    /// </summary>
    public abstract class EditorTool : TemplatedControl
    {
        /// <summary>
        /// Defines the <see cref="TargetAreas"/> property, which determines which editor areas the tool buttons are active for.
        /// </summary>
        public static readonly StyledProperty<ToolbarTargetAreas> TargetAreasProperty =
            AvaloniaProperty.Register<EditorTool, ToolbarTargetAreas>(
                nameof(TargetAreas),
                defaultValue: ToolbarTargetAreas.CharacterFormatting | ToolbarTargetAreas.ParagraphFormatting | ToolbarTargetAreas.Structure | ToolbarTargetAreas.Clipboard);

        /// <summary>
        /// Defines the <see cref="ActiveTargetAreas"/> property, which determines the current active editor area.
        /// </summary>
        public static readonly StyledProperty<ToolbarTargetAreas> ActiveTargetAreasProperty =
            AvaloniaProperty.Register<EditorTool, ToolbarTargetAreas>(
                nameof(ActiveTargetAreas),
                defaultValue: ToolbarTargetAreas.CharacterFormatting | ToolbarTargetAreas.ParagraphFormatting | ToolbarTargetAreas.Structure | ToolbarTargetAreas.Clipboard);

        /// <summary>
        /// Defines the <see cref="IsVisibleForTargetArea"/> property.
        /// </summary>
        public static readonly DirectProperty<EditorTool, bool> IsVisibleForTargetAreaProperty =
            AvaloniaProperty.RegisterDirect<EditorTool, bool>(nameof(IsVisibleForTargetArea), o => o.IsVisibleForTargetArea);

        /// <summary>
        /// Defines the <see cref="CanCollapseOverride"/> property which allows overwriting of whether or not this tool can show in collapsed overflow mode.
        /// </summary>
        public static readonly StyledProperty<bool?> CanCollapseOverrideProperty =
            AvaloniaProperty.Register<EditorTool, bool?>(nameof(CanCollapseOverride));

        /// <summary>
        /// Defines the <see cref="OverflowMenuItem"/> property. Represents the generated overflow menu item, if this tool can collapse.
        /// </summary>
        public static readonly StyledProperty<MenuItem> OverflowMenuItemProperty =
            AvaloniaProperty.Register<EditorTool, MenuItem>(nameof(OverflowMenuItem));

        private ITextEditorHost _editorHost;

        private bool _isAttached;

        private bool _isVisibleForTargetArea = true;

        /// <summary>
        /// Gets or sets which editor areas the tool buttons are active for.
        /// </summary>
        public ToolbarTargetAreas TargetAreas
        {
            get { return GetValue(TargetAreasProperty); }
            set { SetValue(TargetAreasProperty, value); }
        }

        /// <summary>
        /// Gets or sets the current active editor area.
        /// </summary>
        public ToolbarTargetAreas ActiveTargetAreas
        {
            get { return GetValue(ActiveTargetAreasProperty); }
            set { SetValue(ActiveTargetAreasProperty, value); }
        }

        /// <summary>
        /// Gets whether the tool is visible for the current target area.
        /// </summary>
        public bool IsVisibleForTargetArea
        {
            get => _isVisibleForTargetArea;
            private set => SetAndRaise(IsVisibleForTargetAreaProperty, ref _isVisibleForTargetArea, value);
        }

        /// <summary>
        /// Gets or sets whether or not this tool can show in collapsed overflow mode.
        /// </summary>
        public bool? CanCollapseOverride
        {
            get => GetValue(CanCollapseOverrideProperty);
            set => SetValue(CanCollapseOverrideProperty, value);
        }

        /// <summary>
        /// Gets or sets the <see cref="MenuItem"/> in the overflow menu, if this tool if it can overflow.
        /// </summary>
        public MenuItem OverflowMenuItem
        {
            get => GetValue(OverflowMenuItemProperty);
            set => SetValue(OverflowMenuItemProperty, value);
        }

        /// <summary>
        /// Gets the host of the editor the tool is attached to.
        /// </summary>
        protected ITextEditorHost EditorHost => _editorHost;

        protected bool IsAttached => _isAttached;

        /// <inheritdoc/>
        protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnAttachedToLogicalTree(e);
            // The host is resolved before the hook runs, so OnEditorHostAttached can use
            // EditorHost, which may still be null when no host is found.
            _editorHost = FindEditorHost();
            _isAttached = true;

            OnEditorHostAttached();
        }

        /// <inheritdoc/>
        protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            // The hook runs while EditorHost is still set, so subclasses can unsubscribe from the
            // host they subscribed to.
            OnEditorHostDetached();
            _editorHost = null;
            _isAttached = false;
            base.OnDetachedFromLogicalTree(e);
        }

        internal void RefreshEditorHost()
        {
            // Before attachment, or after detachment, nothing is rebuilt; the next logical
            // attachment finds the host anyway.
            if (!_isAttached)
            {
                return;
            }

            // Detach then attach runs even when the same host is found again, so subclasses must
            // accept a repeated detach and attach pair.
            OnEditorHostDetached();
            _editorHost = FindEditorHost();
            OnEditorHostAttached();
        }

        /// <summary>
        /// Invoked when the tool has been attached to a text editor.
        /// </summary>
        protected virtual void OnEditorHostAttached()
        {
        }

        /// <summary>
        /// Invoked when the tool has been detached from a text editor.
        /// </summary>
        protected virtual void OnEditorHostDetached()
        {
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            // Visibility depends on both flag sets, so a change to either one recalculates it.
            if (change.Property == TargetAreasProperty || change.Property == ActiveTargetAreasProperty)
            {
                UpdateVisibility();
            }
        }

        internal bool HasOverflowMenuItem()
        {
            return OverflowMenuItem is not null;
        }

        internal bool HasOverflowMenuItemValue()
        {
            return OverflowMenuItem is not null;
        }

        /// <summary>
        /// Ensures that the editor host has keyboard focus, focusing it if necessary.
        /// </summary>
        protected void EnsureEditorFocus()
        {
            // Nothing happens when there is no host or the UI scope is already focused; the cast
            // assumes any host present also implements IInteractiveTextHost.
            if (((IInteractiveTextHost)_editorHost)?.UIScope is { IsFocused: false } scope)
            {
                scope.Focus();
            }
        }

        private ITextEditorHost FindEditorHost()
        {
            ILogical current = this.GetLogicalParent();

            while (current is not null)
            {
                // The nearest toolbar with an effective host wins over an editor host further up
                // the tree.
                if (current is EditorToolbar toolbar && toolbar.EffectiveHost is { } host)
                {
                    return host;
                }

                if (current is ITextEditorHost editorHost)
                {
                    return editorHost;
                }

                current = current.GetLogicalParent();
            }

            return null;
        }

        private void UpdateVisibility()
        {
            // Unlike EditorMenuItem, All gets no special case here; an ActiveTargetAreas of zero
            // hides every tool.
            var visible = (TargetAreas & ActiveTargetAreas) != 0;

            IsVisibleForTargetArea = visible;
        }
    }
}
