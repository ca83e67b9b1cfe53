using System.Collections;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.TicketingSystems
{
    /// <summary>
    /// Represents a collection of sorting clauses for ticketing system fields.
    /// </summary>
    public class TicketingSortClauses : IEnumerable
    {
        /// <summary>
        /// Gets or sets the list of sorting clauses.
        /// </summary>
        public List<TicketingSortClause> Clauses { get; set; } = new List<TicketingSortClause>();

        /// <summary>
        /// Adds a new sorting clause to the collection.
        /// </summary>
        /// <param name="fieldName">The name of the field to sort by.</param>
        /// <param name="isAscending">Indicates whether the sort should be in ascending order. Default is true.</param>
        public void AddSortClause(string fieldName, bool isAscending = true)
        {
            // Clauses keep the order they are added in, and the same field may be added more than
            // once.
            Clauses.Add(new TicketingSortClause(fieldName, isAscending));
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public IEnumerator GetEnumerator()
        {
            // Non-generic enumeration, so items come back as object and must be cast to
            // TicketingSortClause.
            return Clauses.GetEnumerator();
        }
    }
}
