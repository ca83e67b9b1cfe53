using System.Security.Permissions;

namespace Core
{
    /// <summary>
    /// IMsTscSecuredSettings interface
    /// </summary>
    public interface IMsTscSecuredSettings
    {
        /// <summary>
        /// Gets or sets a string containing the program to be started at the beginning of a RDP session.
        /// </summary>
        string StartProgram { get; set; }
        /// <summary>
        /// Gets or sets a string containing the work directory of the start program.
        /// </summary>
        string WorkDir { get; set; }
        /// <summary>
        /// Gets or sets the fullscreen mode when using it remotely.
        /// 0 for normal mode and 1 for full-screen mode.
        /// </summary>
        int FullScreen { get; set; }
    }
}
