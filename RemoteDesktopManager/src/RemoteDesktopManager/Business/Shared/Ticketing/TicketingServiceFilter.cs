namespace RemoteDesktopManager.Business.Shared.Ticketing
{
    /// <summary>
    /// A saved filter (query) of the vault's ticketing service, offered when picking a ticket.
    /// </summary>
    public class TicketingServiceFilter
    {
        public TicketingServiceFilter()
        {
        }

        public TicketingServiceFilter(string id, string name, string description)
        {
            this.ID = id;
            this.Name = name;
            this.Description = description;
        }

        public string ID { get; set; } = "";
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";

        public override string ToString() => this.Name;
    }
}
