namespace Daldevel.RemoteDesktopManager
{
    public enum PropagationResolutionMode
    {
        Default,
        Custom,
    }
}
