/*
 * Batch action that turns one selected session into a new host entry and links the session to it,
 * optionally linking every matching session too. IsVisible limits it to a single editable session,
 * and DoExecute accepts exactly one connection. ExtractAndApplyHostEntry checks add rights and
 * asks the user for the name, group and scope. It then creates the entry, attaches it, marks the
 * touched entries as edited or added, and reports how many sessions were linked.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ExtractHostEntryRefactoring : RefactoringAction
    {
        public ExtractHostEntryRefactoring()
        {
            Name = "HostEntry";
            Category = BatchActionCategory.Host;
            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.ExtractHost, ImagePaletteType.PinkRed, ImageEffect.None);
		    SmallImage = ImageResources.GetSvgSmallImage(SvgNames.ExtractHost, ImagePaletteType.PinkRed, ImageEffect.None);
            Text = UIResources.mnuExtractHostEntry;
            TextRibbon = UIResources.gbHostEntry;
        }
        public override bool IsVisible(ConnectionControlStates states)
        {
            // The cheap selection checks come first, so the blocking edit-right call runs only for
            // a single eligible session.
            if (states?.CurrentConnection == null || states.IsGroupSelected || !states.IsSingle || !states.IsSessionType || states.CurrentConnection.ConnectionType == ConnectionType.ManagedCredentials)
                return false;

            return EngineCurrencyManager.EngineOrDefault(states.CurrentConnection).Security.CanEdit(states.CurrentConnection).Result;
        }

        protected override bool DoExecute(Connection[] connections, ConnectionEngine engine = null)
        {
            Reset();

            if (connections == null || connections.Length != 1)
                return false;

            return ExtractAndApplyHostEntry(connections[0]);
        }


        private bool ExtractAndApplyHostEntry(Connection selectedConnection)
        {
            bool applyToAllMatchingSession = false;
            string newHostEntryName;
            var engine = EngineCurrencyManager.EngineOrDefault(selectedConnection);

            // An empty group means the root, which also needs the role's CanAddInRoot right.
            if (!engine.Security.CanAddInGroup(selectedConnection.Group).Result || (string.IsNullOrEmpty(selectedConnection.Group) && !engine.Role.CanAddInRoot))
            {
                UIManager.ShowErrorMessage(MsgResources.YouDoNotHaveThePermissionToAddEntriesInTheRootOrTheCurrentGroup);

                return false;
            }

            var result = Kernel.UIService.ShowRefactoringExtractHostEntry(selectedConnection);

            if (result.Canceled)
                return false;

            newHostEntryName = result.NewHostEntryName;
            applyToAllMatchingSession = result.ApplyToAllMatchingSession;
            bool createInSameGroup = result.CreateInSameGroup;

            // Empty unless the user chose the same group. That group is the main form's current
            // group, not the session's own Group.
            string newHostEntryGroup = string.Empty;
            if (createInSameGroup)
            {
                newHostEntryGroup = UIManager.FrmMain.CurrentGroup;
            }

            var newHostEntry = GetNewHostEntryFromConnection(selectedConnection, newHostEntryName, newHostEntryGroup);

            if (newHostEntry == null)
                return false;

            int count = 0;
            if (applyToAllMatchingSession)
            {
                Connection[] result2 = SearchAndApplyHostToAllMatchingSession(this, selectedConnection, newHostEntry.IDString);

                // A null search result stops here, before anything is attached or marked.
                if (result2 == null)
                    return false;

                foreach (Connection connection in result2)
                    AttachHostEntryToConnection(connection, newHostEntry);

                MarkAsEdited(result2);
                count = result2.Length;
            }
            
            // The selected session is linked in both cases, after any matching sessions.
            AttachHostEntryToConnection(selectedConnection, newHostEntry);
            MarkAsEdited(selectedConnection);
            MarkAsAdded(newHostEntry);

            // count + 1 adds the selected session to the matches, so 3 matches give a message of 4
            // sessions.
            if (count == 0)
                UIManager.ShowMessage(MsgResources.HostEntryHasBeenCreatedSuccesfullyAndSessionHasBeenLinkedToIt);
            else
                UIManager.ShowMessage(string.Format(MsgResources.HostEntryHasBeenCreatedSuccesfullyAndXsessionsHaveBeenLinkedToIt, count + 1));

            return true;
        }
    }

}
