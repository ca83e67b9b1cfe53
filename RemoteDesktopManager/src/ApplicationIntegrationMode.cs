/*
 * Declares seventeen integration modes with implicit values 0 to 16. Default is 0, so a field that
 * was never set reads as Default.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum ApplicationIntegrationMode
    {
        Default,
        InProcess,
        OutProcess,
        Isolated,
        None,
        AtStartupAndPeriodicToolWindows,
        NoSandboxing,
        Sandboxing,
        SessionPopupWindow,
        AlwaysExternal,
        AlwaysInternal,
        AvoidNesting,
        AllowNesting,
        ApplicationWindow,
        FreeRDP,
        Sandboxed,
        Sandbox,
    }
}
