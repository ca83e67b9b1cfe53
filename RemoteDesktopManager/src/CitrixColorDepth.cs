/*
 * Citrix color depth settings, numbered implicitly from Color16 (0) to Screen16MillionColors (7).
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum CitrixColorDepth
    {
        Color16,
        Color256,
        Color16Bit,
        Color24Bit,
        Screen16Colors,
        Screen256Colors,
        ScreenHighColor65K,
        Screen16MillionColors,
    }
}
