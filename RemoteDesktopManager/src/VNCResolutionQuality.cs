namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The screen quality an Apple Remote Desktop session asks the server for; each value is the
    /// number the session hands on (Default 0, OptimizeSpeed 1, UpdateRectangle 2).
    /// </summary>
    public enum VNCResolutionQuality
    {
        Default,
        OptimizeSpeed,
        UpdateRectangle,
    }
}
