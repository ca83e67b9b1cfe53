namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalLogPathType
    {
        Default,
        Custom,
        File,
        FileBased,
        FileName,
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
        Filename = FileName,
    }
}
