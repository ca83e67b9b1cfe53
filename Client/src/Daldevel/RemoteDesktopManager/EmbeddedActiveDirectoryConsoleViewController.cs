/*
 * Hosts an Avalonia-based Active Directory console in an embedded connection tab, with its view
 * loaded from the view resource of the same name. Once the nib has loaded, it sets up the console
 * view model and gives it the connection taken from the connection result.
 */
using System.Diagnostics.CodeAnalysis;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedActiveDirectoryConsoleViewController")]
    public class EmbeddedActiveDirectoryConsoleViewController : BaseEmbeddedAvaloniaViewController
    {
        public EmbeddedActiveDirectoryConsoleViewController(ConnectionEngine engine, EmbeddedConnectionResult connectionResult)
            : base(engine, connectionResult, "EmbeddedActiveDirectoryConsoleView")
        {
        }

        /// <summary>
        /// Hides the base View with a typed accessor; the cast throws InvalidCastException if the
        /// loaded view is of another class.
        /// </summary>
        public new EmbeddedActiveDirectoryConsoleView View
        {
            get => (EmbeddedActiveDirectoryConsoleView)base.View;
        }

        public override void AwakeFromNib()
        {
            // The base wake-up runs first so its setup is complete before the view model is
            // created.
            base.AwakeFromNib();

            var connection = ConnectionResult.Connection;

            InitializeViewModel<ActiveDirectoryConsoleViewModel>();
            avaloniaViewModel.Connection = connection;
        }
    }
}
