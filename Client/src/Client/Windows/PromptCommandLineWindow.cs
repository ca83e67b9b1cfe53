using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows
{
    /// <summary>
    /// A window that let the user insert a command line that can be executed.
    /// </summary>
    public class PromptCommandLineWindow : BaseInputWindow
    {
        /// <summary>
        /// Create the window that lets the user insert a command line that can be executed.
        /// </summary>
        /// <param name="defaultCommandLine">Specify what text would be foudn by default in the window's input field.</param>
        public PromptCommandLineWindow(string defaultCommandLine = "") : base(ImageResources.RibbonCommandLineLarge, UIResources.lblCommandLine, UIResources.lblRun)
        {
            // The base input window owns the entry; this only seeds its text, which CommandLine
            // later reads back as it stands.
            this.Value = defaultCommandLine;
        }

        /// <summary>
        /// The command line entered by the user.
        /// </summary>
        public string CommandLine
        {
            get
            {
                return this.Value;
            }
        }
    }
}
