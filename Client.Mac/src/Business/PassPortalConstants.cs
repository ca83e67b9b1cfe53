namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Pass Portal values the pickers use.
    /// </summary>
    public static class PassPortalConstants
    {
        /// <summary>
        /// The folder ID of the passwords filed under the client itself: PassPortalHelper gives those
        /// an empty folder ID.
        /// </summary>
        public const string ALL_PASSWORD = "";
    }
}
