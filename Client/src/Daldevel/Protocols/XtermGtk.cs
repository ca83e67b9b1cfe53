namespace Daldevel.Protocols
{
    /// <summary>
    /// This library's terminal in the forms the GTK views call: the disconnection as a
    /// CompletionCode (as the macOS terminal controls give it), the broadcast group the views join
    /// (group 0, as the macOS views join), and a recording kept in memory (no file, as the macOS
    /// views start the server-side recording).
    /// </summary>
    internal static class XtermGtk
    {
        extension(Xterm terminal)
        {
            /// <summary>SUCCESS for a clean disconnection, the failure's code, else FAIL.</summary>
            public CompletionCode DisconnectionReason => terminal.DisconnectionCause == null ? CompletionCode.SUCCESS
                : terminal.DisconnectionCause is FailException ? (CompletionCode)terminal.DisconnectionCause.HResult : CompletionCode.FAIL;

            public void JoinGroup() => terminal.JoinGroup(0);

            public void RecordStart() => terminal.RecordStart(null);
        }
    }
}
