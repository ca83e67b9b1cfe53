/*
 * Adapts ConnectionTreeDragDropHandlerBase to this client by supplying the hooks it declares:
 * option and policy checks, the move and parent operations, and the message dialogs. The read-only
 * flag is read through a delegate on every query, so it follows the tree's current state. Moves go
 * through GroupConnectionManager, and parenting goes through a refactoring run by ActionManager.
 */
using System;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Navigation
{
    internal sealed class ConnectionTreeDragDropHandler : ConnectionTreeDragDropHandlerBase
    {
        private readonly Func<bool> isReadOnly;

        public ConnectionTreeDragDropHandler(
            ConnectionEngine engine,
            IConnectionSource source,
            Func<bool> isReadOnly)
            : base(engine, source)
        {
            this.isReadOnly = isReadOnly;
        }

        protected override bool ConfirmOnDragAndDropMove => OptionManager.Options.ConfirmOnDragAndDropMove;
        protected override bool EnableParentUnparentDragAndDrop => OptionManager.Options.EnableParentUnparentDragAndDrop;
        /// <summary>
        /// The delegate is called on each read, so the value is never cached.
        /// </summary>
        protected override bool IsReadOnly => isReadOnly();

        /// <summary>
        /// The refactoring gets a source holding only the dragged connections, not the tree's
        /// Source. The bool from ExecuteRefactoring is passed back as this method's result.
        /// </summary>
        protected override bool ExecuteParent(
            ConnectionEngine currentEngine,
            Connection[] parentConnections,
            Connection targetParent,
            bool isCopy)
        {
            var source = new VirtualConnectionSource(parentConnections);
            return ActionManager.ExecuteRefactoring(
                currentEngine,
                source,
                new ParentConnectionRefactoring(),
                targetParent,
                parentConnections,
                isCopy);
        }

        /// <summary>
        /// All four switches must allow it: the user option, the service policy, the data source
        /// setting and the engine's security. Any one of them disables drag and drop.
        /// </summary>
        protected override bool IsDragDropSupported(ConnectionEngine engine)
        {
            return !OptionManager.Options.DisableDragAndDrop &&
                   !IServiceExtensions.Instance.Policy.DisableDragAndDrop &&
                   !engine.DataSourceSettings.DisableDragAndDrop &&
                   engine.Security.AllowDragAndDrop;
        }

        protected override bool IsParentUnparentSupported(ConnectionEngine engine)
        {
            return IServiceExtensions.Instance.IsSupported(engine);
        }

        /// <summary>
        /// Unlike ExecuteParent, a move uses the tree's own Source.
        /// </summary>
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
                isCopy);
        }

        /// <summary>
        /// currentEngine is not used by this dialog or by the two that follow.
        /// </summary>
        protected override void ShowAccessDenied(ConnectionEngine currentEngine, CanSaveResult canSaveResult)
        {
            UIManager.ShowAccessDenied(canSaveResult);
        }

        protected override void ShowCanEditResult(ConnectionEngine currentEngine, CanEditResult canEditResult)
        {
            UIService.ShowCanEditResult(canEditResult);
        }

        protected override bool ShowConfirmation(ConnectionEngine currentEngine, string message)
        {
            return UIService.ShowConfirmationMessage(message, false, MessageBoxIcon.Question);
        }

        protected override void ShowErrorMessage(string message)
        {
            UIService.ShowErrorMessage(message);
        }
    }
}
