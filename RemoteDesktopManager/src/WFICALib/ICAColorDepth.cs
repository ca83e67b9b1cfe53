/*
 * Color depth choices; each value is a distinct single bit.
 */
namespace WFICALib
{
    public enum ICAColorDepth
    {
        Color16 = 1,
        Color256 = 2,
        Color16Bit = 4,
        Color24Bit = 8
    }
}
