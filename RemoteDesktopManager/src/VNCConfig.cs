namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Where a VNC entry takes its viewer settings from.
    /// </summary>
    public enum VNCConfig
    {
        On,
        Custom,
        ChooseFile,
    }
}
