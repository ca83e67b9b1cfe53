/*
 * Defines a refactoring action that turns one entry's contact details into a separate contact
 * entry. IsVisible shows the command only for a suitable selection, and only when the user may
 * edit the entry and add to its group. DoExecute checks the passed array and hands its only
 * element to ExtractContactDefault, which clones the entry and registers the copy as an addition.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ExtractContactRefactoring : RefactoringAction
    {
        public ExtractContactRefactoring()
        {
            Name = "ContactDefault";
            Category = BatchActionCategory.Refactoring;

            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.ExtractContact, ImagePaletteType.Neutral, default, null);
            SmallImage = ImageResources.GetSvgSmallImage(SvgNames.ExtractContact, ImagePaletteType.Neutral, default, null);
            Text = UIResources.mnuExtractContact;
            TextRibbon = UIResources.lblContact;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            // The command is hidden unless exactly one non-group, non-contact entry is selected
            // and that entry carries contact information; a null states object also hides it.
            if (states?.CurrentConnection is null ||
                !states.IsSingle ||
                states.IsGroupSelected ||
                states.IsContact ||
                !states.HasContact)
                return false;

            var engine = EngineCurrencyManager.EngineOrDefault(states.CurrentConnection);
            return engine.Security.CanEdit(states.CurrentConnection).Result && engine.Security.CanAddInGroup(states.CurrentConnection.Group).Result;
        }

        protected override bool DoExecute(Connection[] connections)
        {
            // Reset runs ahead of the guard, so it happens even when the call then returns false.
            Reset();

            if (connections == null || connections.Length != 1)
                return false;

            return ExtractContactDefault(connections[0]);
        }

        private bool ExtractContactDefault(Connection selectedConnection)
        {
            if (!selectedConnection.MetaInformation.HasContact)
                return false;

            // The source entry is left unchanged here; only the clone is retyped as a contact,
            // renamed from its meta information label and marked as added.
            var newConnection = selectedConnection.Clone(cloneInternalOnly: false, cloneNoGroup: false);

            newConnection.ConnectionType = ConnectionType.Contact;
            newConnection.Name = newConnection.MetaInformation.NameLabel;

            MarkAsAdded(newConnection);
            return true;
        }
    }
}
