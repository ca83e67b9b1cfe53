/*
 * Matching rules numbered 0 to 6; Unknown is 0, the value an unset field holds, and Never is 6.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum MatchDetectionType
    {
        Unknown = 0,
        BaseDomain = 1,
        Host = 2,
        StartsWith = 3,
        RegularExpression = 4,
        Exact = 5,
        Never = 6,
    }
}
