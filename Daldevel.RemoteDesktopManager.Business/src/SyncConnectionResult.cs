namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Collects per-task sync actions from concurrent tasks; all access to the mutable state goes
/// through the lock.
/// </summary>
public class SyncConnectionResult
{
    private readonly List<SyncConnectionAction> actions = [];

    private readonly Lock locker = new Lock();
    private readonly string repositoryId;

    /// <summary>
    ///     Constructor
    /// </summary>
    /// <param name="taskCount">Number of synced instance</param>
    /// <param name="dataSourceId">Data source instance id</param>
    /// <param name="repositoryId">Repository id</param>
    public SyncConnectionResult(int taskCount, string dataSourceId, string repositoryId)
    {
        DataSourceId = dataSourceId;
        this.repositoryId = repositoryId;
        TaskCount = taskCount;
        // Every instance gets a new identifier, even when the same data source and repository are
        // given.
        ID = Guid.NewGuid();
    }

    /// <summary>
    ///     Actions available for results
    /// </summary>
    public SyncConnectionAction[] Actions { get { using Lock.Scope _ = locker.EnterScope(); return actions.ToArray(); } }
    public int CompletedTaskCount { get { using Lock.Scope _ = locker.EnterScope(); return completedTaskCount; } }

    /// <summary>
    ///     Data source instance id
    /// </summary>
    public string DataSourceId { get; private set; }

    public Guid ID { get; init; }

    /// <summary>
    ///     True is triggered manually
    /// </summary>
    public bool IsManual { get; set; }

    /// <summary>
    ///     Repository id
    /// </summary>
    public string RepositoryId => repositoryId;

    /// <summary>
    ///     Number of synced instance
    /// </summary>
    public int TaskCount { get; private set; }

    private int completedTaskCount;

    /// <summary>
    /// Counts the task as completed even when it produced no actions, so CompletedTaskCount can be
    /// compared with TaskCount.
    /// </summary>
    public void CompleteTask(SyncConnectionAction? syncActions)
    {
        using Lock.Scope _ = locker.EnterScope();
        completedTaskCount++;

        if (syncActions == null)
        {
            return;
        }
        actions.Add(syncActions);
    }
}
