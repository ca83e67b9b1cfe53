namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Whether a ticket must be picked from the data source's ticketing service.
    /// </summary>
    public enum TicketingServiceEnforcement
    {
        None,
        Never,
        TicketingServiceEnforcementMandatory
    }
}
