namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Names of the action-bar images (the names the templates view loads).
    /// </summary>
    public static class MacImageResource
    {
        public const string Edit = "edit";
        public const string Delete = "delete";
    }
}
