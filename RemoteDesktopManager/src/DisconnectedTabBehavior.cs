namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// How the tab of a session that was disconnected is marked: a text suffix, a cross image or both; None leaves it.
    /// </summary>
    public enum DisconnectedTabBehavior
    {
        None = 0,
        Message,
        Cross,
        Both,
    }
}
