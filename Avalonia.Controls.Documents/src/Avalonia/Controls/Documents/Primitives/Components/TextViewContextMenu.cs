using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace Avalonia.Controls.Documents.Primitives.Components
{
    /// <summary>
    /// Provides built-in context-menu support for interactive text hosts.
    /// </summary>
    /// <remarks>
    /// Attach this component to an <see cref="IInteractiveTextHost"/> to automatically open the host UI scope's
    /// existing <see cref="Control.ContextFlyout"/> when the user invokes the platform's default context-menu action.
    ///
    /// This component intentionally delegates menu construction, lifetime, and dismissal behavior to Avalonia's
    /// standard flyout system. It does not create or manage a custom <see cref="ContextMenu"/> instance and it does
    /// not require the default editing commands (<c>Cut</c>, <c>Copy</c>, <c>Paste</c>, <c>Undo</c>, <c>Redo</c>,
    /// and <c>Select All</c>) to be attached.
    ///
    /// As a result, attaching this component only enables opening whatever context flyout is already assigned to the
    /// host scope. The actual menu contents remain the responsibility of application code or another component that
    /// populates the flyout.
    /// </remarks>
    public sealed class TextViewContextMenu : TextViewComponentBase
    {
        private Interactive? _attachedScope;

        /// <summary>
        /// Tunnel routing lets these handlers see the events before child elements inside the scope
        /// can mark them handled.
        /// </summary>
        protected override void OnAttached()
        {
            _attachedScope = Host!.UIScope as Interactive;
            Host!.UIScope?.AddHandler(InputElement.PointerReleasedEvent, HandlePointerReleased, RoutingStrategies.Tunnel);
            // A null UIScope attaches nothing, and the matching removals in OnDetached do nothing
            // in that case too.
            Host!.UIScope?.AddHandler(InputElement.KeyDownEvent, HandleKeyDown, RoutingStrategies.Tunnel);
        }

        protected override void OnDetached()
        {
            // Handlers are removed from the scope they were attached to, even if UIScope changed
            // since attach.
            _attachedScope?.RemoveHandler(InputElement.PointerReleasedEvent, HandlePointerReleased);
            _attachedScope?.RemoveHandler(InputElement.KeyDownEvent, HandleKeyDown);
            _attachedScope = null;
            HideContextMenu();
        }

        private void HandlePointerReleased(object? sender, PointerReleasedEventArgs e)
        {
            // Only the release of a right-button press opens the menu; the pointer event is left
            // unhandled.
            if (e.InitialPressMouseButton != MouseButton.Right)
                return;

            if (Host!.UIScope is Control target)
                ShowContextMenu(target);
        }

        /// <summary>
        /// Shows the context flyout assigned to <paramref name="target"/> if one is available.
        /// </summary>
        /// <remarks>
        /// This implementation coordinates the host's existing
        /// <see cref="Control.ContextFlyout"/>. Components such as
        /// <see cref="TextViewDefaultCommands"/> may populate or maintain that flyout, but creating
        /// and managing the underlying <see cref="ContextMenu"/> remains external to this class.
        /// </remarks>
        public void ShowContextMenu(Control target)
        {
            if (target.ContextFlyout is not PopupFlyoutBase flyout)
                return;

            // An already open flyout is hidden first so that ShowAt reopens it at the new target.
            if (flyout.IsOpen)
                flyout.Hide();

            // Opening does nothing when no PopupFlyoutBase is assigned to ContextFlyout.
            flyout.ShowAt(target, true);
        }

        public void HideContextMenu()
        {
            if (Host?.UIScope is Control target &&
                target.ContextFlyout is PopupFlyoutBase flyout &&
                flyout.IsOpen)
            {
                flyout.Hide();
            }
        }

        private void HandleKeyDown(object? sender, KeyEventArgs e)
        {
            // Escape is consumed only when it actually closes an open flyout, so other handlers
            // still receive it otherwise.
            if (e.Handled || e.Key != Key.Escape)
                return;

            if (Host?.UIScope is Control target &&
                target.ContextFlyout is PopupFlyoutBase flyout &&
                flyout.IsOpen)
            {
                flyout.Hide();
                e.Handled = true;
            }
        }
    }
}
