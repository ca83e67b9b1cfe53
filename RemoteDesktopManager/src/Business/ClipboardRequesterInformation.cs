/*
 * Holds what is known about a process that asked for the clipboard: the requesting handle, its
 * Process, name, description and a private-format flag. The command line arrives as a task and is
 * resolved on the first CommandLine read, then cached in a field that the setter also writes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ClipboardRequesterInformation
    {
        public ClipboardRequesterInformation(IntPtr requester, Process process, Task<string> commandLineTask, string description = null, bool privateFormatViolation = false)
        {
            this.Process = process;
            this.Description = description ?? string.Empty;
            // Reading ProcessName here means a null process throws in the constructor.
            this.Name = process.ProcessName;
            this.Requester = requester;
            this.PrivateFormatViolation = privateFormatViolation;
            this.commandLineTask = commandLineTask;
        }

        public string CommandLine
        {
            get
            {
                if (this.commandLineTask == null)
                {
                    return this.commandLine;
                }
                // Result blocks until the task finishes and rethrows its failure; clearing the
                // task next makes this wait happen only once.
                string result = this.commandLineTask.Result;
                this.commandLineTask = null;
#pragma warning disable CA1416
                // The result is kept only if it is non-blank and, with quotes and spaces trimmed,
                // does not name an existing file; a result such as "\"app.exe\"" that trims to an
                // existing file leaves the earlier or setter value in place.
                if (!string.IsNullOrEmpty(result) && !File.Exists(result.Trim(new char[] { '"', ' ' })))
                {
                    this.commandLine = result;
                }
#pragma warning restore CA1416
                return this.commandLine;
            }
            set
            {
                this.commandLine = value;
            }
        }

        public string CommandLineContains { get; set; }

        public string Description { get; set; }

        public int Id => this.Process?.Id ?? 0;

        public string Name { get; set; }

        public bool PrivateFormatViolation { get; private set; }

        public Process Process { get; private set; }

        public IntPtr Requester { get; private set; }

        private string commandLine;

        private Task<string> commandLineTask;
    }
}
