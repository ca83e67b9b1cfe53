/*
 * Hosts a connection view model of type TViewModel in an embedded Avalonia view. The constructor
 * hands the view model to the base class and subscribes to its certificate callback, which asks
 * the user through UIService whether to accept the server certificate for the connection's host.
 * Engine changes are copied onto the view model.
 */
using System.Security.Cryptography.X509Certificates;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Backend.CynoNor;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Frontend.CynoNor;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Gdk;
using Gtk;

namespace Client.Views.Embedded
{
    public class EmbeddedAvaloniaView<TViewModel> : BaseEmbeddedAvaloniaView where TViewModel : Daldevel.RemoteDesktopManager.CynoNor.BaseConnectionViewModel
    {
        Box control;
        
        public EmbeddedAvaloniaView(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine,  Daldevel.RemoteDesktopManager.Business.Connection connection, TViewModel viewModel) : base(engine, connection)
        {
            InitializeViewModel(viewModel);
            avaloniaViewModel.SSLCertificateCallback += OnSSLCertificateCallback;
        }

        public override void OnEngineChanged()
        {
            base.OnEngineChanged();
            
            // The null check covers a call made before the view model exists.
            if (avaloniaViewModel is not null)
                avaloniaViewModel.Engine = Engine;
        }

        public void SetTitle(string title)
        {
            // Null or empty titles are ignored, so the current title stays.
            if (Daldevel.Utils.ExtensionUtils.IsNullOrEmpty(title))
                return;

            Title = title;
        }

        private bool OnSSLCertificateCallback(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // The callback's result is the user's answer from PromptForCertificate.
            return UIService.PromptForCertificate(certificate, Connection.Host);
        }
    }
}
