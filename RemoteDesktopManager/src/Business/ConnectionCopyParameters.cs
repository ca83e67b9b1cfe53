using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How entries are copied to the clipboard: with their variables resolved, their sub-entries,
    /// their password history, and new IDs; DontShowAgain skips the copy options dialog.
    /// </summary>
    [Serializable]
    public class ConnectionCopyParameters
    {
        public bool ChangeID { get; set; }

        public bool DontShowAgain { get; set; }

        public bool IncludePasswordHistory { get; set; }

        public bool IncludeSubConnections { get; set; }

        public bool ResolveVariables { get; set; }

        // Read and written by the macOS editors (Client.Scaffolds models).
        public bool ResetGroupName { get; set; }
    }
}
