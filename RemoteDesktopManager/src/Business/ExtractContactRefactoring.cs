/*
 * Turns one entry that carries contact information into a new Contact-typed entry named after its
 * meta name label. IsVisible requires a single, non-group, non-contact selection that has a
 * contact, plus rights to edit the entry and add to its group. DoExecute then clones the entry and
 * marks the clone as added.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class ExtractContactRefactoring : RefactoringAction
    {
        public ExtractContactRefactoring()
        {
            Name = "ContactDefault";
            Category = BatchActionCategory.EditSelection;
            LargeImage = ImageResources.GetSvgLargeImage(SvgNames.ExtractContact, ImagePaletteType.IconUI);
            SmallImage = ImageResources.GetSvgSmallImage(SvgNames.ExtractContact, ImagePaletteType.IconUI);
            Text = UIResources.mnuExtractContact;
            TextRibbon = UIResources.lblContact;
        }

        public override bool IsVisible(ConnectionControlStates states)
        {
            if (states?.CurrentConnection == null || !states.IsSingle || states.IsGroupSelected || states.IsContact || !states.HasContact)
                return false;

            var engine = EngineCurrencyManager.EngineOrDefault(states.CurrentConnection);
            // Both permissions are needed because the clone is added to the same group as the
            // source.
            return engine.Security.CanEdit(states.CurrentConnection).Result && engine.Security.CanAddInGroup(states.CurrentConnection.Group).Result;
        }

        protected override bool DoExecute(Connection[] connections, ConnectionEngine engine = null)
        {
            Reset();

            // Exactly one connection is accepted; null or a multi-item array returns false.
            if (connections == null || connections.Length != 1)
                return false;

            return ExtractContactDefault(connections[0]);
        }

        private bool ExtractContactDefault(Connection selectedConnection)
        {
            // The meta information is checked again here, so an entry without a contact yields
            // false and nothing is marked.
            if (!selectedConnection.MetaInformation.HasContact)
                return false;

            // The source entry is left untouched: only the clone changes type and name, and it is
            // marked as added rather than edited.
            var newConnection = selectedConnection.Clone(false, false);
            newConnection.ConnectionType = ConnectionType.Contact;
            newConnection.Name = newConnection.MetaInformation.NameLabel;

            MarkAsAdded(newConnection);

            return true;
        }
    }
}
