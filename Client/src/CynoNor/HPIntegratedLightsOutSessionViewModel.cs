// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the view model of an HP iLO
// entry's console tab (EmbeddedHPIntegratedLightsOutConnector, EmbeddedAvaloniaView). Written from its callers: the
// entry's iLO settings become the console session's, which its view's ILoSessionControl connects.
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Avalonia.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using PririLix.ILo;
using PririLix.ILo.Avalonia;

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels
{
    public class HPIntegratedLightsOutSessionViewModel : BaseEmbeddedConnectionViewModel, INotifyPropertyChanged
    {
        private const int DefaultPort = 443;

        private ILoSessionSettings settings;
        private string errorMessage;

        public event PropertyChangedEventHandler PropertyChanged;

        public override bool RequiresRecording => false;

        /// <summary>The console control of the view, which holds the session (set by the view).</summary>
        public ILoSessionControl SessionControl { get; set; }

        /// <summary>Why the console couldn't connect or ended; null while it runs.</summary>
        public string ErrorMessage
        {
            get => errorMessage;
            private set
            {
                errorMessage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ErrorMessage)));
            }
        }

        public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
        {
            LoadEngine(engine);
            Connection = connection;

            var ilo = connection.HPIntegratedLightsOut;
            settings = new ILoSessionSettings
            {
                ServerAddress = ilo.Host,
                Port = ilo.Port > 0 ? ilo.Port : DefaultPort,
                Username = ilo.Username,
                Password = ilo.Password,
            };

            return true;
        }

        public override string GetTitle() => Connection?.Name;

        /// <summary>Connects the view's console on the UI thread; a failure is shown in the tab.</summary>
        public override async Task ConnectAsync()
        {
            try
            {
                ErrorMessage = null;
                await Dispatcher.UIThread.InvokeAsync(() => SessionControl.ConnectAsync(settings));
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
            }
        }

        public override void Close()
        {
            SessionControl?.DisconnectAsync();
        }

        public override void DidClose()
        {
            Close();
        }
    }
}
