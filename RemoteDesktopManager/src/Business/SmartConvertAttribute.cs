using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Marks a settings class whose values are converted when the entry changes kind.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SmartConvertAttribute : Attribute
    {
    }
}
