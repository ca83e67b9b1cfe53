// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: how the platform front end
// shows a dialog view model (its implementers: AvaloniaViewPresenter, the AvaloniaWindowHandler classes).
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

namespace Daldevel.RemoteDesktopManager.CynoNor.Interfaces
{
    /// <summary>A modeless window over a dialog view model; Show brings it up, ShowDialog runs it modally.</summary>
    public interface IAvaloniaWindow<TViewModel> where TViewModel : BaseDialogViewModel
    {
        TViewModel ViewModel { get; }

        void Show();

        DialogResult ShowDialog();

        void Close();
    }

    /// <summary>The platform side that puts a dialog view model on screen.</summary>
    public interface IAvaloniaViewPresenter
    {
        IAvaloniaWindow<TViewModel> CreateWindow<TViewModel>(TViewModel viewModel) where TViewModel : BaseDialogViewModel;

        DialogResult ShowDialog<TViewModel>(TViewModel dialogViewModel) where TViewModel : BaseDialogViewModel;
    }
}
