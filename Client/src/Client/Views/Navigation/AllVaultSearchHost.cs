/*
 * Shows a popup of search results across all vaults, placed over the navigation filter box, and
 * wires it to the search callbacks of a tree view model. Show checks the term, the filter host and
 * its focus, then converts the filter bounds to screen pixels. It reuses one
 * MultiVaultSearchResultWindow, created on first use and given the current engine each time. Hide
 * and TryNavigate act on that window only if it exists.
 */
using Avalonia;
using Avalonia.Controls;
using Daldevel.CynoNor.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Client.Views.Navigation
{
    internal sealed class AllVaultSearchHost
    {
        private readonly Func<ConnectionEngine> engineProvider;
        private readonly Func<INavigationFilterHostView> filterHostProvider;
        private MultiVaultSearchResultWindow window;

        public AllVaultSearchHost(
            Func<ConnectionEngine> engineProvider,
            Func<INavigationFilterHostView> filterHostProvider)
        {
            this.engineProvider = engineProvider;
            this.filterHostProvider = filterHostProvider;
        }

        /// <summary>
        /// Assigning the delegates overwrites whatever the view model held, so attaching another
        /// host replaces this one.
        /// </summary>
        public void Attach(TreeViewViewModel viewModel)
        {
            viewModel.AllVaultSearchRequested = searchTerm => Show(searchTerm);
            viewModel.HideAllVaultSearchRequested = Hide;
            viewModel.AllVaultSearchNavigationRequested = TryNavigate;
        }

        public void Hide()
        {
            window?.Hide();
        }

        /// <summary>
        /// Returns true only when the popup was shown. An empty term or an unfocused filter hides
        /// the popup. A missing host or zero-size bounds return false but leave an already shown
        /// popup as it is.
        /// </summary>
        public bool Show(string searchTerm)
        {
            if (string.IsNullOrEmpty(searchTerm))
            {
                Hide();
                return false;
            }

            var filterHost = filterHostProvider();
            if (filterHost == null)
            {
                return false;
            }

            if (!filterHost.IsFilterFocused)
            {
                Hide();
                return false;
            }

            var bounds = GetFilterScreenBounds(filterHost);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return false;
            }

            // Falls back to ConnectionEngine.Dummy when no engine is available. The window is
            // built with the first engine, and every later engine, including that first one again,
            // goes through LoadEngine.
            var engine = engineProvider() ?? ConnectionEngine.Dummy;
            if (window == null)
            {
                window = new MultiVaultSearchResultWindow(engine);
            }

            window.LoadEngine(engine);
            // The popup gets a live focus check as a delegate rather than a snapshot, along with
            // the bottom-filter option and the owning window.
            window.ShowInactive(
                bounds,
                searchTerm,
                () => filterHost.IsFilterFocused,
                OptionManager.Options.FilterLocation == FilterLocation.Bottom,
                GetOwnerWindow(filterHost));
            return true;
        }

        /// <summary>
        /// Returns false until a window has been created.
        /// </summary>
        public bool TryNavigate(int direction)
        {
            return window?.TryNavigate(direction) ?? false;
        }

        /// <summary>
        /// Returns null when the host is not an Avalonia visual or its top level is not a Window.
        /// </summary>
        private static Window GetOwnerWindow(INavigationFilterHostView filterHost)
        {
            if (filterHost is not Visual visual)
            {
                return null;
            }

            return TopLevel.GetTopLevel(visual) as Window;
        }

        /// <summary>
        /// The default PixelRect has zero size, and Show treats that as a popup it cannot place.
        /// </summary>
        private static PixelRect GetFilterScreenBounds(INavigationFilterHostView filterHost)
        {
            if (filterHost is not Visual visual)
            {
                return default;
            }

            var topLevel = TopLevel.GetTopLevel(visual);
            if (topLevel == null)
            {
                return default;
            }

            // Uses the bounds the host supplies for its filter if it gives any, and otherwise the
            // whole visual. TranslatePoint returns null when a point cannot be mapped to the top
            // level.
            var bounds = filterHost.GetFilterBounds() ?? visual.Bounds;
            var topLeft = visual.TranslatePoint(bounds.TopLeft, topLevel);
            var bottomRight = visual.TranslatePoint(bounds.BottomRight, topLevel);
            if (!topLeft.HasValue || !bottomRight.HasValue)
            {
                return default;
            }

            var screenTopLeft = topLevel.PointToScreen(topLeft.Value);
            var screenBottomRight = topLevel.PointToScreen(bottomRight.Value);
            // Width and height are clamped to at least 1. For example, corners at (100,40) and
            // (100,40) give a 1x1 rectangle rather than 0x0, so Show's size check only rejects the
            // default returns above.
            return new PixelRect(
                screenTopLeft.X,
                screenTopLeft.Y,
                Math.Max(1, screenBottomRight.X - screenTopLeft.X),
                Math.Max(1, screenBottomRight.Y - screenTopLeft.Y));
        }
    }
}
