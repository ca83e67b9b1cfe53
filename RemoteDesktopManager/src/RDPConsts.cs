/*
 * Holds a log filter string that sets loggers under com.freerdp to Debug level.
 */
namespace Daldevel.RemoteDesktopManager
{
    public static class RDPConsts
    {
        public const string RDP_LOG_FILTER = "com.freerdp.*:Debug";
    }
}
