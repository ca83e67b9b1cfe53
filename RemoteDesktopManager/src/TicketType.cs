namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kind of a support ticket, chosen in the support message form; NoType until one is chosen.
    /// </summary>
    public enum TicketType
    {
        NoType,
    }
}
