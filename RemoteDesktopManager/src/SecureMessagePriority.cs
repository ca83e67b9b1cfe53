namespace Daldevel.RemoteDesktopManager
{
    public enum SecureMessagePriority
    {
        None,
        Normal,
        High,
        Onboarding,
    }
}
