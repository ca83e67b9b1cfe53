using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// UIManager.ShowViewPamCertificate as the GTK PAM dashboard calls it (static extension member
    /// of the core UIManager), handed on to the UI service.
    /// </summary>
    internal static class UIManagerPamCertificate
    {
        extension(UIManager)
        {
            public static void ShowViewPamCertificate(IPamAccountViewModel account, PamCertificateInfo certificateInfo)
            {
                Kernel.UIService.ShowViewPamCertificate(account, certificateInfo);
            }
        }
    }
}
