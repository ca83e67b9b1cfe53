namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Moving custom images into the system vault.
    /// </summary>
    public static class ImageMigrationHelper
    {
        /// <summary>
        /// What to do with a custom image the system vault already holds a duplicate of (the
        /// duplicate image dialog stores the choice as its int result).
        /// </summary>
        public enum EImageDuplicateAction
        {
            UseImageAlreadyInTheSystemVault,
            CreateCopy,
            Ignore,
        }
    }
}
