namespace Daldevel.RemoteDesktopManager.Managers
{
    public enum ImageEffect
    {
        None,
        Default,
        Neutral,
        Normal,
        Original,
    }
}
