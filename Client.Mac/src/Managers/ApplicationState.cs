namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// State of the running application that outlives one window.
    /// </summary>
    public static class ApplicationState
    {
        /// <summary>
        /// Set on the first load: the registration popup may then be shown when the registration
        /// asks for it.
        /// </summary>
        public static bool ShowRegisterPopupIfNeeded { get; set; }
    }
}
