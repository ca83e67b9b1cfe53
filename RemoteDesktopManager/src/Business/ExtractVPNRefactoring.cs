/*
 * Turns a single session's VPN settings into a new standalone VPN entry and links the session to
 * it. IsVisible decides whether the action is offered, based on the selection and on permissions.
 * DoExecute accepts exactly one connection and passes it to ExtractAndApplyVPN, which prompts for
 * the new entry, builds it, links it and marks both entries as changed.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ExtractVPNRefactoring : RefactoringAction
    {
        public ExtractVPNRefactoring()
        {
            Name = "VPN";
            Category = BatchActionCategory.Misc;
            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.ExtractVPN, ImagePaletteType.MenuColor, ImageEffect.None);
            SmallImage = ImageResources.GetSvgSmallImage(SvgNames.ExtractVPN, ImagePaletteType.MenuColor, ImageEffect.None);
            Text = UIResources.mnuExtractVPN;
            TextRibbon = StaticResources.VPN;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            // The action is hidden unless exactly one non-group session is selected, that session
            // has no existing session VPN, and its VPN application is neither of the two excluded
            // kinds.
            if (states?.CurrentConnection == null ||
                !states.IsSingle ||
                states.IsGroupSelected ||
                !states.IsSessionType ||
                !states.HasNoExistingSessionVPN ||
                states.CurrentConnection.VPN.Application == VPNApplication.CharlesProxy ||
                states.CurrentConnection.VPN.Application == VPNApplication.WiresharkSSH)
            {
                return false;
            }

            var engine = EngineCurrencyManager.EngineOrDefault(states.CurrentConnection);
            // Both permission tasks are blocked on via Result. The action needs edit rights on the
            // connection and add rights in its group.
            return engine.Security.CanEdit(states.CurrentConnection).Result &&
                    engine.Security.CanAddInGroup(states.CurrentConnection.Group).Result;
        }

        protected override bool DoExecute(Connection[] connections, ConnectionEngine engine = null)
        {
            Reset();

            // A null, empty or multi-item array returns false after Reset.
            if (connections == null || connections.Length != 1)
                return false;

            return ExtractAndApplyVPN(connections[0]);
        }

        private bool ExtractAndApplyVPN(Connection selectedConnection)
        {
            var newVpn = Kernel.UIService.ShowRefactoringNewVPNEntry(selectedConnection);
            // A null result ends the action with false before anything is created or marked.
            if (newVpn is null)
            {
                return false;
            }

            Connection newVpnEntry = GetNewVpnFromConnection(selectedConnection, newVpn);
            MarkAsAdded(newVpnEntry);

            AttachExistingVpnToConnection(selectedConnection, newVpnEntry);
            MarkAsEdited(selectedConnection);

            Kernel.UIService.ShowMessage(MsgResources.VPNEntryHasBeenCreatedSuccesfullyAndSessionHasBeenLinkedToIt);

            return true;
        }
    }
}
