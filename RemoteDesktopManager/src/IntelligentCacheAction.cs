/*
 * Cache actions in order, from AddUpdate = 0 to Disable = 9. The enum carries the
 * ProductFeatureTarget attribute.
 */
using Daldevel.RemoteDesktopManager.Update;

namespace Daldevel.RemoteDesktopManager
{
    [ProductFeatureTarget]
    public enum IntelligentCacheAction
    {
        AddUpdate,
        Delete,
        None,
        Normal,
        Remove,
        Ignore,
        Force,
        Reset,
        Null,
        Disable,
    }
}
