/*
 * Refactoring action that builds a separate VPN entry from one session connection, named by the
 * user, and links the session to it. IsVisible gates the action on selection state and
 * permissions. DoExecute calls Reset, then ExtractAndApplyVPN prompts for the name, creates and
 * links the entry, and marks both connections for saving.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using UI = Daldevel.RemoteDesktopManager.Kernel.UIService;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ExtractVPNRefactoring : RefactoringAction
    {
        public ExtractVPNRefactoring()
        {
            base.Name = "VPN";
            Category = BatchActionCategory.Connection;
            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.ExtractVPN, ImagePaletteType.DefaultColorUserSelection);
            SmallImage = ImageResources.GetSvgSmallImage(SvgNames.ExtractVPN, ImagePaletteType.DefaultColorUserSelection);
            Text = UIResources.mnuExtractVPN;
            TextRibbon = StaticResources.VPN;
        }
        
        public override bool IsVisible(ConnectionControlStates states)
        {
            // When states is null, the null-conditional makes the inner test false, so the
            // negation is true and the OR returns false before CurrentConnection.VPN is read. VPN
            // application Other or Never also hides the action.
            if (!(states?.CurrentConnection != null && states.IsSingle && !states.IsGroupSelected && states.IsSessionType && states.HasNoExistingSessionVPN) || states.CurrentConnection.VPN.Application == VPNApplication.Other || states.CurrentConnection.VPN.Application == VPNApplication.Never)
            {
                return false;
            }

            ConnectionEngine connectionEngine = EngineCurrencyManager.EngineOrDefault(states.CurrentConnection);
            // Both edit rights on the session and add rights in its group are required, so either
            // denied result hides the action.
            return connectionEngine.Security.CanEdit(states.CurrentConnection).Result && connectionEngine.Security.CanAddInGroup(states.CurrentConnection.Group).Result;
        }

        protected override bool DoExecute(Connection[] connections)
        {
            Reset();

            // Exactly one connection is accepted, and Reset has already run, so a rejected call
            // leaves nothing marked.
            if (connections == null || connections.Length != 1)
            {
                return false;
            }

            var selectedConnection = connections[0];

            return ExtractAndApplyVPN(selectedConnection);
        }

        bool ExtractAndApplyVPN(Connection selectedConnection)
        {
            var vpnName = UI.ShowRefactoringNewVPNEntry(selectedConnection);
            // A null name from the prompt returns false before anything is created or marked.
            if (vpnName == null) return false;
            

            var newVpnConnection = GetNewVpnFromConnection(selectedConnection, vpnName);
            // The new entry is marked added before the session is linked to it and marked edited.
            MarkAsAdded(newVpnConnection);
            AttachExistingVpnToConnection(selectedConnection, newVpnConnection);
            MarkAsEdited(selectedConnection);

            UI.ShowMessage(MsgResources.VPNEntryHasBeenCreatedSuccesfullyAndSessionHasBeenLinkedToIt);
            return true;
        }
    }
}
