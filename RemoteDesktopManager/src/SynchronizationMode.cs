namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How a file synchronizer finds its files.
    /// </summary>
    public enum SynchronizationMode
    {
        Folder,
        FileToFolder,
        SpecifyFile,
    }
}
