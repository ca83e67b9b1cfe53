using System.Diagnostics;
using System.Text;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Starts a process and waits for it up to WaitForExit milliseconds; with RedirectOutput, what it writes (output
    /// and errors) is kept in Message.
    /// </summary>
    public class StartProcessHelper
    {
        private readonly ProcessStartInfo startInfo;
        private readonly StringBuilder output = new StringBuilder();

        public StartProcessHelper(ProcessStartInfo startInfo)
        {
            this.startInfo = startInfo;
        }

        public string Message
        {
            get
            {
                lock (output)
                    return output.ToString();
            }
        }

        public Process Process { get; private set; }

        public bool RedirectOutput { get; set; }

        public int WaitForExit { get; set; }

        public Process Start()
        {
            if (RedirectOutput)
            {
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
            }

            Process = new Process { StartInfo = startInfo };
            if (RedirectOutput)
            {
                DataReceivedEventHandler append = (_, e) =>
                {
                    if (e.Data == null) return;
                    lock (output)
                        output.AppendLine(e.Data);
                };
                Process.OutputDataReceived += append;
                Process.ErrorDataReceived += append;
            }

            Process.Start();
            if (RedirectOutput)
            {
                Process.BeginOutputReadLine();
                Process.BeginErrorReadLine();
            }

            if (WaitForExit > 0 && Process.WaitForExit(WaitForExit) && RedirectOutput)
                Process.WaitForExit(); // lets the output handlers finish
            return Process;
        }
    }
}
