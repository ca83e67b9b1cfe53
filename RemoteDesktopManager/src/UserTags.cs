namespace Daldevel.RemoteDesktopManager
{
    /// <summary>The tags a Hub sets on a user; SystemTags holds the system's flags as bits.</summary>
    public class UserTags
    {
        public int SystemTags { get; set; }
    }
}
