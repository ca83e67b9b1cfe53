namespace Daldevel.RemoteDesktopManager
{
    public enum PamCheckInAction
    {
        ResetPassword,
        TerminateSessions,
    }
}
