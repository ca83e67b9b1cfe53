/*
 * Launches an executable as a restartable child process and reports when that process exits. Start
 * checks that the file exists, discards any earlier ProcessTask, starts a new one and returns
 * whether it is running. Connected is read live from the current ProcessTask, so it is false
 * before Start and turns false once the process has exited. OnExited detaches itself and forwards
 * the exit to OnConnectionStatusChanged.
 */
using System;
using System.IO;

namespace Daldevel.NativeSessions;

internal class ExternalProcess
{
    private ProcessTask externalProcess;

    public ExternalProcess(string executablePath)
    {
        ExecutablePath = executablePath;
    }

    public string ExecutablePath { get; private set; }

    public ConnectionStatusChangeCallback OnConnectionStatusChanged { get; set; }

    public bool Connected => externalProcess != null && externalProcess.Running;

    public bool Start(string args)
    {
        if (!File.Exists(ExecutablePath))
        {
            throw new ArgumentException($"External process {ExecutablePath} not found");
        }

        // A new ProcessTask is built on every Start; the old instance is unsubscribed and disposed
        // first.
        if (externalProcess != null)
        {
            externalProcess.Exited -= OnExited;
            (externalProcess as IDisposable)?.Dispose();
        }

        externalProcess = new ProcessTask(ExecutablePath, args);
        // Subscribe before Start because ProcessTask.Start copies only the Exited handlers present
        // at that moment onto the Process.
        externalProcess.Exited += OnExited;
        
        try
        {
            externalProcess.Start();
        }
        catch
        {
            return false;
        }

        // False here covers both a process that exited at once and a ProcessTask.Start that
        // returned early without a Process.
        return Connected;
    }

    public void Stop()
    {
        if (Connected)
        {
            externalProcess.Stop();
        }
    }

    private void OnExited(object sender, EventArgs args)
    {
        // Detaching here means each ProcessTask reports at most one exit.
        externalProcess.Exited -= OnExited;
        OnConnectionStatusChanged?.Invoke(this, EventArgs.Empty);
    }

    internal delegate void ConnectionStatusChangeCallback(object sender, EventArgs e);

}
