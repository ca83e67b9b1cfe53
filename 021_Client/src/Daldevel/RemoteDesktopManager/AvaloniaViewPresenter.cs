using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.Interfaces;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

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
        var controller = new AvaloniaDialogViewController<TViewModel>(dialogViewModel, true);
        return controller.ShowDialog(null);
    }
}
