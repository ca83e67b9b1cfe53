/*
 * Kinds of inventory log events; Unknown is 0 and each later member counts up by one, so
 * ProcessorChanged is 11 and inserting a member before the end shifts every later value.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum InventoryLogTypes
    {
        Unknown = 0,
        CMIConnectionRefused,
        NewLocalUser,
        HostnameNotFound,
        NewComputer,
        NewSoftware,
        SoftwareChanged,
        OperatingSystemChanged,
        MotherboardChanged,
        NewService,
        ServiceChanged,
        ProcessorChanged,
    }
}
