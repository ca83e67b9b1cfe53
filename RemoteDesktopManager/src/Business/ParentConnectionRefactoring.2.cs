/*
 * Refactoring action that moves one or more connections under a new parent connection, taken
 * either from a drag-and-drop target or from a parent chosen in a dialog. Both paths run the same
 * checks in order: Reset, non-empty input and a parent, edit rights on the sources, edit rights on
 * the parent, then the move role. Only when all pass are the connections given a custom role
 * override, reparented through ActionManager.ParentConnections, marked edited, and the first one
 * marked for selection. Any failure returns false, with a message for the permission and role
 * failures.
 */
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using UI = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ParentConnectionRefactoring : RefactoringAction
    {
        public ParentConnectionRefactoring()
        {
            base.Name = "ParentConnection";
            Category = BatchActionCategory.Global;
            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.RefactorParent, ImagePaletteType.DefaultColorUserSelection);
            SmallImage = ImageResources.GetSvgSmallImage(SvgNames.RefactorParent, ImagePaletteType.DefaultColorUserSelection);
            Text = UIResources.lblParentConnection;
            TextRibbon = UIResources.lblParent;
        }

        /// <summary>
        /// On the drag-and-drop path the caller supplies the target, so no dialog is shown, and
        /// both parent credentials and inherited VPN are passed as false.
        /// </summary>
        public bool DoExecuteFromDragAndDrop(Connection[] connections, Connection targetParent)
        {
            Reset();

            if (connections.IsNullOrEmpty())
            {
                return false;
            }

            if (targetParent == null)
            {
                return false;
            }

            // Edit rights are checked on all sources together, then separately on the target, so a
            // failure on either side shows that side's own result.
            var sourceSecurityResult = EngineCurrencyManager.EngineOrDefault(connections).Security.CanEdit(connections);
            if (!sourceSecurityResult.Result)
            {
                UI.ShowCanEditResult(sourceSecurityResult);
                return false;
            }

            var targetSecurityResult = EngineCurrencyManager.EngineOrDefault(targetParent).Security.CanEdit(new[] { targetParent });
            if (!targetSecurityResult.Result)
            {
                UI.ShowCanEditResult(targetSecurityResult);
                return false;
            }


            if (!EngineCurrencyManager.EngineOrDefault(connections).Role.CanMove(connections))
            {
                UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                return false;
            }

            foreach (var connection in connections)
            {
                // This is set on every moved connection, and only after every check has passed.
                connection.Security.RoleOverride = SecurityRoleOverride.SetCustom;
            }
            ActionManager.ParentConnections(targetParent, connections, false, false);
            MarkAsEdited(connections);
            MarkAsToSelect(connections.FirstOrDefault());
            return true;
        }
        
        public override bool IsVisible(ConnectionControlStates states)
        {
            // The action is hidden when states is null, or when a group or the root is selected.
            if (states == null || states.IsGroupSelected || states.IsRootSelected)
            {
                return false;
            }
            // It is also hidden when the selection cannot take a parent connection.
            if (!states.IsSubConnectionable)
            {
                return false;
            }
            var connectionEngine = EngineCurrencyManager.EngineOrDefault(states.Connection);
            // Only admins or vault owners of the connection's engine, or a private engine, see the
            // action.
            return connectionEngine.IsAdminOrVaultOwner || connectionEngine.IsPrivate;
        }
        
        protected override bool DoExecute(Connection[] connections)
        {
            Reset();

            if (connections.IsNullOrEmpty())
            {
                return false;
            }

            // Unlike the drag-and-drop path, the parent and both inheritance flags come from the
            // user's dialog choice. A null parent, including after a cancelled dialog, returns
            // false.
            var parent = GetParentConnection(connections, out var useParentCredentials, out var useInheritedVpn);
            if (parent == null)
            {
                return false;
            }

            var sourceSecurityResult = EngineCurrencyManager.EngineOrDefault(connections).Security.CanEdit(connections);
            if (!sourceSecurityResult.Result)
            {
                UI.ShowCanEditResult(sourceSecurityResult);
                return false;
            }

            var targetSecurityResult = EngineCurrencyManager.EngineOrDefault(parent).Security.CanEdit(new[] { parent });
            if (!targetSecurityResult.Result)
            {
                UI.ShowCanEditResult(targetSecurityResult);
                return false;
            }
            
            if (!EngineCurrencyManager.EngineOrDefault(connections).Role.CanMove(connections))
            {
                UIManager.ShowErrorMessage(MsgResources.ShowAccessDeniedMove);
                return false;
            }

            foreach (var connection in connections)
            {
                connection.Security.RoleOverride = SecurityRoleOverride.SetCustom;
            }
            ActionManager.ParentConnections(parent, connections, useParentCredentials, useInheritedVpn);
            MarkAsEdited(connections);
            MarkAsToSelect(connections.FirstOrDefault());
            return true;
        }
        
        private Connection GetParentConnection(Connection[] selectedConnections, out bool useParentCredentials, out bool useInheritedVPN)
        {
            // Both out flags default to false, so they are defined when the dialog is cancelled.
            useParentCredentials = false;
            useInheritedVPN = false;

            var result = UI.ShowRefactoringSelectConnectionForParent(AvailableParents(selectedConnections));

            if (result.Canceled) return null;
            
            useParentCredentials = result.UseParentCredentials;
            useInheritedVPN = result.UseInheritedVPN;
            
            // The chosen parent is looked up again by ID in the data source engine instead of
            // returning the dialog's object.
            return EngineCurrencyManager.DataSourceEngine.FindConnection(result.NewParent.ID);
        }
    }
}
