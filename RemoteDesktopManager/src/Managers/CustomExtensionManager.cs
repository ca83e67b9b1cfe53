namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The application's own URL scheme: the links ProtocolHandlerManager writes, which the system hands back to the
    /// application to open.
    /// </summary>
    internal static class CustomExtensionManager
    {
        internal const string ExtensionProtocol = "rdm://";
    }
}
