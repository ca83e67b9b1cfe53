// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the port generator's view, found
// by ViewLocator for PortGeneratorViewModel. Generate lists the random free ports the view model finds (the first one
// chosen), a click in the list chooses another, Copy puts the chosen port on the clipboard.
using Avalonia.Controls;
using Avalonia.Layout;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.CynoNor
{
    public class PortGeneratorView : BaseAvaloniaView<PortGeneratorViewModel>
    {
        private readonly ListBox ports = new ListBox { Height = 200 };

        public PortGeneratorView()
        {
            var generate = new Button { Content = UIResources.mnuPortGenerator };
            generate.Click += (_, _) =>
            {
                ViewModel?.Generate();
                ports.ItemsSource = ViewModel?.Ports;
                ports.SelectedItem = ViewModel?.GeneratedPort;
            };

            var copy = new Button { Content = UIResources.lblCopy };
            copy.Click += (_, _) => ViewModel?.CopyToClipboard();

            ports.SelectionChanged += (_, _) =>
            {
                if (ViewModel != null && ports.SelectedItem is int port)
                {
                    ViewModel.GeneratedPort = port;
                }
            };

            Content = new StackPanel
            {
                Margin = new Avalonia.Thickness(8),
                Spacing = 6,
                Children = { ports, new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6, Children = { generate, copy } } }
            };
        }

        protected override void OnDataContextChanged(System.EventArgs e)
        {
            base.OnDataContextChanged(e);
            Title = ViewModel?.Title;
        }
    }
}
