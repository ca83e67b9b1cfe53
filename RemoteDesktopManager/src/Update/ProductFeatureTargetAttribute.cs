using System;

namespace Daldevel.RemoteDesktopManager.Update
{
    /// <summary>
    /// Marks a type whose values are product features; Includes lists the numbers of the
    /// products the feature applies to (none: all of them).
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class ProductFeatureTargetAttribute : Attribute
    {
        public int[] Includes { get; set; }
    }
}
