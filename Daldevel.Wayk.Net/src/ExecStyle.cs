namespace Daldevel.Wayk.Net
{
    /// <summary>
    /// Each member is a distinct bit from 0x01 to 0x80, so styles can be OR-ed.
    /// </summary>
    public enum ExecStyle : uint
    {
        Run = 0x01, /* direct function call, shell not needed */
        Cmd = 0x02, /* Microsoft Windows cmdline shell */
        Shell = 0x04, /* Unix-style shell */
        Process = 0x08, /* local program execution */
        Batch = 0x10, /* Microsoft Windows batch shell */
        Powershell = 0x20, /* Microsoft Windows PowerShell */
        AppleScript = 0x40, /* Apple AppleScript */
        Siquery = 0x80, /* OSQuery query style */
    }
}
