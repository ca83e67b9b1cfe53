/*
 * VNC color depths; CFull is 0, so an unset field means full color, and the grey levels run 5 to
 * 7.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum VNCColorDepth
    {
        CFull = 0,
        C8Bit = 1,
        C256 = 2,
        C64 = 3,
        C8 = 4,
        C8Grey = 5,
        C4Grey = 6,
        C2Grey = 7,
    }
}
