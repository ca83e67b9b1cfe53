// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the analyzers' tab view (the entry
// security analyzer's, the password analyzer's and the privileged session monitoring's), found by ViewLocator for their
// view models' base, BaseAnalyzerViewModel. The view models hold no results, only the tab's title: the view shows it.
using Avalonia.Controls;
using Daldevel.CynoNor;

namespace Daldevel.RemoteDesktopManager.CynoNor
{
    public class BaseAnalyzerView : BaseAvaloniaView<BaseAnalyzerViewModel>
    {
        private readonly TextBlock title = new TextBlock { Margin = new Avalonia.Thickness(8) };

        public BaseAnalyzerView()
        {
            Content = title;
        }

        protected override void OnDataContextChanged(System.EventArgs e)
        {
            base.OnDataContextChanged(e);
            title.Text = ViewModel?.GetTitle();
        }
    }
}
