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
    /// When a ticket from the data source's ticketing service is required: only when a service is
    /// configured (the default), never, or always; None when no service is set.
        IfConfigured,
        TicketingServiceEnforcementMandatory,
