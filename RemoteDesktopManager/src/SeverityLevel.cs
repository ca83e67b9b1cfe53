namespace Daldevel.RemoteDesktopManager
{
    public enum SeverityLevel
    {
        Critical,
        High,
        Low,
        Medium,
        Moderate,
        Recommendation,
        Warning,
    }
}
