/*
 * Starts one external program with fixed arguments and exposes whether it is still running. Start
 * also turns on exit events for the process. Stop kills the process only while it runs. Dispose
 * stops the process, then releases the Process object and forgets it.
 */
using System;
using System.Diagnostics;

namespace Daldevel.NativeSessions;

public class ProcessTask : IDisposable
{
    private readonly string arguments;

    private readonly string filename;

    private int procId;

    private Process process;

    public ProcessTask(string filename, string arguments = null)
    {
        this.filename = filename;
        this.arguments = arguments ?? string.Empty;
    }

    public event EventHandler Exited;

    public bool Running => process != null && !process.HasExited;

    public void Start()
    {
        process = Process.Start(new ProcessStartInfo(filename, arguments));

        if (process == null) 
        {
            return;
        }

        process.EnableRaisingEvents = true;
        // This adds the handlers subscribed so far; handlers added after Start are never attached.
        process.Exited += Exited;
        procId = process.Id;
    }

    public void Stop()
    {
        if (Running)
        {
            process.Kill();
        }
    }

    public void Dispose()
    {
        Stop();

        if (process == null) 
        {
            return;
        }

        process.Dispose();
        process = null;
    }
}
