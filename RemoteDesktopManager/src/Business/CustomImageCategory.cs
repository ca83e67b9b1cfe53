/*
 * Four custom image categories, where Icon, not Default, is the zero value.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public enum CustomImageCategory
    {
        Icon,
        Session,
        DataEntry,
        Default,
    }
}
