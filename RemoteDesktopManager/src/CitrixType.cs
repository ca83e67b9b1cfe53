/*
 * Citrix entry types, numbered from ConfigFileName (0) to IcaFile (3).
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum CitrixType
    {
        ConfigFileName,
        Custom,
        EmbeddedFileData,
        IcaFile,
    }
}
