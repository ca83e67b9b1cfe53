/*
 * Describes a quick script: what to run, its arguments and working directory, how it is launched,
 * and which kind of message it is.
 */
using System.ComponentModel;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Obfuscation]
    public class QuickScriptMessage
    {
        /// <summary>
        /// Strings start empty rather than null and Type starts at Run, so a new instance matches
        /// every DefaultValue attribute below; serializers and designers read those attributes to
        /// tell which values are defaults.
        /// </summary>
        public QuickScriptMessage() : base()
        {
            this.Arguments = string.Empty;
            this.CommandLine = string.Empty;
            this.WorkingDirectory = string.Empty;
            this.Type = QuickScriptMessageType.Run;
        }

        [DefaultValue("")]
        public string Arguments { get; set; }

        [DefaultValue("")]
        public string CommandLine { get; set; }

        [DefaultValue(false)]
        public bool KeepOpen { get; set; }

        [DefaultValue(false)]
        public bool NoProfile { get; set; }

        [DefaultValue(false)]
        public bool RunAsAdministrator { get; set; }
        
        [DefaultValue(QuickScriptMessageType.Run)]
        public QuickScriptMessageType Type { get; set; }

        [DefaultValue(false)]
        public bool UseDefaultWorkingDirectory { get; set; }

        [DefaultValue("")]
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Run is listed first, so it is the zero value and the default for an uninitialised field.
        /// </summary>
        public enum QuickScriptMessageType
        {
            Run,
            CommandLine,
            PowerShell,
            Message
        }
    }
}
