/*
 * A menu item that runs an editor action against the text editor host it locates from its own
 * position, and mirrors that action's state in its enabled and checked display. On logical attach
 * it finds the host and any enclosing context menu, subscribes to the menu's Opening event so
 * state is refreshed each time the menu opens, and fills Header and InputGesture from the action
 * when they are unset. A click either writes ActionValue through a property action or runs the
 * action via EditorActionRunner. ApplyTargetAreas lets a caller pass a set of areas that decides
 * visibility and then refreshes state.
 */
using System;
using System.Windows.Input;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.Primitives.Adorners;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.VisualTree;

namespace Avalonia.Controls.Documents.Primitives.Toolbar
{
    /// <summary>
    /// A menu item bound to an <see cref="IEditorAction"/>.
    /// </summary>
    public class EditorMenuItem : MenuItem
    {
        /// <summary>
        /// Defines the <see cref="Action"/> property.
        /// </summary>
        public static readonly StyledProperty<IEditorAction> ActionProperty =
            AvaloniaProperty.Register<EditorMenuItem, IEditorAction>(nameof(Action));

        /// <summary>
        /// Defines the <see cref="ActionValue"/> property.
        /// </summary>
        public static readonly StyledProperty<object> ActionValueProperty =
            AvaloniaProperty.Register<EditorMenuItem, object>(nameof(ActionValue));

        /// <summary>
        /// Defines the <see cref="TargetAreas"/> property, controlling which editor areas this menu item is visible for.
        /// </summary>
        public static readonly StyledProperty<ToolbarTargetAreas> TargetAreasProperty =
            AvaloniaProperty.Register<EditorMenuItem, ToolbarTargetAreas>(
                nameof(TargetAreas),
                defaultValue: ToolbarTargetAreas.CharacterFormatting | ToolbarTargetAreas.ParagraphFormatting | ToolbarTargetAreas.Structure | ToolbarTargetAreas.Clipboard);

        /// <summary>
        /// Null until a host is found, and cleared on logical detach; UpdateState and OnClick do
        /// nothing while it is null.
        /// </summary>
        private ITextEditorHost _editorHost;

        /// <summary>
        /// Kept so the Opening handler can be removed again on logical detach.
        /// </summary>
        private ContextMenu _contextMenu;

        protected ITextEditorHost EditorHost => _editorHost;

        /// <summary>
        /// Gets or sets the <see cref="IEditorAction"/> the menu item performs.
        /// </summary>
        public IEditorAction Action
        {
            get { return GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value to pass to an <see cref="IPropertyAction"/>.
        /// </summary>
        public object ActionValue
        {
            get { return GetValue(ActionValueProperty); }
            set { SetValue(ActionValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets which editor areas this menu item is visible for.
        /// </summary>
        public ToolbarTargetAreas TargetAreas
        {
            get { return GetValue(TargetAreasProperty); }
            set { SetValue(TargetAreasProperty, value); }
        }

        /// <inheritdoc/>
        protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            base.OnAttachedToLogicalTree(e);

            _editorHost = FindEditorHost();
            _contextMenu = FindContextMenu();

            if (_contextMenu is not null)
            {
                // Removing before adding keeps a single subscription if the item is attached to
                // the same menu more than once.
                _contextMenu.Opening -= OnContextMenuOpening;
                _contextMenu.Opening += OnContextMenuOpening;
            }

            if (Action is not null)
            {
                // Only unset values are filled, so a Header or InputGesture set explicitly on the
                // item is kept.
                if (Header is null)
                {
                    Header = Action.DisplayName;
                }

                if (InputGesture is null && Action.Gesture is not null)
                {
                    InputGesture = Action.Gesture;
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);

            // The lookup is retried here because once the item is in the visual tree,
            // FindEditorHost can also search through an enclosing Popup's placement target.
            _editorHost ??= FindEditorHost();

            UpdateState();
        }

        /// <inheritdoc/>
        protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
        {
            if (_contextMenu is not null)
            {
                _contextMenu.Opening -= OnContextMenuOpening;
                _contextMenu = null;
            }

            _editorHost = null;

            base.OnDetachedFromLogicalTree(e);
        }

        /// <inheritdoc/>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == ActionProperty && change.GetNewValue<IEditorAction>() is { } action)
            {
                if (Header is null)
                {
                    Header = action.DisplayName;
                }

                if (InputGesture is null && action.Gesture is not null)
                {
                    InputGesture = action.Gesture;
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnClick(RoutedEventArgs e)
        {
            // CanExecute is checked again at click time because the host's state may have changed
            // since UpdateState last ran.
            if (Action is not null && _editorHost is { } host && Action.CanExecute(host))
            {
                if (Action is IPropertyAction propertyAction)
                {
                    // A property action applies ActionValue directly, without going through
                    // EditorActionRunner.
                    propertyAction.SetValueAsObject(host, ActionValue);
                }
                else
                {
                    // The local copy makes the lambda use the action that was current at click
                    // time, even if the Action property changes before it runs.
                    var action = Action;
                    EditorActionRunner.RunAction(() => action.ExecuteAsync(host), action, this);
                }
            }

            // The base click is raised whether or not anything was executed.
            base.OnClick(e);
        }

        private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            UpdateState();
        }

        /// <summary>
        /// The host lookup is retried before visibility and state are applied.
        /// </summary>
        internal void ApplyTargetAreas(ToolbarTargetAreas panelTargetAreas)
        {
            _editorHost ??= FindEditorHost();
            UpdateVisibility(panelTargetAreas);
            UpdateState();
        }

        private void UpdateState()
        {
            // Without an action or host, IsEnabled, ToggleType and IsChecked keep their previous
            // values.
            if (Action is not null && _editorHost is not null)
            {
                IsEnabled = Action.CanExecute(_editorHost);

                if (Action is IToggleAction toggleAction)
                {
                    ToggleType = MenuItemToggleType.CheckBox;
                    IsChecked = toggleAction.IsChecked(_editorHost);
                }
                else if (Action is IPropertyAction propertyAction)
                {
                    ToggleType = MenuItemToggleType.CheckBox;
                    // The item shows as checked when the host's current value matches ActionValue;
                    // for example, a brush item is checked when the current brush has the same
                    // color.
                    IsChecked = AreEquivalent(propertyAction.GetValueAsObject(_editorHost), ActionValue);
                }
                else
                {
                    ToggleType = MenuItemToggleType.None;
                    IsChecked = false;
                }
            }
        }

        private void UpdateVisibility(ToolbarTargetAreas panelTargetAreas)
        {
            // All is matched exactly first. Otherwise any shared flag makes the item visible: for
            // TargetAreas = CharacterFormatting|Clipboard, panel areas of Clipboard show it and
            // Structure hides it.
            if (TargetAreas == ToolbarTargetAreas.All)
            {
                IsVisible = true;
                return;
            }

            IsVisible = (TargetAreas & panelTargetAreas) != 0;
        }

        private static bool AreEquivalent(object a, object b)
        {
            // Two solid color brushes count as equivalent when their colors match, even if they
            // are different instances.
            if (a is ISolidColorBrush solidA && b is ISolidColorBrush solidB)
            {
                return solidA.Color == solidB.Color;
            }

            // The static Equals treats two nulls as equal and a single null as unequal.
            return Equals(a, b);
        }

        /// <summary>
        /// Logical ancestors are searched first, and at each one a toolbar with an effective host
        /// wins before the ancestor itself is tested as a host. If that finds nothing, visual
        /// ancestors are walked up to the first Popup with a placement target, and that target's
        /// logical ancestors are searched the same way.
        /// </summary>
        private ITextEditorHost FindEditorHost()
        {
            ILogical current = this.GetLogicalParent();

            while (current is not null)
            {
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

            var visual = this.GetVisualParent();
            while (visual is not null)
            {
                if (visual is Popup popup && popup.PlacementTarget is { } placementTarget)
                {
                    var logical = placementTarget as ILogical;
                    while (logical is not null)
                    {
                        if (logical is EditorToolbar toolbar && toolbar.EffectiveHost is { } host)
                        {
                            return host;
                        }

                        if (logical is ITextEditorHost editorHost)
                        {
                            return editorHost;
                        }

                        logical = logical.GetLogicalParent();
                    }

                    // Only the nearest popup with a placement target is tried; if its chain has no
                    // host, the search ends with null.
                    break;
                }

                visual = visual.GetVisualParent();
            }

            return null;
        }

        /// <summary>
        /// Returns the nearest ContextMenu among the logical ancestors, or null when there is none,
        /// in which case no Opening refresh is wired up.
        /// </summary>
        private ContextMenu FindContextMenu()
        {
            ILogical current = this.GetLogicalParent();

            while (current is not null)
            {
                if (current is ContextMenu contextMenu)
                {
                    return contextMenu;
                }

                current = current.GetLogicalParent();
            }

            return null;
        }
    }
}
