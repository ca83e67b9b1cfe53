/*
 * Wraps a NavigationBarViewModel so the navigation bar can be used as an IEngine, forwarding
 * engine loading, control states and view mode to the view model. The view model's ViewModeChanged
 * is raised again with this wrapper as sender, and Dispose removes that relay.
 */
using Daldevel;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using ViewMode = Daldevel.RemoteDesktopManager.ViewMode;

namespace Client.Views.Navigation
{
    public class FreNavBarAvalonia : IEngine, IDisposable
    {
        public event EventHandler ViewModeChanged;

        /// <summary>
        /// The bar starts on the current UI engine, or on ConnectionEngine.Dummy when there is
        /// none.
        /// </summary>
        public FreNavBarAvalonia(NavigationBarDockPlacement placement)
        {
            ViewModel = new NavigationBarViewModel(
                EngineCurrencyManager.CurrentUIEngine ?? ConnectionEngine.Dummy)
            {
                DockPlacement = placement
            };
            ViewModel.ViewModeChanged += ViewModel_OnViewModeChanged;
        }

        public NavigationBarDockPlacement DockPlacement
        {
            get => ViewModel.DockPlacement;
            set => ViewModel.DockPlacement = value;
        }

        public ConnectionEngine Engine => ViewModel?.Engine;
        public NavigationLayoutMenuViewModel NavigationLayoutMenu => ViewModel.NavigationLayoutMenu;
        /// <summary>
        /// Falls back to the default ViewMode when there is no view model.
        /// </summary>
        public ViewMode ViewMode => ViewModel?.ViewMode ?? default;

        public NavigationBarViewModel ViewModel { get; }

        public void ClearEngine(bool doOnEngineChanged = true)
        {
            ViewModel?.ClearEngine(doOnEngineChanged);
        }

        /// <summary>
        /// Dispose only unsubscribes from the view model. It does not dispose the view model
        /// itself.
        /// </summary>
        public void Dispose()
        {
            if (ViewModel != null)
            {
                ViewModel.ViewModeChanged -= ViewModel_OnViewModeChanged;
            }

            GC.SuppressFinalize(this);
        }

        public void LoadEngine(ConnectionEngine engine)
        {
            ViewModel?.LoadEngine(engine);
        }

        public void SetControlStates()
        {
            ViewModel?.SetControlStates();
        }

        public void SetViewModeButtons(ViewMode value)
        {
            ViewModel?.SetViewMode(value, false);
        }

        /// <summary>
        /// The wrapper is the sender and EventArgs.Empty is passed, so subscribers never see the
        /// view model or its original arguments.
        /// </summary>
        private void ViewModel_OnViewModeChanged(object sender, EventArgs e)
        {
            ViewModeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
