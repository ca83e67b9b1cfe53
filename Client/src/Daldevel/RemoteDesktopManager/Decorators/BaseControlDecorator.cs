/*
 * Empty NSObject subclass used as the shared element type of the decorator list.
 */
namespace Daldevel.RemoteDesktopManager.Decorators
{
    using Foundation;

    public class BaseControlDecorator : NSObject
    {
    }
}
