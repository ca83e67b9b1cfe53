// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the view of a file explorer
// tab, found by ViewLocator for EmbeddedFileExplorerViewModel: the folder shown, its names (a double click opens
// one), and why a folder couldn't be listed.
using Avalonia.Controls;
using Avalonia.Data;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;

namespace Daldevel.RemoteDesktopManager.CynoNor.Views
{
    public class EmbeddedFileExplorerView : BaseAvaloniaView<EmbeddedFileExplorerViewModel>
    {
        public EmbeddedFileExplorerView()
        {
            var path = new TextBlock();
            path.Bind(TextBlock.TextProperty, new Binding(nameof(EmbeddedFileExplorerViewModel.Path)));
            var error = new TextBlock();
            error.Bind(TextBlock.TextProperty, new Binding(nameof(EmbeddedFileExplorerViewModel.ErrorMessage)));
            var items = new ListBox();
            items.Bind(ItemsControl.ItemsSourceProperty, new Binding(nameof(EmbeddedFileExplorerViewModel.Items)));
            items.DoubleTapped += (_, _) =>
            {
                if (ViewModel != null && items.SelectedItem is string name)
                {
                    _ = ViewModel.OpenAsync(ViewModel.Path + "/" + name);
                }
            };

            DockPanel.SetDock(path, Dock.Top);
            DockPanel.SetDock(error, Dock.Top);
            Content = new DockPanel { Children = { path, error, items } };
        }
    }
}
