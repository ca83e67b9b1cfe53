/*
 * Declares two capture modes: Default 0 and File 1.
 */
namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum CommandLineCaptureOutputMode
    {
        Default,
        File
    }
}
