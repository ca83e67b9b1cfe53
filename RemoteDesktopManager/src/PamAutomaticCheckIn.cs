namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Whether a PAM account used by an entry is checked in when its session closes: ask (the
    /// default), never or always.
    /// </summary>
    public enum PamAutomaticCheckIn
    {
        Prompt,
        Never,
        Always,
    }
}
