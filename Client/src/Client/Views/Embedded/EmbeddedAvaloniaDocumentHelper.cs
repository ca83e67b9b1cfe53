/*
 * Resolves the registered Avalonia view for a view model's runtime type, binds the view model to
 * it and clears any fixed size; if no view is registered, the view model is wrapped in a
 * ContentControl.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor;

namespace Client.Views.Embedded;

public static class EmbeddedAvaloniaDocumentHelper
{
    public static Control CreateContent(object viewModel)
    {
        var view = ViewLocator.GetViewForViewModel(viewModel.GetType());
        if (view is null)
        {
            return new ContentControl { Content = viewModel };
        }

        view.DataContext = viewModel;
        // NaN width and height remove fixed sizes so the hosting document layout can stretch the
        // view.
        view.Width = double.NaN;
        view.Height = double.NaN;
        return view;
    }
}
