/*
 * Screen sizing choices numbered 0 to 4; None is 4, not 0, which is Default.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum RDPScreenSizingMode
    {
        Default = 0,
        AutoScale = 1,
        FitToWindow = 2,
        Server = 3,
        None = 4
    }
}
