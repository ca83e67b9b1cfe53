/*
 * Declares the AddOnType kinds, numbered from Unknown at 0 to CoreAddOn at 8.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum AddOnType
    {
        Unknown,
        SessionAddOn,
        VpnAddOn,
        ImportAddOn,
        SessionToolAddOn,
        ApplicationToolAddOn,
        SessionDataSourceAddOn,
        DataEntryAddOn,
        CoreAddOn
    }
}
