/*
 * Date ranges whose numbers are not in calendar order: LastWeek is 0, the unset default, and
 * Custom is 3.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum DateFilter : int
    {
        LastWeek = 0,
        Today = 1,
        Yesterday = 2,
        Custom = 3,
        LastMonth = 4,
        CurrentMonth = 5,
        Last7Days = 6,
        Last30Days = 7,
        Last31Days = 8,
        Last60Days = 9,
        Last90Days = 10
    }
}
