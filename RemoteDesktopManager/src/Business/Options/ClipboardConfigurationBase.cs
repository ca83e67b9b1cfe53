/*
 * A clipboard rule: a process-name pattern and an optional command-line pattern, each with its own
 * comparison method, plus an enabled flag and a description, all saved as XML. Matches first
 * requires a process and an enabled rule, then tests the process name, and only then, if a
 * command-line pattern is set, reads the command-line task. The two Display properties turn each
 * pattern into list text. They join the localized comparison name in lower case with the quoted
 * pattern.
 */
namespace Daldevel.RemoteDesktopManager.Business.Options
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using System.Xml.Serialization;

    using Daldevel.RemoteDesktopManager.Managers;

    [System.Xml.Serialization.XmlSerializerAssembly("Core.XmlSerializers")]
    [Serializable]
    public class ClipboardConfigurationBase
    {
        [DefaultValue(CompareMethod.Equal)]
        public CompareMethod CommandLineCompare { get; set; }

        public string CommandLineDisplay
        {
            get
            {
                if (!string.IsNullOrEmpty(this.CommandLine))
                {
                    // For example, with pattern -x this gives the lowered localized text for
                    // CommandLineCompare, a space, then "-x". An empty pattern gives an empty
                    // string.
                    return LocalizationManager.GetEnumText(this.CommandLineCompare).ToLower() + " \"" + this.CommandLine + "\"";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The initializer matches DefaultValue. A value left out of the XML therefore reads back
        /// as empty rather than null.
        /// </summary>
        [DefaultValue("")]
        public string CommandLine { get; set; } = string.Empty;

        [DefaultValue("")]
        public string Description { get; set; } = string.Empty;

        [DefaultValue(true)]
        public bool Enabled { get; set; } = true;

        [DefaultValue(CompareMethod.Equal)]
        public CompareMethod ProcessNameCompare { get; set; }

        public string ProcessNameDisplay
        {
            get
            {
                if (!string.IsNullOrEmpty(this.ProcessName))
                {
                    return LocalizationManager.GetEnumText(this.ProcessNameCompare).ToLower() + " \"" + this.ProcessName + "\"";
                }
                return string.Empty;
            }
        }

        [DefaultValue("")]
        public string ProcessName { get; set; } = string.Empty;

        /// <summary>
        /// XmlAnyElement keeps XML elements this class does not know, so they survive a load and
        /// save.
        /// </summary>
        [XmlAnyElement]
        public System.Xml.XmlElement[] UnknownProperties { get; set; }

        public bool Matches(Process process, Task<string> commandLine)
        {
            if (process == null)
            {
                return false;
            }

            if (!this.Enabled)
            {
                return false;
            }

            if (!CompareValues(this.ProcessNameCompare, process.ProcessName, this.ProcessName))
            {
                return false;
            }

            // An empty command-line pattern means the name match alone decides. The task is then
            // never read.
            if (string.IsNullOrEmpty(this.CommandLine))
            {
                return true;
            }
            // Result blocks until the command-line task finishes, so commandLine must not be null
            // whenever a pattern is set.
            return CompareValues(this.CommandLineCompare, commandLine.Result, this.CommandLine);
        }

        /// <summary>
        /// The first string is the actual value and the second is the pattern. Case is ignored
        /// under the current culture, and an unlisted CompareMethod returns false.
        /// </summary>
        private static bool CompareValues(CompareMethod compareMethod, string processProcessName, string processName)
        {
            switch (compareMethod)
            {
                case CompareMethod.Equal:
                    // For example, process notepad against pattern Notepad is true here, and
                    // BeginWith with pattern note would also be true.
                    return processProcessName.Equals(processName, StringComparison.CurrentCultureIgnoreCase);
                case CompareMethod.Contain:
                    return processProcessName.Contains(processName, StringComparison.CurrentCultureIgnoreCase);
                case CompareMethod.BeginWith:
                    return processProcessName.StartsWith(processName, StringComparison.CurrentCultureIgnoreCase);
                case CompareMethod.EndWith:
                    return processProcessName.EndsWith(processName, StringComparison.CurrentCultureIgnoreCase);
            }

            return false;
        }
    }
}
