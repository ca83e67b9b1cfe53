/*
 * Delegate that turns a string value, given the name of its property, into an object.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public delegate object FormatValueHandler(string value, string propertyName);
}
