/*
 * Quality modes; Default 0 is kept apart from Low, Medium and High, 1 to 3.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum WaykQualityMode
    {
        Default = 0,
        Low = 1,
        Medium = 2,
        High = 3,
    }
}
