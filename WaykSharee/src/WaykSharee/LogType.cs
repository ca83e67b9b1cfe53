using System;

namespace WaykSharee
{
    /// <summary>
    /// Kinds of Logger messages. Flags, so a filter can hold several (LogType.Info | LogType.Warning).
    /// </summary>
    [Flags]
    public enum LogType
    {
        Message = 0x01,
        Info = 0x02,
        Debug = 0x04,
        Trace = 0x08,
        Warning = 0x10,
        Error = 0x20,
        Fatal = 0x40,
        Exception = 0x80,
        All = 0xFF,
    }
}
