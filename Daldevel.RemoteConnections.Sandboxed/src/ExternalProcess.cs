/*
 * Runs an executable as a child process through a Task object and reports when that process exits.
 * Start checks that the file exists, launches it and subscribes to its exit. Connected is true
 * while that process object reports it is running. On exit, OnExited unsubscribes and invokes
 * OnConnectionStatusChanged, which the owner assigns before calling Start.
 */
namespace Daldevel.RemoteConnections
{
    using System;
    using System.IO;

    internal class ExternalProcess
    {
        private Task externalProcess;

        public ExternalProcess(string executablePath)
        {
            this.ExecutablePath = executablePath;
        }

        internal delegate void ConnectionStatusChangeCallback(object sender, EventArgs e);

        public bool Connected
        {
            get
            {
                return this.externalProcess != null && this.externalProcess.Running;
            }
        }

        public string ExecutablePath { get; private set; }

        public ConnectionStatusChangeCallback OnConnectionStatusChanged { get; set; }

        /// <summary>
        /// A missing executable throws ArgumentException, while a launch that throws returns false
        /// with processID -1. Otherwise it returns the current Connected value, so a child that has
        /// already stopped yields false.
        /// </summary>
        public bool Start(string[] args, out int processID)
        {
            if (!File.Exists(this.ExecutablePath))
            {
                throw new ArgumentException(string.Format("External process {0} not found", this.ExecutablePath));
            }

            this.externalProcess = new Task(this.ExecutablePath, args);

            try
            {
                processID = this.externalProcess.Start(false);
            }
            catch
            {
                processID = -1;
                return false;
            }

            // Subscribed only after the launch has succeeded.
            this.externalProcess.Exited += OnExited;

            return this.Connected;
        }

        public void Stop()
        {
            if (this.Connected)
            {
                this.externalProcess.Stop();
            }
        }

        private void OnExited(object sender)
        {
            // Unhooking first means this handler runs at most once for the current process object.
            this.externalProcess.Exited -= OnExited;

            if (this.OnConnectionStatusChanged != null)
            {
                this.OnConnectionStatusChanged(this, EventArgs.Empty);
            }
        }
    }
}
