/*
 * Color depths; C256 is 0, so an unset field means 256 colors.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum ScreenColor
    {
        C256 = 0,
        C15Bits = 1,
        C16Bits = 2,
        C24Bits = 3,
        C32Bits = 4,
    }

}
