namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The local forbidden-password list's file beside FileManager's other files (the file service names it).
    /// </summary>
    internal static class FileManagerForbidden
    {
        extension(FileManager)
        {
            internal static string ForbiddenPasswordFileName => Kernel.FileService.ForbiddenPasswordFileName;
        }
    }
}
