namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Takes over another edition's settings on the first start of this one (the Linux start calls it once
    /// the application runs). This build ships one edition per program, and where another edition keeps its
    /// files is not in the first commit: there is nothing to take over.
    /// </summary>
    public static class EditionMigrationManager
    {
        public static void AttemptToMigrate(bool firstLaunch)
        {
        }
    }
}
