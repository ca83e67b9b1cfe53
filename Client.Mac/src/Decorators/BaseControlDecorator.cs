/*
 * Empty Foundation.NSObject subclass with no members of its own.
 */
namespace Daldevel.RemoteDesktopManager.Decorators
{
    public class BaseControlDecorator : Foundation.NSObject
    {
    }
}
