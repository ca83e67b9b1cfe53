/*
 * Exposes an embedded container, a certificate-error setting and an action entry point.
 */
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    public interface IEmbeddedWebBrowserPagerViewController
    {
        IFormConnectionContainer EmbeddedContainer { get; }
        bool IgnoreCertificateErrors { get; }
        void ProcessAction();
    }
}
