// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the view model of a serial
// entry's terminal tab (EmbeddedNativeSerialConnector, EmbeddedAvaloniaView). Written from its callers: the terminal
// is the protocol library's serial terminal, set up from the entry as the other serial views set theirs up.
using System.Threading.Tasks;
using Avalonia.Threading;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.CynoNor.ViewModels
{
    public class EmbeddedNativeSerialViewModel : BaseEmbeddedConnectionViewModel
    {
        public EmbeddedNativeSerialViewModel(ConnectionEngine engine, Connection connection)
        {
            LoadEngine(engine);
            Connection = connection;
        }

        /// <summary>The serial terminal, whose buffer the view shows and to which it sends what is typed.</summary>
        public XtermSerial Terminal { get; } = new XtermSerial();

        public override bool RequiresRecording => false;

        public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
        {
            LoadEngine(engine);
            Connection = connection;
            DaldevelTerminalManager.SetupSerialTerminal(Terminal, connection);
            return true;
        }

        public override string GetTitle() => Connection?.Name;

        /// <summary>Opens the entry's line on the UI thread; the terminal shows why it couldn't.</summary>
        public override async Task ConnectAsync()
        {
            await Dispatcher.UIThread.InvokeAsync(() => Terminal.Connect());
        }

        public override void Close()
        {
            Terminal.Disconnect();
        }

        public override void DidClose()
        {
            Close();
        }
    }
}
