namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalLogPathType
    {
        Default,
        Custom,
        File,
        FileBased,
        FileName,
        Filename,
        FilenameOnly,
        Fixed,
        FolderPath,
        FullPath,
        GeneratedName,
        GlobalPath,
        ManualPath,
        NameBased,
        PopUp,
        TERM_FILE,
    }
}
