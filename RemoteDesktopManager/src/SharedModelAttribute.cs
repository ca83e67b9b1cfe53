using System;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Marks an enum whose model is shared with the other clients; Includes lists the values that are.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Enum)]
    public class SharedModelAttribute : Attribute
    {
        public int[] Includes { get; set; } = new int[0];
    }
}
