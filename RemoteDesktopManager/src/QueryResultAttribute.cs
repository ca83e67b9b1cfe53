using System;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Marks a class filled from a query's rows; Includes names the nested properties read too.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class QueryResultAttribute : Attribute
    {
        public string[] Includes { get; set; } = Array.Empty<string>();
    }
}
