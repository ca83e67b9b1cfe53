/*
 * Languages for the code editor, numbered from Default (0) to CSS (6); each named member carries a
 * Description with its spelling.
 */
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    public enum CodeEditorLanguage
    {
        [Description("Default")]
        Default,
        [Description("PowerShell")]
        PowerShell,
        [Description("SQL")]
        SQL,
        [Description("Ini")]
        Ini,
        [Description("Batch")]
        Batch,
        [Description("VBScript")]
        VBScript,
        [Description("CSS")]
        CSS,
        /// <summary>
        /// Powershell reuses the value of PowerShell, 1, and has no Description of its own.
        /// </summary>
        Powershell = PowerShell,
    }
}
