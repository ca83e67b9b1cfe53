namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Whether several users may check out an entry at once (Default takes the root's choice).
    /// </summary>
    public enum MultipleCheckoutsMode
    {
        Default,
        Off,
        On,
    }
}
