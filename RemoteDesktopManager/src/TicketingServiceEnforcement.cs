namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// When a ticket from the data source's ticketing service is required: only when a service is
    /// configured (the default), never, or always; None when no service is set.
    /// </summary>
    public enum TicketingServiceEnforcement
    {
        IfConfigured,
        Never,
        TicketingServiceEnforcementMandatory,
        None,
    }
}
