/*
 * Enumeration of boot device choices, each pinned to an explicit integer from 0 to 14, so the
 * numbers stay fixed if entries are reordered.
 */
namespace PririLix.IronVnc.Core;

public enum IDracBootDevice
{
    Normal = 0,
    Pxe = 1,
    BiosSetup = 2,
    LocalFloppy = 3,
    LocalCdDvd = 4,
    HardDisk = 5,
    VirtualFloppy = 6,
    VirtualCdDvdIso = 7,
    LocalSdCard = 8,
    LifecycleController = 9,
    BiosBootManager = 10,
    UefiDevicePath = 11,
    UefiHttp = 12,
    VirtualNetworkFile1 = 13,
    VirtualNetworkFile2 = 14,
}
