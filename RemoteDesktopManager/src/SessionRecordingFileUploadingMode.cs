namespace Daldevel.RemoteDesktopManager
{
    public enum SessionRecordingFileUploadingMode
    {
        Default,
        Always,
        Client,
        Inherit,
        Inherited,
        Never,
        OpenFileExplorer,
        PortableGroup,
        Root,
        SaveAsLocalFile,
    }
}
