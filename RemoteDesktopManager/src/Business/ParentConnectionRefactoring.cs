/*
 * Makes the selected entries children of a parent entry, chosen either in a dialog (DoExecute) or
 * as a drag-and-drop target (DoExecuteFromDragAndDrop). Both paths run the same checks in the same
 * order: edit rights on the children, edit rights on the parent, then move permission. Any failure
 * shows a message and returns false. After that each child gets a WriteOwner role override,
 * ActionManager.ParentConnections links them, the children are marked as edited, and the first one
 * is marked for selection. The drag path passes false for parent credentials and inherited VPN,
 * while the dialog path uses the user's choices.
 */
using System.Linq;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ParentConnectionRefactoring : RefactoringAction
    {
        public ParentConnectionRefactoring()
        {
            Name = "ParentConnection";
            Category = BatchActionCategory.General;
            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.RefactorParent, ImagePaletteType.IconUI);
            SmallImage = ImageResources.GetSvgSmallImage(SvgNames.RefactorParent, ImagePaletteType.IconUI);
            Text = UIResources.lblParentConnection;
            TextRibbon = UIResources.lblParent;
        }

        public bool DoExecuteFromDragAndDrop(Connection[] connections, Connection targetParent)
        {
            Reset();

            if(ArrayUtils.IsNullOrEmpty(connections))
                return false;

            if (targetParent == null)
                return false;

            // The engine is resolved from the whole set of children, and a denial is shown to the
            // user before returning.
            CanEditResult canEditResult = EngineCurrencyManager.EngineOrDefault(connections).Security.CanEdit(connections);
            if (!canEditResult.Result)
            {
                UIService.ShowCanEditResult(canEditResult);
                return false;
            }

            // The target parent is checked through its own engine, wrapped in a one-element array.
            var canEditTargetParent = EngineCurrencyManager.EngineOrDefault(targetParent).Security.CanEdit(new[] { targetParent });
            if (!canEditTargetParent.Result)
            {
                UIService.ShowCanEditResult(canEditTargetParent);
                return false;
            }

            if (!EngineCurrencyManager.EngineOrDefault(connections).Role.CanMove(connections))
            {
                UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                return false;
            }

            foreach(Connection conn in connections)
            {
                // The override is set on each child only after all three checks pass, right before
                // the reparenting call.
                conn.Security.RoleOverride = SecurityRoleOverride.WriteOwner;
            }
            
            ActionManager.ParentConnections(targetParent, connections, useParentCredentials: false, useInheritedVPN: false);
            MarkAsEdited(connections);
            // Only the first child is marked for selection.
            MarkAsToSelect(connections.FirstOrDefault());

            return true;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            if (states == null || states.IsGroupSelected || states.IsRootSelected)
                return false;

            if (!states.IsSubConnectionable)
                return false;

            var engine = EngineCurrencyManager.EngineOrDefault(states.Connection);

            // Beyond the selection checks, visibility needs admin or vault-owner rights, or a
            // private engine; the engine comes from states.Connection.
            return engine.IsAdminOrVaultOwner || engine.IsPrivate;
        }

        protected override bool DoExecute(Connection[] connections, ConnectionEngine engine = null)
        {
            Reset();

            if (ArrayUtils.IsNullOrEmpty(connections))
                return false;

            // The dialog runs before the permission checks, so a parent can be picked even when
            // the move is later denied.
            Connection parentConnection = GetParentConnection(connections, out var useParentCredentials, out var useInheritedVPN);
            if (parentConnection == null)
                return false;

            CanEditResult canEditResult = EngineCurrencyManager.EngineOrDefault(connections).Security.CanEdit(connections);
            if (!canEditResult.Result)
            {
                UIService.ShowCanEditResult(canEditResult);
                return false;
            }

            var canEditParentConnectionResult = EngineCurrencyManager.EngineOrDefault(parentConnection).Security.CanEdit(new[] { parentConnection });
            if (!canEditParentConnectionResult.Result)
            {
                UIService.ShowCanEditResult(canEditParentConnectionResult);
                return false;
            }

            if (!EngineCurrencyManager.EngineOrDefault(connections).Role.CanMove(connections))
            {
                UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                return false;
            }

            foreach (var connection in connections)
            {
                connection.Security.RoleOverride = SecurityRoleOverride.WriteOwner;
            }
            
            ActionManager.ParentConnections(parentConnection, connections, useParentCredentials, useInheritedVPN);
            MarkAsEdited(connections);

            MarkAsToSelect(connections.FirstOrDefault());
            return true;
        }


        /// <summary>
        /// Both out flags start false so they are defined when the dialog is cancelled.
        /// </summary>
        private Connection GetParentConnection(Connection[] selectedConnections, out bool useParentCredentials, out bool useInheritedVPN)
        {
            useParentCredentials = false;
            useInheritedVPN = false;

            // AvailableParents builds the candidate list from the selection.
            IRefactoringSelectParentResult result = UIService.ShowRefactoringSelectConnectionForParent(AvailableParents(selectedConnections));
            if (result.Canceled)
                return null;

            useParentCredentials = result.UseParentCredentials;
            useInheritedVPN = result.UseInheritedVPN;
            // The parent is looked up again by ID in the data-source engine instead of using the
            // dialog's object. A null here, or a cancel, makes DoExecute return false.
            return EngineCurrencyManager.DataSourceEngine.FindConnection(result.NewParent.ID);
        }
    }
}
