namespace Daldevel.RemoteDesktopManager.Business.TicketingSystems
{
    /// <summary>
    /// Represents a single sorting clause for a ticketing system field.
    /// </summary>
    public class TicketingSortClause
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TicketingSortClause"/> class.
        /// </summary>
        /// <param name="fieldName">The name of the field to sort by.</param>
        /// <param name="isAscending">Indicates whether the sort should be in ascending order. Default is true.</param>
        public TicketingSortClause(string fieldName, bool isAscending = true)
        {
            // Stores the field name as given; no check is made that the field exists in the
            // ticketing system.
            FieldName = fieldName;
            IsAscending = isAscending;
        }

        /// <summary>
        /// Gets or sets the name of the field to sort by.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the sort is in ascending order.
        /// </summary>
        public bool IsAscending { get; set; }
    }
}
