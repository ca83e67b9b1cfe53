/*
 * Inventory hardware categories numbered 0 to 4.
 */
using Daldevel.ModelGenerator.Attributes;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Excludes lists 3, 2 and 0, which are PointingDevice, Keyboard and Unkwnown.
    /// </summary>
    [AngularModelGenerator(Excludes = new[] { 3, 2, 0 })]
    public enum InventoryHardwareTypes
    {
        Unkwnown = 0,
        CDRom = 1,
        Keyboard = 2,
        PointingDevice = 3,
        SimpleDevice = 4
    }
}
