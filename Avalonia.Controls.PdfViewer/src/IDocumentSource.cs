/*
 * Contract for a named source that starts and stops asynchronously and reports whether it is
 * running.
 */
#nullable enable
#pragma warning disable CS1591

using System.Runtime.CompilerServices;

interface IDocumentSource
{
    string Name { get; }

    System.Threading.Tasks.Task StartAsync();

    System.Threading.Tasks.Task StopAsync();

    bool IsRunning { get; }
}
