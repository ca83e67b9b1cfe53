// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the view models of the entry
// security analyzer's, the password analyzer's and the privileged session monitoring's tabs, with the members the actions that open them, the embedded
// view manager and their GTK host (EmbeddedAvaloniaView) call. Their views are not in the tree either.
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.CynoNor
{
    /// <summary>
    /// The vault's analyzers are reports on the engine's entries, not sessions: they open on no entry, record nothing
    /// and have nothing to connect or end; the engine follows the vault (EmbeddedViewManager.RefreshEngine).
    /// </summary>
    public abstract class BaseAnalyzerViewModel : BaseEmbeddedConnectionViewModel
    {
        protected BaseAnalyzerViewModel(ConnectionEngine engine)
        {
            LoadEngine(engine);
        }

        /// <summary>The tab's title, with the vault's name (set by the action that opens it).</summary>
        public string Title { get; set; }

        public override bool RequiresRecording => false;

        public override bool Setup(ConnectionEngine engine, Connection connection, OpenConnectionMode mode)
        {
            return true;
        }

        public override Task ConnectAsync()
        {
            return Task.CompletedTask;
        }

        public override void Close()
        {
        }

        public override string GetTitle()
        {
            return Title;
        }
    }

    public class EntrySecurityAnalyzerViewModel : BaseAnalyzerViewModel
    {
        public EntrySecurityAnalyzerViewModel(ConnectionEngine engine) : base(engine)
        {
        }
    }

    public class PrivilegedSessionMonitoringViewModel : BaseAnalyzerViewModel
    {
        public PrivilegedSessionMonitoringViewModel(ConnectionEngine engine) : base(engine)
        {
        }
    }

    public class PasswordAnalyzerViewModel : BaseAnalyzerViewModel
    {
        public PasswordAnalyzerViewModel(ConnectionEngine engine) : base(engine)
        {
        }
    }
}
