/*
 * Priority levels for inventory credentials, numbered from Highest 0 down to Lowest 4.
 */
using Daldevel.ModelGenerator.Attributes;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Excludes lists 3 and 2, which here are Low and Normal.
    /// </summary>
    [AngularModelGenerator(Excludes = new[] { 3, 2 })]
    public enum InventoryCredentialPriorityLevel
    {
        Highest  = 0,
        High  = 1,
        Normal  = 2,
        Low  = 3,
        Lowest  = 4
    }
}
