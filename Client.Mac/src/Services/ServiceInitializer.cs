namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// Registers the services layer's implementations that the macOS application holds; runs first of
    /// the start's three initializers (Client.OnRegisterServices).
    /// </summary>
    public static class ServiceInitializer
    {
        public static void Initialize()
        {
            ServiceContainer.Register(typeof(IAuthenticationService), new global::Client.AuthenticationService());
            global::Daldevel.RemoteDesktopManager.Managers.ThreadManager.RegisterTool(new global::Daldevel.RemoteDesktopManager.Mac.ThreadTool());
        }
    }
}
