/*
 * Adapts the shared connection-tree drag-and-drop logic to this client by supplying the base
 * class's hooks from user options, policy, data source settings, engine security and the UI
 * services. Drop does not handle a drop inline; it queues the inherited DropCore through the
 * service's BeginInvoke. Moves of connections and groups go to GroupConnectionManager, and
 * parenting goes through ActionManager with a ParentConnectionRefactoring.
 */
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager;

internal sealed class ConnectionTreeDragDropHandler : ConnectionTreeDragDropHandlerBase
{
    /// <summary>
    /// Called on every IsReadOnly read, so the answer follows the owner's current state rather than
    /// its state at construction.
    /// </summary>
    private readonly Func<bool> isReadOnly;

    public ConnectionTreeDragDropHandler(ConnectionEngine engine, IConnectionSource source, Func<bool> isReadOnly)
        : base(engine, source)
    {
        this.isReadOnly = isReadOnly;
    }

    protected override bool ConfirmOnDragAndDropMove => OptionManager.Options.ConfirmOnDragAndDropMove;

    protected override bool EnableParentUnparentDragAndDrop => OptionManager.Options.EnableParentUnparentDragAndDrop;

    protected override bool IsReadOnly => isReadOnly();

    public override void Drop(ConnectionTreeDragDropContext context)
    {
        // DropCore runs later through BeginInvoke, with the context captured by the lambda; the
        // two flags are passed as given.
        IServiceExtensions.Instance.BeginInvoke(() => DropCore(context), true, false);
    }

    protected override bool ExecuteParent(
        ConnectionEngine currentEngine,
        Connection[] parentConnections,
        Connection targetParent,
        bool isCopy)
    {
        // The refactoring's source holds only the dragged parent connections, not the handler's
        // full Source.
        var source = new VirtualConnectionSource(parentConnections);
        return ActionManager.ExecuteRefactoring(
            currentEngine,
            source,
            new ParentConnectionRefactoring(),
            targetParent,
            parentConnections,
            isCopy);
    }

    protected override bool IsDragDropSupported(ConnectionEngine engine)
    {
        // Drag-and-drop is turned off by any one of the three disable flags, or by a security
        // setting that denies it.
        return !OptionManager.Options.DisableDragAndDrop
            && !IServiceExtensions.Instance.Policy.DisableDragAndDrop
            && !engine.DataSourceSettings.DisableDragAndDrop
            && engine.Security.AllowDragAndDrop;
    }

    protected override bool IsParentUnparentSupported(ConnectionEngine engine)
    {
        return IServiceExtensions.Instance.IsSupported(engine);
    }

    protected override void MoveConnections(
        ConnectionEngine currentEngine,
        string targetGroup,
        Connection[] connections,
        string[] groups,
        bool isCopy)
    {
        GroupConnectionManager.MoveConnections(
            currentEngine,
            Source,
            targetGroup,
            connections,
            groups,
            isCopy,
            null,
            true);
    }

    protected override void ShowAccessDenied(ConnectionEngine currentEngine, CanSaveResult canSaveResult)
    {
        UIManager.ShowAccessDenied(canSaveResult);
    }

    protected override void ShowCanEditResult(ConnectionEngine currentEngine, CanEditResult canEditResult)
    {
        // canEditResult is not inspected, so every edit failure shows the same access-denied text.
        UIManager.ShowErrorMessage(Properties.MsgResources.ShowAccessDenied);
    }

    protected override bool ShowConfirmation(ConnectionEngine currentEngine, string message)
    {
        return Kernel.UIService.ShowConfirmationMessage(message, false);
    }

    protected override void ShowErrorMessage(string message)
    {
        Kernel.UIService.ShowErrorMessage(message);
    }
}
