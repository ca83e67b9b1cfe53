using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers
{
    /// <summary>
    /// Host services the synchronizer of exported entry files adds: reading a file and checking its IDs.
    /// </summary>
    public interface IRDMSynchronizerExecutionContext : ISynchronizerExecutionContext
    {
        /// <summary>The entries of an export file, decrypted with the password when it has one.</summary>
        IEnumerable<Connection> ReadConnectionsFromRDMFile(string fileName, string password);

        /// <summary>False when an ID already stands in another vault, so the entries can't be moved here.</summary>
        bool PreValidateImportedIDsForMoveVaultViolations(List<Guid> connectionIds);
    }
}
