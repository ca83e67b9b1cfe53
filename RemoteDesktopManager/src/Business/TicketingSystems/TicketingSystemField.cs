/*
 * Describes one field a ticketing system offers: its internal name, the name shown to users, and
 * whether it is included by default, can be sorted on, or is an index field. Unless given, all
 * three flags are false.
 */
namespace Daldevel.RemoteDesktopManager.Business.TicketingSystems
{
    /// <summary>
    /// Represents a ticketing system field.
    /// </summary>
    public class TicketingSystemField
    {
        public TicketingSystemField(string name, string displayName, bool isIncludedDefault = false, bool isSortField = false,
            bool isIndexField = false)
        {
            this.DisplayName = displayName;
            this.isIncludedDefault = isIncludedDefault;
            this.isIndexField = isIndexField;
            this.isSortField = isSortField;
            this.Name = name;
        }

        public string DisplayName { get; set; }
        public bool isIncludedDefault { get; set; }
        public bool isIndexField { get; set; }
        public bool isSortField { get; set; }
        public string Name { get; set; }
    }
}
