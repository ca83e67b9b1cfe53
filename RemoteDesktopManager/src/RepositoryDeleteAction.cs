namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What happens to a repository's sessions when it is deleted: none (the delete is cancelled),
    /// deleted with it, or transferred to another repository. The confirmation dialogs and their callers
    /// name the three choices in several ways; each name is one of the three values.
    /// </summary>
    public enum RepositoryDeleteAction
    {
        NoDeletion,
        All,
        Move,

        Cancel = NoDeletion,
        Clear = All,
        DeleteAll = All,
        DeleteSessionsOnly = All,
        DeleteThem = All,
        Connections = All,
        Transfert = Move,
        Transfer = Move,
        MoveSessions = Move,
        TransferToRepository = Move,
        TransferConnections = Move
    }
}
