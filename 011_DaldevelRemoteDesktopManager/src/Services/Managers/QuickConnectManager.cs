using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services.Managers
{
    /// <summary>
    /// Quick connect from the views: hands the parameter on to the registered quick connect service.
    /// </summary>
    public static class QuickConnectManager
    {
        public static bool QuickConnect(QuickConnectParameter parameter)
        {
            return Kernel.QuickConnectService.QuickConnect(parameter);
        }

        public static bool QuickConnect(ConnectionEngine engine, QuickConnectParameter parameter)
        {
            return QuickConnect(parameter);
        }
    }
}
