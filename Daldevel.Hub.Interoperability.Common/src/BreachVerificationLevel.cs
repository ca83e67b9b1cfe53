/*
 * Levels rise from None (0) through Warning (1) to Error (2).
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum BreachVerificationLevel : int
    {
        None = 0,
        Warning = 1,
        Error = 2
    }
}
