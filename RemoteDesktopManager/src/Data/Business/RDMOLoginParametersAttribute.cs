using System;

namespace Daldevel.RemoteDesktopManager.Data.Business
{
    /// <summary>
    /// Marks the class whose instance carries a login to an online data source (RDMOLoginParameters).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RDMOLoginParametersAttribute : Attribute
    {
    }
}
