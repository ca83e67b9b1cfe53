// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the view of an HP iLO entry's
// console tab, found by ViewLocator for HPIntegratedLightsOutSessionViewModel: the iLO console (ILoSessionControl)
// and, over it, why it couldn't connect.
using System;
using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Threading;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using PririLix.ILo.Avalonia;

namespace Daldevel.RemoteDesktopManager.CynoNor.Views
{
    public class HPIntegratedLightsOutSessionView : BaseAvaloniaView<HPIntegratedLightsOutSessionViewModel>
    {
        private readonly ILoSessionControl sessionControl = new ILoSessionControl();
        private readonly TextBlock errorText = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        private HPIntegratedLightsOutSessionViewModel viewModel;

        public HPIntegratedLightsOutSessionView()
        {
            Content = new Panel { Children = { sessionControl, errorText } };
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);

            if (viewModel != null)
            {
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }

            viewModel = ViewModel;
            if (viewModel != null)
            {
                viewModel.SessionControl = sessionControl;
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.UIThread.Post(() => errorText.Text = viewModel?.ErrorMessage);
        }
    }
}
