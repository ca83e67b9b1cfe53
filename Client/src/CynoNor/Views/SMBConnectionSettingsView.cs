// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the view of the SMB entry's
// editor, found by ViewLocator for SMBConnectionSettingsViewModel: the server, user and password fields bound to it.
using Avalonia.Controls;
using Avalonia.Data;
using Daldevel.CynoNor;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.CynoNor.Views
{
    public class SMBConnectionSettingsView : BaseAvaloniaView<SMBConnectionSettingsViewModel>
    {
        public SMBConnectionSettingsView()
        {
            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*"), RowDefinitions = new RowDefinitions("Auto,Auto,Auto") };
            AddField(grid, 0, UIResources.lblHost, new TextBox(), nameof(SMBConnectionSettingsViewModel.Host), false);
            AddField(grid, 1, UIResources.lblUserName, new TextBox(), nameof(SMBConnectionSettingsViewModel.UserName), true);
            AddField(grid, 2, UIResources.lblPassword, new TextBox { PasswordChar = '•' }, nameof(SMBConnectionSettingsViewModel.Password), true);
            Content = grid;
        }

        private static void AddField(Grid grid, int row, string label, TextBox textBox, string property, bool isCredential)
        {
            var text = new TextBlock { Text = label };
            Grid.SetRow(text, row);
            Grid.SetRow(textBox, row);
            Grid.SetColumn(textBox, 1);
            textBox.Bind(TextBox.TextProperty, new Binding(property) { Mode = BindingMode.TwoWay });
            if (isCredential)
            {
                textBox.Bind(IsEnabledProperty, new Binding(nameof(SMBConnectionSettingsViewModel.IsCredentialEditable)));
            }

            grid.Children.Add(text);
            grid.Children.Add(textBox);
        }
    }
}
