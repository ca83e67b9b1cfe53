using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.Interfaces;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
#if !__MACOS__
using Client.Windows;
#endif

namespace Daldevel.RemoteDesktopManager;

public class AvaloniaViewPresenter : IAvaloniaViewPresenter
{
    /// <summary>
    /// Returns a window handler without showing it; showing is left to the caller.
    /// </summary>
    public IAvaloniaWindow<TViewModel> CreateWindow<TViewModel>(TViewModel viewModel) where TViewModel : BaseDialogViewModel
    {
        return new AvaloniaWindowHandler<TViewModel>(viewModel);
    }

    public DialogResult ShowDialog<TViewModel>(TViewModel dialogViewModel) where TViewModel : BaseDialogViewModel
    {
        // Runs modally and returns the dialog result.
#if __MACOS__
        var controller = new AvaloniaDialogViewController<TViewModel>(dialogViewModel, true);
        return controller.ShowDialog(null);
#else
        using var dialog = new AvaloniaDialog<TViewModel>(dialogViewModel);
        return dialog.ShowDialog();
#endif
    }
}
