// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the TLS diagnostic's view, found
// by ViewLocator for TlsDiagnosticViewModel. The host and port typed are checked on Start; when the view model's check
// completes (one started before the view was shown included) the view shows what the handshake gave or its error.
using System;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Threading;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.CynoNor
{
    public class TlsDiagnosticView : BaseAvaloniaView<TlsDiagnosticViewModel>
    {
        private readonly TextBox host = new TextBox { MinWidth = 250 };
        private readonly TextBox port = new TextBox { Width = 80 };
        private readonly TextBlock result = new TextBlock();

        public TlsDiagnosticView()
        {
            var start = new Button { Content = UIResources.butStart };
            start.Click += (_, _) =>
            {
                if (ViewModel == null || ViewModel.IsRunning)
                {
                    return;
                }

                ViewModel.Domain = host.Text;
                if (int.TryParse(port.Text, out var value))
                {
                    ViewModel.Port = value;
                }

                result.Text = string.Empty;
                ViewModel.Start();
            };

            Content = new StackPanel
            {
                Margin = new Avalonia.Thickness(8),
                Spacing = 6,
                Children =
                {
                    new StackPanel
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 6,
                        Children = { new TextBlock { Text = UIResources.lblHost, VerticalAlignment = VerticalAlignment.Center }, host, new TextBlock { Text = UIResources.lblPort, VerticalAlignment = VerticalAlignment.Center }, port, start }
                    },
                    result
                }
            };
        }

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);
            if (ViewModel == null)
            {
                return;
            }

            Title = ViewModel.Title;
            host.Text = ViewModel.Domain;
            port.Text = ViewModel.Port.ToString();
            ViewModel.Completed += (_, _) => Dispatcher.UIThread.Post(ShowResult);
            if (!ViewModel.IsRunning && (ViewModel.ErrorMessage != null || ViewModel.CipherSuite != null))
            {
                ShowResult();
            }
        }

        private void ShowResult()
        {
            var model = ViewModel;
            result.Text = model.ErrorMessage ?? string.Join(Environment.NewLine,
                $"{UIResources.lblProtocol}: {model.Protocol} {model.CipherSuite}",
                $"{UIResources.lblCertificate}: {model.Certificate?.Subject}",
                $"{model.PolicyErrors}");
        }
    }
}
