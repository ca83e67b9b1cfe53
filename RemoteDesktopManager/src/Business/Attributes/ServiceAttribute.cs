using System;

namespace Daldevel.RemoteDesktopManager.Business.Attributes
{
    /// <summary>
    /// Marks an entity that the data source's web service exchanges; Includes lists the indexes of the extra parts
    /// that go with it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public int[] Includes { get; set; } = Array.Empty<int>();
    }
}
