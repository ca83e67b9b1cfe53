/*
 * Declares the ApplicationSource values, numbered implicitly in listing order from Default (0) to
 * Unknown (19).
 */
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum ApplicationSource
    {
        /// <summary>
        /// Default is described as Unknown, but it differs from the Unknown member, which holds 19.
        /// </summary>
        [Description("Unknown")]
        Default,
        RDM,
        PVM,
        Web,
        Agent,

        ChromeRDMExtension,
        FireFoxRDMExtension,
        IERDMExtension,
        SafariRDMExtension,

        ChromePVMExtension,
        FireFoxPVMExtension,
        IEPVMExtension,
        SafariPVMExtension,

        DPSConsole,
        WebLogin,
        Scripting,
        Powershell,
        Launcher,
        Cli,
        Unknown,
    }
}
