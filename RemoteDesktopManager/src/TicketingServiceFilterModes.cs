namespace Daldevel.RemoteDesktopManager
{
    public enum TicketingServiceFilterModes
    {
        Default,
        All,
        Change,
        ChangeRequest,
        Incident,
        Incidents,
        Problem,
        Problems,
    }
}
