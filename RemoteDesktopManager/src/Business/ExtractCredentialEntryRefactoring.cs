/*
 * Creates a new credential entry from the user name of a single session or data entry, then links
 * the selection, and optionally every matching session, to it. IsVisible narrows the selection
 * step by step and ends with an edit-permission check. DoExecute demands exactly one connection
 * and passes it to ExtractAndApplyCredentialEntry. That method reads the dialog's options, builds
 * the entry, attaches it, marks what was edited and added, and reports how many sessions were
 * linked.
 */
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ExtractCredentialEntryRefactoring : RefactoringAction
    {
        public ExtractCredentialEntryRefactoring()
        {
            Name = "CredentialEntry";
            Category = BatchActionCategory.EditSelection;
            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.ExtractCredentials, ImagePaletteType.IconUI);
            SmallImage = ImageResources.GetSvgSmallImage(SvgNames.ExtractCredentials, ImagePaletteType.IconUI);
            Text = UIResources.mnuExtractCredentialEntry;
            TextRibbon = UIResources.lblCredentialEntry;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            if (states?.CurrentConnection == null)
                return false;

            if (states.IsGroupSelected)
                return false;

            if (!states.IsSingle)
                return false;

            if (!states.IsSessionType && !states.IsDataEntry)
                return false;

            if (!states.HasUserName)
                return false;

            // Email account data entries are excluded even when they have a user name.
            if (states.CurrentConnection.ConnectionTypeName == BusinessResources.DataEntryConnectionType_EmailAccount)
                return false;

            return EngineCurrencyManager.EngineOrDefault(states.CurrentConnection).Security.CanEdit(states.CurrentConnection).Result;
        }

        protected override bool DoExecute(Connection[] connections, ConnectionEngine engine = null)
        {
            Reset();

            if (connections == null || connections.Length != 1)
                return false;

            return ExtractAndApplyCredentialEntry(connections[0]);
        }

        private bool ExtractAndApplyCredentialEntry(Connection selectedConnection)
        {
            // A null dialog result ends the action with false before anything is created or
            // marked.
            var result = UIService.ShowRefactoringExtractCredentialEntry(selectedConnection);
            if (result == null)
                return false;

            string newCredentialName = result.NewCredentialEntryName;
            bool applyToAllMatchingSession = result.ApplyToAllMatchingSession;
            bool createCredentialInSameGroup = result.CreateCredentialInSameGroup;
            bool checkOTPs = result.CheckOTPs;

            // The group stays empty unless the user chose the same group, in which case the main
            // form's current group is used.
            string group = string.Empty;
            if (createCredentialInSameGroup)
                group = UIService.FrmMain.CurrentGroup;

            var newConnection = GetNewCredentialEntryFromConnection(selectedConnection, newCredentialName, group, checkOTPs);
            if (newConnection == null)
                return false;

            int appliedToSessionCount = 0;

            if (applyToAllMatchingSession)
            {
                // The new entry's ID is passed as text. A null result aborts the whole action,
                // before the selected connection is linked or anything is marked.
                Connection[] sessions = SearchAndApplyToAllMatchingSession(this, selectedConnection, newConnection.ID.ToString(), checkOTPs);
                if (sessions == null)
                    return false;

                foreach (var session in sessions)
                    AttachCredentialEntryToConnection(session, newConnection, !checkOTPs || string.IsNullOrEmpty(newConnection.Credentials.OTPKey));

                MarkAsEdited(sessions);

                appliedToSessionCount = sessions.Length;
            }

            // The selected connection is linked in every successful path, after any matching
            // sessions.
            AttachCredentialEntryToConnection(selectedConnection, newConnection, !checkOTPs || string.IsNullOrEmpty(newConnection.Credentials.OTPKey));
            MarkAsEdited(selectedConnection);
            MarkAsAdded(newConnection);


            // With no matching sessions a singular message is shown. Otherwise the count adds one
            // for the selected connection, so 3 matching sessions are reported as 4.
            if (appliedToSessionCount == 0)
                UIService.ShowMessage(MsgResources.CredentialEntryHasBeenCreatedSuccesfullyAndSessionHasBeenLinkedToIt);
            else
                UIService.ShowMessage(string.Format(MsgResources.CredentialEntryHasBeenCreatedSuccesfullyAndXsessionsHaveBeenLinkedToIt, appliedToSessionCount + 1));

            return true;
        }
    }
}
