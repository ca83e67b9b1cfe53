namespace Daldevel.RemoteDesktopManager.Business
{
    public enum PamCheckoutMode
    {
        Default,
        Never,
    }
}
