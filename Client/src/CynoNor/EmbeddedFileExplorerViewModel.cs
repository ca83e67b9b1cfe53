// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the view model of a file
// explorer tab (EmbeddedSMBConnector, EmbeddedAvaloniaView), over the protocol's behaviors. Written from its callers:
// connecting lists the top folder; a folder that can't be listed shows why.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels
{
    public class EmbeddedFileExplorerViewModel : BaseEmbeddedConnectionViewModel, INotifyPropertyChanged
    {
        private readonly FileExplorerBehaviors behaviors;

        public EmbeddedFileExplorerViewModel(ConnectionEngine engine, Connection connection, FileExplorerBehaviors behaviors)
        {
            LoadEngine(engine);
            Connection = connection;
            this.behaviors = behaviors;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The names in the folder shown.</summary>
        public ObservableCollection<string> Items { get; } = new ObservableCollection<string>();

        /// <summary>The folder shown ("" for the top).</summary>
        public string Path { get; private set; } = string.Empty;

        /// <summary>Why the last folder opened couldn't be listed; null when it was.</summary>
        public string ErrorMessage { get; private set; }

        public override bool RequiresRecording => false;

        public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
        {
            LoadEngine(engine);
            Connection = connection;
            return true;
        }

        public override string GetTitle() => Connection?.Name;

        public override Task ConnectAsync() => OpenAsync(string.Empty);

        /// <summary>Lists the folder off the UI thread, then shows it (or why it couldn't be listed).</summary>
        public async Task OpenAsync(string path)
        {
            string errorMessage = null;
            IReadOnlyList<string> names = null;
            bool listed = await Task.Run(() => behaviors.TryList(path, out names, out errorMessage));

            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                if (listed)
                {
                    Path = path;
                    Items.Clear();
                    foreach (var name in names)
                    {
                        Items.Add(name);
                    }
                }

                ErrorMessage = errorMessage;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Path)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ErrorMessage)));
            });
        }

        public override void Close()
        {
            behaviors.Disconnect();
        }

        public override void DidClose()
        {
            Close();
        }
    }
}
