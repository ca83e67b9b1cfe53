using System;

/// <summary>
/// Runs actions under the native gate, or directly when the gate is already held.
/// </summary>
internal static class SerializedRunner
{
    /// <summary>
    /// Re-entrant calls on the thread that already holds the gate run inline, so nested native
    /// calls never try to enter the gate a second time.
    /// </summary>
    public static void RunSerialized(Action action)
    {
        if (PdfiumAdapter.NativeGate.IsHeld)
        {
            action();
            return;
        }

        PdfiumAdapter.NativeGate.Acquire();
        try
        {
            action();
        }
        finally
        {
            PdfiumAdapter.NativeGate.Release();
        }
    }
}
