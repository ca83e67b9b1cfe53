namespace Daldevel.RemoteDesktopManager
{
    public enum PamCheckoutMode
    {
        Default,
        Never,
    }
}
