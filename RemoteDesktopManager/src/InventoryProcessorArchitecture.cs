/*
 * Processor architecture codes; values 4, 7 and 8 have no member.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum InventoryProcessorArchitecture
    {
        x86 = 0,
        MIPS = 1,
        Alpha= 2,
        PowerPC = 3,
        ARM = 5,
        ia64 = 6,
        x64 = 9
    }
}
