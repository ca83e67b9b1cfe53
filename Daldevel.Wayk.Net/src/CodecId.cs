/*
 * Video codecs as 16-bit ids, where zero means automatic selection.
 */
namespace Daldevel.Wayk.Net
{
    public enum CodecId : ushort
    {
        Auto = 0,

        Thor = 1,

        JPEG = 2,

        GFWX = 3
    }
}
