/*
 * Defines a refactoring action that moves an entry's credentials into a new credential entry and
 * links the entry, and optionally every matching session, to it. IsVisible checks the selection,
 * the entry kind, that a user name is present and that the user may edit the entry. DoExecute
 * accepts exactly one connection and passes it to ExtractAndApplyCredentialEntry. That method
 * reads the user's choices from a dialog, builds the credential entry and attaches it to the
 * affected connections. It then marks those connections edited and the new entry added, and
 * reports how many sessions were linked.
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
            Category = BatchActionCategory.Refactoring;

            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.ExtractCredentials, ImagePaletteType.Neutral, default, null);
            SmallImage = ImageResources.GetSvgSmallImage(SvgNames.ExtractCredentials, ImagePaletteType.Neutral, default, null);
            Text = UIResources.mnuExtractCredentialEntry;
            TextRibbon = UIResources.lblCredentialEntry;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            // Because && binds tighter than ||, the third condition hides the command only when
            // the entry is neither a session nor a data entry; email account data entries are
            // excluded by type name.
            if (states?.CurrentConnection is null ||
                states.IsGroupSelected ||
                !states.IsSingle ||
                !states.IsSessionType && !states.IsDataEntry ||
                !states.HasUserName ||
                states.CurrentConnection.ConnectionTypeName == BusinessResources.DataEntryConnectionType_EmailAccount)
                return false;

            return EngineCurrencyManager.EngineOrDefault(states.CurrentConnection).Security.CanEdit(states.CurrentConnection).Result;
        }

        protected override bool DoExecute(Connection[] connections)
        {
            Reset();

            // Any count other than one, including an empty array, fails without opening the
            // dialog.
            if (connections == null || connections.Length != 1)
                return false;

            return ExtractAndApplyCredentialEntry(connections[0]);
        }

        private bool ExtractAndApplyCredentialEntry(Connection selectedConnection)
        {
            var result = UIService.ShowRefactoringExtractCredentialEntry(selectedConnection);
            // A null dialog result is treated as cancellation, and nothing is changed.
            if (result is null)
                return false;

            string newCredentialEntryName = result.NewCredentialEntryName;
            bool applyToAllMatchingSession = result.ApplyToAllMatchingSession;
            bool createCredentialInSameGroup = result.CreateCredentialInSameGroup;
            bool checkOTPs = result.CheckOTPs;

            // An empty path is passed when the user did not ask for the same group; otherwise the
            // main form's current group is used.
            string sessionFullPath = string.Empty;
            if (createCredentialInSameGroup)
                sessionFullPath = ((IConnectionSource)UIService.FrmMain).CurrentGroup;


            var credentialEntryConnection = GetNewCredentialEntryFromConnection(selectedConnection, newCredentialEntryName, sessionFullPath, checkOTPs);

            if (credentialEntryConnection is null)
                return false;

            int numberOfConnectionAffected = 0;
            if (applyToAllMatchingSession)
            {
                var newConnections = SearchAndApplyToAllMatchingSession(this, selectedConnection, credentialEntryConnection.ID.ToString(), checkOTPs);

                // A null search result ends the method before anything is marked, even though the
                // credential entry was already built.
                if (newConnections is null)
                    return false;


                foreach (Connection connection in newConnections)
                {
                    // The flag is true when OTP checking is off or the new entry has no OTP key.
                    AttachCredentialEntryToConnection(connection, credentialEntryConnection, (!checkOTPs || string.IsNullOrEmpty(credentialEntryConnection.Credentials.OTPKey)));
                }

                MarkAsEdited(newConnections);
                numberOfConnectionAffected = newConnections.Length;
            }

            AttachCredentialEntryToConnection(selectedConnection, credentialEntryConnection, (!checkOTPs || string.IsNullOrEmpty(credentialEntryConnection.Credentials.OTPKey)));
            MarkAsEdited(selectedConnection);
            MarkAsAdded(credentialEntryConnection);

            // The count leaves out the selected connection, so the formatted message adds one:
            // three matching sessions report four linked. Zero matches, or no search at all, fall
            // back to the single-session message.
            if (numberOfConnectionAffected == 0)
                UIService.ShowMessage(MsgResources.CredentialEntryHasBeenCreatedSuccesfullyAndSessionHasBeenLinkedToIt);
            else
                UIService.ShowMessage(string.Format(MsgResources.CredentialEntryHasBeenCreatedSuccesfullyAndXsessionsHaveBeenLinkedToIt, numberOfConnectionAffected + 1));

            return true;
        }
    }
}
