namespace Daldevel.RemoteDesktopManager
{
    public enum SessionCachingType
    {
        None,
        ActiveConnections,
        BrokeredPassword,
        Intelligent,
        IntelligentCache,
        Internal,
        LeaveSessionOpen,
        NoCache,
        Nothing,
        SessionOnly,
        UseHostPolicy,
        User,
        WithExpirationCheck,
    }
}
