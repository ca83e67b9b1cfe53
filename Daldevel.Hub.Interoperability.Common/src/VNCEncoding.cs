/*
 * VNC encodings with fixed numbers 0 to 19, so stored settings keep their meaning if members are
 * reordered.
 */
using Daldevel.Hub.Interoperability.Common.Attributes;

namespace Daldevel.Hub.Interoperability.Common
{
    [AngularModelGenerator]
    public enum VNCEncoding
    {
        /// <summary>
        /// Default 0 is a separate value from Auto 1; an unset field holds Default.
        /// </summary>
        Default = 0,
        Auto = 1,
        CoRRE = 2,
        Hextile = 3,
        Raw = 4,
        RRE = 5,
        Tight = 6,
        Ultra = 7,
        Zlib = 8,
        ZlibHEX = 9,
        ZlibHalftone = 10,
        Zlib16Gray = 11,
        ZlibThousands = 12,
        Zrle = 13,
        TRLE = 14,
        CopyRect = 15,
        /// <summary>
        /// The three TightQuality members take 16 to 18.
        /// </summary>
        TightQuality0 = 16,
        TightQuality1 = 17,
        TightQuality9 = 18,
        Hexagon = 19,
    }
}
