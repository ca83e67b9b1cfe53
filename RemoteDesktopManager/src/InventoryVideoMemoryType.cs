/*
 * Video memory types for inventory, numbered 1 to 13 starting at Other.
 */
using Daldevel.ModelGenerator.Attributes;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Excludes lists 3, 2 and 0: VRAM, Unknown, and a value no member has, because numbering
    /// starts at Other = 1.
    /// </summary>
    [AngularModelGenerator(Excludes = new[] { 3, 2, 0 })]
    public enum InventoryVideoMemoryType
    {
        Other = 1,
        Unknown = 2,
        VRAM= 3,
        DRAM= 4,
        SRAM = 5,
        WRAM = 6,
        EDORAM = 7,
        BurstSynchronousDRAM = 8,
        PipelinedBurstSRAM = 9,
        CDRAM = 10,
        ThreeDRAM = 11,
        SDRAM = 12,
        SGRAM = 13
    }
}
