// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: finds the view of a view model
// and shows dialog view models through the platform presenter. Written from the front end's callers.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.Interfaces;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

namespace Daldevel.RemoteDesktopManager.CynoNor
{
    public static class ViewLocator
    {
        private static readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();

        /// <summary>The platform side that shows dialog view models (this front end's: AppKit windows).</summary>
        public static IAvaloniaViewPresenter Presenter { get; set; } = new AvaloniaViewPresenter();

        /// <summary>
        /// The view of a view model type, found by name (XxxViewModel -> XxxView, ViewModels -> Views) in the loaded
        /// assemblies; null when there is none.
        /// </summary>
        public static BaseAvaloniaView GetViewForViewModel(Type viewModelType)
        {
            for (var type = viewModelType; type != null && type != typeof(object); type = type.BaseType)
            {
                var viewName = type.FullName?.Replace("ViewModel", "View", StringComparison.Ordinal);
                if (viewName == null)
                    continue;

                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    var viewType = assembly.GetType(viewName);
                    if (viewType != null && typeof(BaseAvaloniaView).IsAssignableFrom(viewType) && !viewType.IsAbstract)
                        return (BaseAvaloniaView)Activator.CreateInstance(viewType);
                }
            }

            return null;
        }

        /// <summary>The view of a view model, bound to it; null when there is none.</summary>
        public static BaseAvaloniaView<TViewModel> GetViewForViewModel<TViewModel>(TViewModel viewModel) where TViewModel : class
        {
            if (GetViewForViewModel(viewModel.GetType()) is not BaseAvaloniaView<TViewModel> view)
                return null;

            view.DataContext = viewModel;
            return view;
        }

        public static DialogResult ShowDialog<TViewModel>(TViewModel viewModel) where TViewModel : BaseDialogViewModel
        {
            return Presenter.ShowDialog(viewModel);
        }

        public static IAvaloniaWindow<TViewModel> ShowModeless<TViewModel>(TViewModel viewModel) where TViewModel : BaseDialogViewModel
        {
            var window = Presenter.CreateWindow(viewModel);
            window.Show();
            return window;
        }

        /// <summary>
        /// One window per view model type: the first call creates the view model and its window, later calls hand back
        /// the same window (the caller shows it).
        /// </summary>
        public static IAvaloniaWindow<TViewModel> ShowSingleton<TViewModel>(Func<TViewModel> createViewModel) where TViewModel : BaseDialogViewModel
        {
            lock (singletons)
            {
                if (!singletons.TryGetValue(typeof(TViewModel), out var window))
                {
                    window = Presenter.CreateWindow(createViewModel());
                    singletons[typeof(TViewModel)] = window;
                }

                return (IAvaloniaWindow<TViewModel>)window;
            }
        }
    }
}
