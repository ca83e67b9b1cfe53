/*
 * Registers one instance each of five platform service implementations in ServiceContainer under
 * their interface types, so code that later resolves those interfaces gets these Android-side
 * instances.
 */
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.ServiceStack
{
    public static class ServiceInitializer
    {
        public static void Initialize()
        {
            ServiceContainer.Register(typeof(IImageUtilsService), new ImageUtilsService());
            ServiceContainer.Register(typeof(IScreenHelperService), new ScreenHelperService());
            ServiceContainer.Register(typeof(ILucidService), new LucidService());
            ServiceContainer.Register(typeof(IConnectorFactory), new ConnectorFactory());
            ServiceContainer.Register(typeof(IVPNOpenerFactory), new VPNOpenerFactory());
        }
    }
}
