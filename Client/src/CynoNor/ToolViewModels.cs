// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the view models of the tools the
// menus show modeless (ActionStateManager's TlsDiagnosticsState and PortGeneratorState), written from those callers.
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.CynoNor
{
    /// <summary>
    /// Lists random free ports, as the macOS PortGeneratorViewController does: the options' boundaries and include
    /// flags, the caller's excluded ports. With canSelect the chosen port is handed back through GeneratedPort.
    /// </summary>
    public class PortGeneratorViewModel : BaseDialogViewModel
    {
        public PortGeneratorViewModel(ConnectionEngine engine, int[] excludedPorts = null, bool canSelect = true) : base(engine)
        {
            ExcludedPorts = excludedPorts;
            CanSelect = canSelect;
            Title = UIResources.FrmPortGenerator_WizardTitle;
        }

        public int[] ExcludedPorts { get; }

        public bool CanSelect { get; }

        public IReadOnlyList<int> Ports { get; private set; } = Array.Empty<int>();

        public int GeneratedPort { get; set; } = -1;

        public void Generate()
        {
            var options = (Option)OptionManager.Options;
            var fromValue = 0;
            var toValue = 65535;
            if (options.PortGeneratorBoundaries)
            {
                fromValue = options.PortGeneratorFromValue;
                toValue = options.PortGeneratorToValue;
            }

            Ports = PortManager.RandomPorts(fromValue, toValue,
                                            !options.PortGeneratorIncludeWellKnownPorts,
                                            !options.PortGeneratorIncludeRegisteredPorts,
                                            !options.PortGeneratorIncludePortsUsedInSessions,
                                            ExcludedPorts);
            if (Ports.Count == 0)
            {
                Kernel.UIService.ShowMessage(MsgResources.NoPortFound);
                return;
            }

            GeneratedPort = Ports[0];
        }

        public void CopyToClipboard()
        {
            if (GeneratedPort >= 0)
            {
                var _ = Kernel.ClipboardService.SetText(GeneratedPort.ToString());
            }
        }
    }

    /// <summary>
    /// Checks a host's TLS: connects to Domain on Port, negotiates TLS and keeps what the handshake gave (protocol,
    /// cipher, certificate, policy errors) or the error that stopped it.
    /// </summary>
    public class TlsDiagnosticViewModel : BaseDialogViewModel
    {
        public TlsDiagnosticViewModel(ConnectionEngine engine) : base(engine)
        {
            Title = UIResources.mnuTlsDiagnostic;
        }

        public string Domain { get; set; }

        public int Port { get; set; } = 443;

        public bool IsRunning { get; private set; }

        public SslProtocols Protocol { get; private set; }

        public string CipherSuite { get; private set; }

        public X509Certificate2 Certificate { get; private set; }

        public SslPolicyErrors PolicyErrors { get; private set; }

        public string ErrorMessage { get; private set; }

        public event EventHandler Completed;

        public void Start()
        {
            if (IsRunning || string.IsNullOrEmpty(Domain))
            {
                return;
            }

            IsRunning = true;
            ErrorMessage = null;
            Certificate = null;
            var domain = Domain;
            var port = Port;
            Task.Run(() =>
            {
                try
                {
                    using var client = new TcpClient(domain, port);
                    using var ssl = new SslStream(client.GetStream(), false, (_, _, _, errors) =>
                    {
                        PolicyErrors = errors;
                        return true;
                    });
                    ssl.AuthenticateAsClient(new SslClientAuthenticationOptions { TargetHost = domain });
                    Protocol = ssl.SslProtocol;
                    CipherSuite = ssl.NegotiatedCipherSuite.ToString();
                    if (ssl.RemoteCertificate != null)
                    {
                        Certificate = X509CertificateLoader.LoadCertificate(ssl.RemoteCertificate.Export(X509ContentType.Cert));
                    }
                }
                catch (Exception ex)
                {
                    ErrorMessage = ex.Message;
                }
                finally
                {
                    IsRunning = false;
                    Completed?.Invoke(this, EventArgs.Empty);
                }
            });
        }
    }
}
